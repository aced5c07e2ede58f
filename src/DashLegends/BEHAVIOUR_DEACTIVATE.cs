/*
 * Ends other active behaviours, found by network ID, by behaviour ID, or by both. A local cast
 * sends whichever IDs are set as network params and emits an explicit cast. A remote cast takes
 * both IDs from the params, so the same behaviours end on each side. After that, this behaviour
 * deactivates itself.
 */
using MoonSharp.Interpreter;

namespace DashLegends
{
	public class BEHAVIOUR_DEACTIVATE : SkillBehaviour
	{
		public string NetworkID;
		public string BehaviourID;

		public override void OnInit (DynValue data)
		{
			NetworkID = data.Table.Get ("NetworkID").CastToString ();
			BehaviourID = data.Table.Get ("BehaviourID").CastToString ();
		}

		public override void OnCast ()
		{
			if (IsLocal) 
			{
				if (!string.IsNullOrEmpty (NetworkID)) 
				{
					this.Param<string> (NetworkParam.NETWORK_ID, NetworkID);
				}
				if (!string.IsNullOrEmpty (BehaviourID)) 
				{
					this.Param<string> (NetworkParam.BEHAVIOUR_ID, BehaviourID);
				}

				SkillEvent.Emit(SkillEvent.EXPLICIT_BEHAVIOUR_CAST, this);
			}
			if (IsRemote) 
			{
				NetworkID = this.Param<string>(NetworkParam.NETWORK_ID);
				BehaviourID = this.Param<string>(NetworkParam.BEHAVIOUR_ID);
			}

			if (!string.IsNullOrEmpty (NetworkID)) 
			{
				SkillBehaviour behaviour = SkillSystem.GetBehaviourByNetworkID (NetworkID);
				behaviour.LateDeactivate ();
			}

			if (!string.IsNullOrEmpty (BehaviourID))
			{
				SkillBehaviour behaviour = SkillSystem.GetBehaviourByID(BehaviourID);
				behaviour.LateDeactivate();
			}

			LateDeactivate ();
		}
	}
}
