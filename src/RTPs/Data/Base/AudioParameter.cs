/*
 * Holds audio parameter data for an entity blueprint: references to parameter providers,
 * references to control sources, and a threat level. It also implements six provider-attributes
 * interfaces, and its plain auto-properties hold runtime links such as the controller and player
 * entities, the blueprint and the audio service.
 */
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Audio.Unity;
using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Simulation;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    public sealed class AudioParameterAttributes : EntityBlueprintElement, AudioRtpcPlayerProviderAttributes, AudioRtpcAbilityProviderAttributes, AudioRtpcEntityProviderAttributes,
        AudioRtpcWorldProviderAttributes, AudioSwitchPlayerProviderAttributes, AudioSwitchEntityProviderAttributes
    {
        /// <summary>
        /// Both reference arrays have no initializer and stay null until data assigns them.
        /// </summary>
        Reference<AudioParameterProviderBase>[] m_Parameters;
        Reference<AudioParameterControlSourceAttributes>[] m_ControlSources;
        /// <summary>
        /// Explicitly zero, which matches the int default.
        /// </summary>
        int m_ThreatLevel = 0;

        // What the parameter initializer gives the block of the entity it sets up.
        public string EntityId { get; set; }
        public Entity<Pres> Controller { get; set; }
        public EntityBlueprint Blueprint { get; set; }
        public Entity<Pres> Player { get; set; }
        public IAudioService AudioService { get; set; }

        /// <summary>
        /// This flag and ID carry no PropertyMetadata, unlike the three data properties below.
        /// </summary>
        public bool RequiresComponentAddition { get; set; }
        public Suid ID { get; set; }

        /// <summary>
        /// PropertyMetadata here passes only the flag, with no display name, group or description.
        /// </summary>
        [PropertyMetadata(true)]
        public Reference<AudioParameterProviderBase>[] Parameters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Parameters;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Parameters = value;
            }
        }

        [PropertyMetadata(true)]
        public Reference<AudioParameterControlSourceAttributes>[] ControlSources
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_ControlSources;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_ControlSources = value;
            }
        }

        [PropertyMetadata(true)]
        public int ThreatLevel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_ThreatLevel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_ThreatLevel = value;
            }
        }
    }
}
