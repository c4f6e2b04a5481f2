/*
 * Pooled synchronous event naming the presentation entity whose model instance was just attached;
 * ModelViewHelper.AttachModel commits it and LODProcessor responds by giving the entity its LOD
 * token. GetEvent fills a pooled instance, and release resets the entity to Null so reuse carries
 * no stale entity.
 */
using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    public class ModelInstanceAttachedEvent : SynchronousEvent<ModelInstanceAttachedEvent>
    {
        private Entity<Pres> mEntity;

        public Entity<Pres> Entity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mEntity;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => mEntity = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelInstanceAttachedEvent GetEvent(Entity<Pres> entity)
        {
            var ev = GetFromPool();
            ev.Entity = entity;
            return ev;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            Entity = Entity<Pres>.Null;
        }
    }
}
