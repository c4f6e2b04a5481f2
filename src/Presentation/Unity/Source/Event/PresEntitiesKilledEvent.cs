/*
 * A synchronous event that lists killed entities in two parallel collections. Each GetEvent call
 * adds a simulation entity and its presentation entity at the same index, and releasing the event
 * clears both.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The simulation killed these entities: the simulation's entities and the presentation entities that show them.
    /// </summary>
    public sealed class PresEntitiesKilledEvent : SynchronousEvent<PresEntitiesKilledEvent>
    {
        public Collection<Entity<Sim>> Entities { get; } = new Collection<Entity<Sim>>();

        public Collection<Entity<Pres>> KilledEntities { get; } = new Collection<Entity<Pres>>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PresEntitiesKilledEvent GetEvent(Entity<Sim> simEntity, Entity<Pres> presEntity)
        {
            // Gets the instance from the inherited parameterless GetEvent, then adds one pair,
            // which keeps both collections the same length.
            var ev = GetEvent();
            ev.Entities.Add(simEntity);
            ev.KilledEntities.Add(presEntity);
            return ev;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Collection<Entity<Pres>> GetKilledEntities()
        {
            return KilledEntities;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            // Both collections are cleared together so their indices stay paired.
            Entities.Clear();
            KilledEntities.Clear();
        }
    }
}
