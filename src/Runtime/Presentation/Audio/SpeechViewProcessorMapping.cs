using System.Runtime.CompilerServices;
using Carbon.Audio;
using Carbon.Core.Entities;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    public partial class SpeechViewProcessor
    {
        /// <summary>
        /// The presentation entity that shows a simulation speaker, if it has a live one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryMapSpeakerToPresentation(Entity<Sim> speaker, out Entity<Pres> presentationSpeaker)
        {
            presentationSpeaker = mEntityMapper.MapSimToPresentation(speaker);
            return presentationSpeaker.IsAlive;
        }

        /// <summary>
        /// The presentation entity that shows the audio space a speech is heard in, if it has a live one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryMapAudioSpaceToPresentation(Entity<Sim> audioSpace, out Entity<Pres> presentationAudioSpace)
        {
            presentationAudioSpace = mEntityMapper.MapSimToPresentation(audioSpace);
            return presentationAudioSpace.IsAlive;
        }

        /// <summary>
        /// The Wwise tag of a tag's name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WwiseShortID StringToWwiseTag(string tag)
        {
            return WwiseShortID.Create(tag);
        }
    }
}
