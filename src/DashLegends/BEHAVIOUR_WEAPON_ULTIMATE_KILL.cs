/*
 * Plays a crushing-fists finisher on the caster, then kills them with a BEHAVIOUR_KILL. A shield
 * that can stop WEAPON_ULTIMATE takes the hit and ends the behaviour early. Otherwise pooled fists
 * are shown, the caster gets BEHAVIOUR_UNDER_MAGIC, and a tween drives m_offset, which a per-frame
 * timer applies to both fist halves. When the closing tween completes, KillTarget casts the kill
 * and a second tween opens the fists before Deactivate. OnDeactivate stops the crash tween and the
 * timer, restores the fist heights and returns the fists to the pool.
 */
using DG.Tweening;
using System.Collections.Generic;
using EltaDex.Pool;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends {
	public class BEHAVIOUR_WEAPON_ULTIMATE_KILL : SkillBehaviour {
		
		/// <summary>
		/// Reason, Die, Revive, RespawnTime and killer are passed on to BEHAVIOUR_KILL in
		/// KillTarget.
		/// </summary>
		public string Reason;
		public string Die;
		public string Revive;
		public float RespawnTime;
		public Vector3 RespawnPosition;
		public GameObject killer;

		private GameObject				fists;
		private Transform				fistAbove;
		private Transform				fistBelow;
		private float					m_startAboveY;
		private float					m_startBelowY;
		/// <summary>
		/// Vertical distance of each fist half from its start height: tweened from 20 to 0 to
		/// close, then from 0 to 40 to open.
		/// </summary>
		private float					m_offset;
		private Vector3					fistAbovePosition;
		private Vector3					fistBelowPosition;
		private TimerTask				fistsUpdateTimer;
		private Character				casterCharacter;
		private Tweener					crashTween;

		public BEHAVIOUR_WEAPON_ULTIMATE_KILL(){

		}

		public override void OnCast() {

			casterCharacter = RaceWorld.GetCharacterByGO(this.caster);

			if(casterCharacter == null){
				
				this.LateDeactivate();
				
				return;
			}

			List<BEHAVIOUR_SHIELD> shields = SkillSystem.GetBehaviours<BEHAVIOUR_SHIELD>(caster);

			// The first shield that can protect absorbs the hit and stops the attack; later
			// shields are not checked.
			for(int i = 0; i < shields.Count; ++i){

				BEHAVIOUR_SHIELD current = shields[i];

				bool canThisShieldTakeIt = current.CanProtectAgainstWeapon(SkillConstants.WEAPON_ULTIMATE);
				
				if(canThisShieldTakeIt){
					
					current.TakeHit(SkillConstants.WEAPON_ULTIMATE);
				}
				
				if(canThisShieldTakeIt){

					LateDeactivate();

					return;
				}
			}

			fists = AssetPool.Get("Weapon_Fists");

			fistAbove = fists.transform.Find("weaponFists_Above");
			
			fistBelow = fists.transform.Find("weaponFists_Below");
			
			// Start heights are saved before any movement so OnDeactivate can put the pooled
			// object back as it was.
			m_startAboveY = fistAbove.localPosition.y;
			
			m_startBelowY = fistBelow.localPosition.y;
			
			fistAbovePosition = fistAbove.localPosition;
			
			fistBelowPosition = fistBelow.localPosition;
			
			// The fists open to offset 20 before being shown, matching the value the crash tween
			// starts from.
			MoveFists(20);
			
			fists.SetActive(true);

			Crash();

			fistsUpdateTimer = Timer.OnFrame(delegate(){
				
				MoveFists(m_offset);
				
			}).Owner(this).Start();	
		}

		public void MoveFists(float offset){
			
			// Example: with start heights 1 and -1, an offset of 20 puts the halves at 21 and -19,
			// moving them apart symmetrically.
			fistAbovePosition.y = m_startAboveY + offset;
			fistBelowPosition.y = m_startBelowY - offset;

			fistAbove.localPosition = fistAbovePosition;
			fistBelow.localPosition = fistBelowPosition;
		}

		private void Crash(){

			Vector3 scale = fists.transform.localScale;

			scale *= LevelCamera.Get().CurrentZoom;

			SkillBehaviour.Create (typeof(BEHAVIOUR_UNDER_MAGIC)).Caster(caster).Cast ();

			Transform killerTransform = casterCharacter.Center;

			SkillEvent.Emit(SkillEvent.ON_WEAPON_ULTIMATE_CRASH, this, null, null, null, killerTransform);

			fists.transform.position = caster.transform.position;

			m_offset = 20;

			// Closes the fists over 0.3 seconds after a 0.5 second delay, using InCubic easing,
			// then calls KillTarget.
			crashTween = DOTween.To(()=> m_offset, (float offset)=> m_offset = offset, 0, 0.3f).SetDelay(0.5f).SetEase(Ease.InCubic).OnComplete(KillTarget);
		}

		public void KillTarget() {

			Transform fistTransform = fists.transform;

			SkillEvent.Emit(SkillEvent.ON_WEAPON_ULTIMATE_DISAPPEAR, fists, null, null, null, fistTransform);

			PhotonView photonView = RaceWorld.GetPhotonViewByGameObject(caster);

			// The camera shakes only on the client that owns the caster, and only for a human
			// player.
			if(photonView.isMine && !casterCharacter.IsBot){


				LevelCamera.Get().Shake(2f);
			}

			m_offset = 0;
			
			SkillBehaviour.Create(typeof(BEHAVIOUR_KILL))
				.Caster(caster)
				.Set<string>("Reason", Reason)
				.Set<string>("Die", Die)
				.Set<string>("Revive", Revive)
				.Set<float>("RespawnTime", RespawnTime)
				.Set<Vector3>("RespawnPosition", casterCharacter.Controller.bounds.center)
				.Set<GameObject>("killer", this.killer)
				.Cast();

			// Starting from the offset of 0 set above, this opens the fists to 40 over 0.8 seconds
			// and then deactivates the behaviour.
			DOTween.To(()=> m_offset, (float offset)=> m_offset = offset, 40, 0.8f).SetDelay(0.35f).OnComplete(()=>{

				Deactivate();
			});

		}

		public override void OnDeactivate(){
			
			if(crashTween != null){
				
				crashTween.Kill();
			}

			if(this.fistsUpdateTimer != null){

				this.fistsUpdateTimer.Stop();

				this.fistsUpdateTimer = null;
			}

			// The fists stay null when a shield ended the cast early, so only a shown set is reset
			// and recycled.
			if(this.fists != null){

				this.fistAbove.localPosition = new Vector3(this.fistAbove.localPosition.x, this.m_startAboveY, this.fistAbove.localPosition.z);

				this.fistBelow.localPosition = new Vector3(this.fistBelow.localPosition.x, this.m_startBelowY, this.fistBelow.localPosition.z);

				AssetPool.Recycle(this.fists);
			}
		}
	}
}
