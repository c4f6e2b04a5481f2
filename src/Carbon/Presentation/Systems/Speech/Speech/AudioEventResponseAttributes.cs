/*
 * Holds the editor-authored data for one audio event response: a required speaker provider
 * reference, the stimulus tag it answers, the game event to post and a list of condition
 * references. AudioEventResponse.CreateFromAttributes turns this data into a runtime response.
 */
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core;
using Carbon.Core.Collections;

namespace Carbon.Presentation.Speech
{
    [AttributeType]
    public sealed class AudioEventResponseAttributes : ObjectBase
    {
        /// <summary>
        /// Passed to the tag view with a Prefix restriction, so the stimulus picker uses this key
        /// as a prefix.
        /// </summary>
        private const string kStimulusKey = @"stimulus";

        [RequiredReference]
        [PropertyMetadata(true, "Speaker", "Audio", "The entity the reponse will play on")]
        public Reference<PresEntityProviderAttributesBase> FindSpeaker { get; set; }

        [PropertyMetadata(true, "Responds To Stimulus", "Audio", "The stimulus that the response responds to")]
        [RestrictedAudioTagView(RestrictedAudioTagViewAttribute.RestrictionType.Prefix, kStimulusKey)]
        public AudioTag RespondsToStimulus { get; set; }

        [PropertyMetadata(true, "Audio Event", "Audio", "The audio event to send when this response is run")]
        [AudioAssetType(Audio.AudioAssetTypes.GameEvent)]
        public WwiseObjectIDWrapper AudioEvent { get; set; }

        [RequiredReference]
        [PropertyMetadata(true, "Conditions", "Audio", "The response will only activate if the conditions are met")]
        public Collection<Reference<ConditionAttributesBase>> Conditions { get; set; }

        public AudioEventResponseAttributes()
        {
            // Both references start as empty containers rather than null, and CreateFromAttributes
            // reads both.
            FindSpeaker = new Reference<PresEntityProviderAttributesBase>();
            Conditions = new Collection<Reference<ConditionAttributesBase>>();
        }
    }
}
