/*
 * Supplies an audio parameter value for an entity from nearby control sources, asking
 * AudioViewController to find them and reporting either the distance to the nearest one or how
 * many are in range.
 */
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    public class AudioParameterControlSourceReceiver : AudioRtpcProviderBase
    {
        /// <summary>
        /// Any value other than Nearest, including Count, makes ProvideValue return the number of
        /// sources in range.
        /// </summary>
        public enum ReceiverType
        {
            Nearest,
            Count
        }

        Audio.WwiseObjectIDWrapper m_Parameter;
        ReceiverType m_Type;

        [PropertyMetadata(true, "ParameterIn", "Audio", Description = "The parameter this receiver receives from Control Sources")]
        [Audio.AudioAssetType(AudioAssetTypes.Rtpc)]
        public Audio.WwiseObjectIDWrapper ParameterIn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Parameter;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Parameter = value;
            }
        }

        [PropertyMetadata(true, "Receiver Type", "Audio", Description = "How this receiver determines which controller(s) to receive from")]
        public ReceiverType Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_Type;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_Type = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override float ProvideValue(Carbon.Core.Entities.Entity<Pres> presEntity, AudioViewController audioViewController)
        {
            // Passes this receiver along with the entity; one call gives both the nearest-source
            // result and the out list of sources in range.
            var found = audioViewController.FindControlSources(presEntity, this, out var sourcesInRange);
            // The count is converted to float, so three sources in range yield 3.0 for the
            // parameter.
            return m_Type == ReceiverType.Nearest ? found.DistanceToNearest : sourcesInRange.Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetupComponent(Carbon.Core.Entities.Entity<Pres> entityPres)
        {
        }
    }
}
