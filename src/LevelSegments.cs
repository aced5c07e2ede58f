/*
 * Describes the segment catalogue: each LevelSegementsData entry names a prefab path along with
 * its theme, progress checkpoint and special type. LevelSegmentList keeps one static instance, set
 * by the first Init call, and its static Segments and SpecialSegments read from that instance.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DashLegends;

[Serializable]
public class LevelSegementsData
{
    [AssetPath("Segment Prefab", typeof(UnityEngine.Object), true)]
    public string prefabPath;
    public LevelTheme theme;
    public ProgressCheckpoint progressCheckpoint;
    public SpecialSegmentType specialSegmentType;

    [SerializeField]
    public bool isDisabled = false;
    [SerializeField]
    private bool isCollapsed = false;

    /// <summary>
    /// Not serialized, so these values are lost on reload.
    /// </summary>
    [NonSerialized]
    public float tempPriority;
    [NonSerialized]
    public float min;
    [NonSerialized]
    public float max;
}

public class LevelSegmentList : ScriptableObject
{
    [SerializeField]
    public List<LevelSegementsData> m_specialSegments;
    [SerializeField]
    private List<LevelSegementsData> m_segments;

    public List<LevelSegementsData> GetSegmentsCollection()
    {
        return m_segments;
    }

    private static bool IsInitialized = false;
    private static LevelSegmentList data = null;

    /// <summary>
    /// Init the singleton instance with provided data
    /// </summary>
    /// <param name="initData"></param>
    public static void Init(LevelSegmentList initData)
    {
        // Only the first Init takes effect; later calls keep the original data.
        if (IsInitialized)
        {
            return;
        }
        data = initData;
        IsInitialized = true;
    }

    public LevelSegmentList Get()
    {
        return data;
    }

    public static List<LevelSegementsData> Segments
    {
        get { return data.m_segments; }
        // Assignments are ignored, and Init must run before this is read.
        set { return; }
    }

    public static List<LevelSegementsData> SpecialSegments
    {
        get { return data.m_specialSegments; }
        set { return; }
    }
}
