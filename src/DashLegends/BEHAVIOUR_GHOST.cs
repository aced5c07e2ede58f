/*
 * Makes the caster a ghost. It adds MODIFIER_GHOST, which BEHAVIOUR_DAMAGE treats as absorbing a
 * hit, and fades the character's effects to 0. It ends when that caster's PLAYER_DIED event
 * arrives. Deactivation removes the modifier, stops particles tagged "ghost" and fades the effects
 * back to 1.
 */
using UnityEngine;
using EltaDex.Utils;

namespace DashLegends
{
	public class BEHAVIOUR_GHOST : SkillBehaviour
	{
		public override void OnCast ()
		{
			SkillSystem.AddModifier (caster, SkillConstants.MODIFIER_GHOST);
			SkillEvent.Emit (SkillEvent.ON_GHOST, this, caster, null, null, null, null, null, null, "ghost");

			Character character = RaceWorld.GetCharacterByGO (caster);
			if (character == null) {return;}
			
			character.Effects.FadeTo (0f, 1f);

			GameEvent.On<PlayerEvent> (this, "PLAYER_DIED", (e) => {
				if (e.sender != caster) {return;}
				LateDeactivate ();
			});
		}

		public override void OnDeactivate ()
		{
			SkillSystem.RemoveModifier (caster, SkillConstants.MODIFIER_GHOST);
			SkillEvent.Emit (SkillEvent.ON_GHOST_DEACTIVATE, this, caster);
			ParticleFXEvent.Emit ("STOP_ALL", caster, tag: "ghost");

			Character character = RaceWorld.GetCharacterByGO (caster);
			if (character == null) {return;}
			
			character.Effects.FadeTo (1f, 1f);
		}
	}
}
