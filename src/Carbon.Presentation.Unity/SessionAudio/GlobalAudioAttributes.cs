using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Presentation.Speech;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
	[AttributeType]
	public sealed class GlobalAudioAttributes : ObjectBase
	{
        [PropertyMetadata(true, "Music Object Blueprint", "Audio", "Blueprint to create as the session's Music object")]
        [RequiredReference]
        public Reference<EntityBlueprint> MusicEntityBlueprint
        {
            get { return BackingField_MusicEntityBlueprint; }
            set { BackingField_MusicEntityBlueprint = value; }
        }
        private Reference<EntityBlueprint> BackingField_MusicEntityBlueprint;

        [PropertyMetadata(true, "Ambience Object Blueprint", "Audio", "Blueprint to create as the session's Ambience object")]
        [RequiredReference]
        public Reference<EntityBlueprint> AmbienceEntityBlueprint
        {
            get { return BackingField_AmbienceEntityBlueprint; }
            set { BackingField_AmbienceEntityBlueprint = value; }
        }
        private Reference<EntityBlueprint> BackingField_AmbienceEntityBlueprint;

        [PropertyMetadata(true, "NIS Object Blueprint", "Audio", "Blueprint to create as the session's NIS object")]
        [RequiredReference]
        public Reference<EntityBlueprint> NISEntityBlueprint
        {
            get { return BackingField_NISEntityBlueprint; }
            set { BackingField_NISEntityBlueprint = value; }
        }
        private Reference<EntityBlueprint> BackingField_NISEntityBlueprint;

        [PropertyMetadata(true, "Ops Object Blueprint", "Audio", "Blueprint to create as the session's Ops object")]
        [RequiredReference]
        public Reference<EntityBlueprint> OpsEntityBlueprint
        {
            get { return BackingField_OpsEntityBlueprint; }
            set { BackingField_OpsEntityBlueprint = value; }
        }
        private Reference<EntityBlueprint> BackingField_OpsEntityBlueprint;

        [PropertyMetadata(true, "Speech Responses", "Audio", "Global Speech Responses")]
        public Collection<Reference<SpeechResponseAttributes>> SpeechResponses
        {
            get { return BackingField_SpeechResponses; }
            set { BackingField_SpeechResponses = value; }
        }
        Collection<Reference<SpeechResponseAttributes>> BackingField_SpeechResponses;

        [PropertyMetadata(true, "Audio Tag Map", "Audio", "Audio Tag to RTPCs")]
        public TagMapAttributes AudioTagMap
        {
            get { return BackingField_AudioTagMap; }
            set { BackingField_AudioTagMap = value; }
        }
        TagMapAttributes BackingField_AudioTagMap = null;

        [PropertyMetadata(true, "Music Stimulus Update Rate", "Audio", "Seconds between the music update stimuli")]
        public Carbon.Core.Numerics.Q64.Real MusicStimulusUpdateRate { get; set; } = Carbon.Core.Numerics.Q64.Real.One;
    }
}
