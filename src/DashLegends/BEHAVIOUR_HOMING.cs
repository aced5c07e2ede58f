/*
 * Steers the caster toward the nearest running character every frame, or flings it off when there
 * is none. OnCast picks a target ahead of the caster, or behind it when Reverse is set, then
 * starts a per-frame timer on MoveToTarget. MoveToTarget moves the caster toward the target's
 * controller center at Speed and rotates it along that direction. LostTarget disables collision
 * and hands the caster to a parabola movement before deactivating.
 */
using UnityEngine;
using LuaFramework;
using MoonSharp.Interpreter;
using EltaDex.Utils;

namespace DashLegends
{
	public class BEHAVIOUR_HOMING : SkillBehaviour
	{
		public bool Reverse {get; set;}
		public float Speed {get; set;}
		
		private GameObject homingTarget;
		private Character homingTargetCharacter;
		private Vector3 velocity;
		private TimerTask moveToTargetTimer;

		public override void OnInit (DynValue data = null)
		{
			LuaReader.ReadClassData<BEHAVIOUR_HOMING>(this, data.Table);
		}
		
		public override void OnCast ()
		{
			PhotonView pv = RaceWorld.FindClosestRunning(caster.transform.position.x, 0.5f, Reverse ? -1 : 1);
			homingTarget = pv != null ? pv.gameObject : null;
			if (homingTarget == null)
			{
				LostTarget ();
				return;
			}

			homingTargetCharacter = RaceWorld.GetCharacterByGO(homingTarget);

			moveToTargetTimer = Timer.OnFrame (MoveToTarget).Owner (this).Start ();
			MoveToTarget ();
		}

		public void LostTarget ()
		{
			Create (typeof(BEHAVIOUR_ADD_MODIFIER)).Caster (caster).SetParent (parent).Set<string>("modifiers", SkillConstants.MODIFIER_DISABLE_COLLISION).Cast ();
			// Launch velocity is 20 units along x, negative when Reverse is set.
			Create (typeof(BEHAVIOUR_MOVEMENT_PARABOLA)).Caster (caster).SetParent (parent).Set<float>("Gravity", 0.8f).Set<Vector3>("Velocity", new Vector3(Reverse ? -1f : 1f, 0f, 0f) * 20f).Set<bool>("UpdateSpriteDirection", true).Cast();
			LateDeactivate ();
		}

		public void MoveToTarget ()
		{
			if (SkillSystem.HasModifier(homingTarget, SkillConstants.MODIFIER_DEAD) ||
				SkillSystem.HasModifier(homingTarget, SkillConstants.MODIFIER_STUNNED) ||
			    SkillSystem.HasModifier(homingTarget, SkillConstants.MODIFIER_NOT_TARGETABLE) ||
				homingTarget == null)
			{
				LostTarget ();
				return;
			}

			Vector3 center = homingTargetCharacter.Controller.bounds.center;

			Vector3 direction = (center - caster.transform.position);
			// Within about 0.63 units (squared distance 0.4) the target counts as reached, and
			// LostTarget launches the parabola.
			if (direction.sqrMagnitude <= 0.4f) {
				LostTarget ();
				return;
			}
			velocity =  direction.normalized * Speed;
			
			caster.transform.position += velocity * Time.deltaTime;
			
			// Angle of velocity in degrees about the z axis, e.g. velocity (1, 1) gives 45.
			float angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
			caster.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}
		
		public override void OnDeactivate ()
		{
			if (moveToTargetTimer != null)
			{
				moveToTargetTimer.Stop ();
			}
		}
	}
}
