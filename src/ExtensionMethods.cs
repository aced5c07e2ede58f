using System;
using System.Collections.Generic;
using UnityEngine;
using EltaDex.Utils;
using EltaDex.Misc;
using EltaDex.Pool;
using DashLegends;

/// <summary>
/// Shortcuts the game calls on engine, system and own types.
/// </summary>
public static class ExtensionMethods
{
	/// <summary>
	/// Sprite sort orders of one object sit within a band of this size; the object's depth picks
	/// the band, so its sprites keep their order among themselves.
	/// </summary>
	const int SORT_ORDER_BAND = 100;

	/// <summary>
	/// Translates the string used as a term id.
	/// </summary>
	public static string T(this string termID)
	{
		return L.T(termID);
	}

	public static string UppercaseFirst(this string s)
	{
		return Helpers.UppercaseFirst(s);
	}

	public static string Message(this ErrorCode code)
	{
		return ErrorMap.Message(code);
	}

	/// <summary>
	/// Destroys every child object; as with Destroy, they go at the end of the frame.
	/// </summary>
	public static void DestroyChildren(this Transform target)
	{
		for (int i = target.childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(target.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Hands every child back to the AssetPool. Children are collected first, because recycling
	/// can move a child to the pool container.
	/// </summary>
	public static void RecycleChildren(this Transform target)
	{
		List<GameObject> children = new List<GameObject>();
		for (int i = 0; i < target.childCount; i++)
		{
			children.Add(target.GetChild(i).gameObject);
		}
		for (int i = 0; i < children.Count; i++)
		{
			AssetPool.Recycle(children[i]);
		}
	}

	public static bool GetActive(this GameObject target)
	{
		return target.activeSelf;
	}

	/// <summary>
	/// Moves every sprite under the object, inactive ones too, to the band of the given depth,
	/// keeping each sprite's place within its band.
	/// </summary>
	public static void UpdateSpriteSortOrder(this GameObject target, int depth)
	{
		SpriteRenderer[] sprites = target.GetComponentsInChildren<SpriteRenderer>(true);
		for (int i = 0; i < sprites.Length; i++)
		{
			int order = ((sprites[i].sortingOrder % SORT_ORDER_BAND) + SORT_ORDER_BAND) % SORT_ORDER_BAND;
			sprites[i].sortingOrder = depth * SORT_ORDER_BAND + order;
		}
	}

	/// <summary>
	/// Puts every sprite under the object, inactive ones too, on the named sorting layer.
	/// </summary>
	public static void UpdateSpriteLayer(this GameObject target, string layerName)
	{
		SpriteRenderer[] sprites = target.GetComponentsInChildren<SpriteRenderer>(true);
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].sortingLayerName = layerName;
		}
	}

	/// <summary>
	/// The Character on the view's object, or null if it has none.
	/// </summary>
	public static Character CharacterController(this PhotonView view)
	{
		return view.GetComponent<Character>();
	}

	/// <summary>
	/// Time left as hours:minutes:seconds, whole days counted into the hours ("47:59:59").
	/// </summary>
	public static string ExpiringString(this TimeSpan time)
	{
		return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
	}

	public static bool IsSameOrSubclassOf(this Type type, Type baseType)
	{
		return type == baseType || type.IsSubclassOf(baseType);
	}

	/// <summary>
	/// Shuffles the list in place; the same seed always gives the same order.
	/// </summary>
	public static void ShuffleWithSeed<T>(this List<T> list, int seed)
	{
		System.Random random = new System.Random(seed);
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = random.Next(i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}

	/// <summary>
	/// Subscribes to skill events with a callback whose event type is not written out.
	/// </summary>
	public static void On(this IGameEvent observer, string type, Callback<SkillEvent> callback)
	{
		GameEvent.On<SkillEvent>(observer, type, callback);
	}

	public static void On(this IGameEvent observer, string[] typesList, Callback<SkillEvent> callback)
	{
		GameEvent.On<SkillEvent>(observer, typesList, callback);
	}
}
