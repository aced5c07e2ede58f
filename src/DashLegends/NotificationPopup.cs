/*
 * Detects progress the player has not been told about yet: a higher level, a higher league, more
 * completed achievements, or being near the next level. It compares current user values with
 * baselines kept in PlayerPrefs, and shows at most one popup per event. Each type uses two keys: a
 * baseline key from localKeys and a sent flag whose name adds "Notif". HasNewEvent decides whether
 * something is new, Reset stores new baselines, and SendNotification shows a message once until
 * HasNewEvent clears the flag. DeleteAll wipes both keys on logout or after a successful social
 * link.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EltaDex.Utils;
using EltaDex.Misc;
using AppAction = System.Action;
using EventCallback = EltaDex.Utils.Callback<ClientEvent>;
namespace DashLegends
{
    public class NotificationPopup
    {
        public static bool IsInitialized = false;
        /// <summary>
        /// These are the baseline key names per type. A type missing here throws
        /// KeyNotFoundException in GetNotificationKey and in every localKeys[type] lookup.
        /// </summary>
        static Dictionary<NotificationPopupType, string> localKeys = new Dictionary<NotificationPopupType, string>()
        {
            {NotificationPopupType.LEVEL,"LastLevel"},
            {NotificationPopupType.LEAGUE,"LastLeague"},
            {NotificationPopupType.ACHIEVEMENT, "LastCompletedAchievements"},
            {NotificationPopupType.CLOSE_TO_LEVEL, "CloseToLevel"}
        };

        public static void Init()
        {
            // This guard registers the two event handlers only once, however often Init is called.
            if (NotificationPopup.IsInitialized)
                return;

            GameEvent.On("NotificationPopup", "USER_LOGOUT", (ClientEvent e) => {
                DeleteAll();
            });
            GameEvent.On("NotificationPopup", "SOCIAL_USER_LINKED", (ClientEvent e) =>
            {
                if (e.errorCode == ErrorCode.SUCCESS)
                {
                    DeleteAll();
                }
            });
            IsInitialized = true;
        }

        public static string GetNotificationKey(NotificationPopupType type)
        {
            // Example: LEVEL gives "LastLevelNotif", the sent flag that HasSendNotification reads
            // and sets.
            return localKeys[type] + "Notif";
        }

        public static bool HasNewEvent(NotificationPopupType type, bool reset = false)
        {
            bool result = false;
            switch (type)
            {
                case (NotificationPopupType.LEVEL):
                    //Check for new level
                    int lvl = (int)User.Current.level;
                    // The default is the current level, so with no stored baseline the values are
                    // equal and nothing is reported until Reset has stored one. The ACHIEVEMENT
                    // and LEAGUE cases use the same pattern.
                    int lastLevel = PlayerPrefs.GetInt(localKeys[type], (int)User.Current.level);
                    result = (lvl > lastLevel);
                    break;
                case (NotificationPopupType.ACHIEVEMENT):
                    int lastAch = PlayerPrefs.GetInt(localKeys[type], Achievements.CompletedLevelCount);
                    int ach = Achievements.CompletedLevelCount;
                    result = ach > lastAch;
                    break;
                case (NotificationPopupType.CLOSE_TO_LEVEL):
                    // xpPrev is xp minus GetXPForLevelAdditive of the previous level. The result
                    // is true when fewer than 50 remain. Example: xp 1180, an additive value of
                    // 1000 and GetXPForLevel 200 give 200 - 180 = 20, so true. No baseline is
                    // stored for this type.
                    int xpPrev = (int)User.Current.xp - GameBalance.GetXPForLevelAdditive((int)User.Current.level - 1);
                    int xpNext = (int)GameBalance.GetXPForLevel((int)User.Current.level);
                    result = (xpNext - xpPrev) < 50;
                    break;
                case (NotificationPopupType.LEAGUE):
                    int ml = (int)User.Current.league_id;
                    int lastML = PlayerPrefs.GetInt(localKeys[type], (int)User.Current.league_id);
                    result = ml > lastML;
                    break;
                default:
                    return false;
            }
            if (reset)
            {
                // This runs after the result is computed, so this call still reports the event and
                // later calls compare against the new baseline. CLOSE_TO_LEVEL has no case in
                // Reset and stores nothing.
                NotificationPopup.Reset(type);
            }
            if (!result)
            {
                // Clearing the sent flag when nothing is new lets SendNotification show the next
                // event of this type.
                ResetNotification(type);
            }
            return result;
        }

        public static void Reset(NotificationPopupType type)
        {
            switch (type)
            {
                case (NotificationPopupType.ACHIEVEMENT):
                    PlayerPrefs.SetInt(localKeys[type], Achievements.CompletedLevelCount);
                    break;
                case (NotificationPopupType.LEAGUE):
                    PlayerPrefs.SetInt(localKeys[type], (int)User.Current.league_id);
                    break;
                case (NotificationPopupType.LEVEL):
                    PlayerPrefs.SetInt(localKeys[type], (int)User.Current.level);
                    break;
            }
        }

        public static void SendNotification(NotificationPopupType type, bool forceSend = false)
        {
            // HasSendNotification runs first and sets the flag even when forceSend is true.
            // ACHIEVEMENT has no case below, so for it only the flag is set.
            if (HasSendNotification(type) && !forceSend)
                return;

            switch (type)
            {
                case (NotificationPopupType.CLOSE_TO_LEVEL):
                    Notifications.Show(NotificationMap.CLOSE_TO_NEW_LEVEL(string.Empty), 4f);
                    break;
                case (NotificationPopupType.LEAGUE):
                    Notifications.Show(NotificationMap.LEAGUE_PROMOTION(GameBalance.GetLeagueNameById((int)DashLegends.User.Current.league_id, true)), 4f);
                    break;
                case (NotificationPopupType.LEVEL):
                    Notifications.Show(NotificationMap.LEVEL_UP(DashLegends.User.Current.level.ToString()), 4f);
                    break;
            }
        }

        public static void ResetNotification(NotificationPopupType type)
        {
            PlayerPrefs.SetInt(GetNotificationKey(type), 0);
        }

        public static bool HasSendNotification(NotificationPopupType type)
        {
            // This is a read-and-set. It returns whether the flag was already 1 and leaves it at
            // 1, so of two calls in a row the second returns true.
            bool send = (PlayerPrefs.GetInt(GetNotificationKey(type)) != 0);
            PlayerPrefs.SetInt(GetNotificationKey(type), 1);
            return send;
        }

        public static void DeleteAll()
        {
            // Removes the baseline and the sent flag for all four types. The next account then
            // starts without baselines, and nothing is reported until Reset runs.
            foreach (var pair in localKeys)
            {
                PlayerPrefs.DeleteKey(pair.Value);
                PlayerPrefs.DeleteKey(GetNotificationKey(pair.Key));
            }
        }
    }
}
