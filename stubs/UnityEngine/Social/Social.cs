// Stand-in for the engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): one local player
// who signs in at once; achievement progress is kept in memory; scores are accepted; no UI is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Declares only id, authenticated and Authenticate; Unity's ILocalUser also has a user name,
    /// friends and more.
    /// </summary>
    public interface ILocalUser
    {
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    /// <summary>
    /// Declares only id and completed; Unity's IAchievement also carries percent completed, hidden
    /// and last report date.
    /// </summary>
    public interface IAchievement
    {
        string id { get; }
        bool completed { get; }
    }

    sealed class LocalPlayer : ILocalUser
    {
        public string id { get { return "local-player"; } }
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            if (callback != null) callback(true);
        }

        internal void SignOut() { authenticated = false; }
    }

    sealed class ReportedAchievement : IAchievement
    {
        public string id { get; set; }
        public double percentCompleted;
        public bool completed { get { return percentCompleted >= 100.0; } }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        internal static readonly LocalPlayer player = new LocalPlayer();
        static readonly Dictionary<string, ReportedAchievement> achievements = new Dictionary<string, ReportedAchievement>();

        public static ILocalUser localUser { get { return player; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            ReportedAchievement a;
            if (!achievements.TryGetValue(achievementID, out a)) achievements[achievementID] = a = new ReportedAchievement { id = achievementID };
            a.percentCompleted = Math.Max(a.percentCompleted, progress);
            if (callback != null) callback(player.authenticated);
        }

        public static void LoadAchievements(Action<IAchievement[]> callback)
        {
            callback(achievements.Values.ToArray<IAchievement>());
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null) callback(player.authenticated);
        }

        public static void ShowAchievementsUI() { Debug.Log("Social: no achievements UI on this machine"); }

        public static void ShowLeaderboardUI() { Debug.Log("Social: no leaderboard UI on this machine"); }
    }
}
