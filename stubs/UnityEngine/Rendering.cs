// Stand-in for the Unity engine: camera, screen and the rendering types. Nothing is drawn; the
// camera maps screen pixels to world units and the rest keeps its values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;

        /// <summary>The first enabled camera of the scene tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        float UnitsPerPixel => Screen.height > 0 ? 2f * orthographicSize / Screen.height : 0f;

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            var c = transform.position;
            // The mapping is always orthographic and uses only the camera's position. The
            // orthographic flag and the camera's rotation are ignored, whereas Unity projects
            // through the camera's full transform and uses perspective when it is set.
            return new Vector3(c.x + (screen.x - Screen.width / 2f) * UnitsPerPixel, c.y + (screen.y - Screen.height / 2f) * UnitsPerPixel, screen.z + c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var c = transform.position;
            float k = UnitsPerPixel;
            return k == 0 ? Vector3.zero : new Vector3(Screen.width / 2f + (world.x - c.x) / k, Screen.height / 2f + (world.y - c.y) / k, world.z - c.z);
        }
    }

    public struct RefreshRate
    {
        public uint numerator;
        public uint denominator;
        public double value => denominator == 0 ? 0 : (double)numerator / denominator;
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public RefreshRate refreshRateRatio;
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    /// <summary>
    /// The host's screen, 1920 x 1080 full screen unless set; like the engine, the player keeps the
    /// chosen window mode in PlayerPrefs and starts in it again.
    /// </summary>
    public static class Screen
    {
        const string WidthKey = "Screenmanager Resolution Width", HeightKey = "Screenmanager Resolution Height", ModeKey = "Screenmanager Fullscreen mode";
        static Resolution Mode(int w, int h) => new Resolution { width = w, height = h, refreshRateRatio = new RefreshRate { numerator = 60, denominator = 1 } };

        public static int width => PlayerPrefs.GetInt(WidthKey, 1920);
        public static int height => PlayerPrefs.GetInt(HeightKey, 1080);
        /// <summary>The display modes the host's monitor offers.</summary>
        public static Resolution[] resolutions { get; set; } = { Mode(1280, 720), Mode(1600, 900), Mode(1920, 1080) };
        public static Resolution currentResolution => Mode(width, height);
        public static FullScreenMode fullScreenMode
        {
            get => (FullScreenMode)PlayerPrefs.GetInt(ModeKey, (int)FullScreenMode.FullScreenWindow);
            set => PlayerPrefs.SetInt(ModeKey, (int)value);
        }
        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            PlayerPrefs.SetInt(WidthKey, w);
            PlayerPrefs.SetInt(HeightKey, h);
            fullScreenMode = mode;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static Texture2D current { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) => current = texture;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>The pivot is given normalised (0..1) and kept in pixels, as the engine keeps it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public class Shader : Object
    {
        /// <summary>
        /// A name that matches no shader still gives a new Shader here, unlike Unity, which returns
        /// null.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public Shader shader;
        public Texture mainTexture;
        public Material(Shader shader) { this.shader = shader; }
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public Rendering.ShadowCastingMode shadowCastingMode;
        public bool receiveShadows = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];
        public bool useWorldSpace = true;
        public float startWidth, endWidth;
        public Color startColor, endColor;
        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public string currentState { get; private set; }
        public void SetBool(string name, bool value) => bools[name] = value;
        public void Play(string stateName) => currentState = stateName;
    }

    [Serializable]
    public class AnimationCurve
    {
        public float constantValue = 1f;
        /// <summary>
        /// Time is ignored and the same value is always returned, unlike Unity, which evaluates the
        /// curve's keys.
        /// </summary>
        public float Evaluate(float time) => constantValue;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }
}
