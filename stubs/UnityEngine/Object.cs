// Stand-in for the Unity engine: the object model (objects, game objects, components, transforms,
// behaviours) with the engine's null semantics for destroyed objects and its Instantiate cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        internal static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => $"{name} ({GetType().Name})";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float delay)
        {
            if (IsNull(obj)) return;
            EngineHost.ScheduleDestroy(obj, Time.time + delay);
        }

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            Cloner.Clone(original, parent, worldPositionStays, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Cloner.Clone(original, null, false, position, rotation, true);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Cloner.Clone(original, parent, false, position, rotation, true);

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object =>
            FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);
        /// <summary>
        /// The sort mode is ignored here, so InstanceID gives no ordering, while Unity sorts the
        /// result by instance ID in that mode.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sortMode) where T : Object =>
            EngineHost.SceneComponents<T>(inactive == FindObjectsInactive.Include).ToArray();
        public static T FindFirstObjectByType<T>() where T : Object => EngineHost.SceneComponents<T>(false).FirstOrDefault();
        public static T FindAnyObjectByType<T>() where T : Object => FindFirstObjectByType<T>();
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// No Awake or OnEnable message is sent here, unlike Unity's CreateInstance, and the type
        /// needs a public parameterless constructor.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAssetRoot;
        private bool activeSelfValue = true;

        public Transform transform { get; private set; }
        /// <summary>
        /// Any value is accepted here, while Unity only allows layers 0 to 31 and reports an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string can be assigned here, while Unity throws when the tag is not defined in the
        /// project. CompareTag likewise just compares strings.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            transform = rect ? new RectTransform() : new Transform();
            transform.owner = this;
            this.components.Add(transform);
            EngineHost.Track(transform);
            EngineHost.Register(this);
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>An asset (a prefab made by the host) sits outside the scene: no messages, no Find.</summary>
        internal bool IsAsset => transform.root.gameObject.isAssetRoot;
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            if (!value && was) EngineHost.Deactivate(this);
            activeSelfValue = value;
            if (value && activeInHierarchy) EngineHost.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform existing) return existing;
                var rt = new RectTransform();
                transform.MoveTo(rt);
                components[components.IndexOf(transform)] = rt;
                EngineHost.Untrack(transform);
                EngineHost.Track(rt);
                transform = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            EngineHost.Track(c);
            if (activeInHierarchy) EngineHost.Activate(this);
            return c;
        }

        internal IEnumerable<T> Live<T>() => components.Where(c => !c.destroyed).OfType<T>();
        public T GetComponent<T>() => Live<T>().FirstOrDefault();
        public T[] GetComponents<T>() => Live<T>().ToArray();
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.Subtree().Where(t => includeInactive || t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.Live<T>()).ToArray();
        /// <summary>
        /// Inactive ancestors are searched here too, while Unity's overload without includeInactive
        /// only returns components on active game objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var b in Live<MonoBehaviour>().ToList()) received |= EngineHost.Send(b, methodName);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }
        public bool CompareTag(string t) => owner.CompareTag(t);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => owner.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) => owner.SendMessage(methodName, options);
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentValue; set => SetParent(value, true); }
        public Transform root => parentValue == null ? this : parentValue.root;
        public int childCount => children.Count;
        public bool IsChildOf(Transform ancestor) => this == ancestor || parentValue != null && parentValue.IsChildOf(ancestor);
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        /// <summary>
        /// A root transform is left in place here, while Unity moves a root object to the front of
        /// the scene's root list.
        /// </summary>
        public void SetAsFirstSibling() { if (parentValue != null) { parentValue.children.RemoveRef(this); parentValue.children.Insert(0, this); } }

        internal IEnumerable<Transform> Subtree()
        {
            yield return this;
            foreach (var c in children.ToList())
                foreach (var t in c.Subtree()) yield return t;
        }

        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
            set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }
        public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 TransformPoint(Vector3 p)
        {
            var inParent = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentValue == null ? inParent : parentValue.TransformPoint(inParent);
        }
        public Vector3 InverseTransformPoint(Vector3 world)
        {
            var inParent = parentValue == null ? world : parentValue.InverseTransformPoint(world);
            var v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        /// <summary>
        /// No check stops a transform from being parented to itself or to one of its descendants,
        /// which Unity refuses with an error.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 p = position; Quaternion r = rotation; Vector3 s = lossyScale;
            parentValue?.children.RemoveRef(this);
            parentValue = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = p; rotation = r;
                var ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive && !nowActive) EngineHost.Deactivate(gameObject);
            if (!wasActive && nowActive) EngineHost.Activate(gameObject);
        }

        /// <summary>Hands this transform's place in the hierarchy to a replacement (a RectTransform).</summary>
        internal void MoveTo(Transform other)
        {
            other.owner = owner;
            other.localPosition = localPosition; other.localRotation = localRotation; other.localScale = localScale;
            other.parentValue = parentValue;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(this)] = other;
            foreach (var c in children) { c.parentValue = other; other.children.Add(c); }
            children.Clear();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>With the anchors together at the parent's centre, this is the local position.</summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (this is MonoBehaviour mb) EngineHost.EnabledChanged(mb);
            }
        }
        public bool isActiveAndEnabled => enabledValue && owner != null && owner.activeInHierarchy;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waitingOn;
        internal bool done;
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakeCalled, enableCalled, startCalled;

        /// <summary>
        /// The object's active state is not checked here, while Unity refuses with an error to
        /// start a coroutine on an inactive game object.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = this };
            EngineHost.AdvanceCoroutine(c);
            if (!c.done) EngineHost.coroutines.Add(c);
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, Time.time + time));
    }

    internal static class Cloner
    {
        internal static T Clone<T>(T original, Transform parent, bool worldStays, Vector3 pos, Quaternion rot, bool place = false) where T : Object
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return (T)(Object)copy;
            }
            var go = original is Component comp ? comp.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            var clone = EngineHost.WithoutMessages(() => CloneTree(go, map));
            foreach (var pair in map) if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map);
            clone.name = go.name + "(Clone)";
            EngineHost.WithoutMessages(() =>
            {
                if (parent != null) clone.transform.SetParent(parent, worldStays);
                if (place) { clone.transform.position = pos; clone.transform.rotation = rot; }
                return clone;
            });
            if (clone.activeInHierarchy) EngineHost.Activate(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            map[src] = dst;
            dst.layer = src.layer; dst.tag = src.tag;
            dst.SetActive(src.activeSelf);
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            if (src.transform is RectTransform sr && dst.transform is RectTransform dr)
            {
                dr.sizeDelta = sr.sizeDelta; dr.pivot = sr.pivot;
            }
            foreach (var c in src.components.Where(c => !c.destroyed && !(c is Transform)))
                map[c] = dst.AddComponent(c.GetType());
            foreach (Transform child in src.transform)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(dst.transform, false);
            }
            return dst;
        }

        /// <summary>
        /// The fields the engine would serialize: public or [SerializeField], not static or
        /// [NonSerialized], of a serializable type; for the stand-in's own components, their state.
        /// </summary>
        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(MonoBehaviour)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    bool wanted = f.IsPublic || f.GetCustomAttribute<SerializeField>() != null || f.DeclaringType.Assembly == typeof(Object).Assembly;
                    if (wanted && Serializable(f.FieldType)) yield return f;
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            // Nested arrays and lists count as serializable here, while Unity's serializer skips a
            // field whose element type is itself an array or list.
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                // A null field stays null in the clone, while Unity's serializer fills a null
                // field of a serializable plain class with a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when v.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in list) copy.Add(CopyValue(e, map));
                    return copy;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            var dst = t.IsValueType ? v : Activator.CreateInstance(t, true);
            if (v is Events.UnityEventBase ev) { ((Events.UnityEventBase)dst).CopyFrom(ev); return dst; }
            CopyFields(v, dst, map);
            return dst;
        }
    }
}
