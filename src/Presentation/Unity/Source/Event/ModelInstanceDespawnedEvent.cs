/*
 * Pooled synchronous event that carries the entity whose model instance was despawned. GetEvent
 * takes an instance from the base pool and sets the entity, the only place that can set it.
 * OnEventReleased resets the entity to None, so a recycled event never carries a stale entity.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Events;

namespace Carbon.Presentation.Unity
{
    public class ModelInstanceDespawnedEvent : SynchronousEvent<ModelInstanceDespawnedEvent>
    {
        private Entity<Pres> mEntity;

        public Entity<Pres> Entity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mEntity;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                this.mEntity = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelInstanceDespawnedEvent GetEvent(Entity<Pres> attachedToEntity)
        {
            ModelInstanceDespawnedEvent modelInstanceDespawnedEvent = SynchronousEvent<ModelInstanceDespawnedEvent>.GetEvent();

            modelInstanceDespawnedEvent.Entity = attachedToEntity;

            return modelInstanceDespawnedEvent;
        }

        /// <summary>
        /// Runs as the event goes back to the pool.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            Entity = Entity<Pres>.None;
        }
    }
}
