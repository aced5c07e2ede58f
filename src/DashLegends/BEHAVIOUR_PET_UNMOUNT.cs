/*
 * Scares pets off every mounted target. For each one it emits ON_PET_SCARED, deactivates the
 * target's pet skill, and casts a local network-ID deactivate behaviour. It then deactivates
 * itself.
 */
using DashLegends;
using EltaDex.Utils;

namespace DashLegends {

    public class BEHAVIOUR_PET_UNMOUNT : SkillBehaviour {

        public override void OnCast() {

            if (targets.Count == 0) {
                LateDeactivate();
                return;
            }

            ForEachTarget((target) => {
                
                if (!SkillSystem.HasModifier(target, SkillConstants.MODIFIER_MOUNTED)) {
                    // A target that is unmounted or has no pet behaviour requests this behaviour's
                    // deactivation but returns only from its own callback, so the remaining
                    // targets are still processed.
                    LateDeactivate();
                    return;
                }

                SkillBehaviour petBehaviour = SkillSystem.GetBehaviour<BEHAVIOUR_PET>(target);
                if (petBehaviour == null) {
                    LateDeactivate();
                    return;
                }

                SkillEvent.Emit(SkillEvent.ON_PET_SCARED, caster: target);

                petBehaviour.parent.LateDeactivate();

                BEHAVIOUR_DEACTIVATE deactivateBehaviour = (BEHAVIOUR_DEACTIVATE)SkillBehaviour.Create(typeof(BEHAVIOUR_DEACTIVATE));
                deactivateBehaviour.Caster(caster).Set<string>("NetworkID", petBehaviour.parent.networkID).SetLocal().Cast();

            });

            LateDeactivate();
        }

    }

}
