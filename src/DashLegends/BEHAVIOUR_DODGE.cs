/*
 * A shield behaviour that blocks the listed weapons until it has taken enough hits. OnCast adds a
 * MODIFIER_SHIELD_ modifier for each listed weapon name. Callers then ask CanProtectAgainstWeapon
 * and, on success, call TakeHit, which counts the hit and deactivates the shield once it breaks. A
 * passing check also casts the OnProtect behaviours.
 */
using UnityEngine;
using System.Collections.Generic;
using EltaDex.Utils;
using MoonSharp.Interpreter;

namespace DashLegends
{
	public class BEHAVIOUR_DODGE : SkillBehaviour, IGameEvent
	{
		public List<string> ProtectAgainst;
		public int ProtectChance = 100;
		public int Durability = 1;
		public bool Breakable = true;
		public List<SkillBehaviourDefinition> OnProtect;
		
		public int Hits;

		public override void OnInit (DynValue data = null)
		{
			ProtectAgainst = SkillParser.ReadTags (data.Table.Get ("ProtectAgainst"));
			// Nil or NaN entries keep the field defaults: durability 1, chance 100, breakable.
			Durability = !data.Table.Get("Durability").IsNilOrNan() ? (int)data.Table.Get ("Durability").CastToNumber().Value : Durability;
			ProtectChance = !data.Table.Get("ProtectChance").IsNilOrNan() ? (int)data.Table.Get ("ProtectChance").CastToNumber().Value : ProtectChance;
			Breakable = !data.Table.Get("Breakable").IsNilOrNan() ? data.Table.Get ("Breakable").CastToBool () : Breakable;
			OnProtect = SkillParser.ReadBehaviours (data.Table.Get ("OnProtect"));
		}

		public override void OnCast ()
		{
			for (int i = 0; i < ProtectAgainst.Count; i++)
			{
				SkillSystem.AddModifier (caster, "MODIFIER_SHIELD_" + ProtectAgainst[i]);
			}

			Character character = RaceWorld.GetCharacterByGO (caster);
			if (character == null)
			{
				LateDeactivate ();
				return;
			}
		}

		public bool CanProtectAgainstWeapon (string weapon, GameObject other = null)
		{
			bool protectsAll = ProtectAgainst.Contains ("ALL");
			bool protectsWeapon = ProtectAgainst.Contains (weapon);
			bool notBroke = !IsBroken ();

			bool ret = false;

			// At 100 the random roll is skipped. For example, ProtectChance 30 passes only when
			// SkillSystem.Chance(30) succeeds.
			if (ProtectChance != 100)
			{
				ret = ((protectsAll || protectsWeapon) && notBroke && SkillSystem.Chance (ProtectChance));
			}
			else
			{
				ret = ((protectsAll || protectsWeapon) && notBroke);
			}

			if(ret)
			{
				// OnProtect runs on every passing check, whether or not the caller then calls
				// TakeHit.
				CastOnProtect(other);
			}

			return ret;
		}

		public void TakeHit (string weapon)
		{
			Hits ++;

			if (!ProtectAgainst.Contains ("ALL"))
			{
				// Trigger an event only if the shield doesn't protect against all weapons.
				SkillEvent.Emit (weapon + "_WARDED", null, caster);
			}
			
			if (IsBroken ()) 
			{
				LateDeactivate ();
			}
		}
		
		public bool IsBroken ()
		{
			if (!Breakable)
			{
				return false;
			}

			// Durability 2 breaks on the second hit. Durability 0 counts as broken from the start,
			// so a breakable shield with zero durability never protects.
			return Durability <= Hits || Durability == 0;
		}

		private void CastOnProtect(GameObject overrideCaster)
		{
			if (OnProtect == null) 
			{
				return;
			}
			
			for (int i = 0; i < OnProtect.Count; i++) 
			{
				Add (OnProtect[i])
					.Caster(overrideCaster == null ? caster : overrideCaster)
					.SetTargets(targets)
					.NetworkStatus(IsLocal)
					.Cast ();
			}
		}
	}
}
