/*
 * Extends the stateful event trigger base with presentation outputs: a reference to bound visual
 * FX and an audio event to fire when the trigger goes off. Subclasses choose the event identifier
 * type.
 */
using System;
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core;
using Carbon.Core.Events;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity.Data
{
    /// <summary>
    /// The struct, IConvertible, IComparable and IFormattable constraints admit enums as well as
    /// built-in numeric types as event IDs.
    /// </summary>
    public abstract class StatefulPresEventTriggerBase<TEventID> : StatefulEventTriggerBase<TEventID>
        where TEventID : struct, IConvertible, IComparable, IFormattable
    {
        Reference<BoundFXAttribute> m_TriggeredBoundVFXRef;
        /// <summary>
        /// Stored directly, not through a Reference like the VFX field.
        /// </summary>
        TriggeredSFXAttribute m_TriggeredSFX;

        [PropertyMetadata(true, "Triggered Bound VFX", "Triggered Behaviour", Description = "Bound visual FX to trigger")]
        public Reference<BoundFXAttribute> TriggeredBoundVFXRef
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_TriggeredBoundVFXRef;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_TriggeredBoundVFXRef = value;
            }
        }

        [PropertyMetadata(true, "Triggered SFX", "Triggered Behaviour", Description = "Audio FX to trigger")]
        [AudioAssetType(AudioAssetTypes.Event)]
        public TriggeredSFXAttribute TriggeredSFX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_TriggeredSFX;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_TriggeredSFX = value;
            }
        }
    }
}
