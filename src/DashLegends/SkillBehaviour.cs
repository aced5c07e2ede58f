/*
 * Runs data-driven skill effects as a tree of behaviours. Each behaviour is configured from a
 * MoonSharp table in Init, attached under a parent, and started with Cast. Cast checks the cancel
 * condition, the cooldown and the chance roll, then spawns child behaviours from its definition
 * lists around the subclass hooks OnCreate and OnCast. AddTarget filters candidates through skip,
 * exclude and validity tags, and spawns OnTarget children for each accepted target. Deactivate
 * tears the subtree down and can pass deactivation up to the parent. Set, Get and Clone reach
 * fields by their string names through reflection, so those strings must match the field names
 * exactly.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using MoonSharp.Interpreter;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DashLegends
{

    /// <summary>
    /// Base type for every behaviour. Subclasses customise it through OnInit, OnCreate, OnCast and
    /// OnDeactivate.
    /// </summary>
    public class SkillBehaviour
    {
        /// <summary>
        /// Filled by Create from the type name with the "DashLegends.BEHAVIOUR_" prefix removed, so
        /// DashLegends.BEHAVIOUR_EXPIRE gives "EXPIRE". Cast uses it as the cooldown key.
        /// </summary>
        public string ID;
        public GameObject caster;
        public GameObject castProduct;
        /// <summary>
        /// When true, deactivating this behaviour also deactivates its parent. SetupExpire sets it
        /// on the expire child so that the timer ends the behaviour that owns it.
        /// </summary>
        public bool KillParent = false;
        public int CastLimit = -1;
        /// <summary>
        /// ChanceMin 100 together with ChanceMax -1 means the cast always succeeds. A ChanceMax of
        /// -1 means only ChanceMin is used.
        /// </summary>
        public int ChanceMin = 100;
        public int ChanceMax = -1;
        /// <summary>
        /// Deactivate sets this to null, so AddTarget refuses targets after teardown. SetTargets
        /// can make this the same list instance another behaviour holds.
        /// </summary>
        public List<GameObject> targets = new List<GameObject>();
        /// <summary>
        /// On a local cast this is stored under NetworkParam.POSITION. A remote copy reads it back
        /// only while it is still zero.
        /// </summary>
        public Vector3 Position = Vector3.zero;
        /// <summary>
        /// When above zero, Cast asks SkillSystem whether the cooldown for ID on the caster has
        /// expired, and deactivates instead of casting if it has not.
        /// </summary>
        public float Cooldown = 0;
        /// <summary>
        /// When the last child removes itself, the parent is deactivated after a 0.016 second wait
        /// through LateDeactivate.
        /// </summary>
        public bool DeactivateOnEmpty = false;
        public bool DoesReset = false;
        public bool StackOnLimit = false;
        /// <summary>
        /// When above zero, SetupExpire scales it by the caster's expire multiplier and spawns an
        /// EXPIRE child with that duration.
        /// </summary>
        public float Expire = 0;
        public string PositionTag;
        /// <summary>
        /// Created lazily by Param and cleared by Deactivate.
        /// </summary>
        public Dictionary<short, object> ParameterData = null;
        /// <summary>
        /// A behaviour that is both LocalOnly and remote returns from Cast without doing anything.
        /// Every child spawner except CastOnCancel passes LocalOnly on.
        /// </summary>
        public bool IsRemote = false, LocalOnly = false;
        /// <summary>
        /// Set together with IsRemote by SetLocal and SetRemote. It decides whether the chance roll
        /// runs and whether Position is written to or read from ParameterData.
        /// </summary>
        public bool IsLocal = true;
        public List<SkillBehaviour> children = new List<SkillBehaviour>();
        /// <summary>
        /// Counts every child ever attached. RemoveChild never decrements it, so child network IDs
        /// keep increasing after children leave.
        /// </summary>
        public int childrenAdded;
        /// <summary>
        /// Once set it is kept, because ResolveNetworkID returns early when it is non-empty.
        /// </summary>
        public string networkID;
        /// <summary>
        /// Each definition list is filled in Init from the Lua key of the same event. Each of its
        /// entries is spawned as a child when that event happens.
        /// </summary>
        public List<SkillBehaviourDefinition> OnCreateDefinitions;
        public List<SkillBehaviourDefinition> OnCastDefinitions;
        public List<SkillBehaviourDefinition> OnTargetDefinitions;
        /// <summary>
        /// The misspelt name appears as a string in Init and Clone. Renaming the field without
        /// updating those strings makes Set silently do nothing.
        /// </summary>
        public List<SkillBehaviourDefinition> OnTargeExcludedtDefinitions;
        public List<SkillBehaviourDefinition> OnDeactivateDefinitions;
        public List<SkillBehaviourDefinition> OnChanceFail;
        public List<SkillBehaviourDefinition> OnCancel;
        public SkillBehaviour parent;
        /// <summary>
        /// A null or empty list makes VALID_TARGET reject every target.
        /// </summary>
        public List<string> TargetTags;
        /// <summary>
        /// Only entries that contain "MODIFIER_" are checked, by MATCH_EXCLUDE_TAGS.
        /// </summary>
        public List<string> ExcludeTargetTags;
        /// <summary>
        /// Checked against the caster at the start of Cast. A match cancels the cast.
        /// </summary>
        public List<string> OnCancelCondition;
        /// <summary>
        /// Checked against the caster, not the target. A match makes AddTarget refuse every target.
        /// </summary>
        public List<string> SkipTarget;
        /// <summary>
        /// Callbacks registered through MofifyCreateBehaviour. Each one runs on every OnCreate
        /// child before that child casts. Deactivate clears them.
        /// </summary>
        public List<Action<SkillBehaviour>> onCreateFindQueries;
        /// <summary>
        /// Set at the start of Cast. A BEHAVIOUR_PRE_CAST listener may clear it to abort the cast.
        /// Deactivate runs only while it is true, which stops a second teardown.
        /// </summary>
        public bool CastActivated;
        public bool IsExplicit;
        /// <summary>
        /// Shared sentinel instance. Set, Get, Cast, Deactivate and the child lookups return early
        /// when called on it.
        /// </summary>
        public static SkillBehaviour EMPTY_BEHAVIOUR = new SkillBehaviour();

        /// <summary>
        /// Missing, nil or NaN keys leave each value at its default. A chance given as either a
        /// number or a pair goes through SetChance. OnInit runs even when data is null.
        /// </summary>
        public SkillBehaviour Init(DynValue data = null)
        {

            if (data != null && data.Table != null)
            {
                KillParent = data.Table.Get("KillParent").IsNilOrNan() ? false : data.Table.Get("KillParent").CastToBool();
                Cooldown = data.Table.Get("Cooldown").IsNilOrNan() ? 0 : (float)data.Table.Get("Cooldown").CastToNumber().Value;
                Expire = data.Table.Get("Expire").IsNilOrNan() ? 0f : (float)data.Table.Get("Expire").CastToNumber().Value;
                LocalOnly = data.Table.Get("LocalOnly").IsNilOrNan() ? false : data.Table.Get("LocalOnly").CastToBool();
                DeactivateOnEmpty = data.Table.Get("DeactivateOnEmpty").IsNilOrNan() ? false : data.Table.Get("DeactivateOnEmpty").CastToBool();
                IsExplicit = data.Table.Get("IsExplicit").IsNilOrNan() ? false : data.Table.Get("IsExplicit").CastToBool();
                SetChance(data.Table.Get("Chance"));
                // Assigned by name through Set, so each string must equal the field name.
                Set<List<SkillBehaviourDefinition>>("OnCreateDefinitions", SkillParser.ReadBehaviours(data.Table.Get("OnCreate")));
                Set<List<SkillBehaviourDefinition>>("OnCastDefinitions", SkillParser.ReadBehaviours(data.Table.Get("OnCast")));
                Set<List<SkillBehaviourDefinition>>("OnTargetDefinitions", SkillParser.ReadBehaviours(data.Table.Get("OnTarget")));
                Set<List<SkillBehaviourDefinition>>("OnTargeExcludedtDefinitions", SkillParser.ReadBehaviours(data.Table.Get("OnTargetExcluded")));
                Set<List<SkillBehaviourDefinition>>("OnDeactivateDefinitions", SkillParser.ReadBehaviours(data.Table.Get("OnDeactivate")));
                Set<List<SkillBehaviourDefinition>>("OnChanceFail", SkillParser.ReadBehaviours(data.Table.Get("OnChanceFail")));
                Set<List<SkillBehaviourDefinition>>("OnDeactivateDefinitions", SkillParser.ReadBehaviours(data.Table.Get("OnDeactivate")));
                Set<List<SkillBehaviourDefinition>>("OnCancel", SkillParser.ReadBehaviours(data.Table.Get("OnCancel")));
                Set<List<string>>("OnCancelCondition", SkillParser.ReadTags(data.Table.Get("CancelCondition")));
            }

            // Runs after the base fields are filled, so an override can read them or overwrite
            // them.
            OnInit(data);

            return this;
        }

        public virtual void OnInit(DynValue data = null) { }

        /// <summary>
        /// Looks for a public field of that name on the runtime type first, then for a property. An
        /// unknown name is ignored, and this is returned either way so calls can be chained.
        /// Reflection throws if the value's type does not fit the member.
        /// </summary>
        public virtual SkillBehaviour Set<T>(string id, T value)
        {
            if (this == EMPTY_BEHAVIOUR) return this;
            FieldInfo field = GetType().GetField(id);
            if (field != null)
            {
                field.SetValue(this, value);
                return this;
            }

            PropertyInfo prop = GetType().GetProperty(id);
            if (prop != null)
                prop.SetValue(this, value, null);

            return this;
        }

        /// <summary>
        /// Returns default(T) for an unknown name. The cast throws if the stored value is not a T.
        /// </summary>
        public virtual T Get<T>(string id)
        {
            if (this == EMPTY_BEHAVIOUR) return default(T);
            FieldInfo field = GetType().GetField(id);
            if (field != null)
            {
                return (T)field.GetValue(this);
            }

            PropertyInfo prop = GetType().GetProperty(id);
            if (prop != null)
                return (T)prop.GetValue(this, null);

            return default(T);
        }

        /// <summary>
        /// Reads when value equals default(T) and writes otherwise, so a default value can never be
        /// stored. For example, Param&lt;Vector3&gt;(key, Vector3.zero) returns what is stored
        /// under key and leaves the dictionary unchanged. A missing key or a null dictionary yields
        /// default(T).
        /// </summary>
        public T Param<T>(short key, [Optional] T value)
        {
            if (EqualityComparer<T>.Default.Equals(value, default(T)))
                return ParameterData != null && ParameterData.ContainsKey(key) ? (T)ParameterData[key] : default(T);
            else
            {
                if (ParameterData == null) ParameterData = new Dictionary<short, object>();
                ParameterData[key] = value;
            }
            return value;
        }

        /// <summary>
        /// Chance Calculator
        /// </summary>
        bool ChanceRoll()
        {
            // The 100 / -1 pair succeeds without calling SkillSystem. A set ChanceMax uses the
            // two-argument roll, and anything else uses the single-value roll.
            if (ChanceMin == 100 && ChanceMax == -1)
            {
                return true;
            }
            else if (ChanceMax != -1)
            {
                return SkillSystem.Chance(ChanceMin, ChanceMax);
            }

            return SkillSystem.Chance(ChanceMin);
        }


        /// <summary>
        /// Expirable skills
        /// </summary>
        void SetupExpire()
        {
            // Expire is passed by ref, so the multiplier can change the field itself and not only
            // the duration given to the child.
            if (Expire <= 0)
                return;

            BEHAVIOUR_MULTIPLIER.ApplyMultiplier(caster, SkillConstants.MULTIPLIER_EXPIRE, ref Expire);

            // The EXPIRE child is made a child through SetParent before NetworkStatus runs, so its
            // network ID can be derived from this behaviour's ID. Its KillParent flag deactivates
            // this behaviour when it ends.
            Create(typeof(BEHAVIOUR_EXPIRE))
                .SetParent(this)
                .Caster(caster)
                .NetworkStatus(IsLocal)
                .Set<float>("Duration", Expire)
                .Set<bool>("KillParent", true)
                .Set<bool>("LocalOnly", LocalOnly)
                .Cast();
        }

        /// <summary>
        /// Setup children on create
        /// </summary>
        void SetupCreateDefinitions()
        {
            // Each child is created, parented and configured. The callbacks from
            // MofifyCreateBehaviour then run on it, and only after that is it cast, so the
            // callbacks can change it first.
            if (OnCreateDefinitions == null) return;

            for (int i = 0; i < OnCreateDefinitions.Count; i++)
            {
                var cBehaviour = Add(OnCreateDefinitions[i])
                .Caster(caster)
                .NetworkStatus(IsLocal)
                .Set<bool>("LocalOnly", LocalOnly);

                if (onCreateFindQueries != null)
                {
                    for (int j = 0; j < onCreateFindQueries.Count; j++)
                    {
                        if (onCreateFindQueries[j] != null)
                            onCreateFindQueries[j].Invoke(cBehaviour);
                    }
                }

                if (cBehaviour != null) cBehaviour.Cast();
            }
        }

        /// <summary>
        /// Returns true when the target carries any listed tag that contains "MODIFIER_". Other
        /// entries are ignored, and a null list gives false.
        /// </summary>
        bool CONDITION(GameObject target, List<string> conditions)
        {
            if (conditions == null)
                return false;

            for (int i = 0; i < conditions.Count; i++)
            {
                if (!conditions[i].Contains("MODIFIER_"))
                    continue;

                if (SkillSystem.HasModifier(target, conditions[i])) return true;
            }
            return false;
        }

        /// <summary>
        /// On cast definitions that should be applied to the caster
        /// </summary>
        void SetupOnCastDefinitions()
        {
            // These children get this behaviour's Position and are cast after OnCast has run.
            if (OnCastDefinitions == null) return;

            for (int i = 0; i < OnCastDefinitions.Count; i++)
            {
                Add(OnCastDefinitions[i])
                .Caster(caster)
                .Set<Vector3>("Position", Position)
                .Set<bool>("LocalOnly", LocalOnly)
                
                .NetworkStatus(IsLocal)
                .Cast();
            }
        }

        /// <summary>
        /// Called from Deactivate after the children list was cleared, so the children spawned here
        /// stay attached to the deactivated behaviour.
        /// </summary>
        void CastDeactivateDefinitions()
        {
            if (OnDeactivateDefinitions == null) return;

            for (int i = 0; i < OnDeactivateDefinitions.Count; i++)
            {
                Add(OnDeactivateDefinitions[i])
                .Caster(caster)
                .NetworkStatus(IsLocal)
                .Set<bool>("LocalOnly", LocalOnly)
                .Cast();
            }
        }

        /// <summary>
        /// Each child receives a fresh one-element target list holding only this target.
        /// </summary>
        public void CastOnTargetDefinitions(GameObject target)
        {
            if (OnTargetDefinitions == null) return;

            for (int i = 0; i < OnTargetDefinitions.Count; i++)
            {
                Add(OnTargetDefinitions[i])
                .SetTarget(target)
                .Caster(caster)
                .NetworkStatus(IsLocal)
                .Set<bool>("LocalOnly", LocalOnly)
                .Cast();

            }
        }

        /// <summary>
        /// SetTargets passes this behaviour's own targets list without copying it. The IsExplicit
        /// flag makes each child emit EXPLICIT_BEHAVIOUR_CAST.
        /// </summary>
        void CastOnChanceFail()
        {
            if (OnChanceFail == null) return;

            for (int i = 0; i < OnChanceFail.Count; i++)
            {
                Add(OnChanceFail[i])
                .SetTargets(targets)
                .Caster(caster)
                .NetworkStatus(IsLocal)
                .Set<bool>("LocalOnly", LocalOnly)
                .Set<bool>("IsExplicit", true)
                .Cast();
            }
        }

        /// <summary>
        /// Spawned from MATCH_EXCLUDE_TAGS for a target that was rejected by an exclude tag.
        /// </summary>
        void CastOnTargetExcludedDefinitions(GameObject target)
        {
            if (OnTargeExcludedtDefinitions == null) return;

            for (int i = 0; i < OnTargeExcludedtDefinitions.Count; i++)
            {
                Add(OnTargeExcludedtDefinitions[i])
                .SetTarget(target)
                .Caster(caster)
                .NetworkStatus(IsLocal)
                .Set<bool>("LocalOnly", LocalOnly)
                .Cast();
            }
        }

        /// <summary>
        /// Called from Cast when OnCancelCondition matches the caster, just before Deactivate.
        /// </summary>
        void CastOnCancel()
        {
            if (OnCancel == null) return;
            for (int i = 0; i < OnCancel.Count; i++)
            {
                Add(OnCancel[i])
                  .Caster(caster)
                  .SetTargets(targets)
                  .NetworkStatus(IsLocal)
                  .Set<bool>("IsExplicit", true)
                  .Cast();
            }
        }


        /// <summary>
        /// Determines the casting of the behaviour
        /// </summary>
        public virtual void OnCast() { }

        /// <summary>
        /// To be able to setup custom create behaviours from the derivide SkillBehaviour
        /// </summary>
        public virtual void OnCreate() { }

        /// <summary>
        /// The gates run in a fixed order: sentinel, local-only, pre-cast listeners, cancel,
        /// cooldown, chance. Each failing gate after the pre-cast listeners deactivates the
        /// behaviour. A cast that passes spawns OnCreate children, calls OnCreate, sets up expiry,
        /// calls OnCast, and then spawns OnCast children.
        /// </summary>
        public SkillBehaviour Cast()
        {
            if (this == EMPTY_BEHAVIOUR) return this;
            if (LocalOnly && IsRemote) return this;
            CastActivated = true;
            SkillEvent.Emit(SkillEvent.BEHAVIOUR_PRE_CAST, this);

            // A BEHAVIOUR_PRE_CAST listener may have set CastActivated to false, which aborts the
            // cast without deactivating.
            if (!CastActivated)
                return this;

            if (CONDITION(caster, OnCancelCondition))
            {
                CastOnCancel();
                Deactivate();
                return this;
            }

            if (Cooldown > 0 && !SkillSystem.CooldownHasExpired(ID, caster, Cooldown))
            {
                Deactivate();
                return this;
            }

            // Only the local side rolls. A remote copy skips the roll and always continues.
            if (IsLocal && !ChanceRoll())
            {
                CastOnChanceFail();
                Deactivate();
                return this;
            }

            // Because Param reads instead of writing when given Vector3.zero, a local cast at the
            // origin stores nothing.
            if (IsLocal)
                this.Param<Vector3>(NetworkParam.POSITION, Position);
            else if (Position == Vector3.zero)
                Position = this.Param<Vector3>(NetworkParam.POSITION);

            // OnCreate children exist before the OnCreate hook runs, and the expire timer is
            // started before OnCast.
            SetupCreateDefinitions();
            OnCreate();

            SetupExpire();

            OnCast();

            SetupOnCastDefinitions();

            SkillEvent.Emit(SkillEvent.BEHAVIOUR_CAST, this);

           

            if (IsExplicit)
                SkillEvent.Emit(SkillEvent.EXPLICIT_BEHAVIOUR_CAST, this);

            return this;
        }

        public SkillBehaviour Explicit()
        {
            IsExplicit = true;
            return this;
        }

        /// <summary>
        /// Deferred by 0.016 seconds through a timer owned by this behaviour. Deactivate is reached
        /// from a child's own Deactivate, and this delay lets that call finish first.
        /// </summary>
        public void LateDeactivate()
        {
            EltaDex.Utils.Timer.Wait(0.016f).Owner(this).OnComplete(() => Deactivate()).Start();
        }

        public void Deactivate()
        {
            // This guard makes repeated calls harmless, including the call made by a child's
            // KillParent during this teardown.
            if (!CastActivated || this == EMPTY_BEHAVIOUR)
                return;

            // Cleared before the children are visited, so a child with KillParent that calls back
            // into this method returns at once.
            CastActivated = false;

            var length = children.Count;

            // Each child's Deactivate removes the child from this list, so the loop runs backwards
            // and checks the bounds before indexing.
            for (var i = length - 1; i >= 0; i--)
            {
                if (i >= 0 && i < children.Count)
                    children[i].Deactivate();
            }
            children.Clear();

            OnDeactivate();

            CastDeactivateDefinitions();

            SkillEvent.Emit(SkillEvent.BEHAVIOUR_DEACTIVATE, this);
            castProduct = null;
            ParameterData = null;
            onCreateFindQueries = null;
            targets = null;
            // A root behaviour stops here. A child also detaches from its parent and may pass
            // deactivation up to it.
            if (parent == null) return;

            parent.RemoveChild(this);

            if (KillParent)
                parent.Deactivate();

            // DeactivateOnEmpty on the parent triggers only when this was its last remaining
            // child.
            if (parent.DeactivateOnEmpty && parent.children.Count == 0)
                parent.LateDeactivate();
        }

        public virtual void OnDeactivate() { }

        /// <summary>
        /// Marks this behaviour as a copy driven from elsewhere. AddTarget refuses targets on it,
        /// and Cast skips the chance roll.
        /// </summary>
        public SkillBehaviour SetRemote()
        {
            IsLocal = false;
            IsRemote = true;
            ResolveNetworkID();
            return this;
        }

        void ResolveNetworkID()
        {
            // A remote behaviour without a parent ID gets no ID from this method.
            if (!string.IsNullOrEmpty(networkID)) return;
            // A child's id is derived from the parent's id plus the number of children ever
            // attached to it. For example, parent "12" with its 3rd child gives "12.3". The id
            // therefore depends on the order in which children are attached.
            if (parent != null && parent.networkID != null)
                networkID = parent.networkID + "." + parent.childrenAdded;
            else if (IsLocal)
                networkID = SkillNetwork.GenerateNetworkID();
        }

        public SkillBehaviour SetLocal()
        {
            IsLocal = true;
            IsRemote = false;
            ResolveNetworkID();
            return this;
        }

        /// <summary>
        /// Callers run this after SetParent, so the parent's childrenAdded already counts this
        /// child. The first child of "12" therefore gets "12.1".
        /// </summary>
        public SkillBehaviour NetworkStatus(bool IslocalBehaviour = true)
        {
            return IslocalBehaviour ? SetLocal() : SetRemote();
        }

        /// <summary>
        /// Delegates to the new parent's AddChild, which sets the back-reference and records the
        /// child.
        /// </summary>
        public SkillBehaviour SetParent(SkillBehaviour behaviour)
        {
            behaviour.AddChild(this);

            return this;
        }

        /// <summary>
        /// A duplicate is neither listed nor counted again, but its parent field is still set.
        /// </summary>
        public SkillBehaviour AddChild(SkillBehaviour behaviour)
        {
            behaviour.parent = this;
            if (!children.Contains(behaviour))
            {
                children.Add(behaviour);
                childrenAdded++;
            }

            return this;
        }

        /// <summary>
        /// Returns the removed behaviour, not this one. Its parent field is left unchanged.
        /// </summary>
        public SkillBehaviour RemoveChild(SkillBehaviour behaviour)
        {

            if (children.Contains(behaviour))
                children.Remove(behaviour);

            return behaviour;
        }

        public SkillBehaviour Caster(GameObject caster)
        {
            this.caster = caster;

            return this;
        }

        /// <summary>
        /// Clears and refills the existing list in place, so any other behaviour holding the same
        /// list sees the change.
        /// </summary>
        public SkillBehaviour SetTarget(GameObject target)
        {
            if (targets == null) targets = new List<GameObject>();

            targets.Clear();
            targets.Add(target);
            return this;
        }

        /// <summary>
        /// Stores the reference without copying it.
        /// </summary>
        public SkillBehaviour SetTargets(List<GameObject> targets)
        {
            this.targets = targets;
            return this;
        }

        public int GetTargetsCount()
        {
            return (targets != null) ? targets.Count : 0;
        }

        /// <summary>
        /// Iterates backwards so that the action may remove the current target through RemoveTarget
        /// without skipping another.
        /// </summary>
        public void ForEachTarget(Action<GameObject> action)
        {
            if (targets == null) return;

            for (int i = targets.Count - 1; i >= 0; i--)
            {
                action(targets[i]);
            }
        }

        /// <summary>
        /// Checks run in order: the list exists, the behaviour is local, the caster has no
        /// SkipTarget modifier, the target is not a duplicate, no exclude tag matches, and
        /// VALID_TARGET accepts it. Only then is the target added and OnTarget children spawned.
        /// </summary>
        public bool AddTarget(GameObject target)
        {
            if (targets == null) return false;
            //the server will take care of sending information about physics behaviours
            if (IsRemote) return false;


            if (CONDITION(caster, SkipTarget))
                return false;

            if (targets.Count > 0 && targets.Contains(target)) return false;
            if (MATCH_EXCLUDE_TAGS(target)) return false;
            // Passed by ref, so a collectable placeholder may be replaced by the collectable it
            // spawns, and that spawned object is what gets added.
            if (!VALID_TARGET(ref target)) return false;


            targets.Add(target);

            //cast the behaviours expected once the target is found
            CastOnTargetDefinitions(target);

            return true;
        }

        public void RemoveTarget(GameObject target)
        {
            if (targets == null) return;

            if (!targets.Contains(target)) return;

            targets.Remove(target);
        }

        /// <summary>
        /// when targets is a remote behaviour, we just can dump targets' NetworkID as a string
        /// </summary>
        public string TargetsAsRemote()
        {
            // Returns an empty string when there are no targets. Otherwise network IDs are joined
            // with "_".
            if (targets == null || targets.Count == 0) return string.Empty;
            var result = string.Empty;

            for (var i = 0; i < targets.Count; i++)
            {
                var netID = SkillNetwork.FindNetworkID(targets[i]);

                if (string.IsNullOrEmpty(netID))
                    continue;

                // The separator depends on the index, so when the last target has no ID the result
                // ends in "_". For IDs "a" and none, the result is "a_". TargetsFromRemote skips
                // empty pieces, so it still reads this correctly.
                result += netID + ((i < targets.Count - 1) ? "_" : string.Empty);
            }

            return result;

        }

        /// <summary>
        /// Builds the targets list from a network string (normally a packet received from the Server)
        /// </summary>
        public SkillBehaviour TargetsFromRemote(string data)
        {
            // Appends to any existing targets rather than replacing them. IDs that do not resolve
            // to an object are dropped.
            if (string.IsNullOrEmpty(data)) return this;

            var dataIDList = new List<string>(data.Split('_'));

            if (dataIDList.Count == 0) return this;

            if (targets == null)
                targets = new List<GameObject>();
            for (int i = 0; i < dataIDList.Count; i++)
            {
                if (string.IsNullOrEmpty(dataIDList[i]))
                    continue;
                var target = SkillNetwork.RemoteFindByNetworkID(dataIDList[i]);
                if (target != null)
                    targets.Add(target);
            }

            return this;
        }

        /// <summary>
        /// Order matters. A not-targetable modifier rejects the target first. A collectable match
        /// then accepts it, skipping the remaining checks. TARGET_SINGLE accepts only while the
        /// list is empty. After that, a projectile, the caster itself or an enemy can be accepted.
        /// </summary>
        public bool VALID_TARGET(ref GameObject target)
        {

            if (TargetTags == null || TargetTags.Count == 0)
                return false;

            if (SkillSystem.HasModifier(target, SkillConstants.MODIFIER_NOT_TARGETABLE))
                return false;

            //if any collectable tag, ignores all  other validations
            if (TARGET_IS_COLLECTABLE(ref target))
                return true;

            if (TargetTags.Contains(SkillConstants.TARGET_SINGLE) && targets.Count > 0)
                return false;

            if (TargetTags.Contains(SkillConstants.MODIFIER_PROJECTILE) && SkillSystem.HasModifier(target, SkillConstants.MODIFIER_PROJECTILE))
                return true;

            if ((TargetTags.Contains(SkillConstants.TARGET_CASTER) && target == caster) || (TargetTags.Contains(SkillConstants.TARGET_ENEMY) && TARGET_IS_ENEMY(ref target)))
                return true;


            return false;

        }

        /// <summary>
        /// Only applies when a star, orb or general collectable tag is present. A placeholder whose
        /// type fits spawns the real collectable for the caster and replaces target with it. A
        /// collectable that is already placed passes when its type fits, and also needs the caster
        /// as owner when MODIFIER_OWNER_IS_CASTER is listed.
        /// </summary>
        bool TARGET_IS_COLLECTABLE(ref GameObject target)
        {

            var isTargetStar = TargetTags.Contains(SkillConstants.TARGET_COLLECTABLE_STAR);
            var isTargetOrb = TargetTags.Contains(SkillConstants.TARGET_COLLECTABLE_ORB);
            var isTargetCollecttable = TargetTags.Contains(SkillConstants.TARGET_COLLECTABLE);

            if (!isTargetStar && !isTargetOrb && !isTargetCollecttable)
                return false;

            var collectablePlaceholder = target.GetComponent<CollectablePlaceholder>();
            Collectable collectable = null;

            if (collectablePlaceholder != null)
            {

                if (isTargetStar && collectablePlaceholder.Type != CollectableType.STAR)
                    return false;

                if (isTargetOrb && collectablePlaceholder.Type != CollectableType.WEAPON)
                    return false;

                var spawnedCollectable = collectablePlaceholder.Spawn(caster);
                if (spawnedCollectable != null)
                {
                    target = spawnedCollectable;
                    return true;
                }

                return false;
            }

            collectable = target.GetComponent<Collectable>();
            if (collectable == null) return false;

            if (TargetTags.Contains(SkillConstants.MODIFIER_OWNER_IS_CASTER) && collectable.Owner != caster)
                return false;
            else if (isTargetStar) return collectable.Type == CollectableType.STAR;
            else if (isTargetOrb) return collectable.Type == CollectableType.WEAPON;
            else if (isTargetCollecttable) return true;

            return false;
        }

        /// <summary>
        /// The target and the caster must both have a PhotonView, and the two view IDs must differ.
        /// If TargetTags holds any entry containing "MODIFIER_", the target must carry one of those
        /// modifiers. Otherwise any other view counts as an enemy.
        /// </summary>
        bool TARGET_IS_ENEMY(ref GameObject target)
        {
            var pvTarget = RaceWorld.GetPhotonViewByGameObject(target);
            var pvCaster = RaceWorld.GetPhotonViewByGameObject(caster);
            if (pvTarget == null || pvCaster == null || pvTarget.viewID == pvCaster.viewID)
                return false;

            var hasModifierTag = false;
            for (int i = 0; i < TargetTags.Count; i++)
            {
                if (!TargetTags[i].Contains("MODIFIER_"))
                    continue;

                hasModifierTag = true;
                var modifier = TargetTags[i];
                if (SkillSystem.HasModifier(target, modifier))
                    return true;
            }

            if (hasModifierTag)
                return false;
            return true;
        }

        /// <summary>
        /// Stops at the first exclude modifier the target carries and spawns the OnTargetExcluded
        /// children for it before returning true.
        /// </summary>
        public bool MATCH_EXCLUDE_TAGS(GameObject target)
        {
            if (ExcludeTargetTags == null) return false;

            for (int i = 0; i < ExcludeTargetTags.Count; i++)
            {
                if (!ExcludeTargetTags[i].Contains("MODIFIER_"))
                    continue;

                var modifier = ExcludeTargetTags[i];
                if (SkillSystem.HasModifier(target, modifier))
                {
                    CastOnTargetExcludedDefinitions(target);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The child is initialised from the definition's data and then parented to this behaviour.
        /// The caller still has to cast it.
        /// </summary>
        public SkillBehaviour Add(SkillBehaviourDefinition definition)
        {
            var behaviour = Create(definition);

            behaviour.SetParent(this);

            return behaviour;
        }

        /// <summary>
        /// Unlike the definition overload, the new behaviour is not passed through Init, so it
        /// keeps its field defaults.
        /// </summary>
        public SkillBehaviour Add(Type behaviourType)
        {
            var behaviour = Create(behaviourType);

            behaviour.SetParent(this);

            return behaviour;
        }

        /// <summary>
        /// Has an effect only when called before Cast, because the callbacks run inside
        /// SetupCreateDefinitions.
        /// </summary>
        public void MofifyCreateBehaviour(Action<SkillBehaviour> OnResult)
        {
            if (onCreateFindQueries == null) onCreateFindQueries = new List<Action<SkillBehaviour>>();

            onCreateFindQueries.Add(OnResult);
        }

        public static SkillBehaviour Create(SkillBehaviourDefinition definition)
        {
            // Activator needs a parameterless constructor. The `as` cast yields null for a type
            // that does not derive from SkillBehaviour, and the next line then throws.
            var skillBehaviour = Activator.CreateInstance(definition.BehaviourType) as SkillBehaviour;
            skillBehaviour.ID = definition.BehaviourType.ToString().Replace("DashLegends.BEHAVIOUR_", string.Empty);
            skillBehaviour.Init(definition.Data);

            return skillBehaviour;
        }

        public static SkillBehaviour Create(Type behaviourType)
        {
            var skillBehaviour = Activator.CreateInstance(behaviourType) as SkillBehaviour;
            skillBehaviour.ID = behaviourType.ToString().Replace("DashLegends.BEHAVIOUR_", string.Empty);
            return skillBehaviour;
        }

        public static SkillBehaviour Create()
        {
            var skillBehaviour = new SkillBehaviour();
            return skillBehaviour;
        }

        public SkillBehaviour SetParameterData(Dictionary<short, object> data)
        {
            ParameterData = data;
            return this;
        }

        /// <summary>
        /// A nil or NaN value leaves the defaults in place. A plain number sets only ChanceMin, so
        /// 30 gives ChanceMin 30 and ChanceMax -1. A table {20, 60} sets both values. Both are
        /// truncated to int.
        /// </summary>
        public SkillBehaviour SetChance(DynValue chance)
        {
            if (chance.IsNilOrNan()) return this;
            if (chance.Table == null)
            {
                ChanceMin = (int)chance.CastToNumber().Value;
            }
            else
            {
                ChanceMin = (int)chance.Table.Get(1).CastToNumber().Value;
                ChanceMax = (int)chance.Table.Get(2).CastToNumber().Value;
            }

            return this;
        }

        public SkillBehaviour SetDeactivateOnEmpty(bool value)
        {
            DeactivateOnEmpty = value;

            return this;
        }



        //ATT: IMPORTANT, if you introduce a variable (property or method) that doesn't require a copy,
        //then make sure to isolate them in a partial SkillBehaviour class.  
        public SkillBehaviour Clone()
        {
            // Copies configuration only, and lists are shared by reference. Caster, targets,
            // parent, children, network identity, ParameterData and Position keep their defaults.
            // Init is not called, so OnInit does not run on the clone.
            var clone = Create(GetType());
            clone.Set<string>("ID", ID)
                 .Set<bool>("DoesReset", DoesReset)
                 .Set<bool>("StackOnLimit", StackOnLimit)
                 .Set<float>("Expire", Expire)
                 .Set<float>("Cooldown", Cooldown)
                 .Set<List<string>>("TargetTags", TargetTags)
                 .Set<List<string>>("ExcludeTargetTags", ExcludeTargetTags)
                 .Set<List<string>>("OnCancelCondition", OnCancelCondition)
                 .Set<List<string>>("SkipTarget", SkipTarget)
                 .Set<int>("ChanceMin", ChanceMin)
                 .Set<int>("ChanceMax", ChanceMax)
                 .Set<bool>("LocalOnly", LocalOnly)
                 .Set<bool>("DeactivateOnEmpty", DeactivateOnEmpty)
                 .Set<bool>("IsExplicit", IsExplicit)
                 .Set<List<SkillBehaviourDefinition>>("OnCreateDefinitions", OnCreateDefinitions)
                 .Set<List<SkillBehaviourDefinition>>("OnCastDefinitions", OnCastDefinitions)
                 .Set<List<SkillBehaviourDefinition>>("OnTargetDefinitions", OnTargetDefinitions)
                 .Set<List<SkillBehaviourDefinition>>("OnTargeExcludedtDefinitions", OnTargeExcludedtDefinitions)
                 .Set<List<SkillBehaviourDefinition>>("OnDeactivateDefinitions", OnDeactivateDefinitions)
                 .Set<List<SkillBehaviourDefinition>>("OnChanceFail", OnChanceFail)
                 .Set<List<SkillBehaviourDefinition>>("OnCancel", OnCancel);

            return clone;
        }

        /// <summary>
        /// Searches direct children only and needs an exact type match, so subclasses of T are not
        /// returned.
        /// </summary>
        public List<T> GetBehaviour<T>() where T : SkillBehaviour
        {
            List<T> res = new List<T>();
            if (this == EMPTY_BEHAVIOUR) return res;

            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].GetType() != typeof(T)) continue;

                res.Add((T)(object)children[i]);
            }
            return res;
        }

        /// <summary>
        /// Returns the first direct child whose type is exactly T, or null when there is none.
        /// </summary>
        public T GetFirstBehaviour<T>() where T : SkillBehaviour
        {
            if (this == EMPTY_BEHAVIOUR) return default(T);

            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].GetType() != typeof(T)) continue;

                return (T)(object)children[i];
            }

            return default(T);
        }
    }
}
