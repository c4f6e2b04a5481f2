using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Services;
using Carbon.Presentation;
using Carbon.Simulation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Presentation-side front for the audio service: posting, stopping and releasing SFX, counting
    /// events by category, control source lookups, and faction and speech queries. Each service
    /// field is null before its Bind and after its Unbind.
    /// </summary>
    public class AudioViewController : ISetUp, IUse<IAudioService>, IUse<StimulusResponseService>, IUse<AudioParameterControlSourceService>, IUse<IEventSystem>, IUse<SessionAudioService>,
        IUse<ICommandScheduler>, IUse<EntityMap<Sim, Pres>>
    {
        /// <summary>
        /// Max number of control sources we expect to find at any given time in a scene. If we have more, the only effect is that we hit the scratchpad copy performance penalty.
        /// This is NOT a hard cap, it just plans ahead.
        /// </summary>
        private const int kControlSourceScratchpadCapacity = 128;
        /// <summary>
        /// Max number of callbacks we expect to have to iterate over at any given time. This plans ahead so we don't hit the scratchpad performance penalty.
        /// </summary>
        private const int kExpectedMaxCallbacks = 8;
        /// <summary>
        /// Max number of control sources we expect to be on entities at any given time.
        /// </summary>
        private const int kExpectedMaxControlSources = 8;
        /// <summary>
        /// How far (in metres) a speaker's speech is heard.
        /// </summary>
        private const float kSpeechAudibleDistance = 30f;

        private AudioTagCollection mControlSourceQuery = new AudioTagCollection
        {
            AudioConstants.WwiseFields.PortTag,
        };
        /// <summary>
        /// Scratchpad used for running queries about control sources on entities. Cleared whenever a query is started.
        /// </summary>
        private readonly Collection<AudioParameterControlSource> mControlSourceScratchpad = new Collection<AudioParameterControlSource>(kControlSourceScratchpadCapacity);
        private readonly Collection<IAudioEventCallback> mCallbackScratchpad = new Collection<IAudioEventCallback>(kExpectedMaxCallbacks);

        /// <summary>
        /// These three delegates are built once in SetUp so that ExecuteAudioEventAction allocates
        /// no lambda per call. They are null until SetUp runs.
        /// </summary>
        private Action<WwiseShortID, IAudioObject> mStopPlayingIdAction;
        private Action<WwiseShortID, IAudioObject> mStopEventAction;
        private Action<AudioEventHandle, IAudioObject> mReleaseHandleAction;
        
        #region Dependencies
        /// <summary>
        /// Debug name passed to the audio service for every positional one-shot.
        /// </summary>
        private const string kOneShotEventDebugName = "OneShotEvent";

        AudioParameterControlSourceService mControlSourceService;
        IEventSystem mEventSystem;
        IAudioService mAudioService;
        StimulusResponseService mStimulusResponseService;
        SessionAudioService mMusicService;
        EntityMap<Sim, Pres> mEntityMap;
        ICommandScheduler mCommandScheduler;
        #endregion

        #region Audio Auxiliaries

        #region Audio Filters

        #region SFX

        /// <summary>
        /// Checks if an entity and event are valid to be posted
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="eventID"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanTrySFXEventOnEntity(Entity<Pres> entity, WwiseShortID eventID)
        {
            // Checks run in order: null entity, null event, missing audio object. Each failure
            // logs a warning and returns false.
            if (entity == Entity<Pres>.Null)
            {
                Debug.LogWarning($"PostEventID called on null entity!");
                return false;
            }

            if (eventID == WwiseShortID.Null)
            {
                Debug.LogWarning($"PostEventID called with null event ID!");
                return false;
            }

            IAudioObject audioObject = entity.AudioObject();
            if (audioObject == null)
            {
                Debug.LogWarning($"PostEventID called on {entity.ViewData.Name} with an event ID {eventID}, but there's no audio object!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if an entity can play one-off SFX without bogging down the mixer
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanEntityPlaySFX(Entity<Pres> entity)
        {
            // The entity's ViewData must be an AudioViewData; otherwise the cast yields null and
            // the next line throws. Zero attenuation means no one-off SFX.
            AudioViewData viewData = entity.ViewData as AudioViewData;
            if (viewData.CurrentAudioParameterAttenuation == 0)
            {
                return false;
            }

            return entity.AudioObject() != null;
        }
        #endregion

        #endregion

        #region SFX Event Requests
        /// <summary>
        /// Tries to play SFX event on an entity. Does all active effect handling automatically
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="eventID"></param>
        /// <param name="handle"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryRequestSFX(Entity<Pres> entity, WwiseShortID eventID, AudioEventHandle handle = null)
        {
            // The handle may be null, since it defaults to null here.
            if (CanTrySFXEventOnEntity(entity, eventID) == false)
            {
                return;
            }

            PostSFXEvent(entity, eventID, handle);
        }

        /// <summary>
        /// Tries to play an SFX event as NIS (NIS bus). Currently has to be released by sender, but might be automatic. NOT ENTITY BOUND
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="handle"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryRequestNISSFX(WwiseShortID eventID, AudioEventHandle handle)
        {
            // NIS events are posted on the music entity, so StopAllNISSFX can stop them all by
            // stopping everything on that entity.
            Entity<Pres> music = mMusicService.MusicEntity;
            PostSFXEvent(music, eventID, handle);
        }

        /// <summary>
        /// Tries to play an SFX event as a one shot at a specific position. Not entity bound. If handle is valid, it will post, regardless of if position would be off screen.
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="position"></param>
        /// <param name="handle"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryRequestOneShotSFX(WwiseShortID eventID, Vector3 position, AudioEventHandle handle, bool playIn2D = false)
        {
            // An invalid handle rejects the request before any event is posted.
            if (IAudioServiceUtility.IsValidHandle(handle) == false)
            {
                Debug.LogWarning($"{nameof(TryRequestOneShotSFX)} called for {eventID} but has invalid incoming handle!");
                return;
            }

            // In 2D, a speech request with no speaker and an empty tag set is posted first. The
            // position is then zeroed so the one-shot plays at the origin.
            if (playIn2D)
            {
                // playing dialogue
                var speechFileIDRequestArgs = SpeechFileIDRequestEvent.GetEvent(Entity<Pres>.Null, new AudioTagCollection(), eventID);
                mEventSystem.PostEvent(speechFileIDRequestArgs);
                position = Vector3.zero;
            }

            AudioTransformData oneShotTransform = new AudioTransformData(position);
            mAudioService.PostEvent(eventID, oneShotTransform, handle, kOneShotEventDebugName);
        }

        #region Trying and Surrogate SFX Bound Stimulus
        /// <summary>
        /// Tries to post the id on an entity if allowed, else posts a one shot at the passed position
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="position"></param>
        /// <param name="id"></param>
        /// <param name="handle"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryRequestSFXAsBoundOrOneShot(Entity<Pres> entity, Vector3 position, WwiseShortID id, AudioEventHandle handle)
        {
            // When the entity cannot take the event, a warning is logged and the event falls back
            // to a one-shot at the position. That one-shot is still dropped if the handle is
            // invalid.
            if (CanTrySFXEventOnEntity(entity, id) == false)
            {
                TryRequestOneShotSFX(id, position, handle);
                return;
            }
            else
            {
                // TryRequestSFX runs the same entity checks again before posting.
                TryRequestSFX(entity, id, handle);
            }
        }
        #endregion
        #endregion

        #region Releasing Audio

        /// <summary>
        /// Stops a playing audio event
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="eventID"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryStopSFX(Entity<Pres> entity, WwiseShortID eventID)
        {
            // Stops the event on every audio object found under the entity's presenter, as well as
            // on the entity's own audio object.
            ExecuteAudioEventAction(entity, eventID, mStopEventAction);
        }

        /// <summary>
        /// Stops all playing audio on the given entity
        /// </summary>
        /// <param name="entity"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryStopAllSFX(Entity<Pres> entity)
        {
            mAudioService.StopAll(entity.AudioObject());
        }

        /// <summary>
        /// Stops all NIS audio
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopAllNISSFX()
        {
            mAudioService.StopAll(mMusicService.MusicEntity.AudioObject());
        }

        /// <summary>
        /// Stops an audio event that is playing with the given playing ID
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="playingID"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryStopPlayingID(Entity<Pres> entity, WwiseShortID playingID)
        {
            ExecuteAudioEventAction(entity, playingID, mStopPlayingIdAction);
        }

        /// <summary>
        /// Releases a valid handle which will remove its callback, if any exists
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="handle"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryReleaseAudioHandle(Entity<Pres> entity, AudioEventHandle handle)
        {
            // An invalid handle releases nothing on any object.
            if (!IAudioServiceUtility.IsValidHandle(handle))
            {
                return;
            }

            ExecuteAudioEventAction(entity, handle, mReleaseHandleAction);
        }
        #endregion

        #region TriggeredSFXAttribute
        /// <summary>
        /// Plays SFX for a Triggered SFX
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="triggeredSFX"></param>
        /// <param name="handle"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryPlayTriggeredSFX(Entity<Pres> entity, TriggeredSFXAttribute triggeredSFX, AudioEventHandle handle)
        {
            // A persisting SFX is only posted bound to the entity. Otherwise it falls back to a
            // one-shot at the entity's position. This path requires the entity's ViewData to
            // implement IBindableView.
            if (triggeredSFX.ShouldPersistAfterKill)
            {
                TryRequestSFX(entity, triggeredSFX.Begin, handle);
            }
            else
            {
                TryRequestSFXAsBoundOrOneShot(entity, (entity.ViewData as IBindableView).Position, triggeredSFX.Begin, handle);
            }
        }

        /// <summary>
        /// Stops SFX for a triggered SFX
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="triggeredSFX"></param>
        /// <param name="handle"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TryStopTriggeredSFX(Entity<Pres> entity, TriggeredSFXAttribute triggeredSFX, AudioEventHandle handle)
        {
            // For a persisting SFX, only the handle is released and the End event is not stopped.
            // Otherwise the End event is stopped on every audio object before the handle is
            // released.
            if (triggeredSFX.ShouldPersistAfterKill)
            {
                TryReleaseAudioHandle(entity, handle);
            }
            else
            {
                TryStopSFX(entity, triggeredSFX.End);
                TryReleaseAudioHandle(entity, handle);
            }
        }
        #endregion

        #endregion

        #region Stimulus

        /// <summary>
        /// Posts an unbound stimulus
        /// </summary>
        /// <param name="stimulus"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostStimulus(StimulusRequest stimulus)
        {
            if (stimulus == null)
            {
                Debug.LogWarning($"PostStimulus was called with null stimulus!");
                return;
            }

            mStimulusResponseService.PostUnboundStimulus(stimulus);
        }
        #endregion

        #region Music and Dialog

        /// <summary>
        /// Gets the player's current music entity
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Entity<Pres> GetLocalCommander()
        {
            // Returns the same entity that NIS SFX are posted on.
            return mMusicService.MusicEntity;
        }
        #endregion

        #region Debugger Naves
        /// <summary>
        /// Counts the number of events for a given category tag that pass predicate. Iterates over all events playing under that tag.
        /// </summary>
        /// <param name="categoryID"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CountActiveCategoryTag(WwiseShortID categoryID, Func<IAudioObject, bool> predicate = null)
        {
            // The getter is built on every call and looks up one category at a time.
            IAudioService.AudioEventCategoryInfoGetter infoGetter = mAudioService.CreateInfoGetter().BuildGetter();
            infoGetter(categoryID, out AudioEventCategoryInfo categoryInfo);

            return CountEventsInCategorySatisfyingPredicate(categoryInfo, predicate);
        }

        /// <summary>
        /// Counts the number of objects in a collection of tags satisfying a generic predicate function
        /// </summary>
        /// <param name="tags"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CountActiveCategoryTags(AudioTagCollection tags, Func<IAudioObject, bool> predicate = null)
        {
            IAudioService.AudioEventCategoryInfoGetter infoGetter = mAudioService.CreateInfoGetter().BuildGetter();

            int total = 0;

            // Each tag is counted separately, so a tag listed twice adds its events twice.
            foreach (WwiseShortID categoryID in tags)
            {
                infoGetter(categoryID, out AudioEventCategoryInfo categoryInfo);

                total += CountEventsInCategorySatisfyingPredicate(categoryInfo, predicate);
            }

            return total;
        }

        #endregion
        #region Private
        /// <summary>
        /// Plays SFX event on entity
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="eventID"></param>
        /// <param name="handle"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PostSFXEvent(Entity<Pres> entity, WwiseShortID eventID, AudioEventHandle handle)
        {
            mAudioService.PostEntityEvent(eventID, entity, handle);
        }

        /// <summary>
        /// Runs an action on every audio object of the entity and its children
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="argument"></param>
        /// <param name="action"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteAudioEventAction<Argument>(Entity<Pres> entity, Argument argument, Action<Argument, IAudioObject> action)
        {
            // The entity must have a presenter. GetComponentsInChildren includes the root's own
            // transform and, by default, skips inactive children.
            GameObject gameObject = entity.Presenter().gameObject;
            Transform[] objects = gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform child in objects)
            {
                IAudioObject audioObject = child.GetComponent<IAudioObject>();

                if (audioObject == null)
                {
                    continue;
                }

                action(argument, audioObject);
            }

            if (entity.AudioObject() is IAudioObject audioObjectOnEntity)
            {
                action(argument, audioObjectOnEntity);
            }
        }

        /// <summary>
        /// Counts the number of events in a category satisfying a given predicate
        /// </summary>
        /// <param name="categoryInfo"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int CountEventsInCategorySatisfyingPredicate(AudioEventCategoryInfo categoryInfo, Func<IAudioObject, bool> predicate)
        {
            int total = 0;

            // Only the first NumberOfRegisteredEvents slots are read. Null slots never count, and
            // a null predicate counts every non-null object.
            for (int i = 0; i < categoryInfo.NumberOfRegisteredEvents; ++i)
            {
                IAudioObject audioObject = categoryInfo.AudioObjects[i];

                if (audioObject != null && (predicate == null || predicate(audioObject) == true))
                {
                    ++total;
                }
            }

            return total;
        }
        #endregion

        #region Audio Views and Event Handles

        /// <summary>
        /// The RTPCs the audio views set from their entities' state.
        /// </summary>
        public AudioRtpcDefinition ReactionLevel { get; } = new AudioRtpcDefinition("reaction_level");
        /// <summary>
        /// Each RTPC is identified by the name string passed here.
        /// </summary>
        public AudioRtpcDefinition BulletImpact { get; } = new AudioRtpcDefinition("bullet_impact");
        public AudioRtpcDefinition BulletPenetration { get; } = new AudioRtpcDefinition("bullet_penetration");
        public AudioRtpcDefinition Distance { get; } = new AudioRtpcDefinition("distance");
        public AudioRtpcDefinition Weight { get; } = new AudioRtpcDefinition("weight");
        public AudioRtpcDefinition Size { get; } = new AudioRtpcDefinition("size");

        /// <summary>
        /// The sound bank of the music object.
        /// </summary>
        public WwiseShortID MusicSoundBankKey { get; } = WwiseShortID.HashString("Music");

        /// <summary>
        /// Null until IAudioService is bound.
        /// </summary>
        public IAudioService AudioService
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mAudioService;
        }

        /// <summary>
        /// Finds the control sources of the receiver's parameter around the entity: the nearest, and those in range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AudioParameterControlSourceService.FindControlSourcesResult FindControlSources(Entity<Pres> entity, Data.AudioParameterControlSourceReceiver receiver, out Collection<AudioParameterControlSource> sourcesInRange)
        {
            // Every call returns the same scratchpad, and it is cleared here. Callers must finish
            // with sourcesInRange before the next call.
            mControlSourceScratchpad.Clear();
            sourcesInRange = mControlSourceScratchpad;
            return mControlSourceService.FindControlSourcesWithinRangeOfReceiver(entity, receiver, mControlSourceScratchpad);
        }

        /// <summary>
        /// Handles added through AddCallback. UnsubscribeFromEvents drops all handles belonging to
        /// one entity.
        /// </summary>
        private readonly Collection<AudioEventHandle> mCallbacks = new Collection<AudioEventHandle>(kExpectedMaxCallbacks);
        /// <summary>
        /// Playing IDs whose stop was requested before they were found on their audio object.
        /// DropQueuedEvents stops these.
        /// </summary>
        private readonly Collection<KeyValuePair<WwiseShortID, IAudioObject>> mQueuedStops = new Collection<KeyValuePair<WwiseShortID, IAudioObject>>(kExpectedMaxCallbacks);

        public struct FactionQuery
        {
            public bool Success;
            public WwiseShortID SoundBank;
        }

        /// <summary>
        /// Every entity's audio is tagged by its faction: the sound bank of the faction's name (no faction: the entity's).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FactionQuery GetIsInTagFaction(Entity<Pres> entity, Entity<Pres> faction)
        {
            // Always succeeds. The bank is the hash of the faction's name, or of the entity's name
            // when the faction is null.
            return new FactionQuery { Success = true, SoundBank = WwiseShortID.HashString(faction.IsNull ? entity.Name : faction.Name) };
        }

        /// <summary>
        /// A victim faction (marked by its VictimComponent) is one whose members' audio is not their own.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FactionQuery GetIsInVictimFaction(Entity<Pres> entity, Entity<Pres> faction)
        {
            // SoundBank is left at its default; only Success carries the answer.
            return new FactionQuery { Success = faction.HasComponent<VictimComponent>() };
        }

        public struct SpeechQuery
        {
            public bool Success;
            public float VictimScore;
        }

        /// <summary>
        /// A speaker's speech is audible to a listener within kSpeechAudibleDistance of it, if the speaker has a voice (an
        /// audio view); the closer, the more the listener is its victim: the score runs from 1 at the speaker to 0 at the
        /// edge.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SpeechQuery GetIsSpeechAudible(Entity<Pres> listener, Entity<Pres> speaker, out SpeechQuery victimResult)
        {
            // Example: at 12 m the score is 1 - 12/30 = 0.6, and at 0 m it is 1. Beyond 30 m the
            // score goes negative, but Success is false. The same value is both returned and
            // written to the out parameter.
            var distance = Vector3.Distance(listener.GetPosition(), speaker.GetPosition());
            victimResult = new SpeechQuery
            {
                Success = speaker.HasComponent<AudioViewComponent>() && distance <= kSpeechAudibleDistance,
                VictimScore = 1f - distance / kSpeechAudibleDistance
            };
            return victimResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddCallback(AudioEventHandle handle)
        {
            mCallbacks.Add(handle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveCallback(AudioEventHandle handle)
        {
            mCallbacks.Remove(handle);
        }

        /// <summary>
        /// Plays the event on the handle's entity, the handle hearing of it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RequestAudioEvent(WwiseShortID eventID, AudioEventHandle handle)
        {
            // The handle must be non-null, since its Entity is read before any check.
            TryRequestSFX(handle.Entity, eventID, handle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReleaseAudioEvent(WwiseShortID eventID, AudioEventHandle handle)
        {
            TryReleaseAudioHandle(handle.Entity, handle);
        }

        /// <summary>
        /// Forgets the handles bound to the entity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnsubscribeFromEvents(Entity<Pres> entity)
        {
            // Iterates backwards so that RemoveAt does not shift entries that have not been
            // visited yet.
            for (int i = mCallbacks.Count - 1; i >= 0; --i)
            {
                if (mCallbacks[i].Entity == entity)
                {
                    mCallbacks.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Stops a looping event if it plays on the object, else queues the stop until the queued events are dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopLoopingAudioIfUsedOrQueue(WwiseShortID playingID, IAudioObject audioObject, float delay, string reason)
        {
            // A playing ID already on the object is stopped at once. Otherwise it is queued, and
            // queuing the same pair twice adds two entries.
            if (audioObject.PlayingIDs.Contains(playingID))
            {
                mAudioService.StopPlayingID(playingID, audioObject);
                return;
            }

            mQueuedStops.Add(new KeyValuePair<WwiseShortID, IAudioObject>(playingID, audioObject));
        }

        /// <summary>
        /// Stops the queued loops that play by now, and drops the queue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DropQueuedEvents()
        {
            // Queued IDs that are still not playing when this runs are discarded without being
            // stopped.
            foreach (var queuedStop in mQueuedStops)
            {
                if (queuedStop.Value.PlayingIDs.Contains(queuedStop.Key))
                {
                    mAudioService.StopPlayingID(queuedStop.Key, queuedStop.Value);
                }
            }

            mQueuedStops.Clear();
        }
        #endregion

        #region Service Interface and Use
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISetUp.SetUp()
        {
            // These delegates read mAudioService at call time, so they always use whichever
            // service is bound at that moment.
            mReleaseHandleAction = (AudioEventHandle handle, IAudioObject requestAudioObject) =>
            {
                mAudioService.ReleaseAudioHandle(handle, requestAudioObject);
            };

            mStopPlayingIdAction = (WwiseShortID playingId, IAudioObject audioObject) =>
            {
                mAudioService.StopPlayingID(playingId, audioObject);
            };

            mStopEventAction = (WwiseShortID eventId, IAudioObject audioObject) =>
            {
                mAudioService.StopEvent(eventId, audioObject);
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISetUp.TearDown()
        {
            
        }

        /// <summary>
        /// Each Unbind below clears its field no matter which service instance is passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioParameterControlSourceService>.Bind(AudioParameterControlSourceService service)
        {
            mControlSourceService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioParameterControlSourceService>.Unbind(AudioParameterControlSourceService service)
        {
            mControlSourceService = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IEventSystem>.Bind(IEventSystem service)
        {
            mEventSystem = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IEventSystem>.Unbind(IEventSystem service)
        {
            mEventSystem = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioService>.Bind(IAudioService service)
        {
            mAudioService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioService>.Unbind(IAudioService service)
        {
            mAudioService = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<StimulusResponseService>.Bind(StimulusResponseService service)
        {
            mStimulusResponseService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<StimulusResponseService>.Unbind(StimulusResponseService service)
        {
            mStimulusResponseService = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<SessionAudioService>.Bind(SessionAudioService service)
        {
            mMusicService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<SessionAudioService>.Unbind(SessionAudioService service)
        {
            mMusicService = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<EntityMap<Sim, Pres>>.Bind(EntityMap<Sim, Pres> service)
        {
            mEntityMap = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<EntityMap<Sim, Pres>>.Unbind(EntityMap<Sim, Pres> service)
        {
            mEntityMap = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ICommandScheduler>.Bind(ICommandScheduler service)
        {
            mCommandScheduler = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ICommandScheduler>.Unbind(ICommandScheduler service)
        {
            mCommandScheduler = null;
        }
        #endregion
    }
}
