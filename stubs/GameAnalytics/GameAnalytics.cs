// Stand-in for GameAnalytics (GameAnalyticsSDK): the components can be added; every event is accepted and
// dropped.
using UnityEngine;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// Only Complete exists here; the SDK also has Start and Fail.
    /// </summary>
    public enum GAProgressionStatus
    {
        Complete
    }

    public enum GAResourceFlowType
    {
        Source,
        Sink
    }

    public enum GAErrorSeverity
    {
        Debug
    }

    public class GameAnalytics : MonoBehaviour
    {
        public static void NewDesignEvent(string eventName) { }

        public static void NewDesignEvent(string eventName, float eventValue) { }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02) { }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType) { }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature) { }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) { }

        public static void NewErrorEvent(GAErrorSeverity severity, string message) { }
    }
}

namespace GameAnalyticsSDK.Events
{
    public class GA_SpecialEvents : MonoBehaviour { }
}
