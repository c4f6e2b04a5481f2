/*
 * Exercises the frustum tracker on its own, outside any frame: it adds and removes entities, reads
 * the changed-entities events it builds, and shows that the change lists reset only when
 * ClearChangedEntities is called.
 */
using Carbon.Core.Entities;
using Xunit;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class FrustumTrackerTests : PresentationTest
    {
        [Fact]
        public void TheTrackerReportsEntitiesEnteringAndLeavingTheFrustum()
        {
            var first = Bootstrap.EntitySystem.CreateEntity();
            var second = Bootstrap.EntitySystem.CreateEntity();
            var tracker = new EntitiesInCameraFrustumTracker();
            EntitiesInCameraFrustumChangedEvent received = null;
            var added = 0;
            var removed = 0;
            Bootstrap.PresEventSystem.AddHandler<EntitiesInCameraFrustumChangedEvent>(ev => { received = ev; added = ev.EntitiesAdded.Count; removed = ev.EntitiesRemoved.Count; });

            Assert.True(tracker.TryAdd(first));
            Assert.True(tracker.TryAdd(second));
            // A second add of the same entity is refused, and so is an add of the null entity, so
            // the broadcast below counts 2 added.
            Assert.False(tracker.TryAdd(first));
            Assert.False(tracker.TryAdd(Entity<Pres>.Null));
            Assert.True(tracker.ChangedThisFrame);
            Bootstrap.PresEventSystem.Broadcast(tracker.GetEntitiesInCameraFrustumChangedEvent());
            Assert.Equal(2, added);

            tracker.ClearChangedEntities();
            Assert.True(tracker.TryRemove(first));
            Assert.False(tracker.TryRemove(first));
            var ev = tracker.GetIdentifiedEntitiesInCameraFrustumChangedEvent();
            Assert.Equal(new[] { second }, ev.IdentifiedEntitiesInCameraFrustum);
            Assert.Equal(new[] { first }, ev.EntitiesRemoved);

            // Nothing was cleared after first was removed, so the removed list holds first from
            // before plus second from this call.
            tracker.RemoveAllInFrustum();
            Assert.False(tracker.Contains(second));
            Assert.Equal(new[] { first, second }, tracker.GetEntitiesInCameraFrustumChangedEvent().EntitiesRemoved);
        }
    }
}
