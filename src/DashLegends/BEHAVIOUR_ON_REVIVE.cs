/*
 * While active, listens for PLAYER_REVIVED from the caster. On the client that owns the caster's
 * photon view, it casts the named Skill, either always or with SkillChance percent odds, and can
 * then deactivate the parent.
 */
using MoonSharp.Interpreter;
using EltaDex;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends {

    public class BEHAVIOUR_ON_REVIVE : SkillBehaviour, IGameEvent {

        public string Skill;
        public bool DeactivateOnCast;
        public int SkillChance = 100;

        public override void OnInit(DynValue data) {
            Skill = data.Table.Get("Skill").CastToString();
            // A missing SkillChance keeps the default 100, which skips the roll. A missing
            // DeactivateOnCast means false.
            SkillChance = data.Table.Get("SkillChance").IsNilOrNan() ? SkillChance : (int)data.Table.Get("SkillChance").CastToNumber().Value;
            DeactivateOnCast = data.Table.Get("DeactivateOnCast").IsNilOrNan() ? false : data.Table.Get("DeactivateOnCast").CastToBool();
        }

        public override void OnCast() {

            this.On<PlayerEvent>("PLAYER_REVIVED", delegate (PlayerEvent e) {

                if (e.sender != caster || caster == null) {
                    return;
                }

                Character characterController = RaceWorld.GetCharacterByGO(caster);

                if (characterController == null || !characterController.Network.photonView.isMine) {
                    return;
                }

                // Example: SkillChance 30 rolls the chance, while 100 casts without rolling.
                if(SkillChance != 100) {
                    if (SkillSystem.Chance(SkillChance)) {
                        SkillSystem.Cast(Skill, caster);
                    }
                }
                else {
                    SkillSystem.Cast(Skill, caster);
                }

                // This runs whether or not the roll succeeded, so with DeactivateOnCast a failed
                // roll still ends the parent.
                if (DeactivateOnCast) {
                    parent.LateDeactivate();
                }

            });
        }

        public override void OnDeactivate() {
            this.UnsubscribeAll();
        }

    }

}
