/*
 * Loads one prefab per sound ID into a cache, then hands out pooled clones configured from the
 * cached copy, placing each under a container object for its mixer output group. A played instance
 * counts itself in PlayingInstances; LateUpdate stops finished or excess one-shot instances, keeps
 * positional sounds on their target and culls looping sounds beyond their max distance. Preload
 * must run before Create can return real banks, and stopped instances turn inactive so Create can
 * reuse them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EltaDex;
using UnityEngine;
using UnityEngine.Audio;

namespace EltaDex
{
	public class SoundBank : MonoBehaviour, ISoundBank
	{	
		/// <summary>
		/// Number of playing instances per sound ID, raised on Play and on restoring a culled loop,
		/// lowered on Stop and on culling.
		/// </summary>
		public static Dictionary<string, int> PlayingInstances = new Dictionary<string, int>();
		private static SoundListModel SoundModels;
		/// <summary>
		/// Every clone ever created, active or not; Create reuses inactive, non-culled entries.
		/// </summary>
		private static List<SoundBank> pool = new List<SoundBank>();		
		public static ISoundBank EMPTY_SOUND_BANK = new EmptySoundBank();
		
		
		[HideInInspector] public string id = string.Empty;		
		[HideInInspector] public string soundTag = string.Empty;		
		[HideInInspector] public bool IsCulled = false;
		public bool CullOutsideMaxDistance = true;
		public AudioClip[] samples;
		public AudioSource audioSource;
		public GameObject prefab;
		public bool m_IsPlaying;
		private Transform targetTransform;
		
		/// <summary>
		/// Zero means no limit on simultaneous instances of this ID.
		/// </summary>
		public int MaxInstances;
		
		public bool IsPlaying{get{return m_IsPlaying;}}		
		public static void Preload()
		{			
			SoundModels = SoundListModel.Load("SoundList");			
			for(int i=0;i<SoundList.soundIDS.Length;i++)
			{
				var id = SoundList.soundIDS[i];
				var path = "Audio/Banks/" + id;
				// Index 0 of the ID list maps to the empty bank instead of a prefab, so no asset
				// is loaded for it.
				if(i == 0)
				{
					Cache.Set(id, EMPTY_SOUND_BANK);
					continue;
				}
				GameObject go = Resources.Load<GameObject>(path);
				var soundBank = go.GetComponent<SoundBank>();
				soundBank.audioSource = go.GetComponent<AudioSource>();
				Cache.Set(id, soundBank);
			}
		}
		/// <summary>
		/// Releases audio data and destroys every pooled clone, then releases the data of each
		/// cached prefab's clip; the cache entries themselves remain.
		/// </summary>
		public static void Unload()
		{
			for (int i = 0; i < pool.Count; i++)
			{
				pool[i].audioSource.clip.UnloadAudioData();
				GameObject.Destroy(pool[i].gameObject);
			}
			
			pool.Clear();
			
			for(int i=0;i<SoundList.soundIDS.Length;i++)
			{
				var id = SoundList.soundIDS[i];
				if(i == 0)
					continue;
				
				var sb = Cache.Get<SoundBank>(id);
				if(sb == null || sb.audioSource.clip == null)
					continue;
				sb.audioSource.clip.UnloadAudioData();
			}
			
		}
		
		/// <summary>
		/// Finds the first pooled instance carrying the given tag, whether playing or not, falling
		/// back to the empty bank.
		/// </summary>
		public static ISoundBank GetBySoundID(string role)
		{
			var sb = pool.Find(item=> item != null && item.soundTag == role);
			return sb == null ? EMPTY_SOUND_BANK :  sb ;
		}
		
		
		/// <summary>
		/// One container GameObject per mixer group name, created on first request under
		/// Audio.AudioSourceContainer and cached, so deactivating it, as Audio's group mute does,
		/// silences every source inside.
		/// </summary>
		public static GameObject GetContainerByMixerGroup(string mixerGroup)
		{
			//if null use the default root container
			if(string.IsNullOrEmpty(mixerGroup))
				return Audio.AudioSourceContainer;
			
			var group = Cache.Get<GameObject>(mixerGroup, "mixerGroups");
			if (group == null)
			{
				//Create a a new container for the Output Group
				group = new GameObject(mixerGroup);
				group.transform.SetParent(Audio.AudioSourceContainer.transform);
				Cache.Set(mixerGroup, group, "mixerGroups");
			}
			
			return group;
		}
		public static void PlaceInMixerGroup(AudioSource source)
		{
			var group = GetContainerByMixerGroup(source.outputAudioMixerGroup == null ? null : source.outputAudioMixerGroup.name);
			source.transform.SetParent(group.transform);
		}
		public static ISoundBank Create(SoundID id)
		{
			if(SoundModels == null)
				return EMPTY_SOUND_BANK;
			
			// The enum value indexes SoundList.soundIDS to get the string ID matched against the
			// sound list entries.
			SoundBankModel model = SoundModels.items.Find(item=> item.id == SoundList.soundIDS[(int)id]);
			if(model == null)
				return EMPTY_SOUND_BANK;
			
			SoundBank cachedItem = Cache.Get<SoundBank>(model.id);
			
			if(cachedItem == null)
			{
				Debug.Log("Missing SoundBank cache: " + model.id);
				return EMPTY_SOUND_BANK;
			}
			
			//Initialize number of playing instances
			if(!PlayingInstances.ContainsKey(model.id))
				PlayingInstances[model.id] = 0;
			
			//Try to find an instance which can be initialized
			SoundBank freeInstance = null;
			// Reuse takes any inactive, non-culled clone regardless of which ID it last played;
			// the steps below overwrite its AudioSource settings, samples and position.
			if(pool != null && pool.Count > 0)
				freeInstance = pool.Find(item=> 
							                 {
					return item!= null
						   && item.gameObject.GetActive() == false
						   && item.IsCulled == false;	
				                 });
			
			
			//If there are no recilicable clones create a new one
			if(freeInstance == null)
			{
				freeInstance = GameObject.Instantiate(model.prefab).GetComponent<SoundBank>();
				pool.Add(freeInstance);
			}
			
			//Setup the Initialize cached properties
			CopyProperties(cachedItem.audioSource, freeInstance.audioSource);
			freeInstance.id = model.id;
			freeInstance.soundTag = string.Empty;
			freeInstance.samples = cachedItem.samples;
			freeInstance.transform.position = cachedItem.transform.position;
			freeInstance.IsCulled = false;
			freeInstance.CullOutsideMaxDistance = true;
			freeInstance.targetTransform = null;
			freeInstance.MaxInstances = model.MaxInstances;
			
			return freeInstance.Init();
		}
		
		private static void CopyProperties(AudioSource source, AudioSource destination)
		{
			destination.outputAudioMixerGroup = source.outputAudioMixerGroup;
			destination.volume = source.volume;
			destination.loop = source.loop;
			destination.pitch = source.pitch;
			destination.mute = source.mute;
			destination.maxDistance = source.maxDistance;
			destination.rolloffMode = source.rolloffMode;
			destination.spatialBlend = source.spatialBlend;
			destination.time = source.time;
			destination.dopplerLevel = source.dopplerLevel;
		}
		
		public static void StopAll()
		{
			for(int i=0;i<pool.Count;i++)
				pool[i].Stop();
		}

		/// <summary>
		/// Places the source under its mixer group's container and clears the playing flag, which
		/// LateUpdate sets again each frame while the object is active.
		/// </summary>
		public SoundBank Init()
		{
			if (audioSource == null)
				audioSource = gameObject.GetComponent<AudioSource>();
			
			PlaceInMixerGroup(audioSource);
			m_IsPlaying = false;
			
			return this;
		}
		public ISoundBank Play()
		{
			if (this == EMPTY_SOUND_BANK)
				return this;
			if(samples.Length == 0)
				Debug.Log("No sound samples found for: " + id);
			if(audioSource == null)
				Init();
			
			gameObject.SetActive(true);
			
			// With several samples one is picked at random, so repeated plays of the same ID can
			// vary.
			audioSource.clip = samples[samples.Length == 1? 0 : UnityEngine.Random.Range(0, samples.Length)];
			
			// If the object is still not active in the hierarchy, for example because its group
			// container was muted, nothing plays and the instance is not counted.
			if (!audioSource.isActiveAndEnabled)
				return this;
			
			audioSource.Play();
			PlayingInstances[id]++;
			return this;
		}
		public ISoundBank PlayDelayed(float time)
		{
			if (this == EMPTY_SOUND_BANK)
				return this;
			if(audioSource == null)
				Init();
			
			gameObject.SetActive(true);
			audioSource.clip = samples[UnityEngine.Random.Range(0, samples.Length)];
			
			if (!audioSource.isActiveAndEnabled)
				return this;
			
			audioSource.PlayDelayed(time);
			PlayingInstances[id]++;
			return this;
		}

		public ISoundBank Tag(string id)
		{
			soundTag = id;
			return this;
		}

		public ISoundBank Positional(Transform target)
		{
			if (target == null)
				return this;
			
			targetTransform = target;
			transform.position = target.position;
			return this;
		}

		public ISoundBank Positional(Vector3 target)
		{
			transform.position = target;
			return this;
		}
		
		void LateUpdate()
		{
			// One-shot sounds stop once their clip ends or once too many of the ID are playing;
			// with MaxInstances 3 and a fourth playing, the count is 4 > 3, so the first instance
			// to update stops and brings it back to 3, letting the rest continue.
			if(audioSource != null && audioSource.loop == false)
			{
				if(audioSource.isPlaying == false || IsMaxInstanceExceeded())
				{
					Stop();
					return;
				}
			}
				
			if(targetTransform != null)
				this.transform.position = targetTransform.position;

			CullLoopSounds();	
			m_IsPlaying = true;
		}

		/// <summary>
		/// Exceeded (&gt;) decides when a one-shot must stop, while Reached (&gt;=) blocks
		/// restarting a culled loop: with a limit of 2 and 2 playing, nothing is stopped but a
		/// culled loop stays silent.
		/// </summary>
		private bool IsMaxInstanceExceeded()
		{
			return MaxInstances != 0 && PlayingInstances[id] > MaxInstances;
		}
		
		private bool IsMaxInstanceReached()
		{
			return MaxInstances != 0 && PlayingInstances[id] >= MaxInstances;
		}
		
		/// <summary>
		/// Only looping sounds that follow a target are culled. Beyond the source's maxDistance
		/// from the listener the source stops and gives up its count; back in range it restarts if
		/// the limit allows.
		/// </summary>
		public void CullLoopSounds()
		{
			if (CullOutsideMaxDistance == false)
				return;
			
			if (audioSource.loop == false || targetTransform == null || audioSource == null)
				return;

			if (Vector3.Distance(targetTransform.position , Audio.Listener.transform.position) > audioSource.maxDistance)
			{
				if (audioSource.isPlaying == true && IsCulled == false)
				{
					if (audioSource != null)
						audioSource.Stop();
					
					//Release from the playing instances array
					PlayingInstances[id]--;
					IsCulled = true;
				}
			}
			else
			{
				if (IsCulled == true && IsMaxInstanceReached() == false && m_IsPlaying == true && audioSource.isPlaying == false)
				{
					if (audioSource != null)
						audioSource.Play();
					
					//Restore to the playing instances array
					PlayingInstances[id]++;
					IsCulled = false;
				}
			}
		}
		public void Stop()
		{
			// Returning early on an already stopped instance keeps repeated Stop calls from
			// lowering the count twice.
			if (m_IsPlaying == false && (audioSource == null || audioSource.isPlaying == false))
				return;
			
			if (this == EMPTY_SOUND_BANK)
				return;
			
			if(audioSource != null)
				audioSource.Stop();
			
			if(gameObject != null)
				gameObject.SetActive(false);
			
			// A culled instance already released its count when it was culled.
			if(IsCulled == false)
				PlayingInstances[id]--;
			
			m_IsPlaying = false;
		}
		public void FadeOutAndStop(float time)
		{
			if (this == EMPTY_SOUND_BANK || audioSource == null)
				return;
			
			// The DOTween fade calls Stop when it completes, which deactivates the object and
			// frees it for reuse.
			audioSource.DOFade(0, time).OnComplete(Stop);
		}

		public void FadeIn(float time)
		{
			if (this == EMPTY_SOUND_BANK || audioSource == null)
				return;
			
			// Rises from silence back to the current volume over the given time.
			var volume = audioSource.volume;
			audioSource.volume = 0;
			audioSource.DOFade(volume, time);
		}
	}
}
