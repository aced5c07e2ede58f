/*
 * Turns a dead character into a hidden wisp and starts its revive. It retags the controller as
 * "Wisp", hides the animator, zeroes physics, resets the caster's behaviours and marks it dead. It
 * then emits ON_DIE_DISAPPEAR and PLAYER_DIED and casts BEHAVIOUR_REVIVE_WISP with the stored
 * respawn time and position.
 */
using UnityEngine;
using MoonSharp.Interpreter;
using LuaFramework;


namespace DashLegends
{
	public class BEHAVIOUR_DIE_DISAPPEAR : SkillBehaviour
	{
		/// <summary>
		/// Sent as the PLAYER_DIED death cause; it stays empty unless the creator sets it.
		/// </summary>
		public string Reason = string.Empty;
		public string Revive;
		public float RespawnTime;
		public Vector3 RespawnPosition;

		private Character casterCharacter;

		public override void OnCast ()
		{
			casterCharacter = RaceWorld.GetCharacterByGO (caster);
			if (casterCharacter == null) 
			{
				LateDeactivate ();
				return;
			}

			casterCharacter.Controller.tag = "Wisp";
			casterCharacter.Animator.gameObject.SetActive (false);

			casterCharacter.Physics.SetToZero ();

			SkillSystem.ResetAllBehaviours (caster);
			SkillSystem.AddModifier (caster, SkillConstants.MODIFIER_DEAD);

			SkillEvent.Emit (SkillEvent.ON_DIE_DISAPPEAR, this, caster);

			Character character1 = casterCharacter;
			PlayerEvent.Emit("PLAYER_DIED", sender: caster, DeathCause: Reason, Multiplier: 1f, character: character1);

			SkillBehaviour.Create (typeof(BEHAVIOUR_REVIVE_WISP)).Caster (caster).Set<float>("RespawnTime", RespawnTime).Set<Vector3>("RespawnPosition", RespawnPosition).Cast ();
			
			LateDeactivate ();
		}
	}
}
