// Stand-in for the engine's renderers and camera (UnityEngine): they hold their values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Sorting layers by id: "Default" is 0, each further name gets the next id when first named.
        static readonly List<string> s_sortingLayers = new List<string> { "Default" };
        string m_sortingLayer = "Default";

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public string sortingLayerName
        {
            get => m_sortingLayer;
            set { m_sortingLayer = string.IsNullOrEmpty(value) ? "Default" : value; LayerId(m_sortingLayer); }
        }

        public int sortingLayerID
        {
            get => LayerId(m_sortingLayer);
            set { lock (s_sortingLayers) m_sortingLayer = value >= 0 && value < s_sortingLayers.Count ? s_sortingLayers[value] : "Default"; }
        }

        /// <summary>World-space box around what is drawn: its local box placed by the transform.</summary>
        public Bounds bounds => Collider.WorldBox(transform, LocalCenter, LocalSize);

        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.zero;

        static int LayerId(string name)
        {
            lock (s_sortingLayers)
            {
                int i = s_sortingLayers.IndexOf(name);
                if (i < 0) { s_sortingLayers.Add(name); i = s_sortingLayers.Count - 1; }
                return i;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        internal override Vector3 LocalCenter => sprite != null ? sprite.bounds.center : Vector3.zero;
        internal override Vector3 LocalSize => sprite != null ? sprite.bounds.size : Vector3.zero;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
    }
}
