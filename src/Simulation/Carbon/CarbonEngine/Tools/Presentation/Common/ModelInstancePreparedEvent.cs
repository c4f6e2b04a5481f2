/*
 * A pooled synchronous event that carries the presentation entity whose model instance is
 * prepared. GetEvent reserves an instance and sets its entity, and releasing it resets the entity
 * to None for reuse.
 */
using Carbon.Core.Entities;
using Carbon.Core.Events;

namespace Carbon.Presentation.Unity
{
    public class ModelInstancePreparedEvent : SynchronousEvent<ModelInstancePreparedEvent>
    {
        public Entity<Pres> Entity { get; private set; }

        [System.Obsolete("Parameterless constructor required for singleton; not intended for use from code.")]
        public ModelInstancePreparedEvent()
        {
        }

        public static ModelInstancePreparedEvent GetEvent(Entity<Pres> entity)
        {
            var evt = Reserve();
            evt.Entity = entity;
            return evt;
        }

        protected override void OnEventReleased()
        {
            Entity = Entity<Pres>.None;
        }
    }
}
