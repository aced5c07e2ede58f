/*
 * Grants the caster a timed invincibility modifier with a blinking effect, and ends it after Time
 * seconds through a timer tagged with the character's instance ID. OnCast either bails out and
 * marks itself expired, or starts the blink, the timer and the modifier. OnDeactivate undoes all
 * three once, guarded by IsExpired.
 */
using MoonSharp.Interpreter;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends {

    public class BEHAVIOUR_INVINCIBLE : SkillBehaviour {

        public float Time;

        private Character casterCharacter;

        /// <summary>
        /// Set when the cast was skipped or cleanup already ran, so OnDeactivate never removes a
        /// modifier this instance did not add and never repeats the cleanup.
        /// </summary>
        private bool IsExpired;

        public override void OnCast() {

            DoesReset = true;

            casterCharacter = RaceWorld.GetCharacterByGO(caster);

            // An invincible modifier that is already present belongs to another instance, so this
            // one deactivates without touching it.
            if (SkillSystem.HasModifier(caster, SkillConstants.MODIFIER_INVINCIBLE) || casterCharacter == null) {
                IsExpired = true;
                LateDeactivate();
                return;
            }

            casterCharacter.Effects.Blink(Time);

            Timer
                .Wait(Time, () => LateDeactivate())
                .Tag(casterCharacter.instanceID)
                .Owner(this)
                .Unique()
                .Start();
            
            SkillSystem.AddModifier(caster, SkillConstants.MODIFIER_INVINCIBLE);
        }

        public override void OnDeactivate() {

            if (casterCharacter == null || IsExpired) return;

            IsExpired = true;

            casterCharacter.Effects.StopBlink();
            SkillSystem.RemoveModifier(caster, SkillConstants.MODIFIER_INVINCIBLE);
            // Runs after the modifier is removed, so the obstacle check sees the character as no
            // longer invincible.
            casterCharacter.Collision.CheckForOverObstacle();
        }

    }

}
