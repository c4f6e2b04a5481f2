/*
 * Pooled synchronous event reporting that a sight view was attached to a presentation entity,
 * exposed through IComponentAttachedEvent as AttachedToEntity. GetEvent takes an instance from the
 * pool and sets the entity; when the event is released the entity is reset to Null, so a pooled
 * instance never carries a previous entity.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    public class SightViewAttachedEvent : SynchronousEvent<SightViewAttachedEvent>, IComponentAttachedEvent<Pres>
    {
        private Entity<Pres> mAttachedToEntity;
        public Entity<Pres> AttachedToEntity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mAttachedToEntity;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => mAttachedToEntity = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SightViewAttachedEvent GetEvent(Entity<Pres> attachedToEntity)
        {
            var ev = GetFromPool();
            ev.AttachedToEntity = attachedToEntity;
            return ev;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            AttachedToEntity = Entity<Pres>.Null;
        }
    }
}
