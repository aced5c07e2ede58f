// Stand-in for the game engine's Instantiate (UnityEngine): clones a GameObject with its children and
// components field by field, pointing references inside the copied tree at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly StubAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneTree(go, parent, worldPositionStays, pos, rot);
            if (original is Component c)
            {
                var root = CloneTree(c.gameObject, parent, worldPositionStays, pos, rot);
                int index = c.gameObject.components.IndexOf(c);
                return root.components[index];
            }
            var copy = (Object)New(original.GetType());
            CopyFields(original, copy, new Dictionary<object, object>(), 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject original, Transform parent, bool worldPositionStays, Vector3? pos, Quaternion? rot)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var made = new List<GameObject>();
            var root = MakeObjects(original, map, made);
            root.name = original.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component src && !(src is Transform))
                    CopyFields(src, pair.Value, map, 0);
            if (parent != null) root.tr.SetParent(parent, false);
            if (pos.HasValue) { root.tr.position = pos.Value; root.tr.rotation = rot.Value; }
            else if (parent != null && worldPositionStays) { root.tr.position = original.tr.position; root.tr.rotation = original.tr.rotation; }
            foreach (var g in made) EngineLoop.Register(g);
            foreach (var g in made)
                if (g.activeInHierarchy)
                    foreach (var c in g.components.ToArray()) EngineLoop.Awaken(c);
            return root;
        }

        static GameObject MakeObjects(GameObject src, Dictionary<object, object> map, List<GameObject> made)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, selfActive = src.selfActive };
            made.Add(go);
            map[src] = go;
            if (src.tr is RectTransform srt)
            {
                var rt = new RectTransform { anchorMin = srt.anchorMin, anchorMax = srt.anchorMax, pivot = srt.pivot, sizeDelta = srt.sizeDelta };
                rt.go = go; go.components[0] = rt; go.tr = rt;
            }
            go.tr.localPosition = src.tr.localPosition; go.tr.localRotation = src.tr.localRotation; go.tr.localScale = src.tr.localScale;
            map[src.tr] = go.tr;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)New(c.GetType());
                nc.go = go;
                if (c is Behaviour b) ((Behaviour)nc).isEnabled = b.isEnabled;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in src.tr.children)
            {
                var cgo = MakeObjects(ch.gameObject, map, made);
                cgo.tr.parentTr = go.tr;
                go.tr.children.Add(cgo.tr);
            }
            return go;
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // The engine copies serialized fields: public ones and [SerializeField] ones, not [NonSerialized].
        // A stand-in's own state is copied whole, but for fields it marks [NonSerialized].
        static bool Copied(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.DeclaringType.Assembly == StubAssembly) return true;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serialized(f.FieldType);
        }

        // What the engine's serializer keeps: plain values, engine objects, [Serializable] classes, arrays and lists of them.
        internal static bool Serialized(Type t)
        {
            if (t.IsArray) return Serialized(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Assembly == StubAssembly) || IsSerializable(t);
        }

        internal static bool IsSerializable(Type t) =>
            !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (Copied(f)) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth, f.DeclaringType.Assembly == StubAssembly));
        }

        internal static object CopyValue(object v, Type declared, Dictionary<object, object> map, int depth, bool stub)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate _: return null;
                // A UnityEvent field comes out as a new, empty instance, so its persistent
                // listeners are not carried into the clone; this differs from Unity, whose
                // Instantiate copies a UnityEvent's serialized listeners along with the rest of
                // its serialized data.
                case Events.UnityEventBase _: return New(v.GetType());
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || depth > 8) return v;
            if (v is Array a)
            {
                var et = t.GetElementType();
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), et, map, depth + 1, stub), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, et, map, depth + 1, stub));
                return nl;
            }
            if (IsSerializable(t))
            {
                var n = New(t);
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return v;
        }
    }
}
