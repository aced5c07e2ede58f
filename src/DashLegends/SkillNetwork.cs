/*
 * Bridges local skill events to Photon remote calls and turns incoming remote calls back into
 * skill system actions. Init subscribes the bridge once, and SetupNetworkConnector has to run
 * before a bridged event fires, because the bridge sends through the PhotonView it stores.
 * Outgoing, a behaviour with a network ID whose caster has a BEHAVIOUR_NETWORK is packed into a
 * SkillNetworkPacket and sent to the other players; incoming, the RPC methods deserialize the
 * packet and hand it to SkillSystem or raise a SkillNetworkEvent. RegisterPhotonView gives each
 * view a BEHAVIOUR_NETWORK keyed by its view ID, which supplies the caster ID in cast packets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends
{
    public class SkillNetwork : Photon.MonoBehaviour
    {
        /// <summary>
        /// Prefix for IDs from GenerateNetworkID; it stays "a" until SetupNetworkConnector replaces
        /// it with the local Photon player ID.
        /// </summary>
        public static string LOCAL_NETWORK_IDENTIFIER = "a";

        /// <summary>
        /// Shared counter for GenerateNetworkID; nothing in this class resets it, and the uint
        /// wraps to 0 after uint.MaxValue in unchecked code.
        /// </summary>
        public static uint NETWORK_ITERATOR = 0;

        private static Dictionary<string, GameObject> remoteNetworkIDs = new Dictionary<string, GameObject>();

        private static bool IsInitialized = false;
        private static List<PhotonView> registeredPhotonViews = new List<PhotonView>();

        private static GameObject NetworkProxy;
        public static PhotonView NetworkConnector;

        public static void Init()
        {
            if(IsInitialized)
            {
                return;
            }

            SetupEvents();
            IsInitialized = true;
        }

        public static void SetupNetworkConnector()
        {
            if(NetworkProxy != null)
            {
                return;
            }

            NetworkProxy = PhotonNetwork.Instantiate("Prefabs/Misc/SkillNetworkConnector", new Vector3(-999, -999, 0), Quaternion.identity, 0);
            PhotonView view = NetworkProxy.GetComponent<PhotonView>();
            // NetworkConnector is replaced only when the new view is locally owned; otherwise it
            // keeps its previous value, which is null on first setup.
            NetworkConnector = view.isMine ? view : NetworkConnector;

            LOCAL_NETWORK_IDENTIFIER = PhotonNetwork.player.ID.ToString();
        }

        private static void EventToRpcBridge(string eventID, string rpcID)
        {
            // Handlers are registered under the "SkillNetwork" group, which SetupEvents clears
            // first, so repeating the setup does not stack duplicate senders.
            GameEvent.On<SkillEvent>("SkillNetwork", eventID, e => {
                if(!PhotonNetwork.connected)
                {
                    return;
                }

                var behaviour = e.sender as SkillBehaviour;

                if(behaviour == SkillBehaviour.EMPTY_BEHAVIOUR)
                {
                    return;
                }

                if(behaviour.IsRemote || behaviour.LocalOnly)
                {
                    return;
                }

                if(String.IsNullOrEmpty(behaviour.networkID))
                {
                    return;
                }

                // Getting the caster's networking behaviour to fetch the network ID

                var caster_behaviour = SkillSystem.GetBehaviour<BEHAVIOUR_NETWORK>(behaviour.caster);

                // The caster's BEHAVIOUR_NETWORK, which RegisterPhotonView creates, supplies the
                // caster ID; a caster without one produces no packet.
                if(caster_behaviour == null)
                {
                    return;
                }

                // Adding data to the packet

                if(String.IsNullOrEmpty(behaviour.ID))
                {
                    // Fallback ID from the type name, so DashLegends.BEHAVIOUR_NETWORK becomes
                    // "NETWORK"; it is stored on the behaviour, so later sends reuse it.
                    behaviour.ID = behaviour.GetType().ToString().Replace("DashLegends.BEHAVIOUR_", String.Empty);
                }

                var packet = new SkillNetworkPacket()
                {
                    ID                  = SkillSystem.CastIDToKey(behaviour.ID),
                    NetworkID_Behaviour = behaviour.networkID,
                    NetworkID_Caster    = caster_behaviour.networkID,
                    Targets             = behaviour.TargetsAsRemote(),
                    Data                = behaviour.ParameterData
                };

                if(eventID == SkillEvent.BEHAVIOUR_DEACTIVATE)
                {
                    // A deactivation needs only NetworkID_Behaviour, the one field
                    // RemoteDeactivate reads; the rest is blanked, and the null Data still passes
                    // Deserialize because that field is a reference type.
                    packet.ID = 0;
                    packet.NetworkID_Caster = String.Empty;
                    packet.Targets = String.Empty;
                    packet.Data = null;
                }

                if(Developer.Settings != null)
                {
                    var _packet = packet;
                    SkillNetworkEvent.Emit(SkillNetworkEvent.PACKET_SENT, null, null, _packet);
                }

                NetworkConnector.RPC(rpcID, PhotonTargets.Others, packet.Serialize());
            });
        }

        private static void SetupEvents()
        {
            GameEvent.UnsubscribeAll("SkillNetwork");

            EventToRpcBridge(SkillEvent.LOCAL_SKILL_CAST,       "RemoteSkillCast");
            EventToRpcBridge(SkillEvent.EXPLICIT_BEHAVIOUR_CAST,   "RemoteBehaviourCast");
            EventToRpcBridge(SkillEvent.BEHAVIOUR_DEACTIVATE,   "RemoteDeactivate");

            GameEvent.On<NetworkEvent>("SkillNetwork", "PLAYER_INITIALIZED", e => 
            {
                RegisterPhotonView((PhotonView)e.sender);
            });

            GameEvent.On<NetworkEvent>("SkillNetwork", "PLAYER_GO_DESTROYED", e => 
            {
                UnregisterPhotonView((PhotonView)e.sender);
            });

            GameEvent.On<ClientEvent>("SkillNetwork", "APP_IS_QUITING", e => 
            {
                UnregisterAllPhotonViews();
            });
        }

        public static string GenerateNetworkID()
        {
            // Post-increment: with player ID 3 and the counter at 0 this returns "30", then "31";
            // before SetupNetworkConnector it returns "a0", then "a1".
            return LOCAL_NETWORK_IDENTIFIER + (NETWORK_ITERATOR++);
        }

        private static SkillNetworkPacket ReadPacket(object[] data)
        {
            try
            {
                // Only ArgumentException is caught, which Deserialize throws for short, null or
                // mistyped data; the RPC handlers then drop the packet without acting on it.
                return new SkillNetworkPacket().Deserialize(data);
            }
            catch(ArgumentException)
            {
                return null;
            }
        }

        [PunRPC]
        public void RemoteSkillCast(object[] data)
        {
            var packet = ReadPacket(data);
            if(packet == null)
            {
                return;
            }
            SkillSystem.RemoteSkillCast(packet);
        }

        [PunRPC]
        public void RemoteBehaviourCast(object[] data)
        {
            var packet = ReadPacket(data);
            if(packet == null)
            {
                return;
            }
            SkillSystem.RemoteBehaviourCast(packet);
        }

        [PunRPC]
        public void RemoteDeactivate(object[] data)
        {
            var packet = ReadPacket(data);
            if(packet == null)
            {
                return;
            }
            var behaviour_id = packet.NetworkID_Behaviour;

            // Only the behaviour network ID travels on, passed as the event's networkID for
            // SkillNetworkEvent.BEHAVIOUR_DEACTIVATE listeners to match.
            SkillNetworkEvent.Emit(SkillNetworkEvent.BEHAVIOUR_DEACTIVATE, null, behaviour_id, null);
        }

        public static GameObject RemoteFindByNetworkID(string id)
        {
            if (!remoteNetworkIDs.ContainsKey(id))
            {
                return null;
            }

            return remoteNetworkIDs[id];
        }

        public static void RegisterRemoteNetworkID(string networkID, GameObject caster)
        {
            // A duplicate ID is ignored, so the first GameObject registered under it is kept.
            if (remoteNetworkIDs.ContainsKey(networkID))
            {
                return;
            }

            remoteNetworkIDs[networkID] = caster;
        }

        public static void UnregisterRemoteNetworkID(string networkID)
        {
            if (!remoteNetworkIDs.ContainsKey(networkID))
            {
                return;
            }

            remoteNetworkIDs.Remove(networkID);
        }

        public static string FindNetworkID(GameObject target)
        {
            if (!remoteNetworkIDs.ContainsValue(target))
            {
                return string.Empty;
            }

            return remoteNetworkIDs.FirstOrDefault(item => item.Value == target).Key;
        }

        public static void RegisterPhotonView(PhotonView view)
        {
            registeredPhotonViews.Add(view);

            SkillBehaviour.Create(typeof(BEHAVIOUR_NETWORK))
            .Set<string>("networkID", view.viewID.ToString())
            .NetworkStatus(view.isMine)
            .Caster(view.gameObject)
            .Cast();
        }

        public static void UnregisterPhotonView(PhotonView view)
        {
            // A view whose GameObject is already destroyed returns here and stays in
            // registeredPhotonViews.
            if(view == null || view.gameObject == null)
            {
                return;
            }

            registeredPhotonViews.Remove(view);
            // All behaviours on the GameObject are deactivated first; the BEHAVIOUR_NETWORK is
            // then looked up and deactivated if GetBehaviour still returns it.
            SkillSystem.DeactivateAllBehaviours(view.gameObject, false);

            // Get reference to the caster BEHAVIOUR_NETWORK instance, if any

            var behaviour = SkillSystem.GetBehaviour<BEHAVIOUR_NETWORK>(view.gameObject);

            if(behaviour != null)
            {
                behaviour.Deactivate();
            }
        }

        public static void UnregisterAllPhotonViews()
        {
            // ToList copies the list because UnregisterPhotonView removes from it; removing while
            // enumerating the original would throw InvalidOperationException.
            registeredPhotonViews.ToList().ForEach(view => UnregisterPhotonView(view));
        }
    }
}
