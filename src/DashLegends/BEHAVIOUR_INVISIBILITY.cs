/*
 * Marks the caster invisible with a modifier and fades its sprite, to half opacity for the local
 * player and fully hidden for remote viewers, then emits ON_INVISIBILITY. Deactivation fades the
 * sprite back to full opacity and removes the modifier.
 */
using MoonSharp.Interpreter;
using UnityEngine;

namespace DashLegends {

    public class BEHAVIOUR_INVISIBILITY : SkillBehaviour {

        private Character casterCharacter;
        
        public override void OnCast() {

            // The modifier is added before the null check, and OnDeactivate removes it even when
            // no character was found.
            SkillSystem.AddModifier(caster, SkillConstants.MODIFIER_INVISIBLE);

            casterCharacter = RaceWorld.GetCharacterByGO(caster);

            if (casterCharacter == null) {
                LateDeactivate();
                return;
            }

            if (IsLocal) {
                casterCharacter.Effects.FadeTo(0.5f, 1.0f);
            }
            else if (IsRemote) {
                casterCharacter.Effects.FadeTo(0.0f, 1.0f);
            }            

            SkillEvent.Emit(SkillEvent.ON_INVISIBILITY, caster: caster);
        }

        public override void OnDeactivate() {

            if (casterCharacter != null) {
                casterCharacter.Effects.FadeTo(1.0f, 1.0f);
            }
            
            SkillSystem.RemoveModifier(caster, SkillConstants.MODIFIER_INVISIBLE);
        }

    }

}
