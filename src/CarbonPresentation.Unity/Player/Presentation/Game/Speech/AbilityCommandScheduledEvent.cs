/*
 * A synchronous event announcing that an ability command was scheduled. GetEvent obtains an
 * instance through the base Get and fills in the attributes, the target and a copy of the casters,
 * and OnEventReleased clears the target and the casters.
 */
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Presentation;
using Carbon.Simulation;
using Carbon.Simulation.Data;

namespace Game.Presentation
{
    public sealed class AbilityCommandScheduledEvent : SynchronousEvent<AbilityCommandScheduledEvent>
    {
        public AbilityAttributes Attributes { get; private set; }
        public Target<Pres> AbilityTarget { get; private set; }
        /// <summary>
        /// Readonly, so GetEvent copies casters into this same collection instead of replacing it.
        /// </summary>
        public readonly Collection<Entity<Pres>> Casters = new Collection<Entity<Pres>>();

        public static AbilityCommandScheduledEvent GetEvent( AbilityAttributes abilityAttributes,
                                                                 Target<Pres> target, Collection<Entity<Pres>> casters )
        {
            AbilityCommandScheduledEvent e = Get();
            e.Attributes = abilityAttributes;
            e.AbilityTarget = target;

            // Capacity is set to the source length before the copy, so three casters give a
            // capacity of 3.
            e.Casters.Capacity = casters.Length;
            casters.CopyTo( e.Casters );

            return e;
        }

        protected override void OnEventReleased()
        {
            // Attributes is not reset here, so it keeps its last value until the next GetEvent
            // call.
            AbilityTarget = null;
            Casters.Clear();
        }
    }
}
