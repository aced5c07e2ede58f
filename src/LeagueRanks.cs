/*
 * Fetches league leaderboards and the player's place through RestAPI. Each response is parsed with
 * LitJson into a static list or into User.Current.league_place, and then onComplete is called.
 * onError is passed straight to RestAPI. GetCurrentLeagueTopRanks and GetCurrentPlace need
 * User.Current.
 */
using System;
using System.Collections.Generic;
using LitJson;
using EltaDex.Misc;
using EltaDex.Utils;

public class LeagueRanks : IGameEvent
{
    public static List<JsonData> currentLeagueTopRanks = new List<JsonData>();
    public static List<JsonData> friendsRanks = new List<JsonData>();

    /// <summary>
    /// Загрузка топа игроков текущей лиги
    /// </summary>
    /// <param name="onComplete">Колбек по завершению</param>
    public static void GetCurrentLeagueTopRanks(Action onComplete, Action<ErrorCode> onError = null)
    {
        // league_id is read when the request starts.
        RestAPI.GetLeagueTop10((int)DashLegends.User.Current.league_id, (result) =>
        {
            JsonData data = LitJson.JsonMapper.ToObject<JsonData>(result);
            // A fresh list replaces the old one rather than clearing it, and at most ten entries
            // are kept: 12 results keep the first 10, and 7 keep all 7.
            currentLeagueTopRanks = new List<JsonData>();
            int msx = (data.Count > 10) ? 10 : data.Count;
            for (int i = 0; i < msx; i++)
            {
                currentLeagueTopRanks.Add(data[i]);
            }
            if (onComplete != null) onComplete();
        }
        , onError);
    }

    /// <summary>
    /// Таблица лидеров в рейтинге по друзьям
    /// </summary>
    /// <param name="onComplete">Колбэк по завершению загрузки</param>
    public static void GetFriendsRanks(Action onComplete, Action<ErrorCode> onError = null)
    {
        RestAPI.GetLeagueFriends((result) =>
        {
            JsonData data = LitJson.JsonMapper.ToObject<JsonData>(result);
            // Cleared in place and refilled with every entry, with no cap.
            friendsRanks.Clear();
            int cnt = data.Count;
            for (int i = 0; i < cnt; i++)
            {
                friendsRanks.Add(data[i]);
            }
            if (onComplete != null) onComplete();
        }, onError);
    }

    /// <summary>
    /// Занимаемое в данный момент место в рейтинге
    /// </summary>
    /// <param name="onComplete">Колбэк по завершению операции</param>
    public static void GetCurrentPlace(Action onComplete, Action<ErrorCode> onError = null)
    {
        RestAPI.GetLeaguePlace((result) =>
        {
            JsonData data = LitJson.JsonMapper.ToObject<JsonData>(result);
            // The place goes through a string to Convert.ToInt32 and is then stored in the
            // ObscuredInt field.
            DashLegends.User.Current.league_place = System.Convert.ToInt32(data["place"].ToString());
            if (onComplete != null) onComplete();
        }, onError);
    }
}
