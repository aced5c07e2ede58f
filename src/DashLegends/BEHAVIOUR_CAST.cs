/*
 * Casts another skill by id, once per target or once when there are no targets, and gives each new
 * skill a Position. PositionTag can first replace the inherited Position with the current caster's
 * or the parent caster's position. The behaviour always deactivates after casting; remote
 * instances deactivate without casting.
 */
using UnityEngine;
using MoonSharp.Interpreter;
using EltaDex.Utils;

namespace DashLegends
{
    public class BEHAVIOUR_CAST : SkillBehaviour
    {
        public string Skill;
        public bool CastAsTarget;
        public bool CastAsParentCaster;

        public override void OnInit(DynValue data)
        {
            Skill = data.Table.Get("Skill").CastToString();
            CastAsTarget = data.Table.Get("CastAsTarget").IsNilOrNan() ? false : data.Table.Get("CastAsTarget").CastToBool();
            CastAsParentCaster = data.Table.Get("CastAsParentCaster").IsNilOrNan() ? false : data.Table.Get("CastAsParentCaster").CastToBool();
            PositionTag = data.Table.Get("PositionTag").IsNilOrNan() ? string.Empty : data.Table.Get("PositionTag").CastToString();
        }

        public override void OnCast()
        {
            if (IsRemote)
            {
                LateDeactivate();
                return;
            }

            if (PositionTag == SkillConstants.CURRENT_CASTER)
            {
                Position = caster.transform.position;
            }

            if (PositionTag == SkillConstants.PARENT_CASTER)
            {
                Position = parent.caster.transform.position;
            }

            if(targets != null && targets.Count > 0)
            {
                for (int i = 0; i < targets.Count; i++)
                {
                    GameObject casterToUse = caster;
                    casterToUse = CastAsTarget ? targets[i] : casterToUse;
                    // CastAsParentCaster is applied last, so when both flags are set the parent's
                    // caster wins over the target.
                    casterToUse = CastAsParentCaster ? parent.caster : casterToUse;

                    SkillBehaviour skill = SkillSystem.Create(Skill, casterToUse).Set<Vector3>("Position", Position);
                    SkillSystem.Cast(skill);
                }
            }
            else
            {
                // Without targets, CastAsTarget has no effect, and the skill is cast once from the
                // caster or from the parent's caster.
                SkillBehaviour skill = SkillSystem.Create(Skill, CastAsParentCaster ? parent.caster : caster).Set<Vector3>("Position", Position);
                SkillSystem.Cast(skill);
            }

            LateDeactivate();
        }
    }
}
