/*
 * Asks the speech system to voice a line for a presentation entity, selected by a set of audio
 * tags and optionally reported through an audio event callback. SpeechViewProcessor handles it by
 * passing Tags as the event tags with no separate file tags. GetEvent fills an instance from the
 * base class's Get, and OnEventReleased clears Speaker and Callback.
 */
using Carbon.Audio;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using System.Runtime.CompilerServices;
using Carbon.Audio.Unity;
using Carbon.Audio.Unity.Data;
using Carbon.Audio.Unity.StimulusResponse;

namespace Carbon.Presentation.Unity
{
    public class SpeechRequestEvent : SynchronousEvent<SpeechRequestEvent>
    {
        public Entity<Pres> Speaker
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public AudioTagCollection Tags
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public IAudioEventCallback Callback
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// The callback defaults to null, so callers that omit it pass no callback on to the speech
        /// request.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SpeechRequestEvent GetEvent(Entity<Pres> speaker, AudioTagCollection tags,
                                                  IAudioEventCallback callback = null)
        {
            var instance = Get<SpeechRequestEvent>();
            instance.Speaker = speaker;
            instance.Tags = tags;
            instance.Callback = callback;

            return instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            Speaker = null;
            Callback = null;
        }
    }
}
