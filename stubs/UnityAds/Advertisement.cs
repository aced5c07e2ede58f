// Stand-in for Unity Ads (UnityEngine.Advertisements): once initialized an ad is always ready, and a shown
// ad finishes at once — the result callback gets ShowResult.Finished on the next frame. Nothing is displayed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public enum DebugLevel
        {
            NONE
        }

        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }
        public static DebugLevel debugLevel { get; set; }

        public static void Initialize(string gameId) { isInitialized = true; }

        public static bool IsReady() { return isInitialized; }

        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            var result = isInitialized ? ShowResult.Finished : ShowResult.Failed;
            if (showOptions != null && showOptions.resultCallback != null)
                EngineLoop.Post(() => showOptions.resultCallback(result));
        }
    }
}
