// Stand-in for the Carbon engine's scene side of entities (Carbon.Core.Unity): every entity has a place in the scene,
// a transform made when first asked for, which the simulation's movement keeps up to date (the host moves it here).
// PresentationTransformComponent reads the entity's position on the ground (x, z). The transform goes with its entity.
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

    public static class EntityTransformExtensions
    {
        public static Vector3 GetPosition<T>(this Entity<T> entity)
        {
            return entity.TryGetComponent(out PresentationEntityComponent scene) ? scene.Transform.position : Vector3.zero;
        }
    }
}
