/*
 * Lets any IGameEvent implementer subscribe, emit and unsubscribe by calling these extensions on
 * itself, each forwarding to the matching static GameEvent method with the object as observer or
 * sender. GameEventObserver is a record pairing an observer with its callbacks and event class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EltaDex.Utils {
	public static class GameEventExtensionMethods {
		#region Observer and Sender can be a function
		public static void On<T>(this IGameEvent observer, string type, Callback<T> callback) where T : GameEvent, new () {
			GameEvent.On<T>(observer, type, callback);
		}
        
		/// <summary>
		/// Subscribes the same callback once per listed type; an empty array subscribes nothing.
		/// </summary>
		public static void On<T>(this IGameEvent observer, string[] typesList, Callback<T> callback)
            where T : GameEvent, new()
        {
			
			for (int i = 0; i < typesList.Length; i++)
			{
				GameEvent.On<T>(observer, typesList[i], callback);
            }
        }

		public static void Once<T>(this IGameEvent observer, string type, Callback<T> callback) where T : GameEvent, new() {
			GameEvent.Once<T>(observer, type, callback);
		}

		/// <summary>
		/// Passes the extended object as the sender.
		/// </summary>
		public static void Emit<T> (this IGameEvent sender, T e) where T: GameEvent {
			GameEvent.Emit<T>(sender, e);
		}

        public static void UnsubscribeAll(this IGameEvent observer) {
            GameEvent.UnsubscribeAll(observer);
        }

		public static void Unsubscribe(this IGameEvent observer, string type) {
			GameEvent.Unsubscribe(observer, type);
		}
		#endregion
	}

	/// <summary>
	/// Encapsulates the observer instance with its callback
	/// also includes the event type the observer is monitoring.
	/// Defines a list for multiple callbacks.
	/// </summary>
	public class GameEventObserver {
        public object observer;
        public List<System.Delegate> callbacks;
        public System.Type eType;
    }
}
