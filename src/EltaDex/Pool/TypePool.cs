/*
 * Keeps one stack of reusable instances per type, created lazily on the first Get of that type.
 * Recycle only accepts types that Get has already seen, resetting each item before pushing it;
 * Clear drops a type's stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace EltaDex.Pool {
	public class TypePool {
		private static TypePool instance;
		private Dictionary<Type, Stack> pool = new Dictionary<Type, Stack>();

		public static T Get<T> () where T : ITypePool, new () 
		{
			Type type = typeof(T);

			if (instance == null) {
				instance = new TypePool();
			}

			if (instance.pool == null || !instance.pool.ContainsKey(type))
			{
				instance.pool[type] = new Stack ();
				return new T();
			}

			// Falls back to a new instance when the stack is empty.
			return (instance.pool[type].Count == 0) ? new T() : (T)instance.pool[type].Pop();
		}

		public static void Recycle<T> (T item) where T : ITypePool {
			if (instance == null)
				return;

			Type type = typeof(T);
			if (!instance.pool.ContainsKey(type))
				return;

			item.Reset();
			instance.pool[type].Push(item);
		}

		public static void Clear<T>() where T : ITypePool {
			if (instance == null)
				return;

			Type type = typeof(T);
			
			if (!instance.pool.ContainsKey(type))
				return;
			
			instance.pool.Remove(type);
		}
	}



}
