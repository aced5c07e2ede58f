// Stand-in for the engine's 3D physics (UnityEngine): colliders hold their shapes; ray casts test
// box colliders with real ray/box math; CharacterController.Move moves the transform and stops at
// solid (non-trigger) colliders; trigger overlaps raise OnTriggerEnter/Stay/Exit once a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        static Collider() => Physics.Hook();

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>World-space box around the collider's shape.</summary>
        public Bounds bounds => WorldBox(transform, LocalCenter, LocalSize);

        /// <summary>The world box around a local box (center, size) placed by a transform: the box's
        /// center and its three half-edges, placed, give the extents of its corners.</summary>
        internal static Bounds WorldBox(Transform t, Vector3 c, Vector3 size)
        {
            Vector3 e = size * 0.5f, center = t.TransformPoint(c);
            Vector3 x = t.TransformPoint(new Vector3(c.x + e.x, c.y, c.z)) - center;
            Vector3 y = t.TransformPoint(new Vector3(c.x, c.y + e.y, c.z)) - center;
            Vector3 z = t.TransformPoint(new Vector3(c.x, c.y, c.z + e.z)) - center;
            var extents = new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x),
                Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
            return new Bounds(center, extents * 2f);
        }

        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.zero;

        internal bool Live => this != null && enabled && gameObject.activeInHierarchy && !gameObject.InPrefab;

        /// <summary>A Rigidbody on this object or a parent, or a CharacterController, makes it move.</summary>
        internal bool Dynamic
        {
            get
            {
                if (this is CharacterController) return true;
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() != null) return true;
                return false;
            }
        }

        /// <summary>The enabled colliders of the scene's active objects.</summary>
        internal static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (var go in EngineLoop.LiveObjects())
                foreach (var c in go.components)
                    if (c is Collider col && col.Live) list.Add(col);
            return list;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector3 LocalSize => Vector3.one * (radius * 2f);
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
    }

    /// <summary>
    /// A capsule moved by Move: the vertical part stops on top of (or under) solid colliders; the
    /// horizontal part stops at their sides. Where no solid lies below, the floor is the height the
    /// game last put the controller at (placing it anywhere sets the floor there), or the height it
    /// last stood at, so a level without colliders is flat.
    /// </summary>
    public class CharacterController : Collider
    {
        const float Skin = 0.001f;
        // Run-time state, not copied by Instantiate.
        [NonSerialized] bool m_hasFloor;
        [NonSerialized] float m_floorY;
        [NonSerialized] Vector3 m_movedTo;

        public Vector3 center { get; set; } = Vector3.zero;
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        [field: NonSerialized] public CollisionFlags collisionFlags { get; private set; }
        public bool isGrounded => (collisionFlags & CollisionFlags.Below) != 0;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f);

        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            var flags = CollisionFlags.None;
            var t = transform;
            var pos = t.position;
            if (!m_hasFloor || pos != m_movedTo) { m_hasFloor = true; m_floorY = pos.y; }

            var solids = Solids();
            Bounds b = bounds;
            float dy = motion.y;
            bool solidBelow = false;
            foreach (var s in solids)
            {
                if (!OverlapXZ(b.min, b.max, s.min, s.max)) continue;
                if (s.max.y <= b.min.y + Skin)
                {
                    solidBelow = true;
                    if (dy < 0 && s.max.y > b.min.y + dy) { dy = s.max.y - b.min.y; flags |= CollisionFlags.Below; }
                }
                else if (dy > 0 && s.min.y >= b.max.y - Skin && s.min.y < b.max.y + dy)
                {
                    dy = s.min.y - b.max.y; flags |= CollisionFlags.Above;
                }
            }
            if (motion.y < 0 && !solidBelow && pos.y + dy <= m_floorY)
            {
                dy = Math.Min(0f, m_floorY - pos.y);
                flags |= CollisionFlags.Below;
            }
            Vector3 min = b.min, max = b.max;
            min.y += dy; max.y += dy;

            float dx = Sweep(motion.x, min.x, max.x, solids, min, max, 0, ref flags);
            min.x += dx; max.x += dx;
            float dz = Sweep(motion.z, min.z, max.z, solids, min, max, 2, ref flags);

            t.position = m_movedTo = pos + new Vector3(dx, dy, dz);
            if ((flags & CollisionFlags.Below) != 0) m_floorY = t.position.y;
            collisionFlags = flags;
            return flags;
        }

        List<Bounds> Solids()
        {
            var list = new List<Bounds>();
            foreach (var c in LiveColliders())
            {
                if (c.isTrigger || c == this || c is CharacterController) continue;
                bool mine = false;
                for (var p = c.transform; p != null && !mine; p = p.parent) mine = p == transform;
                if (!mine) list.Add(c.bounds);
            }
            return list;
        }

        static bool OverlapXZ(Vector3 aMin, Vector3 aMax, Vector3 bMin, Vector3 bMax) =>
            aMin.x < bMax.x && aMax.x > bMin.x && aMin.z < bMax.z && aMax.z > bMin.z;

        /// <summary>Moves along x (axis 0) or z (axis 2), stopping at the first solid face in the way.</summary>
        static float Sweep(float d, float lo, float hi, List<Bounds> solids, Vector3 min, Vector3 max, int axis, ref CollisionFlags flags)
        {
            if (d == 0) return 0;
            foreach (var s in solids)
            {
                // Only solids beside the box (overlapping in y and in the other horizontal axis).
                if (!(min.y < s.max.y - Skin && max.y > s.min.y + Skin)) continue;
                bool other = axis == 0 ? (min.z < s.max.z && max.z > s.min.z) : (min.x < s.max.x && max.x > s.min.x);
                if (!other) continue;
                float sLo = axis == 0 ? s.min.x : s.min.z, sHi = axis == 0 ? s.max.x : s.max.z;
                if (d > 0 && sLo >= hi - Skin && sLo < hi + d) { d = sLo - hi; flags |= CollisionFlags.Sides; }
                else if (d < 0 && sHi <= lo + Skin && sHi > lo + d) { d = sHi - lo; flags |= CollisionFlags.Sides; }
            }
            return d;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static bool s_hooked;
        static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        internal static void Hook()
        {
            if (s_hooked) return;
            s_hooked = true;
            EngineLoop.OnUpdate += StepTriggers;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            float len = direction.magnitude;
            if (len == 0) return false;
            var dir = direction / len;
            bool found = false;
            foreach (var c in Collider.LiveColliders())
            {
                var box = c as BoxCollider;
                if (box == null || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (RayBox(box, origin, dir, out float dist, out Vector3 normal) && dist <= maxDistance
                    && (!found || dist < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { collider = c, distance = dist, point = origin + dir * dist, normal = normal };
                }
            }
            return found;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            var d = end - start;
            return Raycast(start, d, out hitInfo, d.magnitude, layerMask);
        }

        /// <summary>Slab test in the box's own space; a ray starting inside the box does not hit it.</summary>
        static bool RayBox(BoxCollider box, Vector3 origin, Vector3 dir, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            var t = box.transform;
            Vector3 o = t.InverseTransformPoint(origin), d = t.InverseTransformPoint(origin + dir) - o;
            Vector3 c = box.center, e = box.size * 0.5f;
            float[] O = { o.x, o.y, o.z }, D = { d.x, d.y, d.z }, Lo = { c.x - e.x, c.y - e.y, c.z - e.z }, Hi = { c.x + e.x, c.y + e.y, c.z + e.z };
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1; float sign = 0;
            for (int k = 0; k < 3; k++)
            {
                if (D[k] == 0)
                {
                    if (O[k] < Lo[k] || O[k] > Hi[k]) return false;
                    continue;
                }
                float t1 = (Lo[k] - O[k]) / D[k], t2 = (Hi[k] - O[k]) / D[k];
                float s = -1;
                if (t1 > t2) { var tmp = t1; t1 = t2; t2 = tmp; s = 1; }
                if (t1 > tMin) { tMin = t1; axis = k; sign = s; }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            if (axis < 0 || tMin < 0) return false;
            dist = tMin;
            var n = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
            normal = (t.TransformPoint(c + n) - t.TransformPoint(c)).normalized;
            return true;
        }

        /// <summary>
        /// Once a frame: pairs of overlapping colliders where one is a trigger and one moves (has a
        /// Rigidbody or is a CharacterController) get OnTriggerEnter, then OnTriggerStay while they
        /// overlap, then OnTriggerExit; each side is told about the other.
        /// </summary>
        static void StepTriggers()
        {
            var live = Collider.LiveColliders();
            var moving = new HashSet<Collider>(live.FindAll(c => c.Dynamic));
            var box = new Dictionary<Collider, Bounds>();
            foreach (var c in live) box[c] = c.bounds;
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in moving)
            {
                Bounds ab = box[a];
                foreach (var b in live)
                {
                    if (a == b || (!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject) continue;
                    if (moving.Contains(b) && now.Contains((b, a))) continue;
                    if (Overlap(ab, box[b])) now.Add((a, b));
                }
            }
            var before = s_touching;
            s_touching = now;
            foreach (var p in now)
                Tell(p, before.Contains(p) || before.Contains((p.Item2, p.Item1)) ? "OnTriggerStay" : "OnTriggerEnter");
            // As in the engine, a pair that ends by being disabled, deactivated or destroyed is not told.
            foreach (var p in before)
                if (!now.Contains(p) && !now.Contains((p.Item2, p.Item1)) && p.Item1.Live && p.Item2.Live)
                    Tell(p, "OnTriggerExit");
        }

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y
            && a.min.z <= b.max.z && a.max.z >= b.min.z;

        static void Tell((Collider, Collider) p, string message)
        {
            if (p.Item1 != null) p.Item1.gameObject.SendMessage(message, p.Item2, SendMessageOptions.DontRequireReceiver);
            if (p.Item2 != null) p.Item2.gameObject.SendMessage(message, p.Item1, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>Layer numbers: the engine's built-in ones, then each further name gets the next free user layer (8-31) when first named.</summary>
    public struct LayerMask
    {
        static readonly string[] s_names = new string[32];
        static LayerMask()
        {
            s_names[0] = "Default"; s_names[1] = "TransparentFX"; s_names[2] = "Ignore Raycast";
            s_names[4] = "Water"; s_names[5] = "UI";
        }

        int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_names)
            {
                int i = Array.IndexOf(s_names, layerName);
                if (i >= 0) return i;
                for (i = 8; i < 32; i++)
                    if (s_names[i] == null) { s_names[i] = layerName; return i; }
                return -1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}
