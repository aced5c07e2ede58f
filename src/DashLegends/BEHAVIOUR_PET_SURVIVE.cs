/*
 * Passive behaviour: casting does nothing by itself. SurviveCheck rolls SurviveChance when other
 * code calls it, and on success it casts each OnSurvive behaviour with this behaviour's caster and
 * targets.
 */
using MoonSharp.Interpreter;
using System.Collections.Generic;
using EltaDex;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends {

    public class BEHAVIOUR_PET_SURVIVE : SkillBehaviour, IGameEvent {

        public int SurviveChance;
        public List<SkillBehaviourDefinition> OnSurvive;

        public override void OnInit(DynValue data) {
            // Unlike the other chance fields, SurviveChance has no default and is always read from
            // the data.
            SurviveChance = (int)data.Table.Get("SurviveChance").CastToNumber().Value;
            OnSurvive = SkillParser.ReadBehaviours(data.Table.Get("OnSurvive"));
        }

        public override void OnCast() {

        }

        public bool SurviveCheck() {
            bool result = SkillSystem.Chance(SurviveChance);
            if (result) {
                CastOnSurvive();
            }
            return result;
        }

        private void CastOnSurvive() {

            if (OnSurvive == null) {
                return;
            }

            for (int i = 0; i < OnSurvive.Count; i++) {
                Add(OnSurvive[i]).Caster(caster).SetTargets(targets).NetworkStatus(IsLocal).Cast();
            }
        }

        public override void OnDeactivate() {

        }

    }

}
