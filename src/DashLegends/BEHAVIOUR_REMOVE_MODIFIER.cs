/*
 * Removes each modifier named in its init data from the caster once when cast, then schedules its
 * own deactivation.
 */
using System.Collections.Generic;
using MoonSharp.Interpreter;

namespace DashLegends
{
	public class BEHAVIOUR_REMOVE_MODIFIER : SkillBehaviour
	{
		List<string> modifiers = new List<string>();

		public override void OnInit(DynValue data = null){

			modifiers = SkillParser.ReadTags(data);

		}

		public override void OnCast(){

			for(int i = 0; i < modifiers.Count; i ++)
			{
				SkillSystem.RemoveModifier(caster, modifiers[i]);
			}
			
			LateDeactivate();
		
		}

	}
}
