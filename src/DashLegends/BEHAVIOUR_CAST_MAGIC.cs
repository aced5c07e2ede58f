/*
 * Announces a magic cast with the caster's own Character as target and slows the caster for half a
 * second. The modifier added in OnCast is removed in OnDeactivate, which the 0.5 s timer triggers.
 * A caster without a Character deactivates at once.
 */
using MoonSharp.Interpreter;
using UnityEngine;
using EltaDex.Utils;

namespace DashLegends
{
    public class BEHAVIOUR_CAST_MAGIC : SkillBehaviour
    {

        public override void OnCast()
        {
            Character casterChar = RaceWorld.GetCharacterByGO(caster);
            if (casterChar == null)
            {
                LateDeactivate();
                return;
            }

            Character targetChar = casterChar;

            SkillEvent.Emit(SkillEvent.ON_CAST_MAGIC, this, caster, null, targetChar);
            SkillSystem.AddModifier(caster, SkillConstants.MODIFIER_SUPER_SLOWED_DOWN);

            Timer.Wait(0.5f, LateDeactivate).Owner(this).Start();
        }

        public override void OnDeactivate()
        {
            SkillSystem.RemoveModifier(caster, SkillConstants.MODIFIER_SUPER_SLOWED_DOWN);
        }
    }
}
