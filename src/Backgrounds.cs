/*
 * Builds a scene hierarchy for one stored background: a root at the origin, then one child object
 * per layer placed at that layer's depth on z. When a layer lists any sprite path, one path is
 * picked at random, loaded from Resources, and shown on a sprite child. BackgroundLayer holds the
 * per-layer settings, Background groups layers under a theme and a name, and the Backgrounds asset
 * keeps the list that CreateBackground indexes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using DashLegends;

[System.Serializable]
public class BackgroundLayer
{
    [AssetPath("Sprite", typeof(Sprite), true)]
    public List<string>    spritePaths;
    public bool         isWrapping;
    /// <summary>
    /// Depth sets the layer's z offset and its sorting order (1000 - depth), so the 0..300 range
    /// maps to orders 1000 down to 700.
    /// </summary>
    [Range(0, 300)] public int depth;
    public bool         isHidden;
    public bool         isFlipped;
    public bool         disableVerticalParallax;
    public Vector3      offset = Vector3.zero;
    [Range(.5f,10f)] public float    scale = 1f;

    public bool         isCollapsed = true;
}

[System.Serializable]
public class Background
{
    public LevelTheme theme;
    public string name = string.Empty;
    public List<BackgroundLayer> layers = new List<BackgroundLayer>();
}

public class Backgrounds : ScriptableObject
{
    public List<Background> backgroundList = new List<Background>();

    /// <summary>
    /// idx must be a valid index into backgroundList, or the lookup throws. The caller owns the
    /// returned root.
    /// </summary>
    public GameObject CreateBackground(int idx)
    {
        Background backgroundData = this.backgroundList[idx];
        GameObject background = new GameObject();
        background.name = backgroundData.name;
        background.transform.position = new Vector3(0f, 0f, 0f);

        int layerIdx = 0;
        foreach(BackgroundLayer layer in backgroundData.layers)
        {
            GameObject layerObj = new GameObject();
            // Layer names follow list position, so the third layer with vertical parallax disabled
            // becomes "Layer2_NoY".
            layerObj.name = "Layer" + layerIdx + (layer.disableVerticalParallax ? "_NoY" : string.Empty);
            layerObj.transform.parent = background.transform;
            layerObj.transform.localPosition = new Vector3(0f, 0f, layer.depth);
            layerObj.transform.localScale = Vector3.one;

            layerObj.tag = layer.isWrapping ? "ParallaxWrap" : "Parallax";

            string spritePath = string.Empty;
            if (layer.spritePaths != null && layer.spritePaths.Count > 0)
            {
              // The integer Random.Range excludes its upper bound, so with 3 paths the index is 0,
              // 1 or 2.
              spritePath = layer.spritePaths[Random.Range(0, layer.spritePaths.Count)];
            }

            // A layer with no sprite path still gets its empty layer object, and layerIdx still
            // advances, so names keep matching list positions.
            if (spritePath.Length > 0)
            {
                GameObject spriteObj = new GameObject();
                spriteObj.name = "Sprite";
                spriteObj.transform.parent = layerObj.transform;
                // A negative x scale mirrors the sprite, so scale 2 with isFlipped gives (-2, 2,
                // 1).
                spriteObj.transform.localScale = new Vector3(layer.scale * (layer.isFlipped ? -1 : 1) , layer.scale, 1f);
                spriteObj.transform.localPosition = new Vector3(layer.offset.x, layer.offset.y, 0f);

                spriteObj.AddComponent<SpriteRenderer>();

                SpriteRenderer rend = spriteObj.GetComponent<SpriteRenderer>();
                if (layer.isHidden)
                    rend.enabled = false;

                // Resources.Load wants the path without its extension, so "Bg/sky.png" becomes
                // "Bg/sky".
                string ext = Path.GetExtension(spritePath);
                if (!string.IsNullOrEmpty(ext))
                    spritePath = spritePath.Replace(ext, string.Empty);

                Sprite sprite = Resources.Load<Sprite>(spritePath);

                if (sprite != null)
                {
                    rend.sprite = sprite;
                }
                else
                {
                    // A missing sprite leaves the renderer empty, but its sorting settings below
                    // are still applied.
                    Debug.LogError("Could not find layer sprite: " + spritePath);
                }

                rend.sortingLayerName = "Background";
                // Deeper layers get lower orders and draw behind nearer ones: depth 0 gives 1000,
                // and depth 300 gives 700.
                rend.sortingOrder = 1000 - layer.depth;
            }

            layerIdx++;
        }
        return background;
    }
}
