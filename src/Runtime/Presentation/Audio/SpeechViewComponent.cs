/*
 * Pooled component that gives a presentation entity its speech attributes and a SpeechObject
 * living on its own GameObject. Reserve takes a pooled instance, stores the attributes and creates
 * a new GameObject for the SpeechObject on every call. OnPoolObjectReleased stops any speech,
 * destroys that GameObject and clears both references. GetSpeechTag prefers a tag set on the
 * SpeechObject over the caller's key.
 */
using System;
using System.Runtime.CompilerServices;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Audio.Unity.Data;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed class SpeechViewComponent : PooledComponentBase<Pres, SpeechViewComponent>
    {
        public SpeechViewAttributes ViewAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public SpeechObject SpeechObject
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get; [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SpeechViewComponent Reserve(SpeechViewAttributes attributes)
        {
            var instance = Reserve();
            instance.ViewAttributes = attributes;
            instance.SpeechObject = new GameObject(nameof(SpeechObject)).AddComponent<SpeechObject>();

            return instance;
        }

        /// <summary>
        /// The speaker's speech tag: the one the simulation set on its speech object; none set, the key's own tag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AudioTag GetSpeechTag(WwiseShortID tagKey)
        {
            return new AudioTag(SpeechObject.SpeechTag != WwiseShortID.Null ? SpeechObject.SpeechTag : tagKey);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPoolObjectReleased()
        {
            // Unity's bool conversion is false for a null or already destroyed object, so release
            // skips stopping and destroying a SpeechObject that is already gone.
            if (SpeechObject)
            {
                SpeechObject.StopSpeech();
                UnityEngine.Object.Destroy(SpeechObject.gameObject);
            }
            ViewAttributes = null;
            SpeechObject = null;
        }
    }
}
