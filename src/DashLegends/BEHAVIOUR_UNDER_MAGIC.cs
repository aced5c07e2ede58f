/*
 * Stuns and heavily slows the caster while active, adding two modifiers on cast and removing the
 * same two on deactivation.
 */
using MoonSharp.Interpreter;

namespace DashLegends {

	public class BEHAVIOUR_UNDER_MAGIC : SkillBehaviour {
		
		public BEHAVIOUR_UNDER_MAGIC(){

		}

		public override void OnCast() {

			DoesReset = true;

			// Each modifier added here is removed in OnDeactivate, so the two lists must stay in
			// step.
			SkillSystem.AddModifier(caster, SkillConstants.MODIFIER_STUNNED);
			SkillSystem.AddModifier(caster, SkillConstants.MODIFIER_SUPER_SLOWED_DOWN);
		}

		public override void OnDeactivate(){

			SkillSystem.RemoveModifier(caster, SkillConstants.MODIFIER_STUNNED);
			SkillSystem.RemoveModifier(caster, SkillConstants.MODIFIER_SUPER_SLOWED_DOWN);
		}
	}
}
