// Stand-in for the game engine's object model (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject and the blank asset types. Lifecycle and frames run in EngineLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int nextId;
        internal int instanceId = ++nextId;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get => objName; set => objName = value ?? ""; }
        public HideFlags hideFlags;
        public int GetInstanceID() => instanceId;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) EngineLoop.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, unlike Unity, which refuses with an error
        /// to destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) EngineLoop.DestroyNow(obj); }
        /// <summary>
        /// Empty body in this stub, unlike Unity, where the target's root object is kept alive when
        /// a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in EngineLoop.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool isPrefabAsset;
        internal Transform tr;

        /// <summary>
        /// A plain field in this stub takes any string, unlike Unity, whose tag setter throws when
        /// the tag is not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is stored in this stub, unlike Unity, which accepts only layers 0 to 31 and logs
        /// an error otherwise.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            if (register) EngineLoop.Register(this);
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => !destroyed && selfActive && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);
        internal bool InPrefab => tr.root.gameObject.isPrefabAsset;

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            bool was = activeInHierarchy;
            selfActive = value;
            bool now = activeInHierarchy;
            if (was != now) EngineLoop.ActiveChanged(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) ReplaceTransform(new RectTransform());
                return tr;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (activeInHierarchy && !InPrefab) EngineLoop.Awaken(c);
            return c;
        }

        void ReplaceTransform(Transform n)
        {
            var old = tr;
            n.go = this;
            n.localPosition = old.localPosition; n.localRotation = old.localRotation; n.localScale = old.localScale;
            n.children.AddRange(old.children);
            foreach (var ch in n.children) ch.parentTr = n;
            n.parentTr = old.parentTr;
            if (old.parentTr != null) old.parentTr.children[old.parentTr.children.IndexOf(old)] = n;
            components[components.IndexOf(old)] = n;
            tr = n;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => tr.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => tr.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => tr.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => tr.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => tr.GetComponentsInChildren(t, includeInactive);

        /// <summary>
        /// options is ignored here, unlike Unity, which logs an error under RequireReceiver when no
        /// component has the method.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) EngineLoop.Message(mb, methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var go in EngineLoop.LiveObjects())
                    if (go.tr.parent == null && go.name == parts[0] && go.activeInHierarchy)
                    {
                        var t = go.tr.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return EngineLoop.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        /// <summary>
        /// A plain string compare in this stub, unlike Unity, which throws when the tag is not
        /// defined in the project.
        /// </summary>
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type t, bool includeInactive)
        {
            foreach (var c in Walk(transform, includeInactive)) if (t.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Walk(transform, includeInactive).OfType<T>().ToArray();
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => Walk(transform, includeInactive).Where(t.IsInstanceOfType).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent<T>();
                    if (c != null && !(c is Object o && o.destroyed)) return c;
                }
            return default(T);
        }

        static IEnumerable<Component> Walk(Transform t, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy && !t.gameObject.InPrefab) yield break;
            foreach (var c in t.gameObject.components.ToArray()) if (!c.destroyed) yield return c;
            foreach (var ch in t.children.ToArray())
                foreach (var c in Walk(ch, includeInactive)) yield return c;
        }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (go != null && go.activeInHierarchy && !go.InPrefab && this is MonoBehaviour mb && mb.awoken)
                    EngineLoop.Message(mb, value ? "OnEnable" : "OnDisable", null);
            }
        }
        public bool isActiveAndEnabled => enabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineLoop.FindMethod(GetType(), methodName);
            var r = m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
            return r == null ? null : StartCoroutine(r);
        }
        public void StopCoroutine(string methodName) => EngineLoop.StopCoroutine(this, null, null, methodName);
        public void StopAllCoroutines() => EngineLoop.StopCoroutine(this, null, null, null, true);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            EngineLoop.Message(so, "Awake", null);
            EngineLoop.Message(so, "OnEnable", null);
            return so;
        }
    }

    // Art and other engine assets: blank objects that hold what is set on them.
    public class Texture : Object
    {
        public int width { get; set; } = 1;
        public int height { get; set; } = 1;
    }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; } = new Texture2D();
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(texture.width, texture.height, 0) / pixelsPerUnit);
        public float pixelsPerUnit { get; internal set; } = 100f;
    }
    public class AudioClip : Object
    {
        public float length { get; internal set; }
        /// <summary>
        /// Always returns true without freeing anything in this stub, unlike Unity, which unloads
        /// the clip's sample data and reports whether that worked.
        /// </summary>
        public bool UnloadAudioData() => true;
    }
    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        public string text { get; internal set; } = "";
        public byte[] bytes { get; internal set; } = new byte[0];
        public override string ToString() => text;
    }
}
