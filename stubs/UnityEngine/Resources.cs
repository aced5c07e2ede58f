// Stand-in for the game engine's Resources (UnityEngine). Under Application.dataPath/Resources:
// a data asset (ScriptableObject) is a JSON file read into the class's serialized fields; a text asset is a
// plain file; a prefab is an engine asset and is not written: the answer is a blank placeholder, a GameObject
// named after the path's last part carrying the project's component of that name ("Prefabs/Views/X" carries
// XView), whose unset serialized engine-object fields hold blank objects of their type. An optional
// "<path>.prefab.json" (or "_folder.prefab.json" for every prefab of its folder) lists further components,
// children, tags, layers and field values for a placeholder (a field described as null stays null). An
// untyped load of "<path>.json" reads the data asset whose class its "$type" names. Art is a blank object;
// another engine asset is one too, with the fields a "<path>.json" beside it gives (a mixer's group paths).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        // Fields a description sets to null on purpose: they stay null, as an unassigned reference does.
        static readonly HashSet<(object, string)> describedNull = new HashSet<(object, string)>();
        static readonly string[] TextExtensions = { ".txt", ".json", ".lua", ".bytes", ".csv", ".xml", ".html", "" };
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static string Root => Path.Combine(Application.dataPath, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var key = (path, type);
            if (cache.TryGetValue(key, out var hit) && hit != null) return hit;
            return cache[key] = Make(path, type);
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".prefab.json"))
                .Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/'), type))
                .Where(o => o != null && type.IsInstanceOfType(o)).ToArray();
        }

        /// <summary>
        /// Nothing is freed here and the cache keeps every loaded object, unlike Unity, which
        /// unloads assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        static string FindFile(string path, params string[] exts) =>
            exts.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);

        static Object Make(string path, Type type)
        {
            string last = path.Split('/').Last();
            if (type == typeof(TextAsset) || (type == typeof(Object) && FindFile(path, ".txt", ".lua", ".bytes") != null))
            {
                var f = FindFile(path, TextExtensions);
                return f == null ? null : new TextAsset(File.ReadAllText(f)) { name = last };
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) || (type == typeof(Object) && FindFile(path, ".json") != null))
            {
                var f = FindFile(path, ".json");
                if (f == null) return null;
                var doc = JsonDocument.Parse(File.ReadAllText(f)).RootElement;
                var t = doc.TryGetProperty("$type", out var tn) ? EngineLoop.FindType(tn.GetString()) : type;
                var so = ScriptableObject.CreateInstance(t);
                so.name = last;
                Fill(so, doc);
                return so;
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // A placeholder is built even when nothing lies at the path, so a missing prefab
                // never loads as null here; Unity's Load returns null for a missing asset.
                var go = Placeholder(path, last);
                if (type == typeof(Object) || type == typeof(GameObject)) return go;
                return go.GetComponent(type);
            }
            // Likewise, a blank of any other type is returned whether or not a file exists at the
            // path, where Unity would return null.
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = last;
            var d = FindFile(path, ".json");
            if (d != null) Fill(blank, JsonDocument.Parse(File.ReadAllText(d)).RootElement);
            return blank;
        }

        // ---- prefab placeholders ----
        static GameObject Placeholder(string path, string last)
        {
            var go = new GameObject(last, false) { isPrefabAsset = true };
            var own = GameTypes().FirstOrDefault(t => t.Name == last + "View") ?? GameTypes().FirstOrDefault(t => t.Name == last);
            if (own != null) go.AddComponent(own);
            var dir = path.Contains("/") ? path.Substring(0, path.LastIndexOf('/') + 1) : "";
            var f = FindFile(path, ".prefab.json") ?? FindFile(dir + "_folder", ".prefab.json");
            if (f != null) Describe(go, JsonDocument.Parse(File.ReadAllText(f)).RootElement);
            foreach (var c in go.GetComponentsInChildren<Component>(true)) FillBlanks(c, 0);
            return go;
        }

        // {"tag": "T", "layer": "L", "components": {"Type": {"field": value}}, "children": {"name": {...}}}
        static void Describe(GameObject go, JsonElement e)
        {
            if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("layer", out var layer)) go.layer = LayerMask.NameToLayer(layer.GetString());
            if (e.TryGetProperty("components", out var comps))
                foreach (var p in comps.EnumerateObject())
                {
                    var t = EngineLoop.FindType(p.Name);
                    var c = go.GetComponent(t) ?? go.AddComponent(t);
                    Fill(c, p.Value);
                }
            if (e.TryGetProperty("children", out var kids))
                foreach (var p in kids.EnumerateObject())
                {
                    var ch = new GameObject(p.Name, false);
                    ch.tr.SetParent(go.tr, false);
                    Describe(ch, p.Value);
                }
        }

        static IEnumerable<Type> gameTypes;
        static IEnumerable<Type> GameTypes() => gameTypes ?? (gameTypes = AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.GetName().Name == "Game").SelectMany(EngineLoop.SafeTypes)
            .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType).ToArray());

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
                    if (!f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Cloner.Serialized(f.FieldType))
                        yield return f;
        }

        // Unset engine-object fields get blank objects of their type; arrays, lists, strings and
        // [Serializable] classes are never null, as after the engine's own serialization.
        static void FillBlanks(object c, int depth)
        {
            if (c is Transform || c.GetType().Assembly != typeof(Object).Assembly && depth > 3) return;
            foreach (var f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null && !(f.GetValue(c) is Object o && o == null) || describedNull.Contains((c, f.Name))) continue;
                var ft = f.FieldType;
                if (c is Component owner && typeof(Object).IsAssignableFrom(ft))
                {
                    if (ft.IsAbstract && ft != typeof(Transform)) continue;
                    if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
                    {
                        // A described child of the field's name stands for it; else a blank child is made.
                        var ch = owner.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == f.Name && t != owner.transform)?.gameObject;
                        if (ch == null)
                        {
                            ch = new GameObject(f.Name, false);
                            ch.tr.SetParent(owner.transform, false);
                        }
                        Object v = ft == typeof(GameObject) ? (Object)ch : ft == typeof(Transform) ? ch.tr : (Object)(ch.GetComponent(ft) ?? ch.AddComponent(ft));
                        f.SetValue(c, v);
                        if (v is Component vc && !(vc is Transform)) FillBlanks(vc, depth + 1);
                    }
                    else if (typeof(ScriptableObject).IsAssignableFrom(ft)) f.SetValue(c, ScriptableObject.CreateInstance(ft));
                    else { var blank = (Object)Activator.CreateInstance(ft, true); blank.name = f.Name; f.SetValue(c, blank); }
                }
                else if (!typeof(Object).IsAssignableFrom(ft)) f.SetValue(c, Empty(ft));
            }
        }

        static object Empty(Type ft)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (Cloner.IsSerializable(ft) && !ft.IsValueType && !ft.IsAbstract) return Activator.CreateInstance(ft, true);
            return null;
        }

        // ---- JSON into serialized fields ----
        internal static void Fill(object target, JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var p in e.EnumerateObject())
            {
                if (p.Name == "$type") continue;
                FieldInfo f = null;
                for (var t = target.GetType(); t != null && f == null; t = t.BaseType)
                    f = t.GetField(p.Name, All | BindingFlags.DeclaredOnly);
                if (f != null) f.SetValue(target, Convert(p.Value, f.FieldType));
                if (f != null && p.Value.ValueKind == JsonValueKind.Null) describedNull.Add((target, f.Name));
                else target.GetType().GetProperty(p.Name, All)?.SetValue(target, Convert(p.Value, target.GetType().GetProperty(p.Name, All).PropertyType));
            }
            if (!(target is Component)) foreach (var f in SerializedFields(target.GetType()))
                    if (f.GetValue(target) == null && !typeof(Object).IsAssignableFrom(f.FieldType)) f.SetValue(target, Empty(f.FieldType));
        }

        static object Convert(JsonElement v, Type t)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt32());
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t);
            var fromInt = t.GetMethod("op_Implicit", new[] { typeof(int) });
            if (v.ValueKind == JsonValueKind.Number && fromInt != null && fromInt.ReturnType == t) return fromInt.Invoke(null, new object[] { v.GetInt32() });
            if (typeof(Object).IsAssignableFrom(t))
                return v.ValueKind == JsonValueKind.String ? Load(v.GetString(), t) : null;
            if (t.IsArray)
            {
                var items = v.EnumerateArray().Select(x => Convert(x, t.GetElementType())).ToArray();
                var a = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in v.EnumerateArray()) l.Add(Convert(x, t.GetGenericArguments()[0]));
                return l;
            }
            object o = Activator.CreateInstance(t, true);
            Fill(o, v);
            return o;
        }
    }
}
