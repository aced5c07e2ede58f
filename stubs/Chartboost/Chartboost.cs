// Stand-in for the Chartboost SDK (ChartboostSDK): rewarded videos cache at once, and a shown rewarded
// video finishes at once — didCompleteRewardedVideo is raised on the next frame. Nothing is displayed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        readonly string name;

        CBLocation(string name) { this.name = name; }

        public static readonly CBLocation Default = new CBLocation("Default");
        public static readonly CBLocation HomeScreen = new CBLocation("Home Screen");

        public override string ToString() { return name; }
    }

    public enum CBImpressionError
    {
        NoAdFound
    }

    public static class Chartboost
    {
        static bool initialized;
        static readonly HashSet<CBLocation> cachedRewardedVideos = new HashSet<CBLocation>();

        public static event Action<bool> didInitialize;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        /// <summary>
        /// This stub never raises this event or didDismissRewardedVideo, while the SDK raises them
        /// when a shown video closes.
        /// </summary>
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        /// <summary>
        /// This stub ignores the app id and signature, and the next frame always reports success.
        /// </summary>
        public static void CreateWithAppId(string appId, string appSignature)
        {
            EngineLoop.Post(() =>
            {
                initialized = true;
                if (didInitialize != null) didInitialize(true);
            });
        }

        public static bool isInitialized() { return initialized; }

        /// <summary>Ads finish as soon as they are shown, so no ad view is ever on screen.</summary>
        public static bool isAnyViewVisible() { return false; }

        public static void cacheRewardedVideo(CBLocation location) { cachedRewardedVideos.Add(location); }

        public static bool hasRewardedVideo(CBLocation location) { return cachedRewardedVideos.Contains(location); }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!cachedRewardedVideos.Remove(location))
            {
                EngineLoop.Post(() => { if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, CBImpressionError.NoAdFound); });
                return;
            }
            // The reward is always 0 here, while the SDK passes the location's reward.
            EngineLoop.Post(() => { if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 0); });
        }

        public static void showInterstitial(CBLocation location)
        {
            Debug.Log("Chartboost: interstitial at " + location + " (nothing is displayed)");
        }
    }
}
