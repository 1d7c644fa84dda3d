// Stand-in for Unity physics (Collider, BoxCollider, Physics, Ray, RaycastHit, LayerMask): axis-aligned
// collider bounds, raycasts against them and trigger-enter detection each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Collide }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>Built-in layers as in a new project; other names get the next free user layer (8..31).</summary>
        public static int NameToLayer(string layerName)
        {
            int i = names.IndexOf(layerName);
            if (i >= 0 || string.IsNullOrEmpty(layerName)) return i;
            // Unity returns -1 for any name that the project does not define, while this stub
            // gives an unknown name the next free layer.
            if (names.Count == 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                // The box is centred on the transform's position and ignores its rotation, unlike
                // Unity, whose BoxCollider has a center offset and whose world bounds grow for a
                // rotated box.
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position,
                    new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Live()
        {
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled) list.Add(c);
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (Hit(ray, c.bounds, out float d) && d <= best)
                {
                    best = d; found = true;
                    hitInfo = new RaycastHit { collider = c };
                }
            }
            return found;
        }

        // Slab test; a ray starting inside a box does not hit it (as in Unity).
        static bool Hit(Ray r, Bounds b, out float dist)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = C(r.origin, i), d = C(r.direction, i), lo = C(b.min, i), hi = C(b.max, i);
                if (System.Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) { dist = 0; return false; } continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = System.Math.Max(tmin, t1);
                tmax = System.Math.Min(tmax, t2);
            }
            dist = tmin;
            return tmin <= tmax && tmin >= 0;
        }

        static float C(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 d = a.center - b.center, e = a.extents + b.extents;
            return Axis(d.x, e.x) && Axis(d.y, e.y) && Axis(d.z, e.z);
        }

        static bool Axis(float d, float e) => System.Math.Abs(d) < 1e-4f || System.Math.Abs(d) + 1e-4f < e;

        /// <summary>Sends OnTriggerEnter to both objects of each collider pair that starts to overlap this frame.</summary>
        internal static void CheckTriggers()
        {
            var list = Live();
            var bounds = new Bounds[list.Count];
            for (int i = 0; i < list.Count; i++) bounds[i] = list[i].bounds;
            var now = new HashSet<(Collider, Collider)>();
            var started = new List<(Collider, Collider)>();
            for (int i = 0; i < list.Count; i++)
                for (int j = i + 1; j < list.Count; j++)
                {
                    var a = list[i]; var b = list[j];
                    // Any overlapping pair on different objects counts, whatever isTrigger says
                    // and with no Rigidbody; Unity sends OnTriggerEnter only when at least one of
                    // the colliders is a trigger and a Rigidbody is involved.
                    if (a.gameObject == b.gameObject || !Overlap(bounds[i], bounds[j])) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) started.Add((a, b));
                }
            touching = now;
            foreach (var (a, b) in started)
            {
                if (a == null || b == null || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                if (a != null && b != null && b.gameObject.activeInHierarchy)
                    b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
