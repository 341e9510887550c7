/*
 * Drives the game from text commands. The constructor registers the two scenes and loads the menu.
 * Execute parses one line, changes the mouse state or sends pointer events to a named object, then
 * steps one frame. Objects are looked up by name path through Find, pointer commands check
 * Reachable first, and the dragged field links drag, mouse and release across calls. Show prints
 * the visible texts, rooms, pioneers, parallax layers, playing sounds and mixer levels.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part: registers the game's scenes, runs the frames and turns typed commands into the
/// mouse input and pointer events the engine would deliver.
/// </summary>
public class Host
{
    /// <summary>
    /// 20 frames make one simulated second.
    /// </summary>
    public const float FrameSeconds = 0.05f;
    readonly TextWriter output;
    /// <summary>
    /// The object a drag began on. It gets OnDrag on each mouse move and is cleared on a left
    /// release. It stays null when the drag target could not be reached.
    /// </summary>
    GameObject dragged;

    public Host(TextWriter output)
    {
        this.output = output;
        EngineHost.RegisterScene("Menu", MenuScene.Build);
        EngineHost.RegisterScene("GameplayScene", GameplayScene.Build);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        // One frame runs before any command is read.
        Frames(1);
    }

    public bool Quit => EngineHost.QuitRequested;
    static Mouse Mouse => Mouse.current;
    Vector2 Pointer => Mouse.position.ReadValue();

    public void Frames(int count)
    {
        // Stops early once a quit is requested, skipping the remaining frames.
        for (int i = 0; i < count && !Quit; i++) EngineHost.Step(FrameSeconds);
    }

    /// <summary>
    /// The small subtraction absorbs float error. For example, 1 s gives 19.9999, which rounds up
    /// to 20 frames, and 0.01 s still gives 1 frame. Zero gives 0 frames, and a negative value
    /// gives a negative count, so no frames run.
    /// </summary>
    public void Wait(float seconds) => Frames(Mathf.CeilToInt(seconds / FrameSeconds - 1e-4f));

    /// <summary>Runs one command line; returns false once the program should end.</summary>
    public bool Execute(string line)
    {
        // At most three parts, the last keeping its spaces. For example, "type Name hello world"
        // puts "hello world" in parts[2].
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return !Quit;
        // A missing argument becomes "", which float.Parse rejects, so "wait" with no number
        // throws a FormatException.
        string Arg(int i) => i < parts.Length ? parts[i] : "";
        float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        switch (parts[0])
        {
            // quit, show and wait return without the extra frame that the other commands get at
            // the end.
            case "quit": return false;
            case "show": Show(); return !Quit;
            case "wait": Wait(Number(Arg(1))); return !Quit;
            case "mouse":
                // Rejoins parts 1 and 2 and splits them again, so "mouse 120 300" gives x 120 and
                // y 300. With only one number, rest[1] throws.
                var rest = (Arg(1) + " " + Arg(2)).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Mouse.position.Set(new Vector2(Number(rest[0]), Number(rest[1])));
                if (dragged != null) Send<IDragHandler>(dragged, h => h.OnDrag(Event()));
                break;
            case "press": Button(Arg(1)).Press(); break;
            case "release":
                Button(Arg(1)).Release();
                // Only a left release ends a drag, and it does so after the button is released.
                if (Arg(1) == "left" && dragged != null)
                {
                    Send<IEndDragHandler>(dragged, h => h.OnEndDrag(Event()));
                    dragged = null;
                }
                break;
            case "scroll": Mouse.scroll.Set(new Vector2(0, Number(Arg(1)))); break;
            case "click": Click(Find(Arg(1))); break;
            // enter requires the pointer to reach the object, while exit uses Find and is sent
            // even to blocked objects. Both pass true, so every ancestor's handlers are called
            // too.
            case "enter": Send<IPointerEnterHandler>(Pointed(Arg(1)), h => h.OnPointerEnter(Event()), true); break;
            case "exit": Send<IPointerExitHandler>(Find(Arg(1)), h => h.OnPointerExit(Event()), true); break;
            case "drag":
                // The left button is pressed even when the target is unreachable; dragged is then
                // null and no drag events follow.
                Mouse.leftButton.Press();
                dragged = Pointed(Arg(1));
                if (dragged != null) Send<IBeginDragHandler>(dragged, h => h.OnBeginDrag(Event()));
                break;
            case "type": Find(Arg(1)).GetComponent<TMP_InputField>().text = Arg(2); break;
            case "set": Set(Find(Arg(1)), Arg(2)); break;
            default: throw new ArgumentException("unknown command: " + parts[0]);
        }
        // Every other command advances one frame so its effects are in place before the next line.
        Frames(1);
        return !Quit;
    }

    /// <summary>
    /// A fresh event each call, at the current pointer position, for the left button.
    /// </summary>
    PointerEventData Event() => new PointerEventData(EventSystem.current) { position = Pointer, button = PointerEventData.InputButton.Left };

    static UnityEngine.InputSystem.Controls.ButtonControl Button(string which) =>
        which == "right" ? Mouse.rightButton : which == "left" ? Mouse.leftButton : throw new ArgumentException("left or right, not " + which);

    /// <summary>
    /// The active scene object named NAME (a trailing "(Clone)" is ignored), or the one whose path ends
    /// in Parent/Child; a segment written NAME#N takes the Nth such object, and the rest of the path is
    /// looked for under it.
    /// </summary>
    public GameObject Find(string name)
    {
        // For example, "Hub/Seat1" finds a Seat1 whose parent is named Hub.
        // "UpgradeButton#2/Label" takes the second active UpgradeButton in SceneObjects order,
        // then a Label under it. Only the first segment containing '#' is treated as numbered.
        var wanted = name.Split('/');
        GameObject scope = null;
        int numbered = Array.FindIndex(wanted, s => s.Contains('#'));
        if (numbered >= 0)
        {
            string segment = wanted[numbered];
            int hash = segment.LastIndexOf('#');
            wanted[numbered] = segment[..hash];
            // Skip(N - 1) makes #1 the first match. #0 also gives the first match, because
            // skipping a negative count skips nothing.
            scope = Matches(wanted[..(numbered + 1)], null).Skip(int.Parse(segment[(hash + 1)..]) - 1).FirstOrDefault();
            wanted = wanted[(numbered + 1)..];
            // When nothing follows the numbered segment, the numbered object itself is the result.
            if (scope == null || wanted.Length == 0) return scope ?? throw new ArgumentException($"no active object named {name}");
        }
        return Matches(wanted, scope).FirstOrDefault() ?? throw new ArgumentException($"no active object named {name}");
    }

    static IEnumerable<GameObject> Matches(string[] wanted, GameObject under) =>
        EngineHost.SceneObjects.Where(o => o.activeInHierarchy && PathEndsWith(o, wanted) && (under == null || o.transform.IsChildOf(under.transform)));

    /// <summary>
    /// "(Clone)" is 7 characters, so "Pioneer(Clone)" compares as "Pioneer".
    /// </summary>
    static string Plain(string name) => name.EndsWith("(Clone)") ? name[..^7] : name;

    static bool PathEndsWith(GameObject go, string[] wanted)
    {
        var t = go.transform;
        // Walks from the last segment up through the parents. The match fails if the chain runs
        // out before every segment is checked, and succeeds at any depth once all segments match.
        for (int i = wanted.Length - 1; i >= 0; i--, t = t.parent)
            if (t == null || Plain(t.name) != wanted[i]) return false;
        return true;
    }

    /// <summary>
    /// Full path from the root, with clone suffixes removed; this is the name Show prints.
    /// </summary>
    public static string PathOf(GameObject go) =>
        go.transform.parent == null ? Plain(go.name) : PathOf(go.transform.parent.gameObject) + "/" + Plain(go.name);

    /// <summary>Calls the handlers on the object, or on the nearest parent that has one; with all, on every ancestor too.</summary>
    static void Send<T>(GameObject target, Action<T> call, bool all = false)
    {
        if (target == null) return;
        for (var t = target.transform; t != null; t = t.parent)
        {
            var handlers = t.GetComponents<T>();
            foreach (var h in handlers) call(h);
            // Stops at the first level that has any handler, unless all is set.
            if (handlers.Length > 0 && !all) return;
        }
    }

    /// <summary>A raycast reaches a control unless a CanvasGroup above it blocks no raycasts.</summary>
    static bool Reachable(GameObject go)
    {
        for (var t = go.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            // A group that is not interactable blocks the control as well, not only one that
            // blocks no raycasts.
            if (group != null && (!group.blocksRaycasts || !group.interactable)) return false;
        }
        return true;
    }

    /// <summary>The object named, when the pointer can reach it.</summary>
    GameObject Pointed(string name)
    {
        var go = Find(name);
        if (Reachable(go)) return go;
        output.WriteLine($"({go.name} takes no pointer)");
        return null;
    }

    void Click(GameObject go)
    {
        if (!Reachable(go)) { output.WriteLine($"({go.name} takes no click)"); return; }
        if (go.TryGetComponent<Button>(out var button))
        {
            if (button.interactable) button.onClick.Invoke();
            else output.WriteLine($"({go.name} is not interactable)");
        }
        else if (go.TryGetComponent<Toggle>(out var toggle))
        {
            // An on toggle in a group that forbids switching off stays on when clicked; any other
            // interactable toggle flips.
            if (toggle.interactable && !(toggle.isOn && toggle.group != null && !toggle.group.allowSwitchOff)) toggle.isOn = !toggle.isOn;
        }
        else throw new ArgumentException($"{go.name} has no button or toggle");
    }

    static void Set(GameObject go, string value)
    {
        // A dropdown takes an index, and a slider takes an invariant-culture number. A toggle
        // turns on only for "on", "true" or "1"; anything else turns it off.
        if (go.TryGetComponent<TMP_Dropdown>(out var dropdown)) dropdown.value = int.Parse(value);
        else if (go.TryGetComponent<Slider>(out var slider)) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (go.TryGetComponent<Toggle>(out var toggle)) toggle.isOn = value == "on" || value == "true" || value == "1";
        else throw new ArgumentException($"{go.name} has no dropdown, slider or toggle");
    }

    static bool Shown(GameObject go)
    {
        for (var t = go.transform; t != null; t = t.parent)
            if (t.TryGetComponent<CanvasGroup>(out var g) && g.alpha <= 0f) return false;
        return go.activeInHierarchy;
    }

    /// <summary>What the screen shows: texts, rooms, pioneers and the sounds playing.</summary>
    public void Show()
    {
        output.WriteLine($"--- {EngineHost.ActiveScene}, time scale {Time.timeScale:0.##} ---");
        // Only enabled, non-empty texts that Shown accepts are printed. Multi-line text is
        // indented four spaces per line.
        foreach (var text in Object.FindObjectsByType<TMP_Text>(FindObjectsSortMode.None).Where(t => t.enabled && Shown(t.gameObject) && t.text.Length > 0))
            output.WriteLine($"text {PathOf(text.gameObject)}: {text.text.TrimEnd().Replace("\n", "\n    ")}");
        var camera = Camera.main;
        Vector3 Screen(Vector3 world) => camera != null ? camera.WorldToScreenPoint(world) : world;
        // Hub proxies are also RoomBase components and are skipped here.
        foreach (var room in Object.FindObjectsByType<RoomBase>(FindObjectsSortMode.None).Where(r => !(r is Room_HubResourceProxy)))
        {
            var box = room.GetComponent<BoxCollider2D>();
            // The collider offset is the box centre, for example (4, 2) on a room. It is printed
            // in screen pixels, or in world units when there is no main camera.
            var p = Screen(room.transform.TransformPoint(box != null ? (Vector3)box.offset : Vector3.zero));
            output.WriteLine($"room {PathOf(room.gameObject)} \"{room.DisplayName}\" at ({p.x:0}, {p.y:0}): level {room.CurrentLevel}, pioneers {room.CurrentOccupants}/{room.MaxCapacity}");
        }
        foreach (var pioneer in Object.FindObjectsByType<PioneerBase>(FindObjectsSortMode.None))
        {
            var p = Screen(pioneer.transform.position);
            output.WriteLine($"pioneer {pioneer.DisplayName} at ({p.x:0}, {p.y:0}) in {(pioneer.CurrentRoom != null ? pioneer.CurrentRoom.name : "no room")}");
        }
        foreach (var layer in Object.FindObjectsByType<ParallaxBackground>(FindObjectsSortMode.None).Select(l => l.transform))
            output.WriteLine($"layer {layer.name} at ({layer.position.x:0.##}, {layer.position.y:0.##}), scale ({layer.localScale.x:0.##}, {layer.localScale.y:0.##})");
        foreach (var source in Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).Where(s => s.isPlaying))
            output.WriteLine($"sound {source.name}: {(source.clip != null ? source.clip.name : "-")} volume {source.volume:0.00}");
        // The mixer line is printed only when both exposed parameters are found.
        if (Kit.Mixer.GetFloat("MusicVolume", out float music) && Kit.Mixer.GetFloat("SFXVolume", out float effects))
            output.WriteLine($"mixer music {music:0.#} dB, effects {effects:0.#} dB");
    }
}
