// Stand-in for LuaFramework's LuaReader: copies a MoonSharp table into an object by member name.
// Classes are read through their public settable properties (the game keeps its script-set data
// in properties and reads its fields, e.g. Reward.Gifts, by hand); structs such as Vector3
// through their public fields. Missing keys leave the defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MoonSharp.Interpreter;

namespace LuaFramework
{
    public static class LuaReader
    {
        public static T Read<T>(DynValue value) => Convert(value, typeof(T), out object result) ? (T)result : default(T);

        public static void ReadClassData<T>(T obj, Table table) => Fill(obj, table);

        static void Fill(object obj, Table table)
        {
            // Base classes first, so an id is set before members whose setters use it.
            var chain = new List<Type>();
            for (var t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            foreach (var type in chain)
            {
                if (type.IsValueType)
                {
                    foreach (var f in type.GetFields(flags).Where(f => !f.IsInitOnly))
                        if (Convert(table.Get(f.Name), f.FieldType, out object v)) f.SetValue(obj, v);
                    continue;
                }
                foreach (var p in type.GetProperties(flags))
                    if (p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && Convert(table.Get(p.Name), p.PropertyType, out object v))
                        p.SetValue(obj, v);
            }
        }

        static bool Convert(DynValue v, Type t, out object result)
        {
            result = null;
            if (v == null || v.IsNil()) return false;
            if (t == typeof(DynValue)) { result = v; return true; }
            if (t == typeof(object)) { result = v.ToObject(); return true; }
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t == typeof(string)) { result = v.CastToString(); return result != null; }
            if (t == typeof(bool)) { result = v.CastToBool(); return true; }
            if (t.IsEnum)
            {
                if (v.Type == DataType.String) result = Enum.Parse(t, v.String, true);
                else if (v.Type == DataType.Number) result = Enum.ToObject(t, (long)v.Number);
                return result != null;
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                double? n = v.CastToNumber();
                if (n == null) return false;
                double d = t == typeof(float) || t == typeof(double) || t == typeof(decimal) ? n.Value : Math.Truncate(n.Value);
                result = System.Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
                return true;
            }
            if (v.Type != DataType.Table) return false;
            if (t == typeof(Table)) { result = v.Table; return true; }

            if (t.IsArray)
            {
                var items = Elements(v.Table, t.GetElementType());
                var array = Array.CreateInstance(t.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                result = array;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in Elements(v.Table, t.GetGenericArguments()[0])) list.Add(item);
                result = list;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var args = t.GetGenericArguments();
                var dict = (IDictionary)Activator.CreateInstance(t);
                foreach (var pair in v.Table.Pairs)
                    if (Convert(pair.Key, args[0], out object key) && Convert(pair.Value, args[1], out object value)) dict[key] = value;
                result = dict;
                return true;
            }
            // A nested table becomes a new instance of a plain class or struct.
            if (t.IsAbstract || typeof(UnityEngine.Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (!t.IsValueType && t.GetConstructor(Type.EmptyTypes) == null) return false;
            result = Activator.CreateInstance(t);
            Fill(result, v.Table);
            return true;
        }

        static List<object> Elements(Table table, Type elementType)
        {
            var items = new List<object>();
            foreach (var pair in table.Pairs)
                if (Convert(pair.Value, elementType, out object item)) items.Add(item);
            return items;
        }
    }
}
