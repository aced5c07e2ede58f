using UnityEngine;
using EltaDex.Pool;
using System.Collections.Generic;
using MoonSharp.Interpreter;
using System.Linq;
using EltaDex.Utils;
using LuaFramework;

namespace DashLegends
{
	public class BEHAVIOUR_PROJECTILE:
		SkillBehaviour,
		IGameEvent {

		//Weapon name
		public string 										Weapon {get;set;}

		//DestroyOnPlayerHit: when this projectile hits a player(not owner),
		//the projectile must be destroyed?
		public bool 										DestroyOnPlayerHit {get;set;}
		
		//TargetOnPlayerHit: when this projectile hits a player (not owner), should be the target of it?
		public bool 										TargetOnPlayerHit {get;set;}

		//This projectile lifetime
		public float 										Life {get;set;}

		//This skill can collide over network
		[HideInInspector]
		public bool CollisionOverNetworkEnabled = true;

		//This projectile will apply this behaviour after it is moved.
		public List<SkillBehaviourDefinition> 				Move;

		//This projectile will apply this behaviour before it is destroyed
		public List<SkillBehaviourDefinition> 				OnExpire;

		//This projectile will apply this behaviour when hits the ground
		public List<SkillBehaviourDefinition> 				OnGroundHit;

		//This projectile will apply this behaviour when hits the obstacles
		public List<SkillBehaviourDefinition> 				OnObstacleHit;	

		//This projectile will apply this behaviour when hits a player
		public List<SkillBehaviourDefinition> 				OnPlayerHit;

		//AOE behaviour definition
		public SkillBehaviourDefinition 					AOE;

		//Offset X position in spawn time based on caster position
		public float 										OffsetX {get;set;}
		
		// Target on Hit indentifier
		public List<string> 								OnHit;
		
		/// <summary>
		/// Reads the script table; data must be non-null with a table. TargetOnPlayerHit defaults
		/// to true when the script omits it, and IsExplicit keeps its current value when absent.
		/// </summary>
		public override void OnInit(DynValue data = null){

			LuaReader.ReadClassData(this, data.Table);

			//Here we can set default values
			TargetOnPlayerHit = data.Table.Get("TargetOnPlayerHit").IsNilOrNan() ? true : data.Table.Get("TargetOnPlayerHit").CastToBool();

			Move 				= SkillParser.ReadBehaviours(data.Table.Get("Move"));
			OnExpire 			= SkillParser.ReadBehaviours(data.Table.Get("OnExpire"));
			OnGroundHit 		= SkillParser.ReadBehaviours(data.Table.Get("OnGroundHit"));
			OnObstacleHit 		= SkillParser.ReadBehaviours(data.Table.Get("OnObstacleHit"));
			OnPlayerHit 		= SkillParser.ReadBehaviours(data.Table.Get("OnPlayerHit"));

			IsExplicit = data.Table.Get("IsExplicit").IsNilOrNan() ? IsExplicit : data.Table.Get("IsExplicit").CastToBool();
			// AOE is only built when the script supplies an AOE entry; otherwise it stays null and
			// CreateProjectile skips it.
			if(!data.Table.Get("AOE").IsNilOrNan()){
				AOE = new SkillBehaviourDefinition(){
					BehaviourType = typeof(BEHAVIOUR_AOE),
					Data = data.Table.Get("AOE")
				};
			}
		}

		/// <summary>
		/// Spawns the pooled projectile and attaches its child behaviours. It returns null and
		/// attaches nothing when the pool has no item for Weapon.
		/// </summary>
		GameObject CreateProjectile(){

			TargetTags 				= parent.TargetTags;
			OnTargetDefinitions = parent.OnTargetDefinitions;

			// The placeholder is replaced in place, so Weapon keeps the themed name for later
			// dodge checks and hit events.
			if(Weapon.Contains("{SETTING}")){
				Weapon = Weapon.Replace("{SETTING}", RaceWorld.Theme.ToString());
			}
			castProduct = AssetPool.Get(Weapon);
			
			if(castProduct == null){
				Debug.Log("Missing pool item for: " + Weapon);
				return null;
			}

			castProduct.SetActive(true);

			// A zero Position means "not set", so the spawn falls back to the caster plus OffsetX,
			// 1.4 units up. An explicit spawn at the world origin is therefore impossible.
			Vector3 spawnPosition = Position != Vector3.zero ? Position : caster.transform.position + new Vector3(OffsetX, 1.4f, 0);

			castProduct.transform.position = spawnPosition;
			
			//Better this way, we can identify when the projectiles goes over network or not.
			//Avoiding send over network is necessary to create projectiles on other clients without give more advantanges
			//to anyone, means, every client see exactly the same state of the game.
			SkillSystem.AddModifier(castProduct, SkillConstants.MODIFIER_PROJECTILE);

			//Behaviour network
			Add(typeof(BEHAVIOUR_NETWORK))
				.NetworkStatus(IsLocal)
				.Caster(castProduct)
				.Cast();

			//Aply Lifetime
			if(Life != 0)
			{
				// A Life of 0 means the projectile never expires on its own.
				Add(typeof(BEHAVIOUR_EXPIRE))
					.Caster(castProduct)
					.NetworkStatus(IsLocal)
					.Set<float>("Duration", Life)
					.Set<System.Action>("OnExpire", CastOnExpire)
					.Cast();
			}

			// This must run before the collide behaviour is attached, so remote copies are already
			// listening for hit data when collisions start.
			SetupCollisionOverNetwork();
			
			Add(typeof(BEHAVIOUR_COLLIDE))
				.Caster(castProduct)
				.NetworkStatus(IsLocal)
				.Set<System.Action<Collider>>("OnCollide", ResolveCollision)
				.Cast();

			if(AOE != null) 
			{
				Add(AOE)
					.Caster(castProduct)
					.NetworkStatus(IsLocal)
					.Cast();
			}
			
			if(Move != null) 
			{
				for(int i = 0; i < Move.Count; i ++)
				{
					Add(Move[i])
						.Caster(castProduct)
						.NetworkStatus(IsLocal)
						.Cast();
				}
			}

			return castProduct;
		}

		/// <summary>
		/// Runs the expire behaviours on the current targets before the projectile is deactivated.
		/// </summary>
		void CastOnExpire(){
			
			if(OnExpire != null) 
			{
				for(int i = 0; i < OnExpire.Count; i ++)
				{
					Add(OnExpire[i])
						.Caster(castProduct)
						.SetTargets(targets)
						.NetworkStatus(IsLocal)
						.Cast();
				}
			}

			LateDeactivate();

		}

		/// <summary>
		/// Ground and obstacle hits resolve on every client. Player hits resolve locally only on
		/// the owning client; remote copies get them through SetupCollisionOverNetwork.
		/// </summary>
		void ResolveCollision(Collider other){

			CastOnGroundHit(other);

			CastOnObstacleHit(other);

			if(IsLocal)
			{
				CastOnPlayerHit(other);
			}
			
		}

		/// <summary>
		/// Only remote copies subscribe. They replay a player hit when the owner emits REMOTE_DATA
		/// from this same projectile.
		/// </summary>
		void SetupCollisionOverNetwork(){

			if(IsLocal){
				return;
			}

			this.On<SkillEvent>(SkillEvent.REMOTE_DATA, (e) => {

				SkillBehaviour behaviour = e.sender as SkillBehaviour;

				//filtering behaviour
				if(behaviour.caster != castProduct){
					return;
				}
				
				//getting network id from behaviour param
				string networkID = behaviour.Param<string>(NetworkParam.NETWORK_ID, null);

				// Returns null when the hit player is not found on this client, and the hit is
				// then dropped.
				GameObject requestedCollider = SkillNetwork.RemoteFindByNetworkID(networkID); 
				
				//missing network id (probably related to NetworkID is diferent or player left match)
				if(requestedCollider == null){
					return;
				}

				CastOnPlayerHit(requestedCollider.GetComponent<Collider>());

			});

		}

		/// <summary>
		/// Sends the hit player's network ID so other clients can apply the same player hit.
		/// </summary>
		void EmitCollisionOverNetwork(Collider other){
			
			string networkID = SkillNetwork.FindNetworkID(other.gameObject);
			
			//this player dont have networkID, so this collision wont be spread over network
			if(string.IsNullOrEmpty(networkID)){
				return;
			}

			SkillBehaviour behaviour = SkillBehaviour.Create(typeof(BEHAVIOUR_EMIT))
				.Caster(castProduct)
				.Set<string>("Type", SkillEvent.REMOTE_DATA)
				.SetLocal()
				.Explicit();

			//send network id over network
			behaviour.Param<string>(NetworkParam.NETWORK_ID, networkID);

			behaviour.Cast();

		}

		/// <summary>
		/// The order of checks matters. The dodge check comes before the network emit, so a dodged
		/// hit is never broadcast. The reflection check comes before OnPlayerHit, so a reflected
		/// projectile applies no hit behaviours or targeting.
		/// </summary>
		void CastOnPlayerHit(Collider other){

			//filtering only players
			if(!other.CompareTag(Globals.TAG_PLAYERS))
			{
				return;
			}

			//filtering owner, so we wont hit ownsel
			if(other.gameObject == caster){
				return;
			}

			//getting target behaviour to check if he is dodging
			var behaviour = SkillSystem.GetBehaviour<BEHAVIOUR_DODGE>(other.gameObject);

			//ignore if local player is dodger
			if(IsLocal && behaviour != null && behaviour.CanProtectAgainstWeapon(Weapon, other.gameObject)){
				// The dodge check runs only on the owning client; remote replays skip it because
				// the owner already filtered.
				return;
			}

			if(IsLocal && CollisionOverNetworkEnabled){
				EmitCollisionOverNetwork(other);
			}

			// check Weapon Hits player
			if (Weapon.Contains("WEAPON")){
				GameObject go = parent.caster;
				string weapon = Weapon;
				SkillEvent.Emit(SkillEvent.ON_WEAPON_HITS_PLAYER, null, go, null, null, null, weapon, other.gameObject, null, string.Empty, 0f, null, string.Empty);
			}

			// check reflection modifier
			if (SkillSystem.HasModifier(other.gameObject, SkillConstants.MODIFIER_REFLECTS_PROJECTILES)){
				// The check for "reflection" in the ID stops a reflected projectile from
				// reflecting again. For example, "fireball" becomes "fireball_reflection", which
				// cannot reflect further.
				string reflectionID = parent.ID + "_reflection";	
				if (!parent.ID.Contains("reflection") && SkillSystem.HasPrototype(reflectionID)){
					SkillSystem.Cast(reflectionID, other.gameObject);
					GameObject go = caster;
					SkillEvent.Emit(SkillEvent.ON_REFLECTED_PROJECTILE, null, go, null, null, null, null, null, null, string.Empty, 0f, null, string.Empty);
					LateDeactivate();
					return;
				}
			}

			//Trigger behaviours when hits a player
			if(OnPlayerHit != null) 
			{
				for(int i = 0; i < OnPlayerHit.Count; i ++)
				{
					Add(OnPlayerHit[i])
						.Set<Collider>("collider", other)
						.Caster(castProduct)
						.NetworkStatus(IsLocal)
						.Cast();
				}
			}
			
			//Add target
			if(TargetOnPlayerHit && !SkillSystem.HasModifier(other.gameObject, SkillConstants.MODIFIER_INVINCIBLE)){
				// Invincible players are still hit by OnPlayerHit behaviours but are not added as
				// targets.
				parent.AddTarget(other.gameObject);
			}

			//Destroy projectile
			if(DestroyOnPlayerHit) 
			{
				LateDeactivate();
			}
		}

		void CastOnGroundHit(Collider other){

			//filtering ground
			if(OnGroundHit == null || !other.CompareTag(Globals.TAG_GROUND))
			{
				return;
			}

			for(int i = 0; i < OnGroundHit.Count; i ++)
			{
				Add(OnGroundHit[i])
					.Set<Collider>("collider", other)
					.Caster(castProduct)
					.NetworkStatus(IsLocal)
					.Cast();
			}
		}

		void CastOnObstacleHit(Collider other){

			//filtering trigger
			if(!other.CompareTag(Globals.TAG_TRIGGER))
			{
				return;
			}

			//filtering obstacle
			ObstacleTrigger trigger = other.gameObject.GetComponent<ObstacleTrigger>();		
			if(trigger == null)
			{
				return;
			}
			
			if (OnObstacleHit!=null)
			{
				for(int i = 0; i < OnObstacleHit.Count; i ++)
				{
					Add(OnObstacleHit[i])
						.Set<Collider>("collider", other)
						.Caster(castProduct)
						.NetworkStatus(IsLocal)
						.Cast();
				}
			}
		}

		public override void OnCast(){
			
			//Just create projectile when cast
			CreateProjectile();
			
		}

		/// <summary>
		/// Nothing to release when the projectile was never spawned. Modifiers are cleared before
		/// the object goes back to the pool so a reused instance starts clean.
		/// </summary>
		public override void OnDeactivate(){

			if(castProduct == null)
			{
				return;
			}
			
			SkillSystem.RemoveAllModifiers(castProduct);

			AssetPool.Recycle(castProduct);

			ParticleFXEvent.Emit("STOP_ALL", castProduct, null, null);
			
			this.UnsubscribeAll();
		}
	}
}
