using System;
using DG.Tweening;
using DashLegends;
using UnityEngine;


namespace EltaDex
{		
	public class Audio
	{
		public static UnityEngine.Audio.AudioMixer mixer = null;
		public static bool IsInitialized;
		private static GameObject m_listener;
		public static GameObject AudioSourceContainer;

		/// <summary>
		/// Created lazily on first access; later Init calls reuse the same listener object.
		/// </summary>
		public static GameObject Listener
		{
			get 
			{
				if (m_listener == null)
				{
					m_listener = new GameObject("AudioListener");
					m_listener.AddComponent<AudioListener>();		
				}
				return m_listener;
			}
		}

		/// <summary>
		/// Resets the listener to the root of the sound hierarchy.
		/// </summary>
		public static void ResetListener()
		{
			// Without the container there is nothing to parent to, so the listener is left where
			// it is.
			if (AudioSourceContainer == null)
				return;
			
			Listener.SetActive(true);
			Listener.transform.SetParent(AudioSourceContainer.transform);
			Listener.transform.localPosition = Vector3.zero;
			Listener.transform.localRotation = Quaternion.identity;
		}
		/// <summary>
		/// Attachs the listener to a game object.
		/// </summary>
		/// <param name="target">Target.</param>
		public static void AttachListener(GameObject target)
		{	
			Listener.SetActive(true);
			Listener.transform.SetParent(target.transform);
			Listener.transform.localPosition = Vector3.zero;
			Listener.transform.localRotation = Quaternion.identity;
		}

		public static void Init()
		{
			// Guard so a second call does not reload the mixer, preload again or reset the
			// listener.
			if (IsInitialized)
				return;
			
			// Reuses an existing "Sounds" object in the scene before creating one, so only one
			// root holds sources.
			AudioSourceContainer = GameObject.Find("Sounds");

			if (AudioSourceContainer == null)
				AudioSourceContainer = new GameObject("Sounds");

			mixer = Resources.Load<UnityEngine.Audio.AudioMixer>("Audio/Master");

			//Preload sounds
			SoundBank.Preload();

			//Optimize sounds used in levels
			SoundMap.Init();
			
			// Runs after the container exists so the listener can be parented under it.
			ResetListener();

			IsInitialized = true;
		}

		public static ISoundBank Play(SoundID id)
		{
			// Returns the shared empty bank before Init so callers can chain calls without null
			// checks.
			if (AudioSourceContainer == null)
				return SoundBank.EMPTY_SOUND_BANK;
			
			return SoundBank.Create(id).Play();
		}

		public static ISoundBank Create(SoundID id)
		{
			if (AudioSourceContainer == null)
				return SoundBank.EMPTY_SOUND_BANK;
			return SoundBank.Create(id);
		}

		public static ISoundBank PlayDelayed(SoundID id, float time)
		{
			if (AudioSourceContainer == null)
				return SoundBank.EMPTY_SOUND_BANK;
			return SoundBank.Create(id).PlayDelayed(time);
		}

		public static bool IsPlaying(string role)
		{
			return GetSoundBankBySoundID(role).IsPlaying;
		}
		public static ISoundBank GetSoundBankBySoundID(string role)
		{
			return SoundBank.GetBySoundID(role);
		}

		public static void StopAll()
		{
			SoundBank.StopAll();
		}
		/// <summary>
		/// Performs an action for all mixer groups that derive from the start of the string passed.
		/// ie: id = Characters, might find Characters/Player, Characters/NPC, etc...
		/// </summary>
		/// <param name="id"></param>
		/// <param name="itrerator"></param>
		/// <returns></returns>
		public static UnityEngine.Audio.AudioMixerGroup[] ForEachChildGroup(string id, Action<GameObject> itrerator)
		{
			// FindMatchingGroups matches by path prefix, so "Characters" also returns its child
			// groups.
			var groups = mixer.FindMatchingGroups(id);
			foreach (var group in groups)
			{
				GameObject container = SoundBank.GetContainerByMixerGroup(group.name);
				itrerator(container);
			}
			return groups;
		}

		public static void MuteGroup(string id)
		{
			// Muting deactivates the container, which stops every source parented under that
			// group.
			ForEachChildGroup(id, container =>
				container.SetActive(false));
		}

		public static void UnMuteGroup(string id)
		{
			ForEachChildGroup(id, container =>
			                      	container.SetActive(true));
		}

		public static void FadeInGroup(string id, float time)
		{
			float currentVolume = 0;
			// The current value is read first so the fade can rise from silence back to that level.
			mixer.GetFloat(id + "Volume", out currentVolume);
			mixer.SetFloat(id+"Volume", -80f);
			mixer.DOSetFloat(id + "Volume", currentVolume, time);
		}

		public static void FadeOutGroup(string id, float time)
		{
			// This tweens the exposed mixer parameter named id + "Volume", so each group must
			// expose one under that name.
			mixer.DOSetFloat(id + "Volume", -80f, time);
		}
	}
}
