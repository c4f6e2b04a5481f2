/*
 * Pairs a required requirement reference with an array of bound FX references, as data for passive
 * effects that play while the requirement holds. Unlike the other attribute types here, it has no
 * base class and no AttributeType marker.
 */
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Simulation;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity.Data
{
    public sealed class ConditionalPassiveFXAttributes
    {
        Reference<RequirementBase> m_Requirement;
        /// <summary>
        /// Position in this array matters: each effect replaces the passive effect already at the
        /// same index, so reordering entries changes which earlier effect each one overwrites.
        /// </summary>
        Reference<BoundFXAttribute>[] m_PassiveEffects;

        [RequiredReference]
        [PropertyMetadata(true, "Requirement", "FX", Description = "Requirement for this FX to play")]
        public Reference<RequirementBase> Requirement
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Requirement;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Requirement = value;
            }
        }

        [PropertyMetadata(true, "Passive Effects", "Effect", Description = "Passive effects to play when the requirement is valid. It will overwrite any previous passive effect in the same index.")]
        public Reference<BoundFXAttribute>[] PassiveEffects
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_PassiveEffects;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_PassiveEffects = value;
            }
        }
    }
}
