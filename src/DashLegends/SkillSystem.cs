/*
 * Holds the global skill registry and runtime skill state as static members. Init wires up Lua,
 * the export hook and the cast and deactivate events, then compiles the stored script. The
 * script's export calls fill skillPrototypes through SkillParser and give each ID a short key in
 * CastIDMap. Create clones a prototype for a caster after listeners may swap the ID and after the
 * cast limit is checked; Cast runs the clone and announces it. Remote packets are mapped back to
 * names through CastIDMap and cast as remote clones, while modifier names per GameObject and
 * per-caster cooldowns are tracked alongside.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using EltaDex.Utils;
using System.IO;
using MoonSharp.Interpreter;

namespace DashLegends
{
    public class SkillSystem
    {
        /// <summary>
        /// Skill script as last saved from a remote source, stored encoded under the device's
        /// persistent data path.
        /// </summary>
        public static string DEFINITIONS_FILE = Path.Combine(DeviceInfo.PersistentDataPath, "Skills.lua");
        public static string SKILLS_PATH = Globals.AssetPath + "/Skills";
        /// <summary>
        /// Keeps its last value, "0" at start, when a loaded script defines no SKILLS_VERSION.
        /// </summary>
        public static string version = "0";
        /// <summary>
        /// Short keys for behaviour names and skill IDs, handed out in registration order, so a key
        /// resolves correctly only against a map filled in the same order.
        /// </summary>
        public static Dictionary<short, string> CastIDMap = new Dictionary<short, string>();
        /// <summary>
        /// Set only at the end of Init, after which further Init calls return at once.
        /// </summary>
        public static bool IsInitialized = false;
        public static Dictionary<string, SkillBehaviour> skillPrototypes = new Dictionary<string, SkillBehaviour>();
        /// <summary>
        /// Kept in step with the BEHAVIOUR_CAST and BEHAVIOUR_DEACTIVATE events subscribed in Init.
        /// </summary>
        public static List<SkillBehaviour> activeBehaviours = new List<SkillBehaviour>();
        /// <summary>
        /// Modifier names per GameObject; a target keeps its entry, possibly as an empty list,
        /// after its modifiers are removed.
        /// </summary>
        public static Dictionary<GameObject, List<string>> Modifiers = new Dictionary<GameObject, List<string>>();
        /// <summary>
        /// One entry per behaviour ID and caster pair, added on the first check; this class removes
        /// none.
        /// </summary>
        public static List<SkillBehaviourCooldown> behaviourCooldowns = new List<SkillBehaviourCooldown>();


        /// <summary>
        /// Shared zero-length source for GetBehaviours, which copies it so callers never receive
        /// this instance.
        /// </summary>
        private static List<SkillBehaviour> EMPTY_LIST = new List<SkillBehaviour>();
        /// <summary>
        /// Sentinel ID that a CAST_ID_CHANGE listener can set during Create to cancel the creation.
        /// </summary>
        public static string EMPTY_SKILL = "skill_empty";

        /// <summary>
        /// Order matters here: LuaMap must be initialized and export registered before
        /// LoadLocalSource compiles the script, because the script reports its skills by calling
        /// export.
        /// </summary>
        public static void Init()
        {
            if (IsInitialized) return;

            LuaMap.Init();
            LuaMap.Register("export", new Action<DynValue>(export));
            LuaMap.RegisterStaticMembers(typeof(SkillConstants));
            LuaMap.RegisterStaticMembers(typeof(SkillEvent));

            GameEvent.On<SkillEvent>("SkillSystem", SkillEvent.BEHAVIOUR_CAST, (e) => {
                Register(e.sender as SkillBehaviour);
            });

            GameEvent.On<SkillEvent>("SkillSystem", SkillEvent.BEHAVIOUR_DEACTIVATE, (e) => {
                Unregister(e.sender as SkillBehaviour);
            });

            LoadLocalSource();

            SkillNetwork.Init();

            L.AddTagParser("SkillSystem", LuaMap.GetAsText);

            IsInitialized = true;
        }

        /// <summary>
        /// Leaves the current prototypes as they are if no saved file exists. Otherwise both maps
        /// are cleared and behaviour names are registered first, so they take the lowest cast keys
        /// and the skill IDs exported during Compile follow them.
        /// </summary>
        public static void LoadLocalSource()
        {
            if(!File.Exists(DEFINITIONS_FILE))
            {
                return;
            }

            string encrypted = Helpers.OpenFileSync(DEFINITIONS_FILE);

            skillPrototypes.Clear();
            CastIDMap.Clear();

            RegisterSupportedBehaviours();

            // The stored text went through GameGuard.Encode when saved, so it is passed through
            // GameGuard.Decode before compiling.
            LuaMap.Compile(GameGuard.Decode(encrypted, false));

            version = LuaMap.Get("SKILLS_VERSION").IsNotNil() ? LuaMap.Get("SKILLS_VERSION").CastToString() : version;
        }

        /// <summary>
        /// Same rebuild as LoadLocalSource but from source text already in hand; the text is then
        /// saved so a later LoadLocalSource can rebuild the same prototypes.
        /// </summary>
        public static void LoadRemoteSource(string source)
        {
            skillPrototypes.Clear();
            CastIDMap.Clear();

            RegisterSupportedBehaviours();

            LuaMap.Compile(source);

            version = LuaMap.Get("SKILLS_VERSION").IsNotNil() ? LuaMap.Get("SKILLS_VERSION").CastToString() : version;

            SaveLocalSource(source);
        }

        public static void SaveLocalSource(string source)
        {
            File.WriteAllText(DEFINITIONS_FILE, GameGuard.Encode(source, false));
        }

        /// <summary>
        /// The key is the current count, so keys run 0, 1, 2 and so on without gaps, and a name
        /// registered twice gets two keys.
        /// </summary>
        private static void RegisterCastID(string id)
        {
            CastIDMap.Add((short)CastIDMap.Count, id);
        }

        /// <summary>
        /// A name absent from the map yields the default key 0.
        /// </summary>
        public static short CastIDToKey(string id)
        {
            return CastIDMap.FirstOrDefault(x => x.Value == id).Key;
        }

        /// <summary>
        /// An unknown key yields null, which RemoteSkillCast checks for.
        /// </summary>
        public static string KeyToCastID(short key)
        {
            return CastIDMap.FirstOrDefault(x => x.Key == key).Value;
        }

        /// <summary>
        /// Scans this assembly for types named DashLegends.BEHAVIOUR_ and registers each stripped
        /// name, such as Modifier for BEHAVIOUR_Modifier, with LuaMap and as a cast ID; names
        /// containing Anon are skipped.
        /// </summary>
        public static void RegisterSupportedBehaviours()
        {
            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();

            System.Type[] type = myAssembly.GetTypes();

            for (int i = 0; i < type.Length; i++)
            {
                string name = type[i].ToString();

                if (name.Contains("DashLegends.BEHAVIOUR_") && !name.Contains("Anon"))
                {
                    name = name.Replace("DashLegends.BEHAVIOUR_", string.Empty);
                    LuaMap.Register(name, name);
                    RegisterCastID(name);
                }
            }
        }

        /// <summary>
        /// Adding twice has no effect, so a repeated cast event does not duplicate a behaviour;
        /// Unregister is guarded the same way.
        /// </summary>
        public static void Register(SkillBehaviour behaviour)
        {
            if(activeBehaviours.Contains(behaviour))
            {
                return;
            }

            activeBehaviours.Add(behaviour);
        }

        public static void Unregister(SkillBehaviour behaviour)
        {
            if (!activeBehaviours.Contains(behaviour))
            {
                return;
            }

            activeBehaviours.Remove(behaviour);
        }

        /// <summary>
        /// Counts active instances of one skill ID for one caster; a null caster matches behaviours
        /// whose caster is null.
        /// </summary>
        public static int CastCount(string behaviourID, GameObject caster)
        {
            int result = 0;

            for (int i = 0; i < activeBehaviours.Count; i++)
            {
                SkillBehaviour behaviour = activeBehaviours[i];

                if (behaviour.caster == caster && behaviour.ID == behaviourID)
                {
                    result++;
                }
            }

            return result;
        }

        public static bool HasModifier(GameObject target, string modifier)
        {
            if(target == null)
            {
                return false;
            }

            if (!Modifiers.ContainsKey(target))
            {
                return false;
            }

            List<string> modifiersList = Modifiers[target];

            if(modifiersList.Count == 0)
            {
                return false;
            }

            return modifiersList.Contains(modifier);
        }

        /// <summary>
        /// Returns the modifier and emits MODIFIER_ADDED when it is newly added; returns an empty
        /// string and emits nothing if the target already has it.
        /// </summary>
        public static string AddModifier(GameObject target, string modifier)
        {
            if(!Modifiers.ContainsKey(target))
            {
                Modifiers[target] =  new List<string>();
            }

            if(Modifiers[target].Contains(modifier))
            {
                return string.Empty;
            }

            Modifiers[target].Add(modifier);
            SkillEvent.Emit(SkillEvent.MODIFIER_ADDED, null, null, null, null, null, null, target, null, modifier);

            return modifier;
        }

        /// <summary>
        /// Does nothing when the target has no list or an empty one; otherwise removes the name and
        /// emits MODIFIER_REMOVED.
        /// </summary>
        public static void RemoveModifier(GameObject target, string modifier)
        {
            if (!Modifiers.ContainsKey(target))
            {
                return;
            }

            List<string> modifiersList = Modifiers[target];

            if (modifiersList.Count == 0)
            {
                return;
            }

            modifiersList.Remove(modifier);
            SkillEvent.Emit(SkillEvent.MODIFIER_REMOVED, null, null, null, null, null, null, target, null, modifier);
        }

        public static void RemoveAllModifiers(GameObject target)
        {
            if (!Modifiers.ContainsKey(target))
            {
                return;
            }

            List<string> modifiersList = Modifiers[target];

            if (modifiersList.Count == 0)
            {
                return;
            }

            // Runs backwards because each RemoveModifier call shrinks this same list; each removal
            // emits its own event.
            for (int i = modifiersList.Count - 1; i >= 0; i--)
            {
                RemoveModifier(target, modifiersList[i]);
            }
        }

        /// <summary>
        /// Matches the exact runtime type, not subclasses, and returns the first match in
        /// activation order, or null.
        /// </summary>
        public static T GetBehaviour<T>(GameObject target) where T : SkillBehaviour
        {
            for (int i = 0; i < activeBehaviours.Count; i++)
            {
                if (activeBehaviours[i].caster == target && activeBehaviours[i].GetType() == typeof(T))
                {
                    return (T)activeBehaviours[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns EMPTY_BEHAVIOUR rather than null when nothing matches, as GetBehaviourByID does
        /// too.
        /// </summary>
        public static SkillBehaviour GetBehaviourByNetworkID(string networkID)
        {
            for (int i = 0; i < activeBehaviours.Count; i++)
            {
                if (activeBehaviours[i].networkID == networkID)
                {
                    return activeBehaviours[i];
                }
            }

            return SkillBehaviour.EMPTY_BEHAVIOUR;
        }

        public static SkillBehaviour GetBehaviourByID(string ID)
        {
            for (int i = 0; i < activeBehaviours.Count; i++)
            {
                if (activeBehaviours[i].ID == ID)
                {
                    return activeBehaviours[i];
                }
            }

            return SkillBehaviour.EMPTY_BEHAVIOUR;
        }

        public static void RemoveTarget(GameObject target)
        {
            for (int i = 0; i < activeBehaviours.Count; i++)
            {
                activeBehaviours[i].RemoveTarget(target);
            }
        }

        /// <summary>
        /// Returns a new list in every case, so callers may change it; when nothing matches the
        /// list is empty.
        /// </summary>
        public static List<T> GetBehaviours<T>(GameObject target) where T : SkillBehaviour
        {
            List<T> result = null;

            for (int i = 0; i < activeBehaviours.Count; i++)
            {
                if (activeBehaviours[i].caster != target ||
                    activeBehaviours[i].GetType() != typeof(T))
                {
                    continue;
                }

                if (result == null)
                {
                    result = new List<T>();
                }

                result.Add((T)activeBehaviours[i]);
            }

            if (result == null)
            {
                return EMPTY_LIST.Cast<T>().ToList();
            }

            return result;
        }

        /// <summary>
        /// Deactivates only the caster's behaviours that are flagged DoesReset.
        /// </summary>
        public static void ResetAllBehaviours(GameObject caster)
        {
            DeactivateAllBehaviours(caster, true);
        }

        /// <summary>
        /// Selects activated behaviours cast by the caster or whose direct parent was cast by it;
        /// only one parent level is checked.
        /// </summary>
        public static void DeactivateAllBehaviours(GameObject caster, bool OnlyWithReset = false)
        {
            if (activeBehaviours == null)
            {
                return;
            }

            // Matches are collected first and deactivated afterwards, since deactivation can reach
            // Unregister through the BEHAVIOUR_DEACTIVATE event and shrink activeBehaviours during
            // the scan.
            List<SkillBehaviour> toDeactivate = new List<SkillBehaviour>();

            for (int i = activeBehaviours.Count - 1; i >= 0; i--)
            {
                SkillBehaviour behaviour = activeBehaviours[i];

                if (!behaviour.CastActivated)
                {
                    continue;
                }

                if (!behaviour.DoesReset && OnlyWithReset)
                {
                    continue;
                }

                bool conditions = behaviour.caster == caster;
                conditions = conditions || (behaviour.parent != null && behaviour.parent.caster == caster);

                if (!conditions)
                {
                    continue;
                }
                toDeactivate.Add(behaviour);
            }

            if (toDeactivate.Count > 0)
            {
                for (int i = 0; i < toDeactivate.Count; i++)
                {
                    toDeactivate[i].Deactivate();
                }
                toDeactivate.Clear();
            }

            toDeactivate = null;
        }

        public static bool HasPrototype(string skillID)
        {
            return skillPrototypes.ContainsKey(skillID);
        }

        /// <summary>
        /// Ignores null and EMPTY_BEHAVIOUR, so a result from Create can be passed straight in.
        /// </summary>
        public static void Cast(SkillBehaviour skill)
        {
            if (skill == null || skill == SkillBehaviour.EMPTY_BEHAVIOUR)
            {
                return;
            }

            skill.Cast();

            SkillEvent.Emit(SkillEvent.LOCAL_SKILL_CAST, skill);
        }

        public static void Cast(string skillID, GameObject caster = null)
        {
            SkillBehaviour skill = Create(skillID, caster);

            if(skill == null || skill == SkillBehaviour.EMPTY_BEHAVIOUR)
            {
                return;
            }

            Cast(skill);
        }

        /// <summary>
        /// Returns EMPTY_BEHAVIOUR, not null, for an unknown ID, a cancelled creation or a reached
        /// cast limit.
        /// </summary>
        public static SkillBehaviour Create(string skillID, GameObject caster = null)
        {
            if (!skillPrototypes.ContainsKey(skillID))
            {
                return SkillBehaviour.EMPTY_BEHAVIOUR;
            }

            // A temporary handler lets listeners of LOCAL_SKILL_CREATE replace skillID through
            // CAST_ID_CHANGE; it is unsubscribed right after the emit, so it affects only this
            // call.
            GameEvent.On<SkillEvent>(typeof(SkillSystem), SkillEvent.CAST_ID_CHANGE, (e) =>
            {
                skillID = e.id;
            });

            SkillEvent.Emit(SkillEvent.LOCAL_SKILL_CREATE, null, caster, null, null, null, null, null, null, skillID);

            GameEvent.Unsubscribe(typeof(SkillSystem), SkillEvent.CAST_ID_CHANGE);

            if (skillID == SkillSystem.EMPTY_SKILL)
            {
                return SkillBehaviour.EMPTY_BEHAVIOUR;
            }

            SkillBehaviour prototype = skillPrototypes[skillID];

            // A CastLimit of -1 means unlimited; with CastLimit 2 and two active copies for this
            // caster, no new copy is made.
            if (prototype.CastLimit > -1)
            {
                if (prototype.CastLimit <= SkillSystem.CastCount(skillID, caster))
                {
                    // Instead of a new copy, each expire behaviour of this caster whose parent is
                    // this skill gets the prototype's Expire time added.
                    if(prototype.StackOnLimit)
                    {
                        List<BEHAVIOUR_EXPIRE> similarBehaviours = GetBehaviours<BEHAVIOUR_EXPIRE>(caster);

                        for (int i = 0; i < similarBehaviours.Count; i++)
                        {
                            if (similarBehaviours[i].parent == null || similarBehaviours[i].parent.ID != skillID)
                            {
                                continue;
                            }
                            similarBehaviours[i].AddTime(prototype.Expire);
                        }
                    }

                    return SkillBehaviour.EMPTY_BEHAVIOUR;
                }
            }

            SkillBehaviour clone = prototype.Clone().SetLocal().Caster(caster);

            return clone;
        }

        /// <summary>
        /// Drops the packet when the caster or skill key cannot be resolved or the skill is
        /// LocalOnly; otherwise the clone takes the sender's behaviour network ID, targets and
        /// parameter data.
        /// </summary>
        public static void RemoteSkillCast(SkillNetworkPacket packet)
        {
            GameObject caster = SkillNetwork.RemoteFindByNetworkID(packet.NetworkID_Caster);

            if (caster == null)
            {
                return;
            }

            string skillID = KeyToCastID(packet.ID);

            if (skillID == null || !skillPrototypes.ContainsKey(skillID))
            {
                return;
            }

            SkillBehaviour prototype = skillPrototypes[skillID];

            if (prototype.LocalOnly)
            {
                return;
            }

            // Remote clone.

            SkillBehaviour clone = prototype.Clone()
                .Set("networkID", packet.NetworkID_Behaviour)
                .SetRemote()
                .Caster(caster)
                .TargetsFromRemote(packet.Targets)
                .SetParameterData(packet.Data);

            // Remote is not checking conditions like cast limit in case of skills that
            // were a skillmodifier parent but the caster does not have the same.

            clone.Cast();

            SkillEvent.Emit(SkillEvent.REMOTE_SKILL_CAST, clone);
        }

        /// <summary>
        /// Casts a single behaviour type straight from the packet key without going through
        /// prototypes; a key that names no BEHAVIOUR_ type is ignored.
        /// </summary>
        public static void RemoteBehaviourCast(SkillNetworkPacket packet)
        {
            GameObject caster = SkillNetwork.RemoteFindByNetworkID(packet.NetworkID_Caster);

            if (caster == null)
            {
                return;
            }

            System.Type type = System.Type.GetType("DashLegends.BEHAVIOUR_" + KeyToCastID(packet.ID));

            if (type == null)
            {
                return;
            }

            // Cast.

            SkillBehaviour.Create(type)
                .Set("networkID", packet.NetworkID_Behaviour)
                .SetRemote()
                .Caster(caster)
                .TargetsFromRemote(packet.Targets)
                .SetParameterData(packet.Data)
                .Cast();
        }

        /// <summary>
        /// Called from Lua once per skill definition; a later definition with the same ID replaces
        /// the earlier one, and each call registers a further cast key.
        /// </summary>
        public static void export(DynValue definition)
        {
            SkillBehaviour skill = SkillParser.FromLua(definition.Table);

            if (skill == null) return;

            if (!skillPrototypes.ContainsKey(skill.ID))
            {
                skillPrototypes.Add(skill.ID, skill);
            }
            else
            {
                skillPrototypes[skill.ID] = skill;
            }

            RegisterCastID(skill.ID);
        }

        /// <summary>
        /// Rolls 0 to 100 and succeeds when the roll is at most min. A min of 0 always fails
        /// because of the zero check, a min of 100 always succeeds, and a min of 30 succeeds for
        /// rolls 0 to 30.
        /// </summary>
        public static bool Chance(int min)
        {
            int roll = (int)(UnityEngine.Random.value * 100);

            if(roll == 0 && min == 0)
            {
                return false;
            }

            return min >= roll;
        }

        /// <summary>
        /// Picks a truncated threshold between min and max and then rolls against it; with 20 and
        /// 50 and a random value of 0.5 the threshold is 35.
        /// </summary>
        public static bool Chance(int min, int max)
        {
            int roll = min + (int)(UnityEngine.Random.value * (max - min));

            return Chance(roll);
        }

        /// <summary>
        /// The first check for an ID and caster records the time and passes, and later checks fail
        /// until LastTime plus cooldown is reached. With cooldown 2 and LastTime 10, a check at
        /// 11.5 fails, while a check at 12 passes and moves LastTime to 12.
        /// </summary>
        public static bool CooldownHasExpired(string behaviourID, GameObject caster, float cooldown)
        {
            SkillBehaviourCooldown cd = GetCooldown(behaviourID, caster);

            if (cd == null)
            {
                behaviourCooldowns.Add(new SkillBehaviourCooldown { BehaviourID = behaviourID, Caster = caster, LastTime = Time.time});
                return true;
            }

            if (cd.LastTime + cooldown > Time.time)
            {
                return false;
            }
                
            cd.LastTime = Time.time;
            return true;
        }

        /// <summary>
        /// Linear search that returns null when the pair has no entry yet.
        /// </summary>
        private static SkillBehaviourCooldown GetCooldown(string behaviourID, GameObject caster)
        {
            for (int i = 0; i < behaviourCooldowns.Count; i++)
            {
                if(behaviourCooldowns[i].BehaviourID == behaviourID && behaviourCooldowns[i].Caster == caster)
                {
                    return behaviourCooldowns[i];
                }
            }

            return null;
        }
    }
}
