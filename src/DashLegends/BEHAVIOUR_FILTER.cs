/*
 * While active, cancels other behaviours with a given ID by chance. It listens for
 * BEHAVIOUR_PRE_CAST. When the sender has BehaviourID, involves this caster as caster or target,
 * and the FilterChance roll passes, that behaviour is deactivated and the OnFilter behaviours are
 * cast. The subscription ends in OnDeactivate.
 */
using System.Collections.Generic;
using UnityEngine;
using EltaDex.Utils;
using MoonSharp.Interpreter;

namespace DashLegends
{
	public class BEHAVIOUR_FILTER : SkillBehaviour, IGameEvent
	{
		public string BehaviourID;
		public int FilterChance;
		public List<SkillBehaviourDefinition> OnFilter;

		public override void OnInit (DynValue data) 
		{
			BehaviourID = data.Table.Get ("BehaviourID").CastToString ();
			FilterChance = (int)data.Table.Get ("FilterChance").CastToNumber ().Value;
			OnFilter = SkillParser.ReadBehaviours (data.Table.Get ("OnFilter"));
		}

		public override void OnCast ()
		{
			this.On<SkillEvent>(SkillEvent.BEHAVIOUR_PRE_CAST, (e) => {
				SkillBehaviour behaviour = e.sender as SkillBehaviour;
				if (behaviour == null) {return;}

				// && binds before ||, so this reads: (targets is non-null and contains caster) or
				// the caster matches.
				bool isTarget = behaviour.targets != null && behaviour.targets.Contains (caster) || behaviour.caster == caster;
				if (behaviour.ID != BehaviourID || !isTarget || !SkillSystem.Chance (FilterChance)) {return;}

				behaviour.LateDeactivate ();
				CastOnFilter ();
				return;
			});
		}

		private void CastOnFilter ()
		{
			if (OnFilter == null) {return;}

			for (int i = 0; i < OnFilter.Count; i++) 
			{
				Add (OnFilter[i])
					.Caster(caster)
					.SetTargets(targets)
					.NetworkStatus(IsLocal)
					.Cast ();
			}
		}

		public override void OnDeactivate ()
		{
			this.UnsubscribeAll();
		}
	}
}
