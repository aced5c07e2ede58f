/*
 * A static publish/subscribe event bus keyed by event type strings. On gives each observer object
 * one GameEventObserver entry per type, which holds its callbacks and the event class it first
 * subscribed with. Emit keeps only the entries whose class equals the Emit type argument. It then
 * sets sender and observer on the one event object and calls each callback in order. Unsubscribe
 * and UnsubscribeAll remove entries by observer reference, and an optional logger is told about
 * each On and Emit.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace EltaDex.Utils
{
    [Serializable]
	public class GameEvent
	{
		/// <summary>
		/// Selects the observer list in Emit; an event whose type is null is logged as an error and
		/// not delivered.
		/// </summary>
		public string type;

		// the sender object
		[NonSerialized]
		public object sender;
	    [NonSerialized]
	    public object observer;

	    /// <summary>
	    /// Maps each type string to one entry per observer object and is shared by all callers.
	    /// </summary>
	    static Dictionary<string, List<GameEventObserver>> observers = new Dictionary<string, List<GameEventObserver>>(); 
		public static Dictionary<string, List<GameEventObserver>> Observers
		{
			get { return GameEvent.observers; }
		}

		public static IGameEventLog eventLogger = null;

        /// <summary>
        /// Reads a public field by name through reflection on the runtime type; a missing field
        /// gives default(T), and a field of another type makes the cast throw.
        /// </summary>
        public T Param<T>(string id)
        {
            var t = GetType();
            FieldInfo info = t.GetField(id);
            if (info == null) return default(T);
            T param =(T)info.GetValue(this);
            return param;
        }
		
		public static void On<T>(object observer, string[] typesList, Callback<T> callback) 
			where T : GameEvent, new()
		{
			for (int i = 0; i < typesList.Length; i++)
			{
				On(observer, typesList[i], callback);
			}
		}

        public static void On<T>(object observer, string type, Callback<T> callback) 
			where T : GameEvent
		{
			if (eventLogger != null)
			{
				eventLogger.Log_On(observer,type);
			}

			// The list for a type is created on its first subscription.
			if (!observers.ContainsKey(type)) observers[type] = new List<GameEventObserver>();

		    GameEventObserver O = null;
		    // Reuses the observer's existing entry, so repeated On calls add callbacks to it;
		    // eType is set only when the entry is first created.
		    for (int i = 0; i < observers[type].Count; i++)
		    {
                if (observers[type][i].observer != observer) continue;
		        O = observers[type][i];	
		    }

		    if (O == null)
		    {
		        O = new GameEventObserver
		        {
		            observer = observer,
		            callbacks = new List<Delegate>(),
                    eType = typeof(T)
		        };
                observers[type].Add(O);
		    }

		    O.callbacks.Add(callback);
        }

        /// <summary>
        /// The wrapper unsubscribes the observer from this type before calling back on the first
        /// delivery, and that removes all of the observer's callbacks for the type, not just this
        /// one.
        /// </summary>
        public static void Once<T>(object observer, string type, Callback<T> callback)
            where T : GameEvent
        {
            On(observer, type, (T e) =>
            {
                GameEvent.Unsubscribe(observer, type);
                callback(e);
            });
        }

        /// <summary>
        /// Matching uses the exact class, so an entry registered with a base class or subclass of T
        /// is skipped.
        /// </summary>
        public static void Emit<T>(object sender, GameEvent e)
			where T : GameEvent
		{
			if (eventLogger != null)
			{
				eventLogger.Log_Emit(sender, e.type);
			}

			if (e.type == null) {
				Debug.LogError("Missing event type..");
				return;
			}

			if (!observers.ContainsKey(e.type) || observers[e.type] == null) return;

            // Matching entries are copied to a separate list so that callbacks which unsubscribe
            // during delivery do not shift this loop.
            List<GameEventObserver> emitObs=null;
		    for (int i = 0; i < observers[e.type].Count; i++)
		    {
		        GameEventObserver obs = observers[e.type][i];
		        if (obs.eType != typeof(T)) continue;
                if (emitObs == null) emitObs = new List<GameEventObserver>();
                emitObs.Add(obs);
		    }


            if (emitObs == null) return;
		    
            for (int i = 0; i < emitObs.Count; i++)
            {
                List<Delegate> Callbacks = emitObs[i].callbacks;
                // One event object is shared, so sender and observer are overwritten before each
                // observer's callbacks run.
                e.sender = sender;
                e.observer = emitObs[i].observer;
                for (int j = 0; j < Callbacks.Count; j++)
                {
                    T ev = e as T;
                    Callback<T> cb = Callbacks[j] as Callback<T>;
                    // Callbacks whose delegate type is not Callback<T> are skipped.
                    if (cb == null) continue;
                    cb(ev);
                }
            }
		}


		/// <summary>
		/// Use to emit events without specific sender. May violate some GameEvent system rules.
		/// </summary>
		public static void Emit<T>(GameEvent e) where T : GameEvent
		{
			// Uses the event's own sender field, which may still hold the value from an earlier
			// Emit.
			Emit<T>(e.sender, e);
		}



		/// <summary>
		/// Walks every type and removes matches in reverse so RemoveAt skips nothing; emptied lists
		/// stay in the dictionary.
		/// </summary>
		public static void UnsubscribeAll(object observer)
		{
			foreach (KeyValuePair<string, List<GameEventObserver>> el in observers)
			{
				List<GameEventObserver> observerList = el.Value;
				for (int i = observerList.Count - 1; i >= 0; i--)
				{
                    if (observerList[i].observer == observer)
                    {
                        observerList.RemoveAt(i);
                    }
				}
			}
		}
		

		public static void Unsubscribe(object observer, string type)
		{
            if (!observers.ContainsKey(type))
				return;

			List<GameEventObserver> observerList = observers[type];
			for (int i = observerList.Count - 1; i >= 0 ; i--)
			{
				if (observerList[i].observer == observer)
				{
					observerList.RemoveAt(i);
				}
			}
		}


		/// <summary>
		/// Returns the names of public const fields, so a class with const string JUMP gives
		/// ["JUMP"]; a null class gives null.
		/// </summary>
		public static List<string> GetEventTypes(Type eventClass)
		{
			if (eventClass == null) return null;
			FieldInfo[] info = eventClass.GetFields();
			List<string> res = new List<string>();
			for (int i = 0; i < info.Length; i++)
			{
				if (!info[i].IsLiteral) continue;
				res.Add(info[i].Name);
			}
			return res;
		}
    }

}
