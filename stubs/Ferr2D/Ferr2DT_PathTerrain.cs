// Stand-in for Ferr2D (Ferr2DT_PathTerrain): a terrain laid along a path of points; Build makes its
// collider edge from the path, and GetColliderVerts hands that edge back. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class Ferr2DT_PathTerrain : MonoBehaviour
{
    /// <summary>The path's points, local to the terrain.</summary>
    public List<Vector2> pathVerts = new List<Vector2>();

    List<List<Vector2>> colliderVerts;

    public void Build(bool fullBuild)
    {
        colliderVerts = new List<List<Vector2>> { new List<Vector2>(pathVerts) };
    }

    public List<List<Vector2>> GetColliderVerts()
    {
        if (colliderVerts == null) Build(false);
        return colliderVerts;
    }
}
