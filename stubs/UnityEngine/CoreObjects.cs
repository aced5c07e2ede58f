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
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) EngineLoop.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, true, position, rotation);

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

        public string tag = "Untagged";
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
        public bool CompareTag(string t) => tag == t;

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
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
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
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        public T GetComponentInChildren<T>() => tr.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => tr.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type t) => tr.GetComponentInChildren(t);
        public T[] GetComponentsInChildren<T>() => tr.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => tr.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => tr.GetComponentsInChildren(includeInactive, result);
        public T GetComponentInParent<T>() => tr.GetComponentInParent<T>();
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => tr.GetComponentsInChildren(t, includeInactive);

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) EngineLoop.Message(mb, methodName, value);
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            SendMessage(methodName, value, options);
            foreach (var ch in tr.children.ToArray()) ch.gameObject.BroadcastMessage(methodName, value, options);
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
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => EngineLoop.LiveObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineLoop.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public Component GetComponent(string type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type t) => GetComponentInChildren(t, false);
        public Component GetComponentInChildren(Type t, bool includeInactive)
        {
            foreach (var c in Walk(transform, includeInactive)) if (t.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Walk(transform, includeInactive).OfType<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> result) => GetComponentsInChildren(false, result);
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
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        static IEnumerable<Component> Walk(Transform t, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy && !t.gameObject.InPrefab) yield break;
            foreach (var c in t.gameObject.components.ToArray()) if (!c.destroyed) yield return c;
            foreach (var ch in t.children.ToArray())
                foreach (var c in Walk(ch, includeInactive)) yield return c;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(methodName, value, options);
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
        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineLoop.FindMethod(GetType(), methodName);
            var r = m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
            return r == null ? null : StartCoroutine(r);
        }
        public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutine(this, routine, null, null);
        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutine(this, null, routine, null);
        public void StopCoroutine(string methodName) => EngineLoop.StopCoroutine(this, null, null, methodName);
        public void StopAllCoroutines() => EngineLoop.StopCoroutine(this, null, null, null, true);

        public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineLoop.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => EngineLoop.CancelInvoke(this, methodName);
        public bool IsInvoking() => EngineLoop.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => EngineLoop.IsInvoking(this, methodName);
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(string className) => CreateInstance(EngineLoop.FindType(className));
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
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public void SetPixel(int x, int y, Color c) { }
        public void Apply() { }
        public bool LoadImage(byte[] data) => data != null && data.Length > 0;
        public byte[] EncodeToPNG() => Convert.FromBase64String(Application.BlankPng);
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; } = new Texture2D();
        public Rect rect => new Rect(0, 0, texture.width, texture.height);
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(texture.width, texture.height, 0) / pixelsPerUnit);
        public float pixelsPerUnit { get; internal set; } = 100f;
        public Vector2 pivot { get; internal set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }
    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material() { }
        public Material(Material source) { if (source != null) foreach (var kv in source.props) props[kv.Key] = kv.Value; shader = source?.shader; }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => props.TryGetValue("_MainTex", out var t) ? (Texture)t : null; set => props["_MainTex"] = value; }
        public void SetColor(string n, Color c) => props[n] = c;
        public Color GetColor(string n) => props.TryGetValue(n, out var c) ? (Color)c : Color.white;
        public void SetFloat(string n, float f) => props[n] = f;
        public float GetFloat(string n) => props.TryGetValue(n, out var f) ? (float)f : 0f;
        public void SetTexture(string n, Texture t) => props[n] = t;
        public bool HasProperty(string n) => props.ContainsKey(n);
    }
    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => name.GetHashCode();
    }
    public class Font : Object { }
    public class Mesh : Object { }
    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get; internal set; }
        public int frequency { get; internal set; } = 44100;
        public bool UnloadAudioData() => true;
        public bool LoadAudioData() => true;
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
