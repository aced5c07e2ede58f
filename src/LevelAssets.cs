/*
 * Holds serialized lists of decoration and obstacle assets and, once Init runs, indexes them by
 * theme and size so a random match can be picked quickly. Init builds both nested dictionaries
 * through FillCache; GetRandomDecoration and GetRandomObstacle then look up the theme and size and
 * hand that bucket to GetRandomAsset. Both lookups read the caches directly, so Init must be
 * called first.
 */
using System.Collections.Generic;
using UnityEngine;
using DashLegends;

/// <summary>
/// File to store available decorations
/// </summary>
public class LevelAssets : ScriptableObject
{
    public List<LevelAsset> decorations = new List<LevelAsset>();
    public List<LevelAsset> obstacles = new List<LevelAsset>();

    /// <summary>
    /// Filled by Init in three levels: theme, then size, then the assets matching both. A size key
    /// exists only when at least one asset has that size and theme.
    /// </summary>
    public Dictionary<LevelTheme, Dictionary<DecorationSize, List<LevelAsset>>> decorationsCache;
    public Dictionary<LevelTheme, Dictionary<DecorationSize, List<LevelAsset>>> obstaclesCache;

    bool isInited = false;

    /// <summary>
    /// Returns a random decoration
    /// </summary>
    /// <returns></returns>
    public LevelAsset GetRandomDecoration(LevelTheme theme, DecorationSize size)
    {
        if (!decorationsCache.ContainsKey(theme))
        {
            return null;
        }
        // A missing size key means no asset of that size exists for this theme, so null is
        // returned.
        if (!decorationsCache[theme].ContainsKey(size))
        {
            return null;
        }
        List<LevelAsset> assets = decorationsCache[theme][size];
        return GetRandomAsset(ref assets);
    }

    /// <summary>
    /// Returns a random obstacle
    /// </summary>
    /// <returns></returns>
    public LevelAsset GetRandomObstacle(LevelTheme theme, DecorationSize size)
    {
        if (!obstaclesCache.ContainsKey(theme))
        {
            return null;
        }
        if (!obstaclesCache[theme].ContainsKey(size))
        {
            return null;
        }
        List<LevelAsset> assets = obstaclesCache[theme][size];
        return GetRandomAsset(ref assets);
    }

    public void Init()
    {
        isInited = true;
        decorationsCache = new Dictionary<LevelTheme, Dictionary<DecorationSize, List<LevelAsset>>>();
        obstaclesCache = new Dictionary<LevelTheme, Dictionary<DecorationSize, List<LevelAsset>>>();
        // Walks theme values 0 to 2 and size values 0 to 3, cast from ints; assets whose theme or
        // size is outside those values are never cached.
        for (int themeIndex = 0; themeIndex < 3; themeIndex++)
        {
            LevelTheme item = (LevelTheme)themeIndex;
            decorationsCache[item] = new Dictionary<DecorationSize, List<LevelAsset>>();
            obstaclesCache[item] = new Dictionary<DecorationSize, List<LevelAsset>>();
            for (int sizeIndex = 0; sizeIndex < 4; sizeIndex++)
            {
                DecorationSize size = (DecorationSize)sizeIndex;
                Dictionary<DecorationSize, List<LevelAsset>> sizeDictD = decorationsCache[item];
                Dictionary<DecorationSize, List<LevelAsset>> sizeDictO = obstaclesCache[item];
                FillCache(ref sizeDictD, ref decorations, size, item);
                FillCache(ref sizeDictO, ref obstacles, size, item);
            }
        }
    }

    void FillCache(ref Dictionary<DecorationSize, List<LevelAsset>> dict, ref List<LevelAsset> list, DecorationSize size, LevelTheme theme)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Example: an asset with theme 1 and size 2 is added only on the pass where themeIndex
            // is 1 and sizeIndex is 2, so it lands in exactly one bucket.
            if (list[i].size == size && list[i].theme == theme)
            {
                if (!dict.ContainsKey(size))
                {
                    dict[size] = new List<LevelAsset>();
                }
                dict[size].Add(list[i]);
            }
        }
    }

    LevelAsset GetRandomAsset(ref List<LevelAsset> list)
    {
        if (!isInited)
        {
            Debug.Log("Level Assets not Inited..");
            return null;
        }
        if (list.Count == 0)
        {
            return null;
        }
        // Unity's integer Random.Range excludes the maximum, so the index runs from 0 to Count -
        // 1.
        return list[Random.Range(0, list.Count)];
    }
}
