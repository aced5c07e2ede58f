/*
 * Teleports the caster to the respawn point of the nearest obstacle in range, placed on the ground
 * by RaceWorld. On a remote copy it only replays the move from two positions received over the
 * network. The local path stores the start and end positions as network params and emits
 * ON_TELEPORT at each end, then EXPLICIT_BEHAVIOUR_CAST. The remote path reads those same params
 * and emits the two ON_TELEPORT events.
 */
using MoonSharp.Interpreter;
using EltaDex.Pool;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends {
	public class BEHAVIOUR_TELEPORT : SkillBehaviour {
		
		/// <summary>
		/// Search range passed to GetNearObstacle; stays -1 until OnInit reads it from the Lua data
		/// table.
		/// </summary>
		public float MinDistance = -1;

		public BEHAVIOUR_TELEPORT(){

		}

		public override void OnInit(DynValue data){

			// The nullable result of CastToNumber is read through Value, so the table must hold a
			// numeric MinDistance.
			MinDistance = (float)data.Table.Get("MinDistance").CastToNumber().Value;
		}

		public override void OnCast() {

			if(IsRemote){

				HandleRemoteCast();

				return;
			}

			Character characeter = RaceWorld.GetCharacterByGO(caster);

			Vector3 respawnPosition = Vector3.zero;

			ObstacleTrigger nearestObstacle = RaceWorld.GetNearObstacle(caster.transform.position, false, this.MinDistance);

			// With no obstacle in range the caster is not moved and no teleport event is emitted.
			if(nearestObstacle == null){

				this.LateDeactivate();

				return;
			}

			respawnPosition = RaceWorld.FindGroundFromPosition(nearestObstacle.RespawnPosition, characeter.LastGoodRespawnPosition, false);

			object position = characeter.Center.transform.position;

			SkillEvent.Emit(SkillEvent.ON_TELEPORT, null, null, null, null, null, null, null, position);

			// POSITION is recorded before the move and TELEPORT_POSITION after it, so remote
			// copies receive both ends of the jump.
			this.Param<Vector3>(NetworkParam.POSITION, characeter.Center.position);

			characeter.transform.position = respawnPosition;

			this.Param<Vector3>(NetworkParam.TELEPORT_POSITION, characeter.Center.position);

			position = characeter.Center.transform.position;

			SkillEvent.Emit(SkillEvent.ON_TELEPORT, null, null, null, null, null, null, null, position);

			SkillEvent.Emit(SkillEvent.EXPLICIT_BEHAVIOUR_CAST, this);

			this.LateDeactivate();
		}

		private void HandleRemoteCast(){

			Vector3 startPosition = this.Param<Vector3>(NetworkParam.POSITION);

			Vector3 targetPosition = this.Param<Vector3>(NetworkParam.TELEPORT_POSITION);

			// Equal endpoints mean there is no jump to show.
			if(startPosition == targetPosition){

				return;
			}

			object position = startPosition;

			SkillEvent.Emit(SkillEvent.ON_TELEPORT, null, null, null, null, null, null, null, position);

			position = targetPosition;

			SkillEvent.Emit(SkillEvent.ON_TELEPORT, null, null, null, null, null, null, null, position);

			this.LateDeactivate();
		}
	}
}
