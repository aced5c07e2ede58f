/*
 * On the local side only, scans the parent's targets on each step of a timer for a modifier of the
 * configured Type. For each target that has it, every Call behaviour is cast with that target
 * alone. The scan keeps running until OnDeactivate stops it.
 */
using MoonSharp.Interpreter;
using System.Collections.Generic;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends {

    public class BEHAVIOUR_ON_ADD_MODIFIER : SkillBehaviour {

        public string Type;
        public List<SkillBehaviourDefinition> Call;

        TimerTask ModifierScan;

        public override void OnInit(DynValue data) {
            Type = data.Table.Get("Type").CastToString();
            Call = SkillParser.ReadBehaviours(data.Table.Get("Call"));
        }

        public override void OnCast() {

            if (IsRemote) {
                return;
            }

            // A repeated cast while a scan already exists does not start a second timer.
            if(ModifierScan != null) {
                return;
            }

            if (Call == null) {
                return;
            }

            ModifierScan = Timer
                .Create(1.0f, -1)
                .OnStep(() => {
                    // Targets are copied from the parent on every step, so changes to the parent's
                    // list are picked up on the next scan.
                    targets = parent.targets;
                    ForEachTarget((target) => {

                        if (!SkillSystem.HasModifier(target, Type)) {
                            return;
                        }

                        // Each matching target gets its own one-element list, so with two of three
                        // targets matching and two Call entries, one step makes four casts.
                        var matched = new List<GameObject> { target };
                        for (int i = 0; i < Call.Count; i++) {
                            SkillBehaviour.Create(Call[i])
                                .Caster(caster)
                                .NetworkStatus(IsLocal)
                                .Set<bool>("LocalOnly", LocalOnly)
                                .SetTargets(matched).Cast();
                        }
                    });
                })
                .Start();
        }

        public override void OnDeactivate() {
            if(ModifierScan != null) {
                ModifierScan.Stop();
            }
        }

    }

}
