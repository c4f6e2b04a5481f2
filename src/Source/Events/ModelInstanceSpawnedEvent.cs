/*
 * Pooled synchronous event that carries the entity whose model instance was spawned. GetEvent
 * fills in the entity on a pooled instance, and OnEventReleased resets it to None before reuse.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Events;

namespace Carbon.Presentation.Unity
{
    public class ModelInstanceSpawnedEvent : SynchronousEvent<ModelInstanceSpawnedEvent>
    {
        private Entity<Pres> mEntity;

        public Entity<Pres> Entity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.mEntity;
            }
            // Private, so only GetEvent and the release reset can change the entity.
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                this.mEntity = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelInstanceSpawnedEvent GetEvent(Entity<Pres> entity)
        {
            ModelInstanceSpawnedEvent modelInstanceSpawnedEvent = SynchronousEvent<ModelInstanceSpawnedEvent>.GetEvent();

            modelInstanceSpawnedEvent.Entity = entity;

            return modelInstanceSpawnedEvent;
        }

        /// <summary>
        /// Stops a recycled event from reporting the previous entity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            this.Entity = Entity<Pres>.None;
        }
    }
}
