using UnityEngine;
using System;

using EltaDex.Utils;
using MoonSharp.Interpreter;

namespace DashLegends
{
	/**
	 * When attached to a player, it reports collisions with players, collectables,
	 * ground and triggers to its listeners and can add them as targets.
	 */
	public class BEHAVIOUR_COLLIDE : SkillBehaviour, IGameEvent
	{
		public bool AddAsTarget;
		public Action<Collider> OnCollide;

		private BehaviourContactCollider contact;

		public override void OnInit (DynValue data = null)
		{
			TargetTags     = SkillParser.ReadTags (data);
			// An AddAsTarget value that is nil, NaN or false leaves the flag off.
			AddAsTarget = (data.Table.Get ("AddAsTarget").IsNilOrNan ()) ? false : data.Table.Get ("AddAsTarget").CastToBool ();
		}
		
		public override void OnCast ()
		{
			// The collider component calls back into this behaviour. It is removed in
			// OnDeactivate.
			contact = caster.AddComponent<BehaviourContactCollider> ();
			contact.behaviour = this;
		}
		
		public override void OnDeactivate ()
		{
			UnityEngine.Object.Destroy (contact);

			this.UnsubscribeAll ();

			// Components on the caster have changed, so Photon's cached RPC MonoBehaviour list is
			// refreshed when that cache is in use.
			if (PhotonNetwork.UseRpcMonoBehaviourCache && caster != null) {
				PhotonView pV = caster.GetPhotonView ();
				if (pV != null) {
					pV.RefreshRpcMonoBehaviourCache ();
				}
			}
		}

		/**
		 * Checks to see if the collider is a player or a collectable
		 * then checks if the player is in the right state to respond to
		 * that collision.
		 */
		public void OnTriggerEnter (Collider other)
		{
			// Checks run in order: disabled collision on either side, then invincibility (which
			// lets only collectables through), then player collision being disabled.
			if (SkillSystem.HasModifier(caster, SkillConstants.MODIFIER_DISABLE_COLLISION) || SkillSystem.HasModifier(other.gameObject, SkillConstants.MODIFIER_DISABLE_COLLISION))
			{
				return;
			}
		
			// Don't collide with anything else when invincible
			if (SkillSystem.HasModifier(caster, SkillConstants.MODIFIER_INVINCIBLE) && !other.CompareTag(Globals.TAG_COLLECTABLES))
			{
				return;
			}
			
			// Ignore all other characters
			if (other.CompareTag(Globals.TAG_PLAYERS) && SkillSystem.HasModifier(caster, SkillConstants.MODIFIER_DISABLE_PLAYER_COLLISION))
			{
				return;
			}
			
			// Only collectables, players, ground and triggers are reported. Other tags are
			// ignored.
			if (other.CompareTag(Globals.TAG_COLLECTABLES) ||
			    other.CompareTag(Globals.TAG_PLAYERS) ||
			    other.CompareTag(Globals.TAG_GROUND) ||
			    other.CompareTag(Globals.TAG_TRIGGER))
			{
				if (OnCollide != null)
				{
					OnCollide (other);
				}
				
				if (AddAsTarget)
				{
					parent.AddTarget (other.gameObject);
				}
			}
		}
	}
	public class BehaviourContactCollider : MonoBehaviour
	{
		public BEHAVIOUR_COLLIDE behaviour;
		
		private void OnTriggerEnter (Collider other)
		{
			if (behaviour != null)
			{
				behaviour.OnTriggerEnter (other);
			}
		}
	}
}
