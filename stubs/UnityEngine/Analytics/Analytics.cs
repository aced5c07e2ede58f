// Stand-in for Unity Analytics (UnityEngine.Analytics): calls are accepted and dropped.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) { }

        public static void SetUserId(string userId) { }
    }
}
