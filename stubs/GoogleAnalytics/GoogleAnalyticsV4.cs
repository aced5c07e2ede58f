// Stand-in for Google Analytics V4 (GoogleAnalyticsV4): the tracker component holds its settings; every
// hit is accepted and dropped.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public enum DebugMode
    {
        WARNING
    }

    public static GoogleAnalyticsV4 instance;

    public string productName;
    public string androidTrackingCode;
    public string IOSTrackingCode;
    public string otherTrackingCode;
    public string bundleIdentifier;
    public string bundleVersion;
    public bool UncaughtExceptionReporting;
    public bool sendLaunchEvent;
    public DebugMode logLevel;
    public int sessionTimeout;

    void Awake()
    {
        instance = this;
    }

    public void StartSession() { }

    public void SetUserIDOverride(string userID) { }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) { }

    public void LogScreen(string title) { }
}
