/*
 * Groups an entity's effects in one blueprint element: effects for startup, default passive
 * effects, conditional overrides of those defaults, requirements that gate passive play, and a
 * collection of effects bound to bones or the root transform. The arrays hold references to
 * bound-FX attributes, while FXBindings holds bound-FX attributes directly.
 */
#pragma warning disable 1591

using Carbon.Attributes;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Simulation;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    public sealed class FXViewAttributes : EntityBlueprintElement
    {
        [PropertyMetadata( true, "Starting Up Effects", "Effect", "FX that get played when an entity is in startup (ie. is completed immediately, not constructed)." )]
        public Reference<BoundFXAttribute>[] StartingUpEffects { get; set; }

        /// <summary>
        /// According to the descriptions, a conditional entry whose requirement is met takes the
        /// place of the defaults below. This type holds no logic that makes the choice.
        /// </summary>
        [PropertyMetadata( true, "Conditional Passive Effects", "Effect", "Conditional passive FX that override the default passive FX when the requirement is met." )]
        public ConditionalPassiveFXAttributes[] ConditionalPassiveEffects { get; set; }

        [PropertyMetadata( true, "Default Passive Effects", "Effect", "Default passive FX. Always on unless overridden by a conditional FX." )]
        public Reference<BoundFXAttribute>[] DefaultPassiveEffects { get; set; }

        [PropertyMetadata( true, "Validation Requirements", "Effect", "Requirements the entity meets for its passive FX to play (none: always)." )]
        public Reference<RequirementBase>[] ValidationRequirements { get; set; }

        /// <summary>
        /// This is the only member given an initial value; the arrays stay null unless data assigns
        /// them.
        /// </summary>
        [PropertyMetadata( true, "FX Bindings", "Effect", "Passive FX, bound to the entity's bones or its root transform." )]
        public Collection<BoundFXAttribute> FXBindings { get; set; } = new Collection<BoundFXAttribute>();
    }
}
