/*
 * Hands a collected item's reward to the player-event system and returns the item to the asset
 * pool. The event name (Resource) and Multiplier come from Lua data in OnInit. OnCast reports the
 * reward along with the caster's character, then removes the item from the parent's targets and
 * from the skill system's targets before recycling it.
 */
using UnityEngine;
using EltaDex.Utils;
using EltaDex.Pool;
using MoonSharp.Interpreter;
using LuaFramework;

namespace DashLegends
{
	public class BEHAVIOUR_COLLECT : SkillBehaviour
	{
		public float	Multiplier { get; set; }
		public string	Resource { get; set; }

		public override void OnInit (DynValue data = null)
		{
			LuaReader.ReadClassData<BEHAVIOUR_COLLECT>(this, data.Table);
		}
		
		public override void OnCast ()
		{
			if (targets == null || targets.Count == 0)
			{
				LateDeactivate();
				return;
			}
			
			GameObject item = targets[0];
			if (item == null)
			{
				LateDeactivate();
				return;
			}
			
			Character characterCaster = RaceWorld.GetCharacterByGO(caster);
			Collectable collectable = item.GetComponent<Collectable>();
			collectable.Owner = null;
			
			// For bots, player-only collectables are left in place, though Owner has already been
			// set to null above.
			if (collectable.IsPlayerOnly && characterCaster.IsBot)
			{
				LateDeactivate();
				return;
			}
			
			PlayerEvent.Emit(Resource, 
			                 sender: caster, 
			                 target: collectable.gameObject, 
			                 character: characterCaster, 
			                 CurrentWeapon: collectable.RewardID, 
			                 Multiplier: Multiplier);
			
			parent.RemoveTarget(item);
			SkillSystem.RemoveTarget(item);
			
			AssetPool.Recycle(item);
			LateDeactivate();
		}
	}
}
