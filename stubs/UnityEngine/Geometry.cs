// Stand-in for UnityEngine's geometry types: Bounds (an axis-aligned box), Ray, Plane, GeometryUtility (frustum
// planes and the box test) and GL's projection for the GPU.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 size { get { return extents * 2f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Contains(Vector3 point)
        {
            return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y && point.z >= min.z && point.z <= max.z;
        }

        public void Encapsulate(Vector3 point)
        {
            var newMin = new Vector3(Math.Min(min.x, point.x), Math.Min(min.y, point.y), Math.Min(min.z, point.z));
            var newMax = new Vector3(Math.Max(max.x, point.x), Math.Max(max.y, point.y), Math.Max(max.z, point.z));
            center = (newMin + newMax) * 0.5f;
            extents = (newMax - newMin) * 0.5f;
        }

        public void Expand(float amount)
        {
            extents += Vector3.one * (amount * 0.5f);
        }

        public Vector3 ClosestPoint(Vector3 point)
        {
            return new Vector3(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y), Mathf.Clamp(point.z, min.z, max.z));
        }

        // The slab test: the distance along the ray to where it enters the box.
        public bool IntersectRay(Ray ray, out float distance)
        {
            var tMin = 0f;
            var tMax = float.MaxValue;
            for (var axis = 0; axis < 3; ++axis)
            {
                var origin = ray.origin[axis];
                var direction = ray.direction[axis];
                if (Math.Abs(direction) < 1e-8f)
                {
                    if (origin < min[axis] || origin > max[axis])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                var t1 = (min[axis] - origin) / direction;
                var t2 = (max[axis] - origin) / direction;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            distance = tMin;
            return tMin <= tMax;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance)
        {
            return origin + direction * distance;
        }
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        /// <summary>
        /// The normal is kept as given. Unity normalizes it in this constructor, so a caller here
        /// must pass a unit normal for distances to be in world units.
        /// </summary>
        public Plane(Vector3 inNormal, float d)
        {
            normal = inNormal;
            distance = d;
        }

        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(normal, point) + distance;
        }

        public bool Raycast(Ray ray, out float enter)
        {
            var along = Vector3.Dot(ray.direction, normal);
            if (Math.Abs(along) < 1e-8f)
            {
                enter = 0f;
                return false;
            }
            enter = -GetDistanceToPoint(ray.origin) / along;
            return enter > 0f;
        }
    }

    public static class GeometryUtility
    {
        // The six planes (left, right, bottom, top, near, far) of the camera's view frustum, normals pointing inwards.
        public static void CalculateFrustumPlanes(Camera camera, Plane[] planes)
        {
            var m = camera.projectionMatrix * camera.worldToCameraMatrix;
            for (var i = 0; i < 6; ++i)
            {
                var row = i / 2;
                var sign = i % 2 == 0 ? 1f : -1f;
                var normal = new Vector3(m.m30 + sign * m[row, 0], m.m31 + sign * m[row, 1], m.m32 + sign * m[row, 2]);
                var d = m.m33 + sign * m[row, 3];
                var length = normal.magnitude;
                planes[i] = new Plane(normal / length, d / length);
            }
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var plane in planes)
            {
                var farthest = new Vector3(
                    plane.normal.x >= 0f ? bounds.max.x : bounds.min.x,
                    plane.normal.y >= 0f ? bounds.max.y : bounds.min.y,
                    plane.normal.z >= 0f ? bounds.max.z : bounds.min.z);
                if (plane.GetDistanceToPoint(farthest) < 0f)
                    return false;
            }
            return true;
        }
    }

    public static class GL
    {
        // This stand-in renders as OpenGL does, whose device projection is the camera's own.
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 projection, bool renderIntoTexture)
        {
            return projection;
        }
    }
}
