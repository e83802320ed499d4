// Part of the Unity engine stand-in: box and sphere colliders in world space, raycasts (nearest
// hit, skipping the "Ignore Raycast" layer as Unity's default mask does) and trigger messages
// (OnTriggerEnter/OnTriggerExit between a trigger and other colliders, checked each physics step).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>
        /// Only Unity's built-in layer names are known here, so a layer name the project defines
        /// gives -1; Unity returns that layer's index.
        /// </summary>
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;
        public Vector3 center;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        internal bool Live { get { return !destroyed && m_Enabled && gameObject.activeInHierarchy; } }

        /// <summary>Distance along the ray to the collider's surface, or -1.</summary>
        internal abstract float Intersect(Ray ray);

        internal abstract Vector3 WorldCenter { get; }
        internal abstract float Radius { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal override float Radius
        {
            get { return Vector3.Scale(size, transform.lossyScale).magnitude / 2f; }
        }

        /// <summary>Slab test in the box's own space, then the distance back in world space.</summary>
        internal override float Intersect(Ray ray)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - size / 2f, max = center + size / 2f;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
                float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                if (Mathf.Abs(da) < 1e-9f)
                {
                    if (oa < lo || oa > hi) return -1f;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
            }
            // A ray that starts inside the box does not hit it, as in Unity.
            if (tMax < tMin || tMin < 0f) return -1f;
            return (transform.TransformPoint(o + d * tMin) - ray.origin).magnitude;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

        internal override float Radius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            }
        }

        internal override float Intersect(Ray ray)
        {
            Vector3 oc = ray.origin - WorldCenter;
            float b = Vector3.Dot(oc, ray.direction);
            float c = oc.sqrMagnitude - Radius * Radius;
            float disc = b * b - c;
            // A ray that starts inside the sphere does not hit it, as in Unity.
            if (disc < 0f || c < 0f) return -1f;
            float t = -b - Mathf.Sqrt(disc);
            return t < 0f ? -1f : t;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() { touching.Clear(); }

        static IEnumerable<Collider> Live()
        {
            return Engine.LiveObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            float best = float.PositiveInfinity;
            foreach (Collider c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c.Intersect(ray);
                if (t < 0f || t > maxDistance || t >= best) continue;
                best = t;
                hitInfo = new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t) };
            }
            return hitInfo.collider != null;
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is BoxCollider ba && b is SphereCollider) return Overlap(b, a);
            if (a is SphereCollider && b is BoxCollider bb)
            {
                Vector3 p = a.WorldCenter;
                Vector3 local = bb.transform.InverseTransformPoint(p) - bb.center;
                Vector3 half = bb.size / 2f;
                Vector3 nearest = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
                return (bb.transform.TransformPoint(nearest + bb.center) - p).magnitude <= a.Radius;
            }
            // Two boxes are compared as their bounding spheres, where Radius is half the scaled
            // diagonal, so boxes whose corners only come near each other can count as overlapping;
            // Unity tests the boxes' actual shapes.
            return (a.WorldCenter - b.WorldCenter).magnitude <= a.Radius + b.Radius;
        }

        /// <summary>One physics step's trigger messages: Enter for new overlaps, Exit for ended ones (not for destroyed or inactive colliders).</summary>
        internal static void Step()
        {
            // Pairs are found with no regard to Rigidbody, and only Enter and Exit are sent, never
            // OnTriggerStay; Unity needs a Rigidbody on one side of the pair and also sends
            // OnTriggerStay on each step the pair keeps overlapping.
            Collider[] live = Live().ToArray();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in live.Where(c => c.isTrigger))
                foreach (Collider other in live)
                    if (other != trigger && other.gameObject != trigger.gameObject && Overlap(trigger, other))
                        now.Add((trigger, other));
            foreach ((Collider, Collider) pair in now.Where(p => !touching.Contains(p)).ToArray())
                Notify(pair, "OnTriggerEnter");
            foreach ((Collider, Collider) pair in touching.Where(p => !now.Contains(p)).ToArray())
                if (pair.Item1.Live && pair.Item2.Live) Notify(pair, "OnTriggerExit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Notify((Collider trigger, Collider other) pair, string message)
        {
            foreach (Component c in pair.trigger.gameObject.components.ToArray())
                if (!pair.trigger.destroyed && pair.other.gameObject != null) Engine.Send(c, message, pair.other, true);
            if (pair.other.isTrigger) return;
            foreach (Component c in pair.other.gameObject.components.ToArray())
                if (!pair.other.destroyed) Engine.Send(c, message, pair.trigger, true);
        }
    }
}
