/*
 * Forwards ON_PVP_COLLIDE events in which the caster is the acting character to the parent skill,
 * and ignores them while the caster is reviving or stunned.
 */
using UnityEngine;
using MoonSharp.Interpreter;
using EltaDex.Utils;

namespace DashLegends
{
	public class BEHAVIOUR_PVP_COLLIDE :
		SkillBehaviour,
		IGameEvent {
		
		public override void OnCast(){

			//Wach all player events on character tag against this behaviour scope
			this.On<PlayerEvent>(PlayerEvent.ON_PVP_COLLIDE, (e) => {

				Character character = e.character;
				Character targetCharacter = e.targetCharacter;
				
				//Ensuring behaviour targeting
				if(character.gameObject != caster){
					return;
				}

				if(SkillSystem.HasModifier(caster, SkillConstants.MODIFIER_REVIVING) || SkillSystem.HasModifier(caster, SkillConstants.MODIFIER_STUNNED))
				{
					return;
				}

				// The other character is removed right after being added, so it does not stay in
				// the parent's target list.
				parent.AddTarget(targetCharacter.gameObject);
				parent.RemoveTarget (targetCharacter.gameObject);
			});
			
		}

		public override void OnDeactivate(){

			this.UnsubscribeAll();
		}
	}
}
