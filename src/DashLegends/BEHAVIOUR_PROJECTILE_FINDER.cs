/*
 * Watches local skill casts by the same caster and, when a cast's ID is listed in CastID, adds
 * that skill's first projectile object to the parent skill's targets. With CloneResult set, it
 * casts a fresh copy of the skill and uses the copy's projectile instead of the original's. The
 * subscription made in OnCast lasts until OnDeactivate unsubscribes it.
 */
using DashLegends;
using MoonSharp.Interpreter;
using System;
using System.Collections.Generic;
using EltaDex.Utils;
using EltaDex.Pool;
using UnityEngine;

namespace DashLegends
{
    public class BEHAVIOUR_PROJECTILE_FINDER : SkillBehaviour, IGameEvent
    {
		// props
		public List<string> CastID = new List<string>();
		public bool CloneResult;

		// ctor
		public BEHAVIOUR_PROJECTILE_FINDER(){}

		// behaviour init
        public override void OnInit(DynValue data)
		{
			CastID = SkillParser.ReadTags(data.Table.Get("CastID"));
			CloneResult = data.Table.Get("CloneResult").CastToBool();

		}

		// behaviour cast
        public override void OnCast(){

			// watch cast local
			this.On<SkillEvent>(SkillEvent.LOCAL_SKILL_CAST, (e) => {

				SkillBehaviour behaviour = e.behaviour;
				List<BEHAVIOUR_PROJECTILE> behaviourProjectile = null;

				if (behaviour.caster != caster){
					return;
				}

				if (!CastID.Contains(behaviour.ID)){
                	return;
				}

				// shoud i clone the result ? (for immediately projectiles)
				if (CloneResult){
					SkillBehaviour clone = SkillSystem.Create(behaviour.ID, behaviour.caster);
					clone.Cast();
					behaviourProjectile = clone.GetBehaviour<BEHAVIOUR_PROJECTILE>();
				}else{
					behaviourProjectile = behaviour.GetBehaviour<BEHAVIOUR_PROJECTILE>();
				}

				// Nothing is added when the skill holds no projectile behaviour, and only the
				// first projectile's spawned object is used.
				if (behaviourProjectile == null || behaviourProjectile.Count == 0){
					return;
				}

				parent.AddTarget(behaviourProjectile[0].castProduct);

			});
		}

		public override void OnDeactivate(){

			this.UnsubscribeAll();
		}
    }
}
