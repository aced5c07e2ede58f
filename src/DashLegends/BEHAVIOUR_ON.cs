/*
 * Listens for a named skill event while active. Each time the event targets the caster, it casts
 * the configured Call behaviours on the caster with that target. It subscribes in OnCast and drops
 * every subscription in OnDeactivate.
 */
using MoonSharp.Interpreter;
using System.Collections.Generic;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends {

    public class BEHAVIOUR_ON : SkillBehaviour, IGameEvent {

        public string Event;
        public List<SkillBehaviourDefinition> OnCallDefinitions;

        public override void OnInit(DynValue data) {
            Event = data.Table.Get("Event").CastToString();
            OnCallDefinitions = SkillParser.ReadBehaviours(data.Table.Get("Call"));
        }

        public override void OnCast() {

            // With no event name nothing is subscribed, so the Call behaviours never run.
            if (string.IsNullOrEmpty(Event)) {
                return;
            }

            this.On<SkillEvent>(Event, ExecuteCall);
        }

        private void ExecuteCall(SkillEvent e) {
            
            // Events aimed at any other object are ignored.
            if (e.target != caster) {
                return;
            }

            if (OnCallDefinitions != null) {
                for (int i = 0; i < OnCallDefinitions.Count; i++) {
                    Add(OnCallDefinitions[i])
                        .Caster(caster)
                        .SetTarget(e.target)
                        .NetworkStatus(IsLocal)
                        .Cast();
                }
            }
        }

        public override void OnDeactivate() {
            this.UnsubscribeAll();
        }

    }

}
