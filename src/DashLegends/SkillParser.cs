/*
 * Turns a Lua table that describes one skill into a configured SkillBehaviour. FromLua reads each
 * scalar setting and falls back to a default for nil or NaN. It passes tag fields to ReadTags and
 * event hook fields to ReadBehaviours, then chains Set calls on a fresh SkillBehaviour.
 * ReadBehaviours matches each entry of a hook table to a DashLegends.BEHAVIOUR_ type found by
 * reflection and keeps the entry's table as that behaviour's data.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using EltaDex.Utils;
using MoonSharp.Interpreter;

namespace DashLegends
{
    public class SkillParser
    {
        /// <summary>
        /// A null table is logged and gives null, which SkillSystem.export treats as nothing to
        /// register; fields left out of a table fall back to the defaults below instead of failing.
        /// </summary>
        public static SkillBehaviour FromLua(Table table)
        {
            if(table == null)
            {
                Debug.Log("A null table was passed to Skill Parser");
                return null;
            }
            
            string ID = table.Get("ID").CastToString();
            // Every optional setting follows one pattern: nil or NaN gives the default, anything
            // else is cast; Reset and StackOnLimit default to false.
            bool reset = !table.Get("Reset").IsNilOrNan() ? table.Get("Reset").CastToBool() : false;
            bool stackOnLimit = !table.Get("StackOnLimit").IsNilOrNan() ? table.Get("StackOnLimit").CastToBool() : false;
            // A missing CastLimit becomes -1, which SkillSystem.Create reads as no limit; numbers
            // are truncated, so 2.9 gives 2.
            int castLimit = !table.Get("CastLimit").IsNilOrNan() ? (int)table.Get("CastLimit").CastToNumber().Value : -1;
            // Expire defaults to -1 and Cooldown to 0.
            float expire = !table.Get("Expire").IsNilOrNan() ? (float)table.Get("Expire").CastToNumber().Value : -1;
            float cooldown = !table.Get("Cooldown").IsNilOrNan() ? (float)table.Get("Cooldown").CastToNumber().Value : 0;
            // Tag fields always come back as lists, empty when the field is absent.
            List<string> targetTag = ReadTags(table.Get("Target"));
            List<string> excludeTarget = ReadTags(table.Get("ExcludeTarget"));
            List<string> cancelCondition = ReadTags(table.Get("CancelCondition"));
            List<string> skipTarget = ReadTags(table.Get("SkipTarget"));
            bool localOnly = table.Get("LocalOnly").IsNilOrNan() ? false : table.Get("LocalOnly").CastToBool();
            bool deactivateOnEmpty = !table.Get("DeactivateOnEmpty").IsNilOrNan() ? table.Get("DeactivateOnEmpty").CastToBool() : false;
            // Hook lists are null, not empty, when their field is missing or is not a table.
            List<SkillBehaviourDefinition> OnCreate = ReadBehaviours(table.Get("OnCreate"));
            List<SkillBehaviourDefinition> OnCast = ReadBehaviours(table.Get("OnCast"));
            List<SkillBehaviourDefinition> OnTarget = ReadBehaviours(table.Get("OnTarget"));
            List<SkillBehaviourDefinition> OnTargetExcluded = ReadBehaviours(table.Get("OnTargetExcluded"));
            List<SkillBehaviourDefinition> OnDeactivate = ReadBehaviours(table.Get("OnDeactivate"));
            List<SkillBehaviourDefinition> OnChanceFail = ReadBehaviours(table.Get("OnChanceFail"));

            // Chance is handed over as the raw Lua value, so SetChance decides how to read it.
            return SkillBehaviour.Create()
                .SetChance(table.Get("Chance"))
                .Set("ID", ID)
                .Set("DoesReset", reset)
                .Set("StackOnLimit", stackOnLimit)
                .Set("Expire", expire)
                .Set("Cooldown", cooldown)
                .Set("CastLimit", castLimit)
                .Set("TargetTags", targetTag)
                .Set("ExcludeTargetTags", excludeTarget)
                .Set("OnCancelCondition", cancelCondition)
                .Set("SkipTarget", skipTarget)
                .Set("LocalOnly", localOnly)
                .Set("DeactivateOnEmpty", deactivateOnEmpty)
                .Set("OnCreateDefinitions", OnCreate)
                .Set("OnCastDefinitions", OnCast)
                .Set("OnTargetDefinitions", OnTarget)
                .Set("OnTargeExcludedtDefinitions", OnTargetExcluded)
                .Set("OnDeactivateDefinitions", OnDeactivate)
                .Set("OnChanceFail", OnChanceFail);
        }

        /// <summary>
        /// Builds one SkillBehaviourDefinition per key of a hook table whose behaviour type exists.
        /// A name with no matching BEHAVIOUR_ class is skipped silently, so a misspelt name in a
        /// script just drops that behaviour. Gives null when the value is null or not a table.
        /// </summary>
        public static List<SkillBehaviourDefinition> ReadBehaviours(DynValue value)
        {
            if (value == null || value.Table == null) return null;

            List<SkillBehaviourDefinition> definitions = new List<SkillBehaviourDefinition>();

            foreach (DynValue key in value.Table.Keys)
            {
                string behaviourName;

                // A string key is itself the behaviour name, as in { Modifier = {...} }; any other
                // key, such as an array index, takes the name from the entry's Behaviour field.
                if(key.ToObject().GetType() == typeof(string))
                {
                    behaviourName = key.CastToString();
                }
                else
                {
                    // Old way to register a behaviour into a Skill was to use this format as shown below:
                    // { Behaviour = "Modifier", ... } - USING THE NEW SYSTEM WE CAN REGISTER MULTIPLE BEHAVIOURS OF
                    // THE SAME TYPE IN THE SAME SKILL: - KEEPING THIS CASE ONLY TO MAINTAIN COMPATIBILITY
                    // We still register behaviours using Behaviour="Modifier" as key and we use this to 
                    // check if its instancing and then the casting system will be notified properly.
                    behaviourName = value.Table.Get(key).Table.Get("Behaviour").CastToString();
                }

                // Find the type.
                System.Type type = System.Type.GetType("DashLegends.BEHAVIOUR_" + behaviourName);

                if (type == null) continue;

                // Create the SkillBehaviourDefinition.
                definitions.Add(new SkillBehaviourDefinition {
                    BehaviourType = type,
                    Data = value.Table.Get(key),
                });
            }

            return definitions;
        }

        /// <summary>
        /// Normalizes a tag field to a list. Nil or NaN gives an empty list. A single value gives
        /// one entry, so "Enemy" becomes ["Enemy"]. A table gives its array part in index order, so
        /// {"A","B"} becomes ["A","B"].
        /// </summary>
        public static List<string> ReadTags(DynValue value)
        {
            List<string> rtn = new List<string>();

			if(value.IsNilOrNan())
			{
				return rtn;
			}

            if (value.Table == null)
            {
                rtn.Add(value.CastToString());
                return rtn;
            }

            // Lua arrays start at 1, so the loop runs from 1 through Length; keyed entries outside
            // the array part are not read.
            for (int i = 1; i <= value.Table.Length; i++)
            {
                rtn.Add(value.Table.Get(i).CastToString());
            }

            return rtn;
        }
    }
}
