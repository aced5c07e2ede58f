/*
 * Passive marker that BEHAVIOUR_PET_STEAL looks for on a target. CanProtect rolls ProtectChance,
 * which defaults to 100, each time it is called.
 */
using MoonSharp.Interpreter;
using EltaDex;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends {

    public class BEHAVIOUR_PET_STEAL_PROTECT : SkillBehaviour, IGameEvent {

        public int ProtectChance = 100;

        public override void OnInit(DynValue data) {
            ProtectChance = data.Table.Get("ProtectChance").IsNilOrNan() ? ProtectChance : (int)data.Table.Get("ProtectChance").CastToNumber().Value;
        }

        public bool CanProtect() {
            // Each call makes a fresh roll, so repeated steal attempts are decided independently.
            bool result = SkillSystem.Chance(ProtectChance);
            return result;
        }

        public override void OnCast() {

        }

    }

}
