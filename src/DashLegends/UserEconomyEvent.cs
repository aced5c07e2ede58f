/*
 * Wraps an event type string in a UserEconomyEvent and dispatches it through GameEvent.Emit. When
 * no GameObject is given, the sender is the UserEconomyEvent type itself.
 */
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends
{
    public class UserEconomyEvent : GameEvent
    {
        public const string STORE_SOURCE_COMPILED = "STORE_SOURCE_COMPILED";
        public const string STORE_SOURCE_READY = "STORE_SOURCE_READY";

        public static void Emit(string type, GameObject sender = null)
        {
            GameEvent.Emit<UserEconomyEvent>(new UserEconomyEvent
            {
                type = type,
                sender = (sender != null) ?
                    (object)sender : typeof(UserEconomyEvent)
            });
        }
    }
}
