/*
 * Pulls every target of the skill toward the caster each frame until a target arrives or is gone.
 * OnCast starts a per-frame timer owned by this behaviour, and OnDeactivate stops it; remote
 * instances do neither.
 */
using MoonSharp.Interpreter;
using UnityEngine;
using EltaDex.Utils;

namespace DashLegends
{
    public class BEHAVIOUR_ATTRACT : SkillBehaviour
    {
        public float Force = 1f;
        public bool AllowDeadCaster;

        private TimerTask attractorTimer;

        public override void OnInit(DynValue data = null)
        {
            Force = (float)data.Table.Get("Force").CastToNumber();
            AllowDeadCaster =  data.Table.Get("AllowDeadCaster").CastToBool();
        }

        public override void OnCast()
        {
            if (IsRemote)
                return;

            // Targets are pulled toward a point 1.4 units above the caster's position.
            Vector3 charHalfHeight = new Vector3(0f, 1.4f, 0f);

            attractorTimer = Timer.OnFrame(() => {
                // While the caster has the dead modifier and AllowDeadCaster is false, frames are
                // skipped without pulling.
                if (!AllowDeadCaster && SkillSystem.HasModifier(caster, SkillConstants.MODIFIER_DEAD))
                    return;

                ForEachTarget((target) => {
                    if (target == null || caster == null || !target.activeInHierarchy)
                    {
                        RemoveTarget(target);
                        LateDeactivate();
                        return;
                    }

                    Vector3 dir = caster.transform.position + charHalfHeight - target.transform.position;
                    // Within 0.6 units of that point, the target is dropped and the whole
                    // behaviour deactivates. The same happens when the target or caster is missing
                    // or the target is inactive.
                    if (dir.magnitude <= 0.6)
                    {
                        RemoveTarget(target);
                        LateDeactivate();
                        return;
                    }

                    dir.Normalize();
                    // Force is in units per second: with Force 10 and a 0.02 s frame, a target
                    // moves 0.2 units.
                    target.transform.position += dir * Force * Time.deltaTime;
                });

                if(targets.Count == 0)
                    LateDeactivate();
            }).Owner(this).Start();
        }

        public override void OnDeactivate()
        {
            if (IsRemote)
                return;
            attractorTimer.Stop();
        }
    }
}
