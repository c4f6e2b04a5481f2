// Stand-in for the Carbon engine's level-space transform (Carbon.Levels.Spatial): a position and a rotation.
using Carbon.Core.Numerics.Q64;

namespace Carbon.Levels.Spatial
{
    public struct Transform3
    {
        public Vector3 Position;
        public UnityEngine.Quaternion Rotation;

        public Transform3(Vector3 position, UnityEngine.Quaternion rotation)
        {
            Position = position;
            Rotation = rotation;
        }

        // Level space is the world's here.
        public Vector3 GetPositionInWorld() { return Position; }
    }
}
