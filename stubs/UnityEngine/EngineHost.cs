// Stand-in for the Unity engine: the player loop that a host drives (scenes, messages, coroutines,
// invokes, destruction), plus time and the engine's static services.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the engine does between the frames: the host registers scene builders, loads one and calls
    /// <see cref="Step"/> once a frame.
    /// </summary>
    public static class EngineHost
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static int silent;
        static string pendingScene;

        public static string ActiveScene { get; private set; }
        public static bool QuitRequested { get; internal set; }
        /// <summary>Exceptions thrown by the game's messages, logged as the engine logs them.</summary>
        public static int ExceptionCount { get; private set; }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        internal static bool HasScene(string name) => scenes.ContainsKey(name);
        internal static void RequestScene(string name) => pendingScene = name;

        /// <summary>Creates a GameObject as an asset outside the scene (a prefab): no messages, no Find.</summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            var go = WithoutMessages(() => new GameObject(name, components));
            go.isAssetRoot = true;
            return go;
        }

        /// <summary>Runs one frame of the given unscaled length.</summary>
        public static void Step(float unscaledDeltaTime)
        {
            Time.Advance(unscaledDeltaTime);
            if (pendingScene != null) LoadPending();
            Physics2D.SyncTransforms();
            RunStarts();
            foreach (var b in Ready()) Call(b, "Update");
            foreach (var inv in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (inv.target && inv.target.isActiveAndEnabled) Call(inv.target, inv.method);
            }
            ResumeCoroutines(c => c.waitingOn == null);
            foreach (var b in Ready()) Call(b, "LateUpdate");
            foreach (var d in destroys.Where(d => d.due <= Time.time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            ResumeCoroutines(c => c.waitingOn is WaitForEndOfFrame);
            Input.InputState.EndFrame();
        }

        static List<MonoBehaviour> Ready() => behaviours.Where(b => b.startCalled && Live(b)).ToList();
        static bool Live(MonoBehaviour b) => !b.destroyed && b.isActiveAndEnabled && !b.gameObject.IsAsset;

        static void RunStarts()
        {
            List<MonoBehaviour> due;
            while ((due = behaviours.Where(b => !b.startCalled && b.awakeCalled && Live(b)).ToList()).Count > 0)
                foreach (var b in due)
                {
                    b.startCalled = true;
                    Call(b, "Start");
                }
        }

        static void LoadPending()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            destroys.Clear(); invokes.Clear(); coroutines.Clear();
            ActiveScene = name;
            WithoutMessages(() => { scenes[name](); return 0; });
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.isAssetRoot && o.activeSelf).ToList()) Activate(go);
        }

        internal static T WithoutMessages<T>(Func<T> f)
        {
            silent++;
            try { return f(); } finally { silent--; }
        }

        internal static void Register(GameObject go) => objects.Add(go);

        /// <summary>Awake and OnEnable for the behaviours under an object that has become active.</summary>
        internal static void Activate(GameObject go)
        {
            if (silent > 0 || go.IsAsset || go.destroyed) return;
            foreach (var t in go.transform.Subtree().ToList())
                foreach (var b in t.gameObject.Live<MonoBehaviour>().ToList())
                {
                    if (!b.gameObject.activeInHierarchy) continue;
                    if (!b.awakeCalled)
                    {
                        b.awakeCalled = true;
                        if (!behaviours.Contains(b)) behaviours.Add(b);
                        Call(b, "Awake");
                    }
                    if (b.isActiveAndEnabled && !b.enableCalled && !b.destroyed)
                    {
                        b.enableCalled = true;
                        Call(b, "OnEnable");
                    }
                }
        }

        /// <summary>OnDisable for the behaviours under an object about to go inactive; their coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (var t in go.transform.Subtree().ToList())
                foreach (var b in t.gameObject.Live<MonoBehaviour>())
                {
                    foreach (var c in coroutines.Where(c => c.owner == b)) c.done = true;
                    if (b.enableCalled)
                    {
                        b.enableCalled = false;
                        Call(b, "OnDisable");
                    }
                }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b.enabled) { if (b.gameObject.activeInHierarchy) Activate(b.gameObject); }
            else if (b.enableCalled)
            {
                b.enableCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float due)
        {
            if (silent > 0 || obj is ScriptableObject) DestroyNow(obj);
            else destroys.Add((obj, due));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                var all = go.transform.Subtree().Select(t => t.gameObject).ToList();
                foreach (var b in all.SelectMany(g => g.Live<MonoBehaviour>()).ToList()) Dispose(b);
                go.transform.parentValue?.children.RemoveRef(go.transform);
                go.transform.parentValue = null;
                foreach (var g in all)
                {
                    foreach (var c in g.components) { c.destroyed = true; Untrack(c); }
                    g.destroyed = true;
                    objects.RemoveRef(g);
                }
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b) Dispose(b);
                c.destroyed = true;
                c.gameObject.components.RemoveRef(c);
                Untrack(c);
            }
            else obj.destroyed = true;
        }

        static void Dispose(MonoBehaviour b)
        {
            foreach (var c in coroutines.Where(c => c.owner == b)) c.done = true;
            if (b.enableCalled) { b.enableCalled = false; Call(b, "OnDisable"); }
            if (b.awakeCalled) Call(b, "OnDestroy");
            b.destroyed = true;
            behaviours.RemoveRef(b);
        }

        static readonly Dictionary<Type, List<Component>> byType = new Dictionary<Type, List<Component>>();
        static int componentsVersion, byTypeVersion;
        internal static void Track(Component c) { components.Add(c); componentsVersion++; }
        internal static void Untrack(Component c) { components.RemoveRef(c); componentsVersion++; }

        internal static List<T> SceneComponents<T>(bool includeInactive)
        {
            if (byTypeVersion != componentsVersion) { byType.Clear(); byTypeVersion = componentsVersion; }
            if (!byType.TryGetValue(typeof(T), out var ofType))
                byType[typeof(T)] = ofType = components.Where(c => c is T).ToList();
            var found = new List<T>();
            foreach (var c in ofType)
                if (!c.destroyed && !c.gameObject.IsAsset && (includeInactive || c.gameObject.activeInHierarchy)) found.Add((T)(object)c);
            return found;
        }

        internal static IEnumerable<T> AllObjects<T>() => components.Where(c => !c.destroyed).OfType<T>().ToList();

        /// <summary>The scene's live game objects, for the host to find things by name.</summary>
        public static IEnumerable<GameObject> SceneObjects => objects.Where(o => !o.destroyed && !o.IsAsset).ToList();

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return methods[(type, name)] = m;
        }

        internal static bool Send(MonoBehaviour b, string name)
        {
            var m = Find(b.GetType(), name);
            if (m == null) return false;
            Invoke(b, m);
            return true;
        }

        static void Call(MonoBehaviour b, string name)
        {
            var m = Find(b.GetType(), name);
            if (m == null || b.destroyed) return;
            object result = Invoke(b, m);
            if (result is System.Collections.IEnumerator routine) b.StartCoroutine(routine);
        }

        static object Invoke(MonoBehaviour b, MethodInfo m)
        {
            try { return m.Invoke(b, null); }
            catch (TargetInvocationException e)
            {
                ExceptionCount++;
                Debug.LogError($"{e.InnerException.GetType().Name}: {e.InnerException.Message} in {b.GetType().Name}.{m.Name}\n{e.InnerException.StackTrace}");
                return null;
            }
        }

        internal static void AdvanceCoroutine(Coroutine c)
        {
            try
            {
                if (c.routine.MoveNext()) c.waitingOn = c.routine.Current;
                else c.done = true;
            }
            catch (Exception e)
            {
                c.done = true;
                ExceptionCount++;
                Debug.LogError($"{e.GetType().Name}: {e.Message} in a coroutine of {c.owner.GetType().Name}\n{e.StackTrace}");
            }
        }

        static void ResumeCoroutines(Func<Coroutine, bool> due)
        {
            foreach (var c in coroutines.Where(c => !c.done && due(c)).ToList())
                if (!c.done && c.owner) AdvanceCoroutine(c);
            coroutines.RemoveAll(c => c.done || !c.owner);
        }

        /// <summary>Removes this very item: a destroyed object equals every other destroyed one.</summary>
        internal static void RemoveRef<T>(this List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        /// <summary>Drops every object and registration, for a fresh start (tests).</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear(); components.Clear(); behaviours.Clear(); destroys.Clear(); coroutines.Clear(); invokes.Clear(); scenes.Clear();
            pendingScene = null; ActiveScene = null; QuitRequested = false; ExceptionCount = 0;
            Time.timeScale = 1f;
            Input.InputState.Reset();
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Resources
    {
        /// <summary>Every live object of the type, inactive ones and assets included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => EngineHost.AllObjects<T>().ToArray();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is swapped at the start of the next frame; an unregistered name is an error.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!EngineHost.HasScene(sceneName))
                throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
            EngineHost.RequestScene(sceneName);
        }
    }
}
