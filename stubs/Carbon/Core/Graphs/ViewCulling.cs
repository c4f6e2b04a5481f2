// Stand-in for the Carbon engine's view culling (Carbon.Core.Graphs): each time a camera renders, every entity whose
// view has a model instance is tested against the camera's frustum; when the answer changes, the entity's
// FrustumVisibility is set and a ViewVisibilityUpdatedEvent posted to its entity system's event broadcaster. The
// attributes every entity may hold: whether it is visible in the camera frustum, and its bounding circle.
using System;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Services;
using Carbon.Simulation.Data;
using UnityEngine;

namespace Carbon.Core.Graphs
{
    public static class CommonAttributes
    {
        public static readonly AttributeHandle FrustumVisibility = new AttributeHandle(nameof(FrustumVisibility));
        public static readonly AttributeHandle<BoundingCircle> BoundingCircle = new AttributeHandle<BoundingCircle>(nameof(BoundingCircle));
    }

    public sealed class ViewVisibilityUpdatedEvent : SynchronousEvent<ViewVisibilityUpdatedEvent>
    {
        public EntityHandle ViewController { get; private set; }

        public static ViewVisibilityUpdatedEvent GetEvent(EntityHandle viewController)
        {
            var ev = GetEvent();
            ev.ViewController = viewController;
            return ev;
        }
    }

    public sealed class ViewCulling<T> : ISetUp
    {
        private readonly EntitySystem<T> mEntitySystem;
        private readonly Func<Entity<T>, GameObject> mModelInstance;
        private readonly Plane[] mFrustumPlanes = new Plane[6];

        public ViewCulling(EntitySystem<T> entitySystem, Func<Entity<T>, GameObject> modelInstance)
        {
            mEntitySystem = entitySystem;
            mModelInstance = modelInstance;
        }

        public void SetUp()
        {
            Camera.onPreRender += Cull;
        }

        public void TearDown()
        {
            Camera.onPreRender -= Cull;
        }

        private void Cull(Camera camera)
        {
            GeometryUtility.CalculateFrustumPlanes(camera, mFrustumPlanes);
            mEntitySystem.ForEachActiveEntity(entity =>
            {
                var model = mModelInstance(entity);
                if (model == null)
                    return;
                var visible = GeometryUtility.TestPlanesAABB(mFrustumPlanes, new Bounds(model.transform.position, Vector3.zero));
                if (entity.TryGetReadableAttribute(CommonAttributes.FrustumVisibility, out bool wasVisible) && wasVisible == visible)
                    return;
                entity.SetWriteReadableAttribute(CommonAttributes.FrustumVisibility, visible);
                mEntitySystem.EventBroadcaster.Post(ViewVisibilityUpdatedEvent.GetEvent(entity));
            });
        }
    }
}
