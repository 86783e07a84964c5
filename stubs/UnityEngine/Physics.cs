// Stand-in for the Unity engine's physics: box colliders in the world, found by ray casts and sphere
// overlaps filtered by layer mask, and rigidbodies that only hold their settings. Not Unity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_enabled = true;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>
        /// A collider of this base class is never hit by a ray here, and only BoxCollider overrides
        /// this, while Unity casts against every collider shape.
        /// </summary>
        internal virtual bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance) { distance = 0f; return false; }
        internal virtual Vector3 ClosestPoint(Vector3 point) => transform.position;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance)
        {
            // Slab test in the collider's own space; the ray parameter is the same in both spaces.
            Vector3 localOrigin = transform.InverseTransformPoint(origin);
            Vector3 localDirection = transform.InverseTransformPoint(origin + direction) - localOrigin;
            float near = 0f, far = maxDistance;
            for (int axis = 0; axis < 3; axis++)
            {
                float min = center[axis] - size[axis] * 0.5f, max = center[axis] + size[axis] * 0.5f;
                if (Mathf.Abs(localDirection[axis]) < 1e-6f)
                {
                    if (localOrigin[axis] < min || localOrigin[axis] > max) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (min - localOrigin[axis]) / localDirection[axis], t2 = (max - localOrigin[axis]) / localDirection[axis];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            // A ray that starts inside the box hits at distance 0 here, while Unity's
            // Physics.Raycast does not report colliders that contain the ray's origin.
            return near <= far;
        }

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 local = transform.InverseTransformPoint(point);
            for (int axis = 0; axis < 3; axis++)
                local[axis] = Mathf.Clamp(local[axis], center[axis] - size[axis] * 0.5f, center[axis] + size[axis] * 0.5f);
            return transform.TransformPoint(local);
        }
    }

    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity, angularVelocity;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class LayerMask
    {
        /// <summary>
        /// The layer names are fixed in this table, while Unity reads them from the project's layer
        /// settings.
        /// </summary>
        private static readonly string[] Names = { "Default", "", "", "", "Water", "UI", "", "", "", "character", "piece", "terrain", "item" };
        public static int NameToLayer(string name) => System.Array.IndexOf(Names, name);
        public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
    }

    public static class Physics
    {
        private static IEnumerable<Collider> Colliders(int layerMask) => Engine.All
            .Where(go => go.IsLive && (layerMask & 1 << go.layer) != 0)
            .SelectMany(go => go.m_components.OfType<Collider>()).Where(c => c.enabled);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = float.MaxValue;
            foreach (Collider collider in Colliders(layerMask))
            {
                if (!collider.Raycast(origin, dir, maxDistance, out float distance) || distance >= best) continue;
                best = distance;
                hitInfo = new RaycastHit { collider = collider, point = origin + dir * distance, distance = distance };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => Vector3.Distance(c.ClosestPoint(position), position) <= radius).ToArray();
    }
}
