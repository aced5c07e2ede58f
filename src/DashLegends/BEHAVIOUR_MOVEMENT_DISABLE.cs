/*
 * Freezes the caster with the movement-disable modifier. When the triggering collider is tagged as
 * ground, it also pins the caster to the ground beneath it. A per-frame timer calls
 * AdjustGroundPos, which does one line cast through the caster and attaches it, via an
 * AttachToTransform component, to either the hit ground or the collider. The timer then stops
 * itself. OnDeactivate removes the modifier, detaches the link and stops the timer.
 */
using MoonSharp.Interpreter;
using EltaDex;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends {

    public class BEHAVIOUR_MOVEMENT_DISABLE : SkillBehaviour {

        /// <summary>
        /// Must be assigned before OnCast, which reads its tag without a null check.
        /// </summary>
        public Collider collider;

        public LayerMask groundMask = LayerMask.GetMask("Ground");

        /// <summary>
        /// The line cast runs from 2 units above the caster to 2 units below it, so ground is found
        /// only within that 4-unit vertical span.
        /// </summary>
        private Vector3 m_groundOffset = new Vector3(0f, 2.0f, 0f);
        private RaycastHit m_groundHit = new RaycastHit();
        /// <summary>
        /// Set on the first AdjustGroundPos call whether or not ground was hit, so the adjustment
        /// runs at most once.
        /// </summary>
        private bool m_isGrounded = false;

        TimerTask onFrameTimer;
        AttachToTransform link;

        public override void OnCast() {

            if (caster == null) {
                LateDeactivate();
                return;
            }

            SkillSystem.AddModifier(caster, SkillConstants.MODIFIER_MOVEMENT_DISABLE);

            if (collider.CompareTag(Globals.TAG_GROUND)) {
                // The caster's instance ID is used as the timer tag, which lets the callback stop
                // its own timer by tag.
                string id = caster.GetInstanceID().ToString();
                onFrameTimer = Timer
                    .OnFrame(() => {
                        AdjustGroundPos(caster);
                        if (m_isGrounded) {
                            Timer.Stop(id);
                        }
                    })
                    .Owner(this)
                    .Tag(id)
                    .Unique()
                    .Start();
            }
        }

        public override void OnDeactivate() {
            if (caster != null) {
                SkillSystem.RemoveModifier(caster, SkillConstants.MODIFIER_MOVEMENT_DISABLE);
            }

            if (link != null) {
                link.Detach();
            }

            if (onFrameTimer != null) {
                onFrameTimer.Stop();
            }
        }

        private void AdjustGroundPos(GameObject target) {
            
            if (target == null || m_isGrounded) {
                return;
            }

            m_isGrounded = true;

            Vector3 start = target.transform.position + m_groundOffset;
            Vector3 end = target.transform.position - m_groundOffset;

            link = target.GetComponent<AttachToTransform>();

            if (link == null) {
                link = target.AddComponent<AttachToTransform>();
            }

            // Example: a caster at y=5 casts from y=7 to y=3. A hit on a ground-tagged collider at
            // y=4 moves the caster to y=4 and attaches it to that collider's transform. Otherwise
            // it attaches to the triggering collider without moving.
            if (Physics.Linecast(start, end, out m_groundHit, groundMask) && m_groundHit.collider.CompareTag(Globals.TAG_GROUND)) {
                link.transform.position = m_groundHit.point;
                link.AttachTo(m_groundHit.collider.transform);
            }
            else if (collider != null) {
                link.AttachTo(collider.transform);
            }
        }

    }

}
