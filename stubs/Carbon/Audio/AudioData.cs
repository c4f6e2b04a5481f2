// Stand-in for the Carbon audio layer's data types (Carbon.Audio): Wwise object ids and the editor's asset attribute.
using System;

namespace Carbon.Audio
{
    public enum AudioAssetTypes
    {
        Event,
        Switch,
        State,
        Rtpc,
        EVENTS = Event,
        GameEvent = Event,
        RTPC = Rtpc
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class AudioAssetTypeAttribute : Attribute
    {
        public AudioAssetTypeAttribute(AudioAssetTypes type = AudioAssetTypes.Event)
        {
        }
    }

    [Serializable]
    public struct WwiseObjectIDWrapper : IEquatable<WwiseObjectIDWrapper>
    {
        public uint ID;

        public WwiseObjectIDWrapper(uint id)
        {
            ID = id;
        }

        public bool Equals(WwiseObjectIDWrapper other) { return ID == other.ID; }
        public override bool Equals(object other) { return other is WwiseObjectIDWrapper w && Equals(w); }
        public override int GetHashCode() { return (int)ID; }
    }
}
