/*
 * Gives the caster a shield against listed weapons. On cast it adds one MODIFIER_SHIELD_ modifier
 * per protected name, and for "ALL" it also attaches a pooled shield object to the character view.
 * CanProtectAgainstWeapon decides whether an incoming weapon is blocked and fires the OnProtect
 * behaviours when it is. TakeHit counts hits and deactivates the shield once it breaks.
 * OnDeactivate recycles the shield object and removes the same modifiers.
 */
using EltaDex.Pool;
using System.Collections.Generic;
using MoonSharp.Interpreter;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends
{
	public class BEHAVIOUR_SHIELD : 
		SkillBehaviour,
		IGameEvent
	{
		public List<string> 				ProtectAgainst;
		public int 							Hits;
		/// <summary>
		/// At 100 no chance roll is made; any other value is passed to SkillSystem.Chance on each
		/// check.
		/// </summary>
		public int 							ProtectChance = 100;
		/// <summary>
		/// This is the number of hits a breakable shield absorbs; a value of 0 counts as already
		/// broken.
		/// </summary>
		public int 							Durability = 1;
		public bool 						Breakable = true;

		public List<SkillBehaviourDefinition> OnProtect;

        public override void OnInit(DynValue data = null){

			ProtectAgainst 		= SkillParser.ReadTags(data.Table.Get("ProtectAgainst"));
			Durability 			= !data.Table.Get("Durability").IsNilOrNan() ? (int)data.Table.Get("Durability").CastToNumber().Value : Durability;
			ProtectChance 		= !data.Table.Get("ProtectChance").IsNilOrNan() ? (int)data.Table.Get("ProtectChance").CastToNumber().Value : ProtectChance;
			Breakable 			= !data.Table.Get("Breakable").IsNilOrNan() ? data.Table.Get("Breakable").CastToBool() : Breakable;
			OnProtect 			= SkillParser.ReadBehaviours(data.Table.Get("OnProtect"));

		}

		public override void OnCast()
		{
			for (int i = 0; i < ProtectAgainst.Count; i++) {
				SkillSystem.AddModifier(caster, "MODIFIER_SHIELD_" + ProtectAgainst[i]);
			}

			Character c = RaceWorld.GetCharacterByGO(caster);

			if (c == null){
				LateDeactivate();
				return;
			}

			if (ProtectAgainst.Contains("ALL")){
				castProduct = AssetPool.Get("Weapon_Shield");
				castProduct.transform.parent = c.CharacterView.transform;
				castProduct.transform.position = c.CharacterView.transform.position;
				castProduct.SetActive(true);
			}
		}

		public bool CanProtectAgainstWeapon(string weapon){

			bool all = ProtectAgainst.Contains("ALL");
			bool specific = ProtectAgainst.Contains(weapon);
			bool isNotBroken = !IsBroken();
			bool cast = false;

			if (ProtectChance != 100){
				cast = ((all || specific) && isNotBroken && SkillSystem.Chance(ProtectChance));
			}else{
				cast = ((all || specific) && isNotBroken);
			}

			// OnProtect behaviours run at the moment of the check, which does not count a hit;
			// counting is left to TakeHit.
			if(cast){				
				CastOnProtect();
			}

			return cast;
		}

		public void TakeHit(string weapon){
			
			Hits ++;

			// Shields that protect against ALL skip the per-weapon "<weapon>_WARDED" event but
			// still emit the deflection event.
			if(!ProtectAgainst.Contains("ALL")){
				GameObject go = caster;
				SkillEvent.Emit(weapon + "_WARDED", null, go, null, null, null, null, null, null, string.Empty, 0f, null, string.Empty);
			}

			SkillEvent.Emit(SkillEvent.ON_PLAYER_DEFLECTED_ATTACK, null, null, null, null, null, null, null, null, string.Empty, 0f, null, string.Empty);

			if(IsBroken()){
				LateDeactivate();
			}
		}

		public bool IsBroken(){

			if(!Breakable){
				return false;
			}

			// For example, with Durability 2 the shield is broken after the second TakeHit (Hits
			// 2), while an unbreakable shield is never broken.
			return Durability <= Hits || Durability == 0;
		}

		void CastOnProtect(){
			if(OnProtect == null){
				return;
			}

			for(int i = 0; i < OnProtect.Count; i++){
				Add(OnProtect[i])
					.Caster(caster)
					.SetTargets(targets)
					.NetworkStatus(IsLocal)
					.Cast();
			}		
		}

        public override void OnDeactivate()
		{
			bool all = ProtectAgainst.Contains("ALL");
			if (castProduct != null && all){
				AssetPool.Recycle(castProduct);
				castProduct = null;
			}
			for (int i = 0; i < ProtectAgainst.Count; i++){
				SkillSystem.RemoveModifier(caster, "MODIFIER_SHIELD_" + ProtectAgainst[i]);
			}
        }
    }
}
