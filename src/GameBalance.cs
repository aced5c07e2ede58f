/*
 * Holds balance rules as static helpers over one GameBalanceData asset: XP levels, league points,
 * race rewards, bot difficulty, and weighted picks for weapons, characters and pets. An Init
 * overload must run first, since most helpers read data without a null check. XP and league
 * thresholds are polynomials rounded to multiples of 5 and summed into cumulative totals, which
 * the level and league lookups scan. UpdatePostRaceStats combines these after a race: it changes
 * the current user and returns the changed fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EltaDex.Utils;

public class GameBalance
{

    /// <summary>
    /// Shared by every helper; it stays null until an Init overload runs.
    /// </summary>
    public static GameBalanceData data;

    static public void Init()
    {
        data = Resources.Load("Data/GameBalance") as GameBalanceData;
    }

    static public void Init(GameBalanceData initData)
    {
        data = initData;
    }

    static public void ValidateProgressCurve()
    {
        // Level L is valid when xp is at least the cumulative total through L - 1. A negative
        // difference means the stored level is too high, so it is recomputed. At level 1 the total
        // through level 0 is 0.
        int xpTest = (int)DashLegends.User.Current.xp - GetXPForLevelAdditive((int)DashLegends.User.Current.level - 1);
        Hashtable updateFields = null;
        if(xpTest < 0)
        {
            int correctedLevel = GetLevelByXP((int)DashLegends.User.Current.xp, 1);
            DashLegends.User.Current.level = correctedLevel;
            updateFields = new Hashtable { { "level", correctedLevel} };
        }

        // Leagues are checked the same way, against the cumulative points through league_id - 1.
        int lpTest = (int)DashLegends.User.Current.league_points - GetLPForLeagueIDAdditive((int)DashLegends.User.Current.league_id - 1);
        if(lpTest < 0)
        {
            DashLegends.User.Current.league_id = GetLeagueIDByLP((int)DashLegends.User.Current.league_points, 0);
            if(updateFields == null)
                updateFields = new Hashtable();
            updateFields.Add("league_id", DashLegends.User.Current.league_id);
        }

        // Nothing is saved or sent when both checks pass; otherwise only the corrected fields go
        // to the server.
        if(updateFields == null)
            return;

        DashLegends.User.SyncLocal();
        RestAPI.UserUpdate(updateFields, null, null);
    }

    /// <summary>
    /// Checks only the level against xp, as in the first half of ValidateProgressCurve, and sends
    /// just the corrected level.
    /// </summary>
    static public void ValidateLeagueID()
    {
        int xpTest = (int)DashLegends.User.Current.xp - GetXPForLevelAdditive((int)DashLegends.User.Current.level - 1);
        if (xpTest >= 0)
            return;
        int correctedLevel = GetLevelByXP((int)DashLegends.User.Current.xp, 1);
        DashLegends.User.Current.level = correctedLevel;
        DashLegends.User.SyncLocal();
        RestAPI.UserUpdate(new Hashtable { { "level", correctedLevel } }, null, null);
    }

    static public int XPForRacePlace(int place)
    {
        if(place >= Globals.MAX_PLAYERS)
        {
            Debug.Log("XPForRacePlace: Out of bounds place sent!");
            // A place at or beyond MAX_PLAYERS reads index 3 of xpForPlace instead.
            place = 3;
        }
        return data.xpForPlace[place];
    }

    static public int GetLevelByXP(int xp, int defaultLevel = 1)
    {
        // Returns the first level whose cumulative XP reaches xp. For example, xp 100 gives 2,
        // since level 1 totals 85 and level 2 totals 185. Only xp beyond the level-9999 total
        // falls through to defaultLevel.
        for(int i = 1; i < 10000; i++)
        {
            int levelXP = GetXPForLevelAdditive(i);
            if(levelXP >= xp)
                return i;
        }
        return defaultLevel;
    }

    static public int GetXPForLevel(int level)
    {
        float A = 0.011262684f;
        float B =-0.35192156f;
        float C = 16.123158f;
        float D = 67.12249f;

        float newXP = A * (float)Math.Pow(level, 3) + B * (float)Math.Pow(level, 2) + C * level + D;
        // The curve is cubic in the level and rounded to the nearest multiple of 5. Level 1 gives
        // 82.90, which becomes 85; level 2 gives 98.05, which becomes 100. Math.Round sends exact
        // halves to the even value.
        int result = Convert.ToInt32(Math.Round(newXP / 5) * 5);
        return result;
        
    }

    static public float[] GetLPPolynomialCoef()
    {
        return data.LPPolynomialCoef;
    }

    static public int GetLPForLeagueIDAdditive(int league_id)
    {
        // Ids above MAX_LEAGUE_ID are clamped, so the cumulative total stops growing past it.
        if (league_id > Globals.MAX_LEAGUE_ID)
            league_id = Globals.MAX_LEAGUE_ID;
        int pointsAdditive = 0;
        for (int i = 0; i <= league_id; i++)
        {
            pointsAdditive += GetLPForLeagueID(i);
        }
        return pointsAdditive;
    }

    static public int GetLeagueIDByLP(int lp, int defaultLeague = 0)
    {
        // Returns the first league whose cumulative points reach lp. Totals stop growing after
        // MAX_LEAGUE_ID, so a larger lp scans all 10000 ids and returns defaultLeague.
        for(int i = 0; i < 10000; i ++)
        {
            int leaguePoints = GetLPForLeagueIDAdditive(i);
            if(leaguePoints >= lp)
                return i;
        }
        return defaultLeague;
    }

    static public int GetLPForLeagueID(int league_id)
    {
        if (league_id > Globals.MAX_LEAGUE_ID)
            league_id = Globals.MAX_LEAGUE_ID;
        // The curve is evaluated at league_id + 1, so league 0 uses x = 1 and gives a + b + c
        // rounded to a multiple of 5. LPPolynomialCoef needs at least three entries.
        league_id++;
        float A = GetLPPolynomialCoef()[0];
        float B = GetLPPolynomialCoef()[1];
        float C = GetLPPolynomialCoef()[2];
        float newLP = A * (float)Math.Pow(league_id, 2) + B * league_id + C;
        int result = Convert.ToInt32(Math.Round(newLP / 5) * 5);
        return result;
    }

    static public int GetLeagueDivision(int league_id)
    {
        if(league_id < 0 || league_id >= data.leagueDefinitions.Count)
        {
            // -1 marks an id outside leagueDefinitions.
            return -1;
        }
        return data.leagueDefinitions[league_id].division;
    }

    static public int GetLeagueMasterId(int league_id)
    {
        if (league_id > Globals.MAX_LEAGUE_ID)
            league_id = Globals.MAX_LEAGUE_ID;
        return data.leagueDefinitions[league_id].id;
    }

    static public int GetLeagueLastMasterId()
    {
        return data.leagueDefinitions[data.leagueDefinitions.Count - 1].id;
    }

    static public int GetLPForLeagueID(int league_id, float A, float B, float C)
    {
        league_id++;
        double newLP = A * Math.Pow(league_id, 2) + B * league_id + C;
        int result = Convert.ToInt32(Math.Round(newLP / 5) * 5);
        return result;
    }

    static public int GetXPForLevelAdditive(int level)
    {
        int xpAdd = 0;
        // Level 0 or below gives 0; level 2 gives 85 + 100 = 185.
        for(int i = 1; i <= level; i++)
        {
            xpAdd += GetXPForLevel(i);
        }
        return xpAdd;
    }

    static public string GetLeagueMasterNameById(int league_id)
    {
        if (league_id > Globals.MAX_LEAGUE_ID)
            league_id = Globals.MAX_LEAGUE_ID;
        return data.leagueDefinitions[league_id].name;
    }

    static public string GetLeagueNameById(int league_id, bool includeDivision = true)
    {
        string leagueName = string.Empty;
        if (league_id > Globals.MAX_LEAGUE_ID)
            league_id = Globals.MAX_LEAGUE_ID;

        leagueName = L.T(data.leagueDefinitions[league_id].name);
        int leagueException = GetLeagueDivision(league_id);
        // Only a positive division is appended after a space, via Helpers.IntToRoman; 0 and -1
        // leave the translated name alone.
        if(leagueException > 0 && includeDivision)
            leagueName += " " + Helpers.IntToRoman(leagueException);
        return leagueName;
    }

    static public int GetLeagePointsForRacePlace(int place)
    {
        if(place < 0 || place >= data.leaguePointsForPlace.Count)
            return 0;
        int points = data.leaguePointsForPlace[place];
        return points;
    }

    /// <summary>
    /// Returns the last league whose points threshold is at or below league_points; if every
    /// threshold is at or below it, this gives the top league.
    /// </summary>
    static public int GetLeagueIdFromPoints(int league_points)
    {
        // With thresholds 0, 100 and 300, 150 points stops at i = 2 and returns league 1. With
        // zero or one definitions the result is 0.
        if(data.leagueDefinitions.Count > 1)
        {
            for(int i = 1; i < data.leagueDefinitions.Count; i++)
            {
                if(data.leagueDefinitions[i].points > league_points)
                {
                    return (i - 1);
                }
            }
            return data.leagueDefinitions.Count - 1;
        }
        return 0;
    }

    static public string GetRandomWeapon()
    {
        return data.weaponsInBoxes[UnityEngine.Random.Range(0, data.weaponsInBoxes.Count)];
    }

    static public string GetWeightedRandomWeapon()
    {
        // A cached weight list is used as is. When it is missing, one is built from
        // weaponsInBoxesWeighted in the same order, but it is not stored, so each call rebuilds
        // it; the index maps back to that list.
        List<float> weights = Cache.Get<List<float>>("WeaponWeights");
        if(weights == null)
        {
            weights = new List<float>();
            for(int i = 0; i < data.weaponsInBoxesWeighted.Count; i++)
            {
                weights.Add(data.weaponsInBoxesWeighted[i].weight);
            }
        }

        int index = Helpers.WeightedRandomIndex(weights);
        return data.weaponsInBoxesWeighted[index].weapon;
    }

    static public BotDifficultyPreset GetBotDiffPreset(BotDifficulty d)
    {
        if(data == null)
            return null;
        for (int i = 0; i < data.botsDifficultyPresets.Count; i++)
        {
            if (data.botsDifficultyPresets[i].difficulty == d)
                return data.botsDifficultyPresets[i];
        }
        return null;
    }

    public static BotDifficulty GetBotDifficultyFromKillDeathRatio(float average)
    {
        // Below 1 is EASY, 1 up to but not including 1.2 is MEDIUM, and 1.2 or more is HARD.
        if(average < 1)
            return BotDifficulty.EASY;
        if(average < 1.2f)
            return BotDifficulty.MEDIUM;
        
        return BotDifficulty.HARD;
    }

    static public bool UserLevelUpCheck()
    {
        bool hasLeveledUp = false;
        int xpNeeded = GetXPForLevelAdditive((int)DashLegends.User.Current.level);

        // Raises the level while xp reaches the cumulative total through it. At level 1 with 200
        // xp, the totals 85 and 185 are passed but 300 is not, so the user ends at level 3.
        while (xpNeeded <= (int)DashLegends.User.Current.xp)
        {
            hasLeveledUp = true;
            DashLegends.User.Current.level++;
            xpNeeded = GetXPForLevelAdditive((int)DashLegends.User.Current.level);
        }

        return hasLeveledUp;
    }

    static public float GetObstacleRespawnTime()
    {
        // Both bounds default to 2.5, giving a fixed time unless the asset changes them.
        return UnityEngine.Random.Range(data.obstaclesRespawnTimeMin, data.obstaclesRespawnTimeMax);
    }

    static public EltaDex.Economy.Reward GetRewardForStanding(int place)
    {
        // Finish index 0 maps to reward id place_1.
        string id = string.Format("place_{0}", place + 1);
        return EltaDex.Economy.Store.GetRewardById(id);
    }

    static public Hashtable UpdatePostRaceStats(int finishPositionIndex)
    {
        Hashtable userUpdateInfo = new Hashtable();
        DashLegends.User user = DashLegends.User.Current;

        // Add/Remove league points
        user.league_points += GetLeagePointsForRacePlace(finishPositionIndex);
        // League points can drop after a negative place value, but never below 0.
        if (user.league_points < 0)
            user.league_points = 0;
        userUpdateInfo.Add("league_points", user.league_points);

        // Check if league Id changed
        int leaguePointsNeededForNewLeague = GetLPForLeagueIDAdditive(user.league_id);
        // Both thresholds come from the league before any change. Promotion needs the total
        // through the current league and is blocked at the last definition. Demotion needs falling
        // below the total through the previous league, and league 0 is never demoted.
        int leaguePointsNeededForPreviousLeague = user.league_id == 0 ? 0 : GetLPForLeagueIDAdditive(user.league_id - 1);
        if (user.league_points >= leaguePointsNeededForNewLeague && leaguePointsNeededForNewLeague != -1 && user.league_id < data.leagueDefinitions.Count - 1)
        {
            user.league_id++;

            // Emit event
            userUpdateInfo.Add("league_id", user.league_id);
            if(finishPositionIndex == 0)
                DashLegends.UserPolicy.ForceRateUs();
            UserEvent.Emit("ON_NEW_LEAGUE");
        }
        if (user.league_points < leaguePointsNeededForPreviousLeague && user.league_id > 0)
        {
            user.league_id--;
            userUpdateInfo.Add("league_id", user.league_id);
        }

        // Add/Remove xp points
        bool hasLeveledUp = user.AddXP(XPForRacePlace(finishPositionIndex));
        userUpdateInfo.Add("xp", user.xp);
        if (hasLeveledUp)
        {
            userUpdateInfo.Add("level", user.level);

            // Emit event
            UserEvent.Emit("ON_NEW_LEVEL");

            if (finishPositionIndex == 0)
                DashLegends.UserPolicy.ForceRateUs();
        }

        string XPLeaderboardID = DashLegends.SocialHub.GetXPLeaderboardID();
        if (XPLeaderboardID != null)
            DashLegends.SocialHub.ReportLeaderboardProgress(XPLeaderboardID, (int)user.xp);

        //// Update analytics
        DashLegends.User.Current.analytics.games_played++;
        DashLegends.User.Current.analytics.IncrementPlaceIDFromFinishPos(finishPositionIndex);
        userUpdateInfo.Add("analytics", user.analytics);

        //// Add items for winning
        if (finishPositionIndex < 3)
        {
            EltaDex.Economy.Reward reward = GetRewardForStanding(finishPositionIndex);
            if (reward != null)
            {
                EltaDex.Economy.Store.GiveReward(reward.ItemID);
            }
        }

        // The changes are saved locally here. The returned table holds league_points, xp and
        // analytics, plus league_id or level when they changed.
        DashLegends.User.SyncLocal();
        return userUpdateInfo;
    }

    static public DashLegends.LevelTheme GetRandomTheme()
    {
        // Integer Random.Range excludes its upper bound, so the result is theme 0, 1 or 2.
        return (DashLegends.LevelTheme)UnityEngine.Random.Range(0, 3);
    }

    static public ProgressCheckpoint GetProgressByLevel(int level)
    {
        ProgressCheckpoint result = ProgressCheckpoint.PROGRESS_START;
        if(data == null)
            return result;
        // Keeps the last checkpoint in list order whose minLevel is reached. With no data or no
        // match, the result stays PROGRESS_START.
        for(int i = 0; i < data.ProgressCheckpointsData.Count; i++)
        {
            if(data.ProgressCheckpointsData[i].minLevel <= level)
            {
                result = data.ProgressCheckpointsData[i].checkpoint;
            }
        }
        return result;
    }

    static public ProgressCheckpointsData GetProgressDataByLevel(int level)
    {
        if(data == null)
            return null;
        for(int i = 0; i < data.ProgressCheckpointsData.Count; i++)
        {
            if (data.ProgressCheckpointsData[i].minLevel == level)
                return data.ProgressCheckpointsData[i];
        }
        return null;
    }

    static public float GetChanceForInventory(string inventory, int level)
    {
        switch(inventory)
        {
            case "dutch":
            case "farah":
            case "mike":
            case "ari":
                // Each group's weight changes linearly with level and is then clamped. At level 10
                // this group gets 16 - 1.75 = 14.25, and the next group gets 5.75, which is raised
                // to 6. Unknown inventories weigh 0.
                return Mathf.Clamp(16f - level * 0.175f, 9f, 15f);

            case "izel":
            case "irsa":
            case "cleo":
            case "cro":
                return Mathf.Clamp(5f + level * 0.075f, 6f, 8f);

            case "imhotep":
            case "bryn":
            case "ragnar":
                return Mathf.Clamp(4f + level * 0.1f, 5f, 8f);

            case "anubis":
                return Mathf.Clamp(level * 0.2f, 1f, 8f);

            default:
                return 0f;
        }
    }

    static public float GetChanceForPet(string pet, int level)
    {
        switch (pet)
        {
            case "wolf": case "tiger":
                // At level 20 a wolf weighs 30 - 7.2 = 22.8 and a black panther 18 - 10 = 8. At
                // level 0 the sphinx and black panther both weigh 0.
                return Mathf.Clamp(30f - level * 0.36f, 20f, 30f);

            case "triceratops": case "polar_bear":
                return Mathf.Clamp(21f - level * 0.2f, 15f, 20f);

            case "sphinx":
                return Mathf.Clamp(level * 0.5f, 0f, 15f);

            case "black_panther":
                return Mathf.Clamp((level * 0.9f) - 10f, 0f, 15f);
            default:
                return 0f;
        }
    }

    static public string GetRandomBotInventory(int level)
    {
        // Weights line up with the inventory list by index, so the picked index names the entry.
        List<string> inv = GameAssets.GetCharacterInventories();
        List<float> weights = new List<float>();
        for (int i = 0; i < inv.Count; i++)
            weights.Add(GetChanceForInventory(inv[i], level));

        return inv[Helpers.WeightedRandomIndex(weights)];
    }

    static public string GetRandomPet(int level = 1)
    {
        List<string> inv = GameAssets.GetPetInventories();
        List<float> weights = new List<float>();
        for (int i = 0; i < inv.Count; i++)
            weights.Add(GetChanceForPet(inv[i], level));

        return inv[Helpers.WeightedRandomIndex(weights)];
    }
}

/// <summary>
/// One bot tuning set per difficulty, found by GetBotDiffPreset. The Range attributes keep
/// inspector input to chances between 0 and 1 and hits between 1 and 5.
/// </summary>
[Serializable]
public class BotDifficultyPreset
{
    public BotDifficulty difficulty;
    public float waitStuckTime;
    [Range(0.0f, 1.0f)]
    public float jumpChance;
    [Range(0.0f, 1.0f)]
    public float mountChance;
    [Range(0.0f, 1.0f)]
    public float singleJumpChanceInObstacle;
    [Range(0.0f, 1.0f)]
    public float thrownWeaponChance;
    [Range(1, 5)]
    public int maxHits;
}

[Serializable]
public class ProgressCheckpointsData
{
    public string notes = string.Empty;
    public ProgressCheckpoint checkpoint;
    public int minLevel;
    public string iconName;
    public string title;
    public DashLegends.LevelTheme theme;
}

[Serializable]
public class WeaponBoxItem
{
    public string weapon;
    public float weight;
}

/// <summary>
/// The asset behind GameBalance.data. leaguePointsForPlace and xpForPlace are indexed by zero-based
/// finish place, and leagueDefinitions by league id.
/// </summary>
public class GameBalanceData : ScriptableObject
{
    [Header("Leagues")]
    [HideInInspector]
    [Space(10)]
    public float[] LPPolynomialCoef; // a, b, c - Coeficients for a func = a * x^2 + b * x + c

    public List<LeagueDefinition> leagueDefinitions;
    public List<int> leaguePointsForPlace;
    public List<int> xpForPlace;

    [Space(10)]
    [Header("Bots")]
    public List<BotDifficultyPreset> botsDifficultyPresets;

    [Header("Progress Checkpoints")]
    public List<ProgressCheckpointsData> ProgressCheckpointsData;

    public List<string> weaponsInBoxes = new List<string>();
    public List<WeaponBoxItem> weaponsInBoxesWeighted = new List<WeaponBoxItem>();

    [Space(10)]
    [Header("Obstacles")]
    public float obstaclesRespawnTimeMin = 2.5f;
    public float obstaclesRespawnTimeMax = 2.5f;
}
