/*
 * Pools callback objects that tie one audio parameter control source to its service, and pass the
 * audio engine's notifications about that source's event on to the service. Reserve takes an
 * object from a static stack pool, sets its service and source, and records it in a static
 * reserved list. ReleaseCallbacks later walks that list, has the audio service release each
 * source's event callback by playing ID and audio object, returns each object to the pool and
 * empties the list. InitializePool must run before either method, since both use the static fields
 * it creates, and ShutdownPool drops those fields.
 */
using UnityEngine;
using Carbon.Core.Collections;
using System.Runtime.CompilerServices;
using Carbon.Core.Pooling;
using Carbon.Audio;
using Carbon.Audio.Unity;

namespace Carbon.Presentation.Unity
{
    public class AudioParameterControlSourceCallback : IAudioEventCallback, IRequestedAudioEventCallback, IReleasableAudioEventCallback, IActiveAudioEventCallback
    {
        /// <summary>
        /// Every callback handed out by Reserve since the last ReleaseCallbacks; callbacks go back
        /// to the pool only in that batch, not one at a time.
        /// </summary>
        static Collection<AudioParameterControlSourceCallback> sReservedCallbacks;
        /// <summary>
        /// Built with a factory for empty callbacks; capacity and growth amount go to StackPool as
        /// passed, 256 and 64 by default.
        /// </summary>
        static StackPool<AudioParameterControlSourceCallback> sPool;
        private const int kDefaultPoolSize = 256;
        private const int kDefaultPoolGrowthAmount = 64;

        /// <summary>
        /// Written only by Reserve, which overwrites both fields each time a pooled object is
        /// reused.
        /// </summary>
        AudioParameterControlSourceService mControlSourceService;
        AudioParameterControlSource mControlSource;

        #region Pool
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializePool(int poolCapacity = kDefaultPoolSize, int poolGrowthAmount = kDefaultPoolGrowthAmount)
        {
            sReservedCallbacks = new Collection<AudioParameterControlSourceCallback>();
            sPool = new StackPool<AudioParameterControlSourceCallback>(() => new AudioParameterControlSourceCallback(), poolCapacity, poolGrowthAmount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShutdownPool()
        {
            sReservedCallbacks = null;
            sPool = null;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AudioParameterControlSourceCallback Reserve(AudioParameterControlSourceService controlSourceService, AudioParameterControlSource controlSource)
        {
            AudioParameterControlSourceCallback callback = sPool.GetObject();
            callback.mControlSourceService = controlSourceService;
            callback.mControlSource = controlSource;
            // Recorded so that ReleaseCallbacks can later release the source's event callback and
            // return this object to the pool.
            sReservedCallbacks.Add(callback);
            return callback;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReleaseCallbacks(IAudioService audioService)
        {
            for (int i = 0; i < sReservedCallbacks.Count; ++i)
            {
                AudioParameterControlSourceCallback callback = sReservedCallbacks[i];

                // A callback whose source is null is still returned to the pool; only the release
                // on the audio service is skipped.
                if (callback.mControlSource != null)
                {
                    audioService.ReleaseAudioEventCallback(callback.mControlSource.PlayingID, callback.mControlSource.AudioObject);
                }

                sPool.ReturnObject(callback);
            }

            // Cleared once after the loop, so indices stay valid while it runs and a second call
            // finds nothing to release.
            sReservedCallbacks.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEventRequested(WwiseShortID eventID)
        {
            // Expects the source to be in RequestInProgress and to carry this event ID; Unity's
            // Debug.Assert logs rather than throws, so the service is told either way.
            Debug.Assert(mControlSource.State == AudioParameterControlSource.States.RequestInProgress, $"{nameof(OnEventRequested)} called while control source request was not in progress as expected...");
            Debug.Assert(mControlSource.EventID == eventID, $"Control source event ID {mControlSource.EventID} does not match requested event ID {eventID} for {mControlSource.AudioObject?.AudioGameObject.name}!");

            mControlSourceService.OnControlSourceEventRequested(mControlSource);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEventDenied()
        {
            Debug.Assert(mControlSource.State == AudioParameterControlSource.States.RequestInProgress, $"{nameof(OnEventDenied)} called while control source request was not in progress as expected...");

            mControlSourceService.OnControlSourceRequestDenied(mControlSource);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEventStarted(WwiseShortID eventID, WwiseShortID playingID)
        {
            Debug.Assert(mControlSource.State == AudioParameterControlSource.States.Playing, $"OnEventStarted called while control source was not in expected playing state...");
            Debug.Assert(mControlSource.EventID == eventID, $"Control source event ID {mControlSource.EventID} does not match AudioEvent ID {eventID} for {mControlSource.AudioObject?.AudioGameObject.name}!");
            Debug.Assert(playingID != WwiseShortID.Null, $"Control source event has null playing id, but callback was initialized due to valid ID!");
            Debug.Assert(mControlSource.AudioObject != null, $"Callback: {nameof(OnEventStarted)} was called for a null audio event? Event ID was {eventID} and playing ID {playingID}");
            mControlSource.State = AudioParameterControlSource.States.Playing;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEventEnded(WwiseShortID eventID, WwiseShortID playingID)
        {
            mControlSourceService.OnControlSourceEnded(mControlSource);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEventReleased()
        {
            // Expects PlayedAndReleased before the source is handed back to the service through
            // ReturnControlSource.
            Debug.Assert(mControlSource.State == AudioParameterControlSource.States.PlayedAndReleased, $"OnEventReleased was called but state was not PlayedAndReleased...");
            mControlSourceService.ReturnControlSource(mControlSource);
        }
    }
}
