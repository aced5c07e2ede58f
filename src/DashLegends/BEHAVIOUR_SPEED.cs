/*
 * Multiplies the caster character's SpeedMultiplier by Multiplier while active and divides it back
 * out on deactivation, so several such effects combine as a product. Before the cast, the expiry
 * is scaled by the speed-duration multiplier for values of at least 1, or by the slow-duration
 * multiplier below 1.
 */
using UnityEngine;
using MoonSharp.Interpreter;
using LuaFramework;

namespace DashLegends
{
	public class BEHAVIOUR_SPEED : SkillBehaviour
	{
		Character casterCharacter;

		public float Multiplier {get;set;}

		public override void OnInit(DynValue data = null){
			LuaReader.ReadClassData(this, data.Table);
		}

		public override void OnCreate(){
			//Check speed - add cancel modifiers like dirty tricks or stun
			string multiplierID = Multiplier >= 1 ? SkillConstants.MULTIPLIER_SPEED_DURATION : SkillConstants.MULTIPLIER_SLOW_DURATION;

			BEHAVIOUR_MULTIPLIER.ApplyMultiplier(caster, multiplierID, ref Expire);
		}

		public override void OnCast(){
			
			casterCharacter = RaceWorld.GetCharacterByGO(caster);
			//Some targets comes null, just finish the skill
			if(casterCharacter == null){
				OnDeactivate();
				return;
			}

			//Apply muliplayer
			casterCharacter.SpeedMultiplier *= Multiplier;

			if(casterCharacter.IsPlayer && casterCharacter.Physics.HasReachedTopSpeed()){
				PlayerEvent.Emit("ON_TOP_SPEED_REACHED");
			}

		}

		public override void OnDeactivate(){

			if(casterCharacter != null)
			{
				casterCharacter.SpeedMultiplier /= Multiplier;
			}
			
		}
		
	}
}
