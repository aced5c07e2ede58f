using UnityEngine;
using EltaDex.Utils;
using DashLegends;

[SelectionBase]
public class LevelDecoration : MonoBehaviour, IGameEvent
{
    #region prefab
    /// <summary>
    /// Prefab to be instantiated when making the Level
    /// </summary>
    #endregion
    public GameObject prefab;

    #region size
    [SerializeField]
    /// <summary>
    /// Size of the decoration 
    /// So that we can query them from the assets file on the base of sizes
    /// </summary>
    #endregion
    private DecorationSize m_size;

    #region type
    [SerializeField]
    /// <summary>
    /// Type of decoriation eye candy, Obstacle or trigger..
    /// </summary>
    #endregion
    private DecorationType m_type;

    #region sizeX
    [SerializeField]
    [Range(1, 25)]
    /// <summary>
    /// Size of each object in the Columns.
    /// We can change this value to instantiate the object multiple times without spending extra time in editor
    /// </summary>
    private int m_cellSizeX = 1;
    #endregion

    #region getters setters
    public DecorationSize Size
    {
        get { return m_size; }
        // The setter discards the value; size can only be changed in the inspector.
        set { return; }
    }

    public int CellSizeX
    {
        get { return m_cellSizeX; }
        // The setter discards the value; the cell count is set only in the inspector.
        set { return; }
    }
    #endregion

    #region life cycle
    public DecorationType Type
    {
        set { m_type = value; }
        get { return m_type; }
    }

    /// <summary>
    /// Applies theme to the decoration object
    /// It will use Themes.GetDecor(DecorationType, DecorationSize, LevelTheme)
    /// </summary>
    /// <param name="theme"></param>
    public void ApplyTheme(LevelTheme theme, bool randomRotation = true, bool randomScale = true)
    {
        // Destroy is deferred to the end of the frame, so old children still exist while the new
        // ones are spawned.
        Clear();

        // A prefab set in the inspector wins; otherwise the themed one is looked up and kept, so
        // later calls reuse it even for another theme.
        prefab = prefab == null ? Themes.GetDecor(m_type, m_size, theme) : prefab;

        if (prefab == null)
        {
            return;
        }

        //Spawn decorations CellX times each spaced by size
        for (int i = 0; i < m_cellSizeX; ++i)
        {
            GameObject instance = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;

            // Cells are spaced by the bounding box width, e.g. SMALL (4) with three cells places
            // them at x = 0, 4 and 8.
            Vector3 size = GetBoundinBoxSize(m_size);

            instance.transform.parent = transform;

            Quaternion originalRot = transform.localRotation;
            //If the type of decoration is cinematics dont apply scale and rotations..
            //This is a temporary workaroud and will have to change in the future
            if (m_type == DecorationType.DECORATIONS)
            {
                if (randomScale)
                {
                    float soff = Random.Range(-Globals.SCALE_OFFSET, Globals.SCALE_OFFSET);
                    instance.transform.localScale = new Vector3(1 + soff, 1 + soff, 1);
                }
                // Any rotation set here is overwritten below, so placed instances always end up
                // with identity rotation.
                instance.transform.localRotation = originalRot;

            }

            instance.transform.localPosition = new Vector3(size.x * i, 0, 0);
            instance.transform.localRotation = Quaternion.identity;
        }
    }

    private void Clear()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }
    #endregion

    #region unity functions
    void OnDrawGizmos()
    {
        DrawBoundingBox();
    }
    #endregion

    #region functions

    /// <summary>
    /// Returns bounding box size of a decoration with provided size
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    public Vector3 GetBoundinBoxSize(DecorationSize size)
    {
        // LARGE is flat in depth (z = 1); an unknown size gives zero, which stacks all cells at
        // the same spot.
        switch (size)
        {
            case DecorationSize.XSMALL:
                return new Vector3(2, 2, 2);
            case DecorationSize.SMALL:
                return new Vector3(4, 4, 4);
            case DecorationSize.MEDIUM:
                return new Vector3(6, 6, 6);
            case DecorationSize.LARGE:
                return new Vector3(12, 12, 1);
            default:
                return Vector3.zero;

        }
    }

    void DrawBoundingBox()
    {
        Matrix4x4 old = Gizmos.matrix;
        // Unit scale keeps the gizmo at the decoration's real world size whatever the object's own
        // scale.
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
        Vector3 size = GetBoundinBoxSize(m_size);
        //DEBUG - Draw the bounding box
        for (int i = 0; i < m_cellSizeX; ++i)
        {
            Gizmos.color = new Color(1, 1, 1, 0.3f);
            // Boxes are raised by half their height so their bottom edge sits on the pivot,
            // matching how cells sit on the ground.
            Gizmos.DrawWireCube(new Vector3(i * size.x, size.y / 2.0f, 0), size);
        }
        Gizmos.matrix = old;
    }
    #endregion
}
