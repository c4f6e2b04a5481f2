/*
 * Presentation event trigger keyed by ability trigger event IDs, whose editor view of EventID
 * leaves out the Invalid value.
 */
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Data
{
    public sealed class AbilityPresEventTrigger : PresEventTriggerBase<AbilityTriggerEventID>
    {
        [RestrictedEnumView(RestrictedEnumViewAttribute.RestrictionType.Blacklist, typeof(AbilityTriggerEventID), AbilityTriggerEventID.Invalid)]
        public override AbilityTriggerEventID EventID { get; set; }
    }
}
