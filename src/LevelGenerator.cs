/*
 * Builds a playable level from segment prefabs. GetSegments filters the segment catalogue by theme
 * and progress, shuffles it with the seed and instantiates segments until their summed length
 * passes the requested length. GenerateLevel adds the themed start and end segments and chains
 * each segment's start to the previous end. It records every X span in RaceWorld.RaceSegmentsMap,
 * themes and activates each segment, and parents them all under one root. That root stays in the
 * static currentLevel until DestroyCurrentLevel removes it; the theme helpers read the same
 * catalogue from LevelSegmentList.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using EltaDex.Statistics;
using DashLegends;

/// <summary>
/// Class to generate level based on the values of serialized and unserialized fields
/// </summary>
public class LevelGenerator
{
    private static Stopwatch stopWatch = new Stopwatch();
    public static GameObject currentLevel = null;

    #region functions
    public static void DestroyCurrentLevel()
    {
        // Weather is torn down even when no level is loaded.
        Weather.Destroy();
        if (currentLevel == null)
        {
            UnityEngine.Debug.Log("No current level loaded..");
            return;
        }
        GameObject.Destroy(currentLevel);
        // Asks Unity to free loaded assets that nothing references any more.
        Resources.UnloadUnusedAssets();
        currentLevel = null;
    }

    /// <summary>
    /// Creates a GameObject from the number of segments in specific order.
    /// Adds spcial segment at start and end as well
    /// Applies provided theme to the level
    /// </summary>
    /// <param name="seed"></param>
    /// <param name="minPlayerLevel"></param>
    /// <param name="levelLength"></param>
    /// <param name="theme"></param>
    /// <returns>GameObject holding level</returns>
    public static GameObject GenerateLevel(int seed, int minPlayerLevel, float levelLength, LevelTheme theme)
    {
        stopWatch.Reset();
        stopWatch.Start();


        GameObject levelHolder = new GameObject();
        levelHolder.name = "Level";

        // Regular segments are gathered first; the start and end segments pass true so they keep
        // their own prefab even in test-segment mode.
        List<LevelSegment> segments = GetSegments(theme, seed, minPlayerLevel, levelLength);
        LevelSegment startSegment = InstantiateSegment(GetSpecialSegment(theme, SpecialSegmentType.START), true);
        LevelSegment endSegment = InstantiateSegment(GetSpecialSegment(theme, SpecialSegmentType.END), true);

        //Add the start end segments
        segments.Insert(0, startSegment);
        segments.Add(endSegment);

        startSegment.gameObject.name = "StartSegment";
        endSegment.gameObject.name = "EndSegment";

        float offset = 0;
        // The map is rebuilt for every generated level, with one entry per segment in track order,
        // start and end included.
        RaceWorld.RaceSegmentsMap.Clear();

        LevelSegment prevSegment = null;
        for (int i = 0, length = segments.Count; i < length; i++)
        {
            LevelSegment currentSegment = segments[i];
            // The first segment stays where it was instantiated. Each later one is moved so its
            // start connection sits on the previous end, by subtracting the start's local offset
            // from that end's world position. Example: previous end at x 50 and current start
            // local x 2 put the root at x 48.
            if (prevSegment != null)
            {
                offset += currentSegment.EndSegment.transform.position.x - prevSegment.StartSegment.transform.position.x;
                //now position this one so its start is aligned to the end of prev..
                currentSegment.transform.position = prevSegment.EndSegment.transform.position - currentSegment.StartSegment.transform.localPosition;
            }

            // Recorded after positioning, so startX and endX are the world X values of the aligned
            // connections.
            RaceWorld.RaceSegmentsMap.Add(new RaceSegment() { segmentName = currentSegment.name, startX = currentSegment.StartSegment.transform.position.x, endX = currentSegment.EndSegment.transform.position.x });

            // Theming happens while the segment is still inactive; it is switched on only
            // afterwards.
            currentSegment.ApplyTheme(theme);

            currentSegment.gameObject.SetActive(true);
            currentSegment.transform.parent = levelHolder.transform;

            prevSegment = currentSegment;
        }

        currentLevel = levelHolder;
        long timeTaken = stopWatch.ElapsedMilliseconds;
        UnityEngine.Debug.Log("Level Generation took : " + timeTaken + "ms");
        Analytics.SendStats("LevelLoadTime", timeTaken);
        return levelHolder;
    }

    public static LevelSegment InstantiateSegment(LevelSegementsData ld, bool isSpecial = false)
    {
        // With Developer.TestSegment on, every regular segment loads the test prefab path instead,
        // while special segments keep their own path.
        string prefabPath = Developer.TestSegment && !isSpecial ? Developer.testSegmentPrefabPath : ld.prefabPath;
        //Load from resources
        GameObject levelSegmentPrefab = Resources.Load<GameObject>(prefabPath);
        if (levelSegmentPrefab == null)
        {
            UnityEngine.Debug.LogError("Could not Instantiate Segment");
            return null;
        }
        string prefabName = levelSegmentPrefab.name;
        GameObject instance = GameObject.Instantiate(levelSegmentPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        instance.name = prefabName; //Remove (clone) from name..
        // Stays inactive until GenerateLevel has placed and themed it.
        instance.SetActive(false);
        return instance.GetComponent<LevelSegment>();
    }

    public static LevelSegementsData GetSpecialSegment(LevelTheme theme, SpecialSegmentType type)
    {
        // Returns the first special entry matching both theme and type, or null when none matches.
        for (int i = 0; i < LevelSegmentList.SpecialSegments.Count; i++)
        {
            if (LevelSegmentList.SpecialSegments[i].theme == theme && LevelSegmentList.SpecialSegments[i].specialSegmentType == type)
            {
                return LevelSegmentList.SpecialSegments[i];
            }
        }
        return null;
    }

    public static string GetSpecialSegmentNameFromType(SpecialSegmentType type)
    {
        switch (type)
        {
            case SpecialSegmentType.EMPTY:
                return "Empty";
            case SpecialSegmentType.END:
                return "EndSegment";
            case SpecialSegmentType.START:
                return "StartSegment";
            default:
                return string.Empty;
        }
    }

    public static float GetRaretyFactor(int diff)
    {
        float[] diffs = new float[]{
			1.2f,
			0.6f,
			0.3f,
		};
        // Only indexes 0, 1 and 2 read the table; anything else gives 1.0. Example: diff 1 gives
        // 0.6, diff 5 gives 1.0.
        if (diff < 0) { return 1.0f; }
        if (diff > 2) { return 1.0f; }
        return diffs[diff];
    }

    public static List<LevelSegment> GetSegments(LevelTheme theme, int seed, int minPlayerLevel, float levelLength)
    {
        var allSegments = LevelSegmentList.Segments;
        var potentialSegments = new List<LevelSegementsData>();

        var currentProgress = GameBalance.GetProgressByLevel(minPlayerLevel);

        for (int i = 0; i < allSegments.Count; i++)
        {
            // Skips disabled entries, other themes, and entries whose checkpoint is beyond the
            // player's progress; the progress filter is dropped while Developer.TestSegment is on.
            if (allSegments[i].isDisabled ||
                allSegments[i].theme != theme ||
                (allSegments[i].progressCheckpoint > currentProgress && !Developer.TestSegment))
            {
                continue;
            }

            potentialSegments.Add(allSegments[i]);
        }

        potentialSegments.ShuffleWithSeed(seed);

        var possibleSegments = new List<LevelSegment>();

        float offset = 0;

        for (int i = 0; i < potentialSegments.Count; i++)
        {
            LevelSegment s = InstantiateSegment(potentialSegments[i]);
            offset += s.GetLength();
            possibleSegments.Add(s);
            // The segment that pushes the total past levelLength is kept. Example: lengths 30, 40
            // and 50 with levelLength 60 stop after two segments at 70. If the pool runs out first
            // the list is shorter, and an empty pool gives an empty list.
            if (offset > levelLength)
            {
                break;
            }
        }

        return possibleSegments;
    }

    public static List<LevelTheme> GetSupportedThemes(int minPlayerLevel)
    {
        List<LevelTheme> themes = new List<LevelTheme>();
        ProgressCheckpoint currentCheckPoint = GameBalance.GetProgressByLevel(minPlayerLevel);
        List<LevelSegementsData> segments = LevelSegmentList.Segments;
        for (int i = 0; i < segments.Count; i++)
        {
            // Unlike GetSegments, this ignores Developer.TestSegment; each theme is added once, in
            // catalogue order.
            if (segments[i].isDisabled || segments[i].progressCheckpoint > currentCheckPoint) { continue; }
            if (!themes.Contains(segments[i].theme))
            {
                themes.Add(segments[i].theme);
            }
        }
        return themes;
    }

    public static LevelTheme GetRandomSupportedTheme(int minPlayerLevel)
    {
        List<LevelTheme> supported = GetSupportedThemes(minPlayerLevel);
        // Needs at least one supported theme; the integer Random.Range excludes the upper bound.
        return supported[UnityEngine.Random.Range(0, supported.Count)];
    }
    #endregion
}
