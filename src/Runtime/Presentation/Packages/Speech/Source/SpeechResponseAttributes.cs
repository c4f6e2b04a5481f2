/*
 * Authored data from which SpeechResponse.CreateFromAttributes builds a response: the speaker
 * provider, event tags, the stimulus it answers, an optional follow-up stimulus, unique and shared
 * tag bindings, and conditions.
 */
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core;
using Carbon.Core.Collections;

namespace Carbon.Presentation.Speech
{
    [AttributeType]
    public sealed class SpeechResponseAttributes : ObjectBase
    {
        /// <summary>
        /// Shared by the tag views of RespondsToStimulus and OnFinishedStimulus, which restrict the
        /// choices by their relation to this tag.
        /// </summary>
        private const string kStimulusKey = "stimulus";

        [RequiredReference]
        [PropertyMetadata(true, "Speaker", "Audio", "The entity the reponse will play on")]
        public Reference<PresEntityProviderAttributesBase> FindSpeaker { get; set; }

        /// <summary>
        /// Must be set. CreateFromAttributes asserts it is not null, and RespondTo posts only its
        /// first tag.
        /// </summary>
        [PropertyMetadata(true, "Event Tags", "Audio", "The event to trigger when responding")]
        public AudioTagCollection EventTags { get; set; }

        [PropertyMetadata(true, "Responds To Stimulus", "Audio", "The stimulus that the response responds to")]
        [RestrictedAudioTagView(RestrictedAudioTagViewAttribute.RestrictionType.IsNotSubTagOf, kStimulusKey)]
        public AudioTag RespondsToStimulus { get; set; }

        /// <summary>
        /// When left null, the built response keeps a default OnFinishedStimulusID.
        /// </summary>
        [PropertyMetadata(true, "On Finished Stimulus", "Audio", "When the stimulus has finished responding, optionally fire a new stimulus")]
        [RestrictedAudioTagView(RestrictedAudioTagViewAttribute.RestrictionType.IsNotSubTagOf, kStimulusKey)]
        public AudioTag OnFinishedStimulus { get; set; }

        [PropertyMetadata(true, "Unique Tags", "Audio", "Tags found on on the response participants that are unique to this response")]
        public TagBindingCollectionAttributes UniqueBindings { get; set; }

        /// <summary>
        /// The Bindings of each reference are appended after UniqueBindings, in list order.
        /// </summary>
        [PropertyMetadata(true, "Shared Tags", "Audio", "Tags found on the response participants that are shared with other responses")]
        public Collection<Reference<TagBindingCollectionAttributes>> SharedBindings { get; set; }

        [RequiredReference]
        [PropertyMetadata(true, "Conditions", "Audio", "The response will only activate if the conditions are met")]
        public Collection<Reference<Carbon.Audio.Unity.StimulusResponse.ConditionAttributesBase>> Conditions { get; set; }
    }
}
