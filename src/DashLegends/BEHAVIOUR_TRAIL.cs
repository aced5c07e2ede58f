/*
 * Emits a trail-cast skill event for the caster and, on deactivation, smoothly stops the caster's
 * R.Trail particle effect.
 */
using MoonSharp.Interpreter;

namespace DashLegends {

	public class BEHAVIOUR_TRAIL : SkillBehaviour {
		
		public BEHAVIOUR_TRAIL(){

		}

		public override void OnCast() {

			SkillEvent.Emit(SkillEvent.ON_TRAIL_CAST, this, caster);
		}

		public override void OnDeactivate(){

			ParticleFXEvent.Emit("STOP_SMOOTH", caster, R.Trail, null);
		}
	}
}
