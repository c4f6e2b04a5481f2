/*
 * Holds designer-set audio settings for a session: four entity blueprints (music, ambience, NIS,
 * ops), a list of global speech response references, an audio tag map and the interval for music
 * update stimuli. The session services in this folder read it through their
 * IUse<GlobalAudioAttributes> binding when a game starts: SessionAudioService takes the music and
 * ambience blueprints, SessionNISService the NIS blueprint and SessionSpeechService the ops
 * blueprint.
 */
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
        /// <summary>
        /// The four blueprint references carry RequiredReference, while SpeechResponses and
        /// AudioTagMap do not, so only these four are marked as needing a value.
        /// </summary>
        [PropertyMetadata(true, "Music Object Blueprint", "Audio", "Blueprint to create as the session's Music object")]
        [RequiredReference]
        public Reference<EntityBlueprint> MusicEntityBlueprint
        {
            get { return mMusicEntityBlueprint; }
            set { mMusicEntityBlueprint = value; }
        }
        private Reference<EntityBlueprint> mMusicEntityBlueprint;

        [PropertyMetadata(true, "Ambience Object Blueprint", "Audio", "Blueprint to create as the session's Ambience object")]
        [RequiredReference]
        public Reference<EntityBlueprint> AmbienceEntityBlueprint
        {
            get { return mAmbienceEntityBlueprint; }
            set { mAmbienceEntityBlueprint = value; }
        }
        private Reference<EntityBlueprint> mAmbienceEntityBlueprint;

        [PropertyMetadata(true, "NIS Object Blueprint", "Audio", "Blueprint to create as the session's NIS object")]
        [RequiredReference]
        public Reference<EntityBlueprint> NISEntityBlueprint
        {
            get { return mNISEntityBlueprint; }
            set { mNISEntityBlueprint = value; }
        }
        private Reference<EntityBlueprint> mNISEntityBlueprint;

        [PropertyMetadata(true, "Ops Object Blueprint", "Audio", "Blueprint to create as the session's Ops object")]
        [RequiredReference]
        public Reference<EntityBlueprint> OpsEntityBlueprint
        {
            get { return mOpsEntityBlueprint; }
            set { mOpsEntityBlueprint = value; }
        }
        private Reference<EntityBlueprint> mOpsEntityBlueprint;

        /// <summary>
        /// There is no initializer, so the collection stays null until something assigns it.
        /// </summary>
        [PropertyMetadata(true, "Speech Responses", "Audio", "Global Speech Responses")]
        public Collection<Reference<SpeechResponseAttributes>> SpeechResponses
        {
            get { return mSpeechResponses; }
            set { mSpeechResponses = value; }
        }
        Collection<Reference<SpeechResponseAttributes>> mSpeechResponses;

        [PropertyMetadata(true, "Audio Tag Map", "Audio", "Audio Tag to RTPCs")]
        public TagMapAttributes AudioTagMap
        {
            get { return mAudioTagMap; }
            set { mAudioTagMap = value; }
        }
        TagMapAttributes mAudioTagMap = null;

        /// <summary>
        /// Defaults to Real.One. Going by the seconds unit in the metadata, that is one update
        /// stimulus per second unless the value is overridden.
        /// </summary>
        [PropertyMetadata(true, "Music Stimulus Update Rate", "Audio", "Seconds between the music update stimuli")]
        public Carbon.Core.Numerics.Q64.Real MusicStimulusUpdateRate { get; set; } = Carbon.Core.Numerics.Q64.Real.One;
    }
}
