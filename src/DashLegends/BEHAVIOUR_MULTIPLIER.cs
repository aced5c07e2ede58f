/*
 * Holds a typed scaling factor read from Lua. ApplyMultiplier multiplies a caller's value by the
 * factor of each BEHAVIOUR_MULTIPLIER on the caster whose Type matches.
 */
using MoonSharp.Interpreter;
using System.Collections.Generic;
using UnityEngine;

namespace DashLegends {

    public class BEHAVIOUR_MULTIPLIER : SkillBehaviour {

        public string Type;
        public float Multiplier = 1.0f;

        public override void OnInit(DynValue data) {
            this.Multiplier = (float)data.Table.Get("Multiplier").CastToNumber().Value;
            this.Type = data.Table.Get("Type").CastToString();
        }

        public static void ApplyMultiplier(GameObject caster, string multiplierType, ref float multiplier) {

            List<BEHAVIOUR_MULTIPLIER> behaviours = SkillSystem.GetBehaviours<BEHAVIOUR_MULTIPLIER>(caster);

            for (int i = 0; i < behaviours.Count; i++) {

                if (behaviours[i].Type != multiplierType) {
                    continue;
                }

                // Matching factors compound: factors of 1.5 and 2.0 turn 10 into 30. If none
                // match, the value is unchanged.
                multiplier = multiplier * behaviours[i].Multiplier;

            }
        }

    }

}
