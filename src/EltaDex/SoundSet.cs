/*
 * Binds animation action events to sounds: a SoundSet component loads a named SoundSetModel and,
 * for each entry, subscribes to the matching AnimationActionEvent type, playing the entry's sound
 * when the event comes from its own GameObject. SoundSetModel keeps a static list of models loaded
 * from Resources, used both as a lookup cache and as the supported set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EltaDex.Utils;

namespace EltaDex
{
	public class SoundSet : MonoBehaviour, IGameEvent
	{
		public SoundSetModel model;
		public bool Bypass;

		/// <summary>
		/// Loading the id already held returns without change unless forceReload is set; an unknown
		/// id keeps the current model and subscriptions.
		/// </summary>
		public SoundSet Load(string id, bool forceReload = false)
		{
			if (model != null && model.id == id && forceReload == false)
				return this;

			var newModel = SoundSetModel.Load(id);
			if (newModel == null)
				return this;

			// Old subscriptions are dropped before the new model's are added, so switching sets
			// does not play both.
			if (model != null)
				UnloadEvents();

			model = newModel;
			LoadEvents();
				
			return this;
		}
		void LoadEvents()
		{
			var items = model.sets;
			for (int i = 0; i < items.Count; i++)
				SetupEntry(items[i]);
		}
		void SetupEntry(SoundSetEntry entry)
		{
			this.On<AnimationActionEvent>(AnimationActionEvent.TypeToString((int)entry.actionID), e =>
			{
				// The sender check keeps one object's animation events from playing sounds through
				// another object's SoundSet.
				if (Bypass || (e.sender as Component).gameObject != gameObject)
					return;
				
				if(e.playPositional)				
					Audio.Play(entry.sound).Positional(gameObject.transform);
				else
					Audio.Play(entry.sound);
			});
		}
		void OnDestroy()
		{
			this.UnsubscribeAll();
		}
		void UnloadEvents()
		{
			this.UnsubscribeAll();
		}
	}
	
	[Serializable]
	public class SoundSetEntry
	{
		private bool convertedIDtoEnum;

		public string id;		
		public AnimationActionEventTypes actionID;
		
		private SoundID m_sound;
		
		public SoundID sound
		{
			get
			{
				// Parses the id string into the enum once and reuses the result; Enum.Parse throws
				// if id names no SoundID value.
				if(!convertedIDtoEnum)
				{
					m_sound = (SoundID) Enum.Parse(typeof (SoundID), id);
					convertedIDtoEnum = true;
				}
				
				return m_sound;
			}
			set
			{
				id = value.ToString();
				m_sound = value;
			}
		}
	}
	
	public class SoundSetModel : ScriptableObject, IGameEvent
	{
		static List<SoundSetModel> SupportedModels;
		public string id;
		public List<SoundSetEntry> sets = new List<SoundSetEntry>();

		public static SoundSetModel Create()
		{
			SoundSetModel model = ScriptableObject.CreateInstance<SoundSetModel>();	
			
			return model;
		}
		/// <summary>
		/// Looks only at the static list, which must already be filled by GetSupported or Load.
		/// </summary>
		public static bool IsSupported(string id)
		{
			return SupportedModels.Find(item => item.id == id) != null;
		}

		public static void Reload(string id)
		{
			var model = Resources.Load<SoundSetModel>(Globals.PATH_SOUND_SETS + id);	
			if(model != null && !GetSupported().Contains(model))
				SupportedModels.Add(model);
		}
		
		/// <summary>
		/// Checks the project asset path on disk, not the Resources database.
		/// </summary>
		public static bool Exists(string id)
		{
			string path = "Assets/Resources/" + Globals.PATH_SOUND_SETS + id + ".asset";			
			return System.IO.File.Exists(path);
		}
		
		public static bool Save(SoundSetModel model, bool autoSave = true)
		{	
			bool result = false;
	
			return result;
		}
		
		public static void Delete(SoundSetModel model)
		{

		}
		
		
		public static List<SoundSetModel> GetSupported(bool refresh = false)
		{
			if(SupportedModels == null || refresh)
				SupportedModels = Resources.LoadAll<SoundSetModel>(Globals.PATH_SOUND_SETS).ToList();
			
			return SupportedModels;
		}
		
		/// <summary>
		/// Checks the cached list first and adds anything found in Resources to it, so later loads
		/// of the same id skip Resources.
		/// </summary>
		public static SoundSetModel Load(string id)
		{
			if(string.IsNullOrEmpty(id))
			{
				Debug.Log("Attempt to load an Empty Sound Set");
				return null;
			}
				
			
			if(SupportedModels == null)
				GetSupported();
			
			var m = SupportedModels.Find(item => item.id == id);
			if(m != null)
				return m;
			
			string path = Globals.PATH_SOUND_SETS + id;
			m = Resources.Load<SoundSetModel>(path);
			
			if(m == null)
			{
				Debug.LogError("Could not find SoundSetModel: " + id);
				return null;
			}
			
			SupportedModels.Add(m);	
			return m;
		}	
		/// <summary>
		/// Builds new entries rather than sharing them, so editing the clone leaves the source
		/// model unchanged.
		/// </summary>
		public SoundSetModel Clone()
		{
			var clone = SoundSetModel.Create();
			foreach(var item in sets)
				clone.sets.Add(new SoundSetEntry(){sound = item.sound, id = item.id, actionID = item.actionID});
			
			clone.id = id;
			return clone;
		}
		public SoundSetModel CopyFrom(string sourceID)
		{	
			var clone = GetSupported().Find(item => item.id == sourceID);
			if(clone == null)
				return this;
			
			sets = clone.Clone().sets;
			return this;
		}
	}
}
