/*
 * Applies a sort order to the object's sprites at start and, when a layer name is given, moves
 * them to that layer.
 */
using UnityEngine;

public class VirtualLayerDepth : MonoBehaviour
{
    public int VirtualLayer;
    public string MoveToLayer;

    void Start()
    {
        gameObject.UpdateSpriteSortOrder(VirtualLayer);

        // An empty name keeps the current sorting layer.
        if (MoveToLayer != string.Empty)
        {
            gameObject.UpdateSpriteLayer(MoveToLayer);
        }
    }
}
