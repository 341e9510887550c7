using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// What the scene files would hold: objects, UI widgets and blank placeholder art and sound,
/// built in code.
/// </summary>
public static class Kit
{
    public static GameObject Obj(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        var all = new List<Type> { typeof(RectTransform) };
        all.AddRange(components);
        return Obj(name, parent, all.ToArray());
    }

    public static GameObject At(this GameObject go, float x, float y)
    {
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var t = Ui(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    public static Button Button(string name, Transform parent, string label, Action onClick = null)
    {
        var b = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        Text("Label", b.transform, label);
        if (onClick != null) b.onClick.AddListener(() => onClick());
        return b;
    }

    public static Toggle Toggle(string name, Transform parent, ToggleGroup group = null)
    {
        var t = Ui(name, parent, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
        t.group = group;
        return t;
    }

    public static Image Image(string name, Transform parent) => Ui(name, parent, typeof(Image)).GetComponent<Image>();

    /// <summary>Blank placeholder art: an empty texture of the given size in pixels.</summary>
    public static Sprite Blank(int width, int height, float pivotY = 0.5f) =>
        Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, pivotY), 100f);

    /// <summary>A silent clip of the given length in seconds.</summary>
    public static AudioClip Silence(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>The project's mixer asset, kept across scenes, with its exposed volume parameters.</summary>
    public static readonly AudioMixer Mixer = new AudioMixer("MusicVolume", "SFXVolume") { name = "MainMixer" };
    public static readonly AudioMixerGroup MusicGroup = new AudioMixerGroup { name = "Music", audioMixer = Mixer };
    public static readonly AudioMixerGroup SfxGroup = new AudioMixerGroup { name = "SFX", audioMixer = Mixer };

    public static T Asset<T>(string name) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }
}
