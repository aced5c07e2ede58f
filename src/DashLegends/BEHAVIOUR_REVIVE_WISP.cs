/*
 * Moves a downed character back onto the track. On cast it marks the caster as reviving and tweens
 * the character to a ground point near RespawnPosition over RespawnTime. When the tween completes,
 * Revive restores the character, clears status modifiers and grants brief invincibility. While the
 * tween plays, respawn point change events for this caster retarget it. Deactivation clears the
 * dead modifier and stops a still-running tween.
 */
using UnityEngine;
using DG.Tweening;
using EltaDex.Utils;

namespace DashLegends
{
	public class BEHAVIOUR_REVIVE_WISP :
		SkillBehaviour,
		IGameEvent
	{
		
		public Vector3 				RespawnPosition;
		public float 				RespawnTime;

		Character casterCharacter;

		public Tweener ReviveTween;

		public override void OnCast(){

			DoesReset = true;
			SkillEvent.Emit(SkillEvent.ON_REVIVE_WISP_STARTED, this, caster, null, null, null, null, null, null, string.Empty, 0f, null, string.Empty);

			SkillSystem.AddModifier(caster, SkillConstants.MODIFIER_REVIVING);

			casterCharacter = RaceWorld.GetCharacterByGO(caster);
			casterCharacter.SetAnimationSpeed(1f, true);

			RespawnPosition = RaceWorld.FindGroundFromPosition(RespawnPosition, casterCharacter.LastGoodRespawnPosition, false);

			// The tween runs in the fixed update so the move keeps step with physics, and on
			// completion Revive is called with an invincibility time of 1.
			ReviveTween = casterCharacter.transform.DOMove(RespawnPosition, RespawnTime).SetUpdate(UpdateType.Fixed).OnComplete(() => {

				Revive(RespawnPosition, 1f);

			});

			this.On<SkillEvent>(SkillEvent.ON_REVIVE_RESPAWN_POINT_CHANGE, (e) => {

				//we are not reviving, just  skip
				if(ReviveTween == null || !ReviveTween.IsPlaying() || e.caster != caster){
					return;
				}

				Vector3 newEndValue = RaceWorld.FindGroundFromPosition(e.position, casterCharacter.LastGoodRespawnPosition, false);
				
				RespawnPosition = newEndValue; 

				// The new duration is RespawnTime minus the time already elapsed, so the arrival
				// time stays the same: RespawnTime 3 with 1.2 elapsed leaves 1.8 to reach the new
				// point, starting from where the character is now.
				ReviveTween.ChangeEndValue(newEndValue, RespawnTime - ReviveTween.Elapsed(true), true);
				
			});
		}
		
		public void Revive(Vector3 respawnPosition, float invicibleForTime){

			casterCharacter.Controller.tag = "Player";

			casterCharacter.Animator.gameObject.SetActive(true);
			casterCharacter.Animator.SetBool("hittingGround", true); 

			casterCharacter.transform.position = respawnPosition;

			casterCharacter.IsRaceRunning = true;

			// Storing the revive point as the last good position makes it the fallback for later
			// ground searches in this behaviour.
			casterCharacter.LastGoodRespawnPosition = respawnPosition;
			
			SkillSystem.RemoveModifier(caster, SkillConstants.MODIFIER_STUNNED);
			SkillSystem.RemoveModifier(caster, SkillConstants.MODIFIER_REVIVING);
			SkillSystem.RemoveModifier(caster, SkillConstants.MODIFIER_DIRTY_TRICKS);

            casterCharacter.Effects.Colorize(-1, Color.white);

			SkillBehaviour
				.Create(typeof(BEHAVIOUR_INVINCIBLE))
				.Caster(caster)
				.Set<float>("Time", invicibleForTime)
				.Cast();

			SkillEvent.Emit(SkillEvent.ON_REVIVE_WISP_ENDED, this, caster, null, null, null, null, null, null, string.Empty, 0f, null, string.Empty);

			Character c = casterCharacter;
			PlayerEvent.Emit("PLAYER_REVIVED", caster, null, string.Empty, string.Empty, string.Empty, 0f, c, null, null, string.Empty, string.Empty, 1f);

			LateDeactivate();

		}

		public override void OnDeactivate(){

			this.UnsubscribeAll();

			SkillSystem.RemoveModifier(caster, SkillConstants.MODIFIER_DEAD);

			// Killing without completing keeps OnComplete from running, so an interrupted revive
			// never calls Revive.
			if(ReviveTween != null && ReviveTween.IsPlaying())
			{
				ReviveTween.Kill(false);
			}

		}

	}
}
