/*
 * Gives the first target's pet to the caster. It does nothing if the caster is already mounted, if
 * the target has no pet, or if the target's protect behaviour wins its roll. Otherwise it
 * schedules a cast of the pet's skill on the caster and ends the target's pet skill by network ID.
 * Every path except the already-mounted one calls LateDeactivate.
 */
using DashLegends;
using EltaDex.Utils;

namespace DashLegends {

    public class BEHAVIOUR_PET_STEAL : SkillBehaviour {

        public override void OnCast() {

            if (caster != null && SkillSystem.HasModifier(caster, SkillConstants.MODIFIER_MOUNTED)) {
                return;
            }

            Character casterCharacter = RaceWorld.GetCharacterByGO(caster);

            if (targets == null || targets.Count == 0 || casterCharacter == null) {
                LateDeactivate();
                return;
            }

            // Only targets[0] is considered; any other targets are ignored.
            SkillBehaviour petBehaviour = SkillSystem.GetBehaviour<BEHAVIOUR_PET>(targets[0]);

            if(petBehaviour == null) {
                LateDeactivate();
                return;
            }

            BEHAVIOUR_PET_STEAL_PROTECT ProtectBehaviour = SkillSystem.GetBehaviour<BEHAVIOUR_PET_STEAL_PROTECT>(targets[0]);

            if(ProtectBehaviour != null && ProtectBehaviour.CanProtect()) {
                LateDeactivate();
                return;
            }

            // After 0.1 seconds, the pet's parent skill is cast on the caster by its ID, and
            // ON_STEAL_PET is emitted for both the victim and the thief. The deactivation below is
            // issued before this runs.
            Timer
                .Wait(0.1f)
                .Owner(this)
                .OnComplete(() => {
                    SkillSystem.Cast(petBehaviour.parent.ID, caster);
                    SkillEvent.Emit(SkillEvent.ON_STEAL_PET, caster: petBehaviour.caster);
                    SkillEvent.Emit(SkillEvent.ON_STEAL_PET, caster: caster);
                })
                .Start();

            BEHAVIOUR_DEACTIVATE deactivateBehaviour = (BEHAVIOUR_DEACTIVATE)SkillBehaviour.Create(typeof(BEHAVIOUR_DEACTIVATE));
            // The victim's pet skill is ended by a local BEHAVIOUR_DEACTIVATE keyed by the
            // parent's network ID.
            deactivateBehaviour.Caster(caster).Set<string>("NetworkID", petBehaviour.parent.networkID).SetLocal().Cast();
            
            LateDeactivate();
        }

    }

}
