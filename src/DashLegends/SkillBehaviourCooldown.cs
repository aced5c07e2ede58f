/*
 * Pairs a behaviour ID and caster GameObject with a LastTime value that starts at -1.
 */
using UnityEngine;

namespace DashLegends
{
    public class SkillBehaviourCooldown
    {
        public string BehaviourID;
        public GameObject Caster;
        public float LastTime = -1;
    }
}
