using System;
using System.Reflection;
using MoonSharp.Interpreter;
using UnityEngine;

/// <summary>
/// The one Lua script every definition source runs in. Each system registers the functions and
/// values its source calls, then compiles the source; all of them share the same globals.
/// </summary>
public static class LuaMap
{
	static Script script;

	/// <summary>
	/// Creates the script on the first call; later calls keep it, so what other systems
	/// registered stays.
	/// </summary>
	public static void Init()
	{
		if (script != null)
			return;

		script = new Script();
		script.Options.DebugPrint = s => Debug.Log("Lua: " + s);
	}

	/// <summary>
	/// Sets a global to a value; a delegate becomes a function the source can call.
	/// </summary>
	public static void Register(string name, object value)
	{
		script.Globals[name] = value;
	}

	public static void Register(string name, Action<DynValue> callback)
	{
		script.Globals[name] = callback;
	}

	public static void RegisterType<T>()
	{
		UserData.RegisterType<T>();
	}

	/// <summary>
	/// Each public static field of the type, constants too, becomes a global of the same name.
	/// </summary>
	public static void RegisterStaticMembers(Type type)
	{
		FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Static);
		for (int i = 0; i < fields.Length; i++)
		{
			script.Globals[fields[i].Name] = fields[i].GetValue(null);
		}
	}

	/// <summary>
	/// Runs the code and returns what it returns.
	/// </summary>
	public static DynValue Compile(string code)
	{
		return script.DoString(code);
	}

	public static DynValue Get(string name)
	{
		return script.Globals.Get(name);
	}

	/// <summary>
	/// The global as text, or an empty string when it is not set.
	/// </summary>
	public static string GetAsText(string name)
	{
		DynValue value = Get(name);
		return value.IsNil() ? string.Empty : value.CastToString();
	}
}
