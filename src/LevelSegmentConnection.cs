/*
 * Marks where a segment joins its neighbours, keeping a serialized world position that Awake
 * copies onto the transform. FindClosestColliderVertex can move that stored position onto the
 * nearest terrain collider vertex under the segment's Ground child. The gizmo draws the stored
 * position, not the transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelSegmentConnection : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_position = Vector3.zero;
    [SerializeField]
    private bool m_snapToCollider = true;

    #region getters setters
    public Vector3 Position
    {
        set { m_position = value; }
        get { return m_position; }
    }

    public bool SnapToCollider
    {
        get { return m_snapToCollider; }
        set { m_snapToCollider = value; }
    }
    #endregion

    #region unity functions

    void Awake()
    {
        // The stored value is a world position, applied when the object wakes.
        transform.position = m_position;
    }

    #endregion

    #region functions
    /// <summary>
    /// Enable this functionality to get closest collider to a connection
    /// </summary>
    public void FindClosestColliderVertex()
    {
        if (!m_snapToCollider) { return; }

        GameObject segment = transform.root.gameObject;

        LevelSegment lv = segment.GetComponent<LevelSegment>();

        if (lv == null) { return; }

        GameObject ground = segment.transform.Find("Ground").gameObject;
        if (ground == null)
        {
            return;
        }

        List<Vector3> verts = new List<Vector3>();
        var terrains = ground.GetComponentsInChildren<Ferr2DT_PathTerrain>();

        for (int i = 0; i < terrains.Length; i++)
        {
            var _verts = terrains[i].GetColliderVerts();
            for (int j = 0; j < _verts.Count; j++)
            {
                for (int k = 0; k < _verts[j].Count; k++)
                {
                    Vector3 tempVert = _verts[j][k];
                    // Only the terrain's position is added, so the vertices are shifted but not
                    // rotated or scaled into world space.
                    verts.Add(tempVert + terrains[i].transform.position);
                }
            }
        }

        Vector3 pos = transform.position;
        float minDist = float.MaxValue;
        Vector3 closestV = Vector3.zero;

        foreach (Vector3 v in verts)
        {
            float dist = Vector3.Distance(v, pos);
            if (dist < minDist)
            {
                minDist = dist;
                closestV = v;
            }
        }
        // Only the stored position changes; the transform follows only when Awake next runs. With
        // no collider vertices, it becomes Vector3.zero.
        m_position = closestV;
    }
    #endregion

    #region unity functions
    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(m_position, 0.2f);
    }
    #endregion
}
