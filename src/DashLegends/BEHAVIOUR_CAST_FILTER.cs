/*
 * Listens for skill creation and, with FilterChance, swaps one skill id for the empty skill and
 * casts a set of follow-up behaviours. OnCast subscribes to LOCAL_SKILL_CREATE and OnDeactivate
 * unsubscribes everything, so the filter only acts while this behaviour is active.
 */
using MoonSharp.Interpreter;
using UnityEngine;
using System.Collections.Generic;
using EltaDex.Utils;

namespace DashLegends
{
    public class BEHAVIOUR_CAST_FILTER : SkillBehaviour, IGameEvent
    {
        public string Skill;
        public int FilterChance;
        public List<SkillBehaviourDefinition> OnFilter;

        public override void OnInit(DynValue data = null)
        {
            Skill = data.Table.Get("Skill").CastToString();
            FilterChance = (int)data.Table.Get("FilterChance").CastToNumber();
            OnFilter = SkillParser.ReadBehaviours(data.Table.Get("OnFilter"));
        }

        public override void OnCast()
        {
            this.On<SkillEvent>(SkillEvent.LOCAL_SKILL_CREATE, (SkillEvent e) => {
                Character character = RaceWorld.GetCharacterByGO(e.caster);
                if (character == null || e.id != Skill)
                    return;

                if (SkillSystem.Chance(FilterChance))
                {
                    string toEmpty = SkillSystem.EMPTY_SKILL;
                    // CAST_ID_CHANGE carries EMPTY_SKILL as the new id for the skill being
                    // created, just before the OnFilter behaviours are cast.
                    SkillEvent.Emit(SkillEvent.CAST_ID_CHANGE, null, null, null, null, null, null, null, null, toEmpty);

                    CastOnFilter();
                }
            });
        }

        private void CastOnFilter()
        {
            if (OnFilter == null)
                return;
            for (int i = 0; i < OnFilter.Count; i++)
            {
                // Each OnFilter behaviour is added under this one and cast with this behaviour's
                // caster, targets and local status.
                Add(OnFilter[i]).Caster(caster).SetTargets(targets).NetworkStatus(IsLocal).Cast();
            }
        }

        public override void OnDeactivate()
        {
            this.UnsubscribeAll();
        }
    }
}
