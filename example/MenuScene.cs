using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The "Menu" scene: the main menu with its three buttons, wired as the scene wires them.</summary>
public static class MenuScene
{
    public static void Build()
    {
        var camera = Kit.Obj("Main Camera", null, typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);

        var canvas = Kit.Ui("MenuCanvas", null, typeof(Canvas), typeof(CameraToCanvasBinder));
        var menu = Kit.Ui("MainMenu", canvas.transform, typeof(MainMenuUI)).GetComponent<MainMenuUI>();
        Kit.Text("Title", menu.transform, "SPACE BASE");
        Kit.Button("Story", menu.transform, "Сюжет", menu.PlayStoryMode);
        Kit.Button("Survival", menu.transform, "Выживание", menu.PlaySurvivalMode);
        Kit.Button("Exit", menu.transform, "Выход", menu.QuitGame);

        var settings = Kit.Ui("Settings", canvas.transform, typeof(GameSettings)).GetComponent<GameSettings>();
        TMP_Dropdown Dropdown(string name)
        {
            var d = Kit.Ui(name, settings.transform, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            d.captionText = Kit.Text("Caption", d.transform);
            return d;
        }
        var resolution = Dropdown("Resolution");
        var fps = Dropdown("Fps");
        var fullscreen = Kit.Toggle("Fullscreen", settings.transform);
        var music = Kit.Ui("Music", settings.transform, typeof(Slider)).GetComponent<Slider>();
        var effects = Kit.Ui("Effects", settings.transform, typeof(Slider)).GetComponent<Slider>();
        // The controls call the settings' public methods, as the comments in GameSettings ask.
        resolution.onValueChanged.AddListener(settings.SetResolution);
        fps.onValueChanged.AddListener(settings.SetFpsLimit);
        fullscreen.onValueChanged.AddListener(settings.SetFullscreen);
        music.onValueChanged.AddListener(settings.SetMusicVolume);
        effects.onValueChanged.AddListener(settings.SetSFXVolume);
        settings.Set("audioMixer", Kit.Mixer).Set("resolutionDropdown", resolution).Set("fpsDropdown", fps)
            .Set("fullscreenToggle", fullscreen).Set("musicSlider", music).Set("sfxSlider", effects);
    }
}
