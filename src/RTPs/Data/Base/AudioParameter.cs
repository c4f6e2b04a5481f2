using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    public sealed class AudioParameterAttributes : ObjectBase
    {
        Reference<AudioParameterProviderBase>[] m_Parameters;
        Reference<AudioParameterControlSourceAttributes>[] m_ControlSources;
        int m_ThreatLevel = 0;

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
