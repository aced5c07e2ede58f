/*
 * While active, registers the caster under the network ID given as the Lua data string, and
 * unregisters that ID on deactivation.
 */
using MoonSharp.Interpreter;

namespace DashLegends {

    public class BEHAVIOUR_NETWORK : SkillBehaviour {

        public override void OnInit(DynValue data = null) {
            networkID = data.CastToString();
        }

        public override void OnCast() {
            SkillNetwork.RegisterRemoteNetworkID(networkID, caster);
        }

        public override void OnDeactivate() {
            SkillNetwork.UnregisterRemoteNetworkID(networkID);
        }

    }

}
