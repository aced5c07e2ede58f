/*
 * Moves a reviving target's respawn point to the nearest obstacle's respawn position. Local casts
 * pick the point, send it as a network param and emit an explicit cast, and remote casts read it
 * back. Adding DIRTY_TRICKS makes any later cast on the same target stop early.
 */
using UnityEngine;
using DG.Tweening;

namespace DashLegends
{
	public class BEHAVIOUR_CHANGE_RESPAWN_POINT : SkillBehaviour
	{
		private Vector3 RespawnPosition = Vector3.zero;

		public BEHAVIOUR_CHANGE_RESPAWN_POINT ()
		{

		}

		public override void OnCast ()
		{
			if (targets == null || targets.Count == 0 || !SkillSystem.HasModifier (targets [0], SkillConstants.MODIFIER_REVIVING) ||
				SkillSystem.HasModifier(targets[0], SkillConstants.MODIFIER_DIRTY_TRICKS)) {
				LateDeactivate ();
				return;
			}

			if (IsLocal) {
				BEHAVIOUR_REVIVE_WISP reviveBehaviour = SkillSystem.GetBehaviour<BEHAVIOUR_REVIVE_WISP> (targets [0]);
				// Quits when the revive tween's elapsed time is within 0.3 of RespawnTime, e.g.
				// 4.8 against 5.0.
				if (Mathf.Abs (reviveBehaviour.ReviveTween.Elapsed (true) - reviveBehaviour.RespawnTime) < 0.3f) {
					LateDeactivate ();
					return;
				}

				ObstacleTrigger NearObstacle = RaceWorld.GetNearObstacle (targets [0].transform.position, true, -1f);
				if (NearObstacle == null) {
					LateDeactivate ();
					return;
				}

				RespawnPosition = NearObstacle.RespawnPosition;
				this.Param<Vector3> (NetworkParam.POSITION, RespawnPosition);

				SkillEvent.Emit (SkillEvent.EXPLICIT_BEHAVIOUR_CAST, this);
			}
			if (IsRemote) {
				RespawnPosition = this.Param<Vector3> (NetworkParam.POSITION);
			}

			SkillSystem.AddModifier (targets [0], SkillConstants.MODIFIER_DIRTY_TRICKS);

			SkillEvent.Emit (SkillEvent.ON_REVIVE_RESPAWN_POINT_CHANGE, this, targets [0], null, null, null, null, null, RespawnPosition);
			LateDeactivate ();
		}
	}
}
