/*
 * Moves the caster along a ballistic path each frame. Gravity is subtracted from the velocity, the
 * position advances by velocity times frame time, and the object can spin or face its direction of
 * travel. Settings come from the Lua table. Movement stops when the caster gains the
 * movement-disable modifier or when the behaviour is deactivated.
 */
using LuaFramework;
using MoonSharp.Interpreter;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends {

    public class BEHAVIOUR_MOVEMENT_PARABOLA : SkillBehaviour {

        public float Gravity { get; set; }
        public Vector3 Velocity { get; set; }
        public Vector3 AngularVelocity { get; set; }
        public bool UpdateSpriteDirection { get; set; }

        TimerTask movementTimer;

        public override void OnInit(DynValue data = null) {
            LuaReader.ReadClassData(this, data.Table);
        }

        public override void OnCast() {

            movementTimer = Timer.OnFrame(() => {

                if (SkillSystem.HasModifier(caster, SkillConstants.MODIFIER_MOVEMENT_DISABLE)) {
                    movementTimer.Stop();
                    return;
                }

                // Gravity is a per-frame change in velocity. With Gravity 0.5, Velocity.y drops by
                // 0.5 every frame, which is 30 per second at 60 frames per second.
                Vector3 gravity = new Vector3(0, Gravity);

                float velocitySign = Mathf.Sign(Velocity.x);

                // Spin direction follows horizontal motion: moving right rotates by minus
                // AngularVelocity each frame, and moving left rotates by plus AngularVelocity.
                // Mathf.Sign(0) is 1, so zero x counts as right.
                if (AngularVelocity != Vector3.zero) {
                    caster.transform.Rotate(AngularVelocity * -velocitySign);
                }

                Velocity = Velocity - gravity;

                caster.transform.position = caster.transform.position + Velocity * Time.deltaTime;

                if (UpdateSpriteDirection) {

                    // Faces the object along its velocity; for example, Velocity (1,1) gives 45
                    // degrees about z. This replaces any spin applied earlier in the same frame.
                    float rot_z = Mathf.Atan2(Velocity.y, Velocity.x) * Mathf.Rad2Deg;

                    caster.transform.rotation = Quaternion.AngleAxis(rot_z, Vector3.forward);
                }

            }).Owner(this).Start();

        }

        public override void OnDeactivate() {

            if (movementTimer != null && movementTimer.Running) {
                movementTimer.Stop();
            }

        }

    }

}
