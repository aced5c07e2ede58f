/*
 * Adds a number of stars to the first target. The count comes from Lua data, truncated to a whole
 * number, and local casts send it to remote casts as a network param. Give applies it only where
 * the receiver's PhotonView isMine, and reports ON_GIVE_STARS for player characters.
 */
using UnityEngine;
using MoonSharp.Interpreter;

namespace DashLegends
{
	public class BEHAVIOUR_GIVE_STARS : SkillBehaviour
	{
		public float NumStars;

		public override void OnInit (DynValue data)
		{
			NumStars = data.Table.Get ("NumStars").IsNilOrNan () ? 0 : 
				(int)data.Table.Get ("NumStars").CastToNumber ().Value;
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
				this.Param<float>(NetworkParam.STEAL_NUM_STARS, NumStars);
				SkillEvent.Emit (SkillEvent.EXPLICIT_BEHAVIOUR_CAST, this);				
			}
			if (IsRemote) 
			{
				NumStars = this.Param<float>(NetworkParam.STEAL_NUM_STARS);
			}

			Give ();
			LateDeactivate ();
		}

		public void Give ()
		{
			GameObject receiver = targets [0];
			if (receiver == null) {return;}
			
			PhotonView photonView = RaceWorld.GetPhotonViewByGameObject (receiver);
			if (!photonView.isMine) {return;}
			
			Character player = RaceWorld.GetCharacterByGO(receiver);
			player.AddStars(NumStars);

			if (player.IsPlayer) 
			{
				SkillEvent.Emit (SkillEvent.ON_GIVE_STARS, null, caster, null, null, null, null, receiver, null, string.Empty, NumStars);
			}
		}
	}
}
