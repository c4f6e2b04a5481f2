/*
 * Tracks the lifecycle of one audio event for one presentation entity by moving through Free,
 * Requested, Denied and Playing. BindToNewEntity must run before Play, and it registers the handle
 * as a callback with an AudioViewController; UnbindFromEntity removes that registration. Play
 * releases any current or pending event and then requests a new one; Stop only releases. The
 * controller's callbacks advance the state. The handle's own release path returns it to Free at
 * once and clears both IDs.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Core;
using Carbon.Core.Entities;

namespace Carbon.Presentation.Unity
{
    public class AudioEventHandle :
        IAudioEventCallback,
        IRequestedAudioEventCallback,
        IReleasableAudioEventCallback,
        IActiveAudioEventCallback
    {
        /// <summary>
        /// Denied is counted as in use by IsPlayingOrRequested, because that property tests only
        /// for Free.
        /// </summary>
        State mState;
        WwiseShortID mPlayingID;
        WwiseShortID mEventID;
        Entity<Pres> mEntity;

        /// <summary>
        /// True in Requested, Denied and Playing. Play or Stop from Denied therefore still calls
        /// ReleaseAudioEvent and then resets the handle to Free.
        /// </summary>
        public bool IsPlayingOrRequested
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mState != State.Free;
        }

        public bool IsPlaying
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mState == State.Playing;
        }

        public WwiseShortID PlayingID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mPlayingID;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => mPlayingID = value;
        }

        public WwiseShortID EventID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mEventID;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => mEventID = value;
        }

        public Entity<Pres> Entity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mEntity;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set => mEntity = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void BindToNewEntity(Entity<Pres> newEntity, AudioViewController audioViewController)
        {
            // Compiled only in DEBUG builds. It asserts that no entity is bound yet, so binding
            // twice without unbinding trips the check.
            CheckHasNoEntity();

            Entity = newEntity;
            // The controller holds a reference to this handle from here until UnbindFromEntity
            // removes it.
            audioViewController.AddCallback(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnbindFromEntity(AudioViewController audioViewController)
        {
            CheckHasValidEntity();

            // The callback is removed before Entity is cleared, so the controller stops reporting
            // to the handle while it is still bound.
            audioViewController.RemoveCallback(this);
            Entity = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Play(WwiseShortID eventID, AudioViewController audioViewController)
        {
            CheckHasValidEntity();

            // The old event is released while EventID still holds its ID. If EventID were assigned
            // first, ReleaseAudioEvent would receive the new ID instead.
            if (IsPlayingOrRequested)
            {
                ReleaseControllerReferenceIfPlayingOrRequested(audioViewController);
            }

            // EventID is set before the request, so a later Stop or Play can release this event by
            // its ID.
            EventID = eventID;

            audioViewController.RequestAudioEvent(eventID, this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop(AudioViewController audioViewController)
        {
            if (IsPlayingOrRequested)
            {
                ReleaseControllerReferenceIfPlayingOrRequested(audioViewController);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEventRequested(WwiseShortID eventID)
        {
            // A request is accepted only from Free. When Play finds the handle in use, its release
            // step has already reset the handle to Free.
            DebugAssert.State(mState == State.Free);

            mState = State.Requested;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEventDenied()
        {
            // EventID is left set here, so a later Stop or Play passes it to ReleaseAudioEvent.
            mState = State.Denied;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEventStarted(WwiseShortID eventID, WwiseShortID playingID)
        {
            // A start is valid only after a request. Starting from Denied would mean one manager
            // denied the request while another accepted it.
            DebugAssert.State(mState == State.Requested,
                $"{nameof(AudioEventHandle)}: We've Encountered an ambiguous response to eventID: {eventID} and playingID: {playingID}. There may be a race condition. I've been denied by the custom manager but accepted by the opportunistic manager.");

            mState    = State.Playing;
            PlayingID = playingID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEventEnded(WwiseShortID eventID, WwiseShortID playingID)
        {
            DebugAssert.State(mState == State.Playing);

            // When an event ends, the handle goes back to Free and both IDs become Invalid, ready
            // for the next Play.
            mState    = State.Free;
            PlayingID = WwiseShortID.Invalid;
            EventID   = WwiseShortID.Invalid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEventReleased()
        {
            // Unlike OnEventEnded, this method has no state assertion, so a release resets the
            // handle from any state.
            mState    = State.Free;
            PlayingID = WwiseShortID.Invalid;
            EventID   = WwiseShortID.Invalid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ReleaseControllerReferenceIfPlayingOrRequested(AudioViewController audioViewController)
        {
            // This call must come before the fields are cleared below, because it reads the
            // current EventID.
            audioViewController.ReleaseAudioEvent(EventID, this);

            mState    = State.Free;
            PlayingID = WwiseShortID.Invalid;
            EventID   = WwiseShortID.Invalid;
        }

        /// <summary>
        /// The Conditional attribute removes every call to this check in non-DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CheckHasValidEntity()
        {
            DebugAssert.State(!mEntity.IsNull());
        }

        [Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CheckHasNoEntity()
        {
            DebugAssert.State(mEntity.IsNull());
        }

        enum State
        {
            Free,       // The event handle is free and unclaimed, ready to initiate an event
            Requested,  // The event has been requested and is queued to the manager pending start
            Denied,     // The request was denied, no update will be given when the event is released.
            Playing,    // The event was accepted and is now playing
        }
    }
}
