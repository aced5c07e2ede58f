/*
 * Carries network-side skill notifications, raised by SkillNetwork for sent packets and remote
 * deactivations. Emit reuses one static instance, overwriting sender, type, networkID and packet
 * on each call, so a listener that keeps the event sees later values; weapon, projectile and
 * target are not set by Emit.
 */
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends
{
    public class SkillNetworkEvent : GameEvent
    {
        public static string SKILL_CAST                 = SkillEvent.LOCAL_SKILL_CAST;
        public static string SKILL_DEACTIVATE           = "SKILL_DEACTIVATE";

        public static string BEHAVIOUR_CAST             = "BEHAVIOUR_CAST";
        public static string BEHAVIOUR_DEACTIVATE       = SkillEvent.BEHAVIOUR_DEACTIVATE;

        public static string PACKET_SENT                = "PACKET_SENT";

        public string weapon;
        public GameObject projectile;
        public GameObject target;
        public string networkID;
        public SkillNetworkPacket packet;

        private static SkillNetworkEvent e = new SkillNetworkEvent();

        public static void Emit(string type, object sender = null, string networkID = null, SkillNetworkPacket packet = null)
        {
            e.sender = sender != null ? sender : typeof(SkillNetworkEvent);
            e.type = type;
            e.networkID = networkID;
            e.packet = packet;

            GameEvent.Emit<SkillNetworkEvent>(e);
        }
    }
}
