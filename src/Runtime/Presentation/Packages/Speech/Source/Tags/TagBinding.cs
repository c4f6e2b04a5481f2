using Carbon.Audio;
using Carbon.Audio.Unity.StimulusResponse;

namespace Carbon.Presentation.Speech
{
    //
    // A story author may declare that some speech response depends on
    // a given tag. If they intend this to be changeable per event, they
    // should add a context entry for the tag (Stimulus, Channel, Event).
    //
    // A story author may also declare a dependency on a tag that may be accessible
    // by performing a query for it (e.g. the Health of the object that sent an event).
    //
    // Finally, a story author may declare that this tag should be unique. For now,
    // this is just designated as "unique" or "shared". 
    // 

    public struct TagBinding
    {
        /// <summary>
        /// This is the Wwise ID of the tag key, which also keys the default ContextTagProvider.
        /// </summary>
        public WwiseShortID Key { get; private set; }
        public ContextSlot Slot { get; private set; }
        public ITagProvider Provider { get; private set; }

        /// <summary>
        /// Members are set only here, and the setters are private, so a binding does not change
        /// after creation.
        /// </summary>
        public TagBinding(WwiseShortID key, ContextSlot slot, ITagProvider provider)
        {
            this.Key = key;
            this.Slot = slot;
            this.Provider = provider;
        }
    }
}
