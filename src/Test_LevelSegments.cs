/*
 * Builds a test level under this object from Inspector data. Awake loads the balance, segment and
 * theme data, and BuildLevel replaces any previous level with one generated from a seed.
 */
using System;
using UnityEngine;
using DashLegends;

public class Test_LevelSegments : MonoBehaviour
{
    public GameBalanceData balance;
    public LevelAssets levelAssets;
    public Backgrounds levelBackgrounds; 
    public LevelTheme theme;

    public int MinPlayerLevel;

    public LevelSegmentList levelSegmentListData;

    public bool useRandomLevelSeed;

    public float levelLength = 1000f;
    public int levelSeed = 999;
    
    void Awake()
    {
        GameBalance.Init(balance);
        LevelSegmentList.Init(levelSegmentListData);
        Themes.Init(levelAssets, levelBackgrounds);
    }

    public void BuildLevel()
    {
        // This is set before LevelGenerator runs, which applies the Inspector's minimum level to
        // generation.
        RaceWorld.OverwriteMinLevel = MinPlayerLevel;

        foreach (Transform child in transform)
        {
            // DestroyImmediate removes the old level at once, and this also works when BuildLevel
            // runs outside Play mode.
            GameObject.DestroyImmediate(child.gameObject);
        }

        if (useRandomLevelSeed)
        {
            // The upper bound is excluded, so random seeds run from 1000 to 9998.
            levelSeed = UnityEngine.Random.Range(1000, 9999);
        }

        GameObject level = LevelGenerator.GenerateLevel(levelSeed, MinPlayerLevel, levelLength, theme);
        // Parenting the level here lets the next BuildLevel delete it along with the other
        // children.
        level.transform.parent = transform;
    }
}
