/*
 * Makes the locally owned character jump by sending a jump RPC, then deactivates itself.
 */
using MoonSharp.Interpreter;
using UnityEngine;

namespace DashLegends {

    public class BEHAVIOUR_JUMP : SkillBehaviour {

        public override void OnCast() {

            Character characterController = RaceWorld.GetCharacterByGO(caster);
            
            if(characterController == null) {
                return;
            }

            if(!characterController.Network.IsMine) {
                return;
            }

            // A jump count of 2 is lowered to 1, so the RPC gets true: JumpCount 2 becomes 1 and
            // sends true, JumpCount 1 sends true, and 0 sends false.
            if(characterController.Physics.JumpCount == 2) {
                characterController.Physics.JumpCount = 1;
            }

            characterController.Network.SendRPC_Jump(characterController.Physics.JumpCount == 1);

            LateDeactivate();
        }

        public override void OnDeactivate() {
        }

    }

}
