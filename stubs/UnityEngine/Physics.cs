// Stand-in for UnityEngine's physics queries: colliders are axis-aligned boxes around their transform, and a
// raycast hits the nearest collider of the scene on the given layers.
using System.Collections.Generic;

namespace UnityEngine
{
    [System.Serializable]
    public struct LayerMask
    {
        public int value;

        /// <summary>
        /// Only Unity's built-in layer names are known here, so layers added in the project
        /// settings give -1.
        /// </summary>
        private static readonly string[] sLayerNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public static implicit operator int(LayerMask mask) { return mask.value; }

        // The mask of the named layers; names of no layer are left out.
        public static int GetMask(params string[] layerNames)
        {
            var mask = 0;
            foreach (var layerName in layerNames)
            {
                var layer = NameToLayer(layerName);
                if (layer >= 0)
                    mask |= 1 << layer;
            }
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(sLayerNames, layerName);
        }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// Only the position and size are used: the transform's rotation and scale are ignored
        /// here, unlike Unity's world-space bounds.
        /// </summary>
        public override Bounds bounds
        {
            get { return new Bounds(transform.position + center, size); }
        }
    }

    public static class Physics
    {
        /// <summary>
        /// This covers all layers, while Unity's default leaves out the Ignore Raycast layer.
        /// </summary>
        public const int DefaultRaycastLayers = ~0;

        private static readonly List<Collider> sColliders = new List<Collider>();

        internal static void Register(Collider collider) { sColliders.Add(collider); }
        internal static void Unregister(Collider collider) { sColliders.Remove(collider); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var nearest = maxDistance;
            foreach (var collider in sColliders)
            {
                if (!collider.enabled || !collider.gameObject.activeInHierarchy || (layerMask & (1 << collider.gameObject.layer)) == 0)
                    continue;
                var bounds = collider.bounds;
                if (!bounds.IntersectRay(ray, out var distance) || distance > nearest)
                    continue;
                nearest = distance;
                var point = ray.GetPoint(distance);
                hitInfo = new RaycastHit { point = point, distance = distance, normal = FaceNormal(bounds, point), collider = collider };
            }
            return hitInfo.collider != null;
        }

        /// <summary>
        /// The trigger interaction argument is ignored here.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        private static Vector3 FaceNormal(Bounds bounds, Vector3 point)
        {
            var local = point - bounds.center;
            var best = Vector3.up;
            var bestDepth = float.MaxValue;
            for (var axis = 0; axis < 3; ++axis)
            {
                var depth = bounds.extents[axis] - System.Math.Abs(local[axis]);
                if (depth < bestDepth)
                {
                    bestDepth = depth;
                    best = Vector3.zero;
                    best[axis] = local[axis] >= 0f ? 1f : -1f;
                }
            }
            return best;
        }
    }
}
