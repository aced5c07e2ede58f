/*
 * Takes stars from the first target and can hand them to the caster. A local cast stores NumStars
 * and Percent as network params and emits an explicit cast event, and a remote cast reads them
 * back before stealing. The steal only goes ahead on the client whose photon view owns the target,
 * and GiveToThief then casts a give-stars behaviour from the target to the caster.
 */
using UnityEngine;
using MoonSharp.Interpreter;
using EltaDex.Pool;

namespace DashLegends
{
	public class BEHAVIOUR_STEAL_STARS : SkillBehaviour
	{	
		public int NumStars;
		public float Percent;
		public bool GiveToThief;

		public override void OnInit(DynValue data){
			NumStars = data.Table.Get("NumStars").IsNilOrNan() ? 0 : (int)data.Table.Get("NumStars").CastToNumber().Value;
			Percent = data.Table.Get("Percent").IsNilOrNan() ? 0 : (float)data.Table.Get("Percent").CastToNumber().Value;
			GiveToThief = data.Table.Get("GiveToThief").IsNilOrNan() ? false : data.Table.Get("GiveToThief").CastToBool();
		}


		public override void OnCast(){

			if(targets == null || targets.Count == 0){
				LateDeactivate();
				return;
			}

			//target is dead, so there is nothing to steal
			if(SkillSystem.HasModifier(targets[0], SkillConstants.MODIFIER_DEAD)){
				LateDeactivate();
				return;
			}
			
			if(IsLocal)
			{
				this.Param<int>(NetworkParam.STEAL_NUM_STARS, NumStars);
				this.Param<float>(NetworkParam.STEAL_PERCENT, Percent);
				SkillEvent.Emit(SkillEvent.EXPLICIT_BEHAVIOUR_CAST, this);
			}

			if(IsRemote)
			{
				NumStars = this.Param<int>(NetworkParam.STEAL_NUM_STARS);
				Percent = this.Param<float>(NetworkParam.STEAL_PERCENT);
			}

			Steal();

			LateDeactivate();
		}

		public void Steal()
		{
			GameObject target = targets[0];

			if(target == null){
				return;
			}
			
			PhotonView photonView = RaceWorld.GetPhotonViewByGameObject(target);

			//ensuring photon owner
			if(!photonView.isMine)
			{
				return;
			}

			Character player = RaceWorld.GetCharacterByGO(target);
			float stars = player.StarsCollected;

			// A positive Percent overrides NumStars, so 20 stars at Percent 0.25 steals 5.
			// Otherwise NumStars is taken, capped at what the target holds, so NumStars 8 against
			// 5 stars takes 5.
			float value = Percent > 0 ? stars * Percent : NumStars;

			//its protegendo contra stats negativos
			if(value > player.StarsCollected)
			{
				value = player.StarsCollected;
			}

			player.TakeStars(value);

			if (player.IsPlayer){
				float num = value;
				Character stealedFrom = player;
				SkillEvent.Emit(SkillEvent.ON_STARS_STOLEN, null, null, null, stealedFrom, null, null, null, null, string.Empty, num, null, string.Empty);
			}

			if(GiveToThief){
				
				// The roles are swapped here: the robbed target is the new behaviour's caster and
				// the thief is its target.
				SkillBehaviour
					.Create(typeof(BEHAVIOUR_GIVE_STARS))
					.SetTarget(caster)
					.Caster(target)
					.SetLocal()				
					.Set<float>("NumStars", value)
					.Cast();

			}
			
		}
	}
}
