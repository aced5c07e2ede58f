/*
 * Builds a trigger sphere on the caster and feeds objects inside it into the parent skill's target
 * list. BEHAVIOUR_AOE reads Radius, OneShot and Offset from the Lua table and creates a child
 * GameObject on cast. It then hands itself to BehaviourAOECollider, which sizes a SphereCollider
 * from Radius. As tagged objects enter, stay in and leave the sphere, the collider calls AddTarget
 * and RemoveTarget on the AOE behaviour's parent. Remote instances skip init, cast and deactivate,
 * so only the local side builds or destroys the sphere.
 */
using MoonSharp.Interpreter;
using UnityEngine;
using EltaDex.Utils;

namespace DashLegends
{
    public class BehaviourAOECollider : MonoBehaviour
    {
        private BEHAVIOUR_AOE behaviour;

        public void SetBehaviour(BEHAVIOUR_AOE behaviour)
        {
            this.behaviour = behaviour;
            // Radius must already be set, since it is copied into the collider only here. A
            // kinematic Rigidbody without gravity lets the trigger report contacts without physics
            // moving it.
            SphereCollider col = gameObject.AddComponent<SphereCollider>();
            Rigidbody rigid = gameObject.AddComponent<Rigidbody>();
            rigid.isKinematic = true;
            rigid.mass = 0f;
            rigid.useGravity = false;
            col.radius = behaviour.Radius;
            col.isTrigger = true;
        }

        void OnTriggerEnter(Collider other)
        {
            if (behaviour == null || behaviour.parent == null)
                return;
            // Only objects tagged as collectables, dropped weapons, weapons, players or wisps
            // become targets; anything else is ignored.
            if (!other.CompareTag(Globals.TAG_COLLECTABLES) && !other.CompareTag(Globals.TAG_WEAPON_DROPPED) && !other.CompareTag(Globals.TAG_WEAPON) && !other.CompareTag(Globals.TAG_PLAYERS) && !other.CompareTag(Globals.TAG_WISP))
                return;

            behaviour.parent.AddTarget(other.gameObject);
        }

        void OnTriggerStay(Collider other)
        {
            OnTriggerEnter(other);
        }

        void OnTriggerExit(Collider other)
        {
            if (behaviour == null || behaviour.parent == null)
                return;
            if (!other.CompareTag(Globals.TAG_COLLECTABLES) && !other.CompareTag(Globals.TAG_WEAPON_DROPPED) && !other.CompareTag(Globals.TAG_WEAPON) && !other.CompareTag(Globals.TAG_PLAYERS) && !other.CompareTag(Globals.TAG_WISP))
                return;

            behaviour.parent.RemoveTarget(other.gameObject);
        }
    }

    public class BEHAVIOUR_AOE : SkillBehaviour
    {
        public bool OneShot;
        public float Radius;
        public Vector3 Offset = Vector3.zero;

        private GameObject proxy;

        private BehaviourAOECollider area;

        public override void OnInit(DynValue data = null)
        {
            if (IsRemote)
                return;

            Radius = (float)data.Table.Get("Radius").CastToNumber();
            OneShot = data.Table.Get("OneShot") != null ?  data.Table.Get("OneShot").CastToBool() : false;
            Offset = data.Table.Get("Offset").IsNotNil() ? LuaFramework.LuaReader.Read<Vector3>(data.Table.Get("Offset")) : Vector3.zero;
        }

        public override void OnCast()
        {
            if (IsRemote || caster == null)
                return;

            // Setup
            proxy = new GameObject("AOE_Collider");
            proxy.transform.SetParent(caster.transform);
            proxy.transform.localScale = caster.transform.localScale;
            proxy.transform.rotation = caster.transform.rotation;
            // Offset is added in world space, so it does not turn with the caster's rotation.
            proxy.transform.position = caster.transform.position + Offset;
            proxy.layer = LayerMask.NameToLayer("AOE");
            proxy.tag = "AOE";
            area = proxy.AddComponent<BehaviourAOECollider>();
            area.SetBehaviour(this);

            if (OneShot)
                Timer.Wait(Time.deltaTime * 3f, LateDeactivate).Owner(this).Start();
            
        }

        public override void OnDeactivate()
        {
            if (IsRemote)
                return;
            UnityEngine.Object.Destroy(proxy);
        }
    }
}
