/*
 * Applies a hit from a named weapon to each target and kills the target unless something absorbs
 * the hit. Weapon, death and revive settings come from Lua data. Local casts send them as network
 * params and remote casts read them back, so both sides resolve the hit the same way. For each
 * target, dead or stunned targets are skipped, then a mounted pet, then shields, then the ghost
 * modifier are tried in that order; IsInstant bypasses all three.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EltaDex.Utils;
using EltaDex.Pool;
using MoonSharp.Interpreter;
using LuaFramework;

namespace DashLegends
{
	public class BEHAVIOUR_DAMAGE : SkillBehaviour
	{
		public string					    Weapon;            
		public float					    RespawnTime;
		public Vector3					    RespawnPosition;
		public string					    Die;
		public string					    Revive;
		public bool					    IsInstant;

		public override void OnInit (DynValue data) 
		{
			Weapon						= data.Table.Get ("Weapon").CastToString();
			Die							= data.Table.Get ("Die").CastToString();
			Revive						= data.Table.Get ("Revive").CastToString();
			// RespawnTime must be a number in the table, since CastToNumber returns null otherwise
			// and .Value then throws.
			RespawnTime					= (float)data.Table.Get ("RespawnTime").CastToNumber().Value;
			// Zero means KillTarget uses the target's current position instead.
			RespawnPosition 			= Vector3.zero;
			IsInstant					= (data.Table.Get("IsInstant") != null) ? data.Table.Get("IsInstant").CastToBool () : false;
		}
		
		public override void OnCast ()
		{
			if (targets == null || targets.Count == 0)
			{
				LateDeactivate ();
				return;
			}

			if (IsLocal) 
			{
				this.Param<string>(NetworkParam.DAMAGE_REASON, Weapon);
				this.Param<Vector3> (NetworkParam.DAMAGE_RESPAWN_POINT, RespawnPosition);
				this.Param<float>(NetworkParam.DAMAGE_RESPAWN_TIME, RespawnTime);
				this.Param<bool>(NetworkParam.DAMAGE_IS_INSTANT, IsInstant);
				SkillEvent.Emit (SkillEvent.EXPLICIT_BEHAVIOUR_CAST, this);				
			}
			if (IsRemote) 
			{
				Weapon = this.Param<string>(NetworkParam.DAMAGE_REASON);
				RespawnPosition = this.Param<Vector3>(NetworkParam.DAMAGE_RESPAWN_POINT);
				RespawnTime = this.Param<float>(NetworkParam.DAMAGE_RESPAWN_TIME);
				IsInstant = this.Param<bool>(NetworkParam.DAMAGE_IS_INSTANT);
			}

			ForEachTarget((target) => {
				if (SkillSystem.HasModifier(target, SkillConstants.MODIFIER_DEAD) || SkillSystem.HasModifier(target, SkillConstants.MODIFIER_STUNNED)) 
				{
					return;
				}

				// Short-circuit order matters: a pet that absorbs the hit leaves shields
				// untouched, and TestGhost, which emits EVENT_DAMAGE_TAKEN, runs only when the pet
				// and shield checks both fail.
				if (TestPet(target) || TestShield(target) || TestGhost(target))
				{
					return;
				}

				KillTarget(target);
			});
			
			LateDeactivate();
		}

		private bool TestGhost(GameObject target)
		{
			if (IsInstant) {return false;}

			if (SkillSystem.HasModifier(target, SkillConstants.MODIFIER_GHOST))
			{
				return true;
			}
			// The ghost check is repeated after this emit, so a ghost modifier added while the
			// event is handled still absorbs the hit.
			SkillEvent.Emit(SkillEvent.EVENT_DAMAGE_TAKEN, null, null, null, null, null, null, target);

			return SkillSystem.HasModifier(target, SkillConstants.MODIFIER_GHOST);
		}

		private bool TestPet(GameObject target)
		{
			if (IsInstant) {return false;}

			if (!SkillSystem.HasModifier (target, SkillConstants.MODIFIER_MOUNTED)) {
				return false;
			}

			BEHAVIOUR_PET pet = SkillSystem.GetBehaviour<BEHAVIOUR_PET> (target);
			if (pet == null) {
				return false;
			}

			BEHAVIOUR_PET_SURVIVE survive = SkillSystem.GetBehaviour<BEHAVIOUR_PET_SURVIVE> (target);
			// A passing survive check keeps the pet. Otherwise the pet's parent skill ends, and an
			// obstacle hit also makes the target jump; the hit is absorbed either way.
			if (survive != null && survive.SurviveCheck ()) {
				SkillEvent.Emit(SkillEvent.ON_PLAYER_DEFLECTED_ATTACK, null, caster, null, null, null, Weapon);
				return true;
			}

			pet.parent.LateDeactivate ();
			if (Weapon == SkillConstants.WEAPON_OBSTACLE) {
				SkillBehaviour.Create (typeof(BEHAVIOUR_JUMP)).Caster (target).Cast ();
			}
			SkillEvent.Emit(SkillEvent.ON_PLAYER_DEFLECTED_ATTACK, null, caster, null, null, null, Weapon);
			return true;
		}

		private bool TestShield(GameObject target)
		{
			if (IsInstant) {return false;}

			List<BEHAVIOUR_SHIELD> shields = SkillSystem.GetBehaviours<BEHAVIOUR_SHIELD> (target);
			// Shields are tried from the end of the list. The first one that protects takes the
			// hit and ends the loop, so at most one shield is hit.
			for (int i = shields.Count - 1; i >= 0; i -= 1)
			{
				BEHAVIOUR_SHIELD shield = shields[i];
				bool isProtected = shield.CanProtectAgainstWeapon(Weapon);
				if (isProtected)
				{
					shield.TakeHit(Weapon);
				}
				if (isProtected && Weapon == SkillConstants.WEAPON_OBSTACLE)
				{
					SkillBehaviour.Create (typeof(BEHAVIOUR_JUMP)).Caster(target).Cast ();
				}
				if (isProtected)
				{
					return true;
				}
			}

			return false;
		}
		
		private void KillTarget (GameObject target)
		{
			Vector3 respawnPosition = RespawnPosition;
			if(respawnPosition == Vector3.zero)
			{
				respawnPosition = target.transform.position;
			}
						
			// Looks up a weapon-specific kill type by name, e.g. Weapon X gives
			// DashLegends.BEHAVIOUR_X_KILL. If no such type is found, BEHAVIOUR_KILL is used.
			var killType = "DashLegends.BEHAVIOUR_" + Weapon + "_KILL";
			var type = System.Type.GetType(killType);
			if(type == null)
			{
				type = typeof(BEHAVIOUR_KILL);
			}
			
			SkillBehaviour.Create(type)
				.Caster(target)
				.Set<string>("Reason", Weapon)
				.Set<string>("Die", Die)
				.Set<string>("Revive", Revive)
				.Set<float>("RespawnTime", RespawnTime)
				.Set<Vector3>("RespawnPosition", respawnPosition)
				.Set<GameObject>("killer", caster)
				.Cast();
		}
	}
}
