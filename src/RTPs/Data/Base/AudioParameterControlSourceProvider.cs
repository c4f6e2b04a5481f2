/*
 * Describes a control source for an audio parameter: which parameter it drives, how long it stays
 * active, and the distance band over which it acts. AudioParameterAttributes refers to these
 * through its ControlSources array.
 */
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    public class AudioParameterControlSourceAttributes : ObjectBase
    {
        Audio.WwiseObjectIDWrapper m_ParameterOut;
        /// <summary>
        /// Defaults to five; per the property description, -1.0 instead ties the source to its
        /// parent's lifespan, and the setter accepts any value.
        /// </summary>
        float m_Duration = 5.0f;
        /// <summary>
        /// Defaults to zero, so with no edits the band runs from 0 to 30.
        /// </summary>
        float m_MinDistance;
        /// <summary>
        /// The two bounds are stored independently; no setter compares them.
        /// </summary>
        float m_MaxDistance = 30f;

        [PropertyMetadata(true, "Controlled Parameter", "Audio", Description = "The parameter this control source controls")]
        [Audio.AudioAssetType(AudioAssetTypes.Rtpc)]
        public Audio.WwiseObjectIDWrapper Parameter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_ParameterOut;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_ParameterOut = value;
            }
        }

        [PropertyMetadata(true, "Duration", "Audio", Description = "The length of time the control source is active for. -1.0f follows lifespan of parent.")]
        public float Duration
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Duration;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Duration = value;
            }
        }

        [PropertyMetadata(true, "Min Distance", "Audio", Description = "The minimum range of the control source")]
        public float MinDistance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_MinDistance;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_MinDistance = value;
            }
        }

        [PropertyMetadata(true, "Max Distance", "Audio", Description = "The maximum range of the control source")]
        public float MaxDistance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_MaxDistance;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_MaxDistance = value;
            }
        }
    }
}
