/*
 * Root component of a segment prefab that holds its start and end connections, finds its named
 * child containers and applies a level theme to them. ApplyTheme rebuilds the Ferr2D terrains,
 * themes every LevelDecoration under Decorations and Obstacles, then themes collectables and turns
 * each one into a placeholder. Because the class runs in edit mode, Awake also rebuilds terrains
 * while editing.
 */
using UnityEngine;
using DashLegends;

[ExecuteInEditMode]
public class LevelSegment : MonoBehaviour
{
    #region Segment start and end
    [SerializeField]
    private LevelSegmentConnection m_start;
    [SerializeField]
    private LevelSegmentConnection m_end;

    public LevelSegmentConnection StartSegment
    {
        get { return m_start; }
        set { m_start = value; }
    }

    public LevelSegmentConnection EndSegment
    {
        get { return m_end; }
        set { m_end = value; }
    }

    #endregion

    #region private string Name
    private string Name = string.Empty;
    #endregion

    #region container transform
    public Transform DecorationsContainer
    {
        // Each container property searches direct children by name on every access and gives null
        // when the child is absent.
        get { return transform.Find("Decorations"); }
    }

    public Transform ObstaclesContainer
    {
        get { return transform.Find("Obstacles"); }
    }

    public Transform TriggersContainer
    {
        get { return transform.Find("Triggers"); }
    }

    public Transform GroundContainer
    {
        get { return transform.Find("Ground"); }
    }

    public Transform CollectablesContainer
    {
        get { return transform.Find("Collectables"); }
    }
    #endregion

    /// <summary>
    /// Applies provided theme to this segment
    /// </summary>
    /// <param name="theme"></param>
    public void ApplyTheme(LevelTheme theme)
    {
        RecreateTerrains();
        ThemeContainer("Decorations", theme);
        ThemeContainer("Obstacles", theme);
        LoadCollectables(theme);
    }

    private void Awake()
    {
        //When application is in editor we need to Build
        //When the game is running we will call ApplyTheme(theme)
        if (Application.isEditor)
        {
            // Application.isEditor is also true in play mode inside the editor, so terrains are
            // rebuilt here there as well as in ApplyTheme.
            RecreateTerrains();
        }
        Name = gameObject.name;
        // Strips the suffix Unity adds to instantiated copies.
        Name = Name.Replace("(Clone)", string.Empty);

        transform.position = Vector3.zero;
    }

    /// <summary>
    /// Recreates terrain by calling Ferr2DT_PathTerrain.Build(true);
    /// </summary>
    public void RecreateTerrains()
    {
        Ferr2DT_PathTerrain[] terrains = transform.GetComponentsInChildren<Ferr2DT_PathTerrain>(true);
        foreach (Ferr2DT_PathTerrain terrain in terrains)
        {
            terrain.Build(true);
        }
    }

    /// <summary>
    /// Creates decorations in the specified container
    /// </summary>
    /// <param name="container"></param>
    /// <param name="theme"></param>
    public void ThemeContainer(string container, LevelTheme theme)
    {
        Transform decorations = transform.Find(container);
        if (decorations == null)
        {
            return;
        }

        // Passing true includes inactive decorations, so hidden ones are themed too.
        LevelDecoration[] allDecorations = decorations.GetComponentsInChildren<LevelDecoration>(true);
        for (int i = 0; i < allDecorations.Length; ++i)
        {
            allDecorations[i].ApplyTheme(theme);
        }
    }

    public void LoadCollectables(LevelTheme theme)
    {
        Transform collectables = transform.Find("Collectables");
        if (collectables == null)
        {
            return;
        }

        Collectable[] allCollectables = collectables.GetComponentsInChildren<Collectable>(true);
        for (int i = 0; i < allCollectables.Length; ++i)
        {
            CreateCollectablePlaceholder(allCollectables[i], theme);
        }
    }

    private void CreateCollectablePlaceholder(Collectable item, LevelTheme theme)
    {
        //First theme 
        if (!item.IsCustom)
        {
            // Custom collectables keep their own look; every collectable still gets a placeholder
            // through CollectablePlaceholder.FromCollectable.
            item.ApplyTheme(theme);
        }
        CollectablePlaceholder.FromCollectable(item);
    }

    public float GetLength()
    {
        // World-space X distance from the start connection to the end connection; GetSegments sums
        // these to reach the requested level length.
        return m_end.transform.position.x - m_start.transform.position.x;
    }
}
