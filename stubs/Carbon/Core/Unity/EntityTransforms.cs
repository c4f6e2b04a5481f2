// Stand-in for the Carbon engine's scene side of entities (Carbon.Core.Unity): every entity has a place in the scene,
// a transform made when first asked for, which the simulation's movement keeps up to date (the host moves it here).
// PresentationTransformComponent reads the entity's position on the ground (x, z); UnityTransformComponent its
// transform as a matrix, and its bones (the transform's children, in order; the transform itself past them), whose
// declarative (simulation) orientations are their world ones here. The transform goes with its entity. A behaviour's
// delayed call (Carbon.Core.Unity.Extensions) runs when the player loop reaches its time.
using Carbon.Core.Entities;
using UnityEngine;

namespace Carbon.Core.Unity
{
    public sealed class PresentationEntityComponent
    {
        private readonly string mName;
        private GameObject mGameObject;

        public PresentationEntityComponent(string name)
        {
            mName = name;
        }

        public Transform Transform
        {
            get { return (mGameObject ?? (mGameObject = new GameObject(mName))).transform; }
        }

        internal void Destroy()
        {
            Object.Destroy(mGameObject);
        }
    }

    public sealed class PresentationTransformComponent
    {
        private readonly PresentationEntityComponent mEntity;

        public PresentationTransformComponent(PresentationEntityComponent entity)
        {
            mEntity = entity;
        }

        public Vector2 Position
        {
            get
            {
                var position = mEntity.Transform.position;
                return new Vector2(position.x, position.z);
            }
        }
    }

    public sealed class UnityTransformComponent<T>
    {
        private readonly PresentationEntityComponent mEntity;

        public UnityTransformComponent(PresentationEntityComponent entity)
        {
            mEntity = entity;
        }

        public Matrix4x4 Unity
        {
            get { return UnityTransform.TRS(mEntity.Transform.position, mEntity.Transform.rotation, Vector3.one); }
        }

        public Vector3 FixedOffset { get; set; }

        public UnityTransform IndexToBoneWithYUpRotationAdjustment(int boneIndex)
        {
            var transform = mEntity.Transform;
            var bone = boneIndex >= 0 && boneIndex < transform.childCount ? transform.GetChild(boneIndex) : transform;
            return new UnityTransform(UnityTransform.TRS(bone.position, bone.rotation, Vector3.one));
        }

        public void WorldOrientationToDeclarativeWorldOrientation(Quaternion worldOrientation, out Quaternion declarativeOrientation)
        {
            declarativeOrientation = worldOrientation;
        }

        public Quaternion DeclarativeOrientationToWorldOrientation(Quaternion declarativeOrientation)
        {
            return declarativeOrientation;
        }

        public Vector3 DeclarativeToWorldPosition(Vector3 declarativePosition)
        {
            return mEntity.Transform.TransformPoint(declarativePosition);
        }
    }

    // A transform as a matrix.
    public readonly struct UnityTransform
    {
        public UnityTransform(Matrix4x4 unity)
        {
            Unity = unity;
        }

        public Matrix4x4 Unity { get; }

        public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            return Matrix4x4.TRS(position, rotation, scale);
        }
    }

    public readonly struct CarbonTransform
    {
        public CarbonTransform(Transform unityTransform)
        {
            UnityTransform = unityTransform;
        }

        public Transform UnityTransform { get; }
    }

    public sealed class TransformComponent
    {
        public Transform Transform { get; set; }
    }

    public static class ScreenHelper
    {
        // A point a camera's view-projection matrix gives is on screen within the unit square.
        public static bool IsOnScreen(Vector3 viewportPoint)
        {
            return Mathf.Abs(viewportPoint.x) <= 1f && Mathf.Abs(viewportPoint.y) <= 1f;
        }
    }

    public static class UnityTransformExtensions
    {
        public static void GetTranslation(this Matrix4x4 matrix, out Vector3 translation)
        {
            translation = new Vector3(matrix[0, 3], matrix[1, 3], matrix[2, 3]);
        }

        public static void GetRotation(this Matrix4x4 matrix, out Quaternion rotation)
        {
            rotation = Quaternion.LookRotation(new Vector3(matrix[0, 2], matrix[1, 2], matrix[2, 2]), new Vector3(matrix[0, 1], matrix[1, 1], matrix[2, 1]));
        }

        // A point given in the transform's space, in the world's.
        public static Vector3 ToWorld(this Transform transform, Vector3 localPoint)
        {
            return transform.TransformPoint(localPoint);
        }

        public static Vector3 x0z(this Vector3 vector)
        {
            return new Vector3(vector.x, 0f, vector.z);
        }

        public static Vector3 Add(this Vector3 vector, float x = 0f, float y = 0f, float z = 0f)
        {
            return new Vector3(vector.x + x, vector.y + y, vector.z + z);
        }
    }

    public static class UnityVectorHelper
    {
        // A simulation position in the presentation's world.
        public static Vector3 SimVector3ToPresVector3(this Carbon.Core.Numerics.Q64.Vector3 position)
        {
            return position.ToVector3();
        }

        // The ground position (x, z) of a presentation position.
        public static Carbon.Core.Numerics.Q64.Vector2 PresVector3ToSimVector2(Vector3 position)
        {
            return new Carbon.Core.Numerics.Q64.Vector2(Carbon.Core.Numerics.Q64.Real.UnsafeFromFloat(position.x), Carbon.Core.Numerics.Q64.Real.UnsafeFromFloat(position.z));
        }
    }
}

namespace Carbon.Core.Entities
{
    public static class EntityTransformExtensions
    {
        public static Vector3 GetPosition<T>(this Entity<T> entity)
        {
            return entity.TryGetComponent(out Unity.PresentationEntityComponent scene) ? scene.Transform.position : Vector3.zero;
        }
    }
}

namespace Carbon.Core.Unity.Extensions
{
    public static class MonoBehaviourExtensions
    {
        // Calls back after the delay, as a behaviour's Invoke does (even while its GameObject is inactive).
        public static void Invoke(this MonoBehaviour behaviour, System.Action call, float delay)
        {
            PlayerLoop.Schedule(() =>
            {
                if (behaviour != null)
                    call();
            }, Time.time + delay);
        }
    }
}
