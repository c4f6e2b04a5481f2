/*
 * Binds the stateful presentation trigger base to ability trigger event IDs, so one event starts
 * an effect and another stops it. Both properties list Invalid as a disallowed enum value.
 */
using Carbon.Core;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Data
{
    public sealed class AbilityStatefulPresEventTrigger : StatefulPresEventTriggerBase<AbilityTriggerEventID>
    {
        [RestrictedEnumView(RestrictedEnumViewAttribute.RestrictionType.DisallowedValues, typeof(AbilityTriggerEventID), AbilityTriggerEventID.Invalid)]
        public override AbilityTriggerEventID StartEventID { get; set; }


        [RestrictedEnumView(RestrictedEnumViewAttribute.RestrictionType.DisallowedValues, typeof(AbilityTriggerEventID), AbilityTriggerEventID.Invalid)]
        public override AbilityTriggerEventID StopEventID { get; set; }
    }
}
