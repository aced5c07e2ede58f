/*
 * Emits a named skill event on a chosen game object. The event type and target kind come from Lua
 * data, given either as a plain string or as a table with Type and an optional Target. Local casts
 * send both as network params, and remote casts use them when present. The target is the caster,
 * the parent's cast product, or the first target.
 */
using UnityEngine;
using MoonSharp.Interpreter;

namespace DashLegends
{
	public class BEHAVIOUR_EMIT : SkillBehaviour
	{
		public string Type;
		public string Target = SkillConstants.TARGET_CASTER;
			
		public override void OnInit (DynValue data = null)
		{
			if (data.Table == null) 
			{
				Type = data.CastToString ();
				Target = SkillConstants.TARGET_CASTER;
			} 
			else
			{
				Type = data.Table.Get ("Type").CastToString ();
				Target = !data.Table.Get ("Target").IsNil () ? data.Table.Get ("Target").CastToString () : Target;
			}
		}
		
		public override void OnCast ()
		{
			if (IsLocal) 
			{
				this.Param<string>(NetworkParam.EVENT_TYPE, Type);
				this.Param<string>(NetworkParam.TARGET_TYPE, Target);
			}
			if (IsRemote) 
			{
				if (this.Param<string> (NetworkParam.EVENT_TYPE) != null) 
				{
					Type = this.Param<string> (NetworkParam.EVENT_TYPE);
				}
				if (this.Param<string> (NetworkParam.TARGET_TYPE) != null) 
				{
					Target = this.Param<string> (NetworkParam.TARGET_TYPE);
				}
			}

			GameObject target = null;
			if (Target == SkillConstants.TARGET_CASTER) 
			{
				target = caster;
			} 
			else if (Target == SkillConstants.TARGET_PRODUCT) 
			{
				target = parent != null ? parent.castProduct : null;
			} 
			else if (Target == SkillConstants.CURRENT_TARGET) 
			{
				target = targets != null && targets.Count > 0 ? targets [0] : null;
			}
			Character character = RaceWorld.GetCharacterByGO(target);

			// An unknown Target value or a missing object leaves target null, and then no event is
			// sent.
			if (target != null) 
			{
				SkillEvent.Emit (Type, this, target, character: character);
			}
			LateDeactivate ();
		}
	}
}
