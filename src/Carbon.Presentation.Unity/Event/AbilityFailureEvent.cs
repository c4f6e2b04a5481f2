/*
 * Carries the ability, commanding entity and requirement-check result of a failed ability use as a
 * synchronous event. GetEvent fills an instance obtained from the base class, and OnEventReleased
 * clears it.
 */
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity
{
    public class AbilityFailureEvent : SynchronousEvent<AbilityFailureEvent>
    {
        public AbilityAttributes Ability { get; private set; }
        public Entity<Pres> Commander { get; private set; }
        public AbilityRequirementsCheckResult Result { get; private set; }

        /// <summary>
        /// Obtains an instance through the base GetEvent, which may hand back a reused one. All
        /// three fields are therefore overwritten here.
        /// </summary>
        public static AbilityFailureEvent GetEvent(AbilityAttributes ability, Entity<Pres> commander, AbilityRequirementsCheckResult result)
        {
            var @event = GetEvent<AbilityFailureEvent>();
            @event.Ability = ability;
            @event.Commander = commander;
            @event.Result = result;
            return @event;
        }

        /// <summary>
        /// Clears the references so a released event keeps no ability or entity alive.
        /// </summary>
        protected override void OnEventReleased()
        {
            base.OnEventReleased();
            Ability = null;
            Commander = null;
            // Success serves as the neutral value of a cleared event.
            Result = AbilityRequirementsCheckResult.Success;
        }
    }
}
