/*
 * Applies a list of modifier tags to the caster on cast and takes back only the ones that were
 * applied when the behaviour deactivates. OnInit fills the tag list. OnCast stores each id
 * returned by SkillSystem.AddModifier. OnDeactivate removes those ids and empties the list.
 */
using MoonSharp.Interpreter;
using UnityEngine;
using System.Collections.Generic;

namespace DashLegends
{
    public class BEHAVIOUR_ADD_MODIFIER : SkillBehaviour
    {
        private List<string> modifiers = new List<string>();
        private List<string> addedModifiers = new List<string>();

        public override void OnInit(DynValue data = null)
        {
            modifiers = SkillParser.ReadTags(data);
        }

        public override void OnCast()
        {
            if (caster == null)
            {
                LateDeactivate();
                return;
            }

            for (int i = 0; i < modifiers.Count; i++)
            {
                // A null or empty id is not stored, so only modifiers that AddModifier reported
                // are removed later.
                string id = SkillSystem.AddModifier(caster, modifiers[i]);
                if (!string.IsNullOrEmpty(id))
                    addedModifiers.Add(id);
            }
        }

        public override void OnDeactivate()
        {
            if (caster == null)
            {
                return;
            }

            for (int i = 0; i < addedModifiers.Count; i++)
            {
                // Removal walks the added ids and passes each id by the same index.
                SkillSystem.RemoveModifier(caster, addedModifiers[i]);
            }
            addedModifiers.Clear();
        }
    }
}
