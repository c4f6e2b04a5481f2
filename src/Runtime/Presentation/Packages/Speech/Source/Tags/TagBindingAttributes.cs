/*
 * Authored form of a single tag binding, which SpeechResponse.CreateBindingsFromAttributes turns
 * into a TagBinding.
 */
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core;
using Carbon.Audio.Unity.StimulusResponse;

namespace Carbon.Presentation.Speech
{
    [AttributeType]
    public sealed class TagBindingAttributes : ObjectBase
    {
        [PropertyMetadata(true, "Tag", "Audio", "The tag key this binding sets the tag of.")]
        [RestrictedAudioTagView(RestrictedAudioTagViewAttribute.RestrictionType.IsSubTagOf, null)]
        public Carbon.Audio.AudioTag Tag { get; set; }

        /// <summary>
        /// Defaults to the Event slot when not authored.
        /// </summary>
        [PropertyMetadata(true, "Slot", "Audio", "The context slot to look in to find objects to query for this tag.")]
        public ContextSlot Slot { get; set; } = ContextSlot.Event;

        /// <summary>
        /// When this reference is not valid, the built binding reads the tag from the context
        /// through a ContextTagProvider keyed by the WwiseID of Tag.
        /// </summary>
        [PropertyMetadata(true, "Tag Provider", "Audio", "An optional specialized provider for the tag. If none is provided the speech system will look in the event context and the speech and audio objects for a tag with the relevant key.")]
        public Reference<TagProviderAttributesBase> TagProvider { get; set; }
    }
}
