/*
 * Connects speech for presentation entities to the audio, speech and stimulus-response services.
 * Each Process call scans entities that can receive speech; when one is free to react, it either
 * forwards a pending stimulus-response request or, if the speaker is audible, posts an interrupt
 * or react event. Event handlers turn presentation-side speech requests and simulation-side
 * trigger, cancel, tag and file-ID events into IAudioService calls, mapping simulation entities to
 * presentation ones first. Static helpers build debug text listing the playing IDs of an entity's
 * audio and speech objects.
 */
using System;
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Services;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using UnityEngine;
using ReceiverComponent = Carbon.Audio.Unity.ReceiverComponent;

namespace Carbon.Presentation.Unity
{
    public partial class SpeechViewProcessor : PresentationProcessor, IUse<IAudioService>, IUse<SpeechService>, IUse<StimulusResponseService>, IUse<EntityMap<Simulation.Sim,Pres>>, IUse<IEventSystem>
    {

        public static readonly WwiseShortID sEventID = WwiseShortID.Create("MLV_R4_Default_WorldAudibleSpeech");

        /// <summary>
        /// Maps simulation entities to presentation ones, and supplies the player entity used as a
        /// fallback in OnTriggerSpeechActionEvent.
        /// </summary>
        private EntityMap<Simulation.Sim, Pres> mEntityMapper;

        /// <summary>
        /// Presentation event system where Process posts the react and interrupt events.
        /// </summary>
        private IEventSystem mPresEventSystem;

        private IAudioService mAudioService;

        private SpeechService mSpeechService;

        private StimulusResponseService mStimulusResponseService;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Process(EntitySystem<Pres> entitySystem, float subframeInterpolant, float deltaTime)
        {
            var entities = entitySystem.Entities.BoundsSafeAndUnsafeArray;
            var count = entitySystem.EntityCount;

            for (var i = 0; i < count; i++)
            {
                var entity = entities[i];
            

                // Only receivers that can take speech and are not the player character, a
                // companion or engaging are considered; entities with no owning faction are then
                // skipped.
                if (entity.HasComponent<ReceiverComponent>() && entity.HasComponent<SpeechReceivingComponent>() && !entity.HasComponent<PlayerCharacterComponent>() && !entity.HasComponent<CompanionComponent>() && !entity.HasComponent<EngagingComponent>()) 
                {
                    var entityOwningFaction = entity.GetOwningFaction();
                    if (entityOwningFaction == null)
                    {
                        continue;
                    }

                    var speechReceivingComponent = entity.GetComponent<SpeechReceivingComponent>();
                    var audioObstructionComponent = entity.GetComponent<AudioObstructionComponent>();
                    // An entity without an AudioObstructionComponent counts as not visible, and
                    // one without a ReceiverComponent counts as not interrupted.
                    var hasCameraProxyVisibility = audioObstructionComponent != null && audioObstructionComponent.HasCameraProxyVisibility;
                    var receiver = entity.GetComponent<ReceiverComponent>();
                    var isInterrupted = receiver != null && receiver.IsInterrupted;
                    var isSpeechReceptionRoleAvailable = !mSpeechService.IsEntityPerformingStimulusResponse(entity);

                    // All four conditions must hold: not busy, visible through the camera proxy,
                    // not interrupted, and not already performing a stimulus response. Every
                    // branch below that acts sets IsBusy, which keeps the entity from being picked
                    // again while the flag stays set.
                    if (!speechReceivingComponent.IsBusy && hasCameraProxyVisibility && !isInterrupted && isSpeechReceptionRoleAvailable)
                    {
                        var presEntity = entity;

                        var speechAttentionComponent = presEntity.GetComponent<SpeechAttentionComponent>();
                        // The speaker is stored as a simulation entity and mapped here. A null
                        // result sends control to the audibility branch below.
                        var speakingPresEntity = mEntityMapper.MapSimToPresentation(speechAttentionComponent.SpeakingEntity);
                        var isVictimFaction = entityOwningFaction.HasComponent<VictimComponent>();
                        var stimulusResponseRequests = mStimulusResponseService.GetStimulusResponseRequests(speechAttentionComponent.StimulusResponseRequestToken);

                        // A pending request is forwarded only when the speaker mapped and has an
                        // audio view; otherwise the receiver falls back to the audibility check.
                        if (stimulusResponseRequests.HasRequests && speakingPresEntity != null && speakingPresEntity.HasComponent<AudioViewComponent>())
                        {
                            var requestedStimulusKeys = stimulusResponseRequests.GetStimulusResponseKeys();
                            // Only the first key decides the branch, though every requested key is
                            // passed on to RequestResponse.
                            var stimulusKey = requestedStimulusKeys[0];

                            // With the unhandled key, a victim-faction receiver is marked busy and
                            // no request or event is posted. Any other receiver stays free and is
                            // considered again on the next call.
                            if (stimulusKey == "StimulusNotHandled")
                            {
                                if (isVictimFaction)
                                {
                                    speechReceivingComponent.IsBusy = true;
                                    // Let the NPC respond normally
                                }
                            }
                            else
                            {
                                speechReceivingComponent.IsBusy = true;
                                mStimulusResponseService.RequestResponse(requestedStimulusKeys, speakingPresEntity, presEntity);
                            }
                        }
                        else
                        {
                            var speechVictimThreshold = speechAttentionComponent.SpeechVictimThreshold;
                            // victimResult is filled by the audibility check and is used below
                            // only when that check succeeds.
                            var isSpeechAudible = AudioViewController.GetIsSpeechAudible(presEntity, speakingPresEntity, out var victimResult);

                            if (isSpeechAudible.Success)
                            {
                                speechReceivingComponent.IsBusy = true;

                                StimulusResponseRequestTokenAttachment stimulusResponseRequestTokenAttachment = null;
                                // When a token exists, its Clone() is attached to the receiver so
                                // the posted event can carry the attachment; with no token the
                                // event gets null.
                                if (speechAttentionComponent.StimulusResponseRequestToken != null)
                                {
                                    stimulusResponseRequestTokenAttachment = presEntity.SetOrUpdateAttachment(speechAttentionComponent.StimulusResponseRequestToken.Clone());
                                }

                                // A victim faction whose score is strictly above the threshold is
                                // interrupted; an equal score, or a non-victim receiver, reacts
                                // instead. For example, with a threshold of 0.5, a score of 0.6
                                // interrupts and 0.5 reacts.
                                if (isVictimFaction && 
                                    victimResult.VictimScore > speechVictimThreshold)
                                {
                                    mPresEventSystem.PostEvent(ReceiverInterruptEvent.GetEvent(presEntity, stimulusResponseRequestTokenAttachment));
                                }
                                else
                                {
                                    mPresEventSystem.PostEvent(ReceiverReactEvent.GetEvent(presEntity, stimulusResponseRequestTokenAttachment));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Speech and file-ID requests come from the presentation event system, and trigger,
        /// cancel, tag and file-ID events come from the simulation. Removing an audio view cancels
        /// that entity's speech.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AttachHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            presEventSystem.Subscribe<SpeechRequestEvent>(OnSpeechRequestEvent);
            presEventSystem.Subscribe<SpeechFileIDRequestEvent>(OnSpeechFileIDRequestEvent);
            simToPresEventSystem.Subscribe<TriggerSpeechActionEvent>(OnTriggerSpeechActionEvent);
            simToPresEventSystem.Subscribe<CancelSpeechEvent>(OnCancelSpeechEvent);
            simToPresEventSystem.Subscribe<SetSpeechTagEvent>(OnSetSpeechTagEvent);
            simToPresEventSystem.Subscribe<TriggerSpeechFileIDEvent>(OnTriggerSpeechFileIDEvent);
            presEventSystem.Subscribe<AudioViewRemovedEvent>(OnAudioViewRemovedEvent);
        }

        /// <summary>
        /// Mirrors AttachHandlers one for one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RemoveHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            presEventSystem.Unsubscribe<SpeechRequestEvent>(OnSpeechRequestEvent);
            presEventSystem.Unsubscribe<SpeechFileIDRequestEvent>(OnSpeechFileIDRequestEvent);
            simToPresEventSystem.Unsubscribe<TriggerSpeechActionEvent>(OnTriggerSpeechActionEvent);
            simToPresEventSystem.Unsubscribe<CancelSpeechEvent>(OnCancelSpeechEvent);
            simToPresEventSystem.Unsubscribe<SetSpeechTagEvent>(OnSetSpeechTagEvent);
            simToPresEventSystem.Unsubscribe<TriggerSpeechFileIDEvent>(OnTriggerSpeechFileIDEvent);
            presEventSystem.Unsubscribe<AudioViewRemovedEvent>(OnAudioViewRemovedEvent);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetUp(){}
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void TearDown(){}

        /// <summary>
        /// Single-collection form: the tags serve as event tags, no file tags are passed, and the
        /// request result is discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RequestSpeech(AudioTagCollection eventAndFileTags, Entity<Pres> speaker, IAudioEventCallback callback = null)
        {
            RequestSpeech(eventAndFileTags, null, speaker, callback);
        }
        
        /// <summary>
        /// Packs the tags and the optional callback into request criteria, then lets the audio
        /// service route the request through the bound SpeechService.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SpeechService.SpeechRequestResult RequestSpeech(AudioTagCollection eventTags, AudioTagCollection fileTags, Entity<Pres> speaker, IAudioEventCallback callback = null)
        {
            var request = new SpeechService.SpeechRequestCriteria(eventTags, fileTags);
            request.Callback = callback;

            return mAudioService.RequestSpeech(request, speaker, mSpeechService);
        }

        /// <summary>
        /// Works like RequestSpeech but selects the line by file ID instead of by file tags.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SpeechService.SpeechRequestResult RequestSpeechByFileID(AudioTagCollection eventTags, WwiseShortID fileID, Entity<Pres> speaker, IAudioEventCallback callback = null)
        {
            var request = new SpeechService.SpeechFildIDRequestCriteria(eventTags, fileID);
            request.Callback = callback;

            return mAudioService.RequestSpeech(request, speaker, mSpeechService);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelSpeech(Entity<Pres> entity)
        {
            mAudioService.CancelSpeech(entity);
        }
        
        /// <summary>
        /// Null-conditional access lets this run on entities without an AudioViewComponent or audio
        /// object; the header then reads False and no IDs follow. IDs are appended back to back on
        /// one line, for example " &gt; playingID : 12 &gt; playingID : 15", followed by a single
        /// newline.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAudioViewDebugDescriptionSafe(Entity<Pres> entity) {
            
            var audioView = entity.GetComponent<AudioViewComponent>();
            
            var playingIDs = audioView?.AudioObject?.PlayingIDs;

            var description =$"Id {entity.Id}: ({entity.name})\n";
            // The property pattern is true only for a non-null array with at least one entry.
            description += $"AudioViewComponent: {playingIDs is {Length: > 0}}\n";
            if (playingIDs is not null)
            {
                foreach (var playingID in playingIDs)
                {
                    description += $" > playingID : {playingID}";
                }
            }
            description += "\n";

            return description;
        }
        
        /// <summary>
        /// Same layout as the audio view description, but reads PlayingIDs from the SpeechObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSpeechViewDebugDescriptionSafe(Entity<Pres> entity) {
            
            var speechView = entity.GetComponent<SpeechViewComponent>();
            
            var playingIDs = speechView?.SpeechObject?.PlayingIDs;

            var description = $"Id {entity.Id}: ({entity.name})\n";
            description += $"SpeechViewComponent: {playingIDs is {Length: > 0}}\n";
            if (playingIDs is not null)
            {
                foreach (var playingID in playingIDs)
                {
                    description += $" > playingID : {playingID}";
                }
            }
            description += "\n";

            return description;
        }
        
        /// <summary>
        /// Audio view text followed by speech view text for the same entity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSpeechDebugDescriptionSafe(Entity<Pres> entity) {
            return $"{GetAudioViewDebugDescriptionSafe(entity)}{GetSpeechViewDebugDescriptionSafe(entity)}";
        }

        #region INITIALIZATION

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSpeechRequestEvent(SpeechRequestEvent ev)
        {
            RequestSpeech(ev.Tags, ev.Speaker, ev.Callback);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSpeechFileIDRequestEvent(SpeechFileIDRequestEvent ev)
        {
            // File-ID requests from this event are made without a callback.
            RequestSpeechByFileID(ev.EventTags, ev.FileID, ev.Speaker);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTriggerSpeechActionEvent(TriggerSpeechActionEvent ev)
        {
            // Both the speaker and the audio space must map to presentation entities, and the
            // audio space must be a receiver; otherwise the trigger is dropped.
            if (!TryMapSpeakerToPresentation(ev.Speaker, out var speaker)) {
                return;
            }

            if (!TryMapAudioSpaceToPresentation(ev.AudioSpace, out var audioSpace)) {
                return;
            }

            if (!audioSpace.HasComponent<ReceiverComponent>()) {
                return;
            }

            var audioSpaceOwningFaction = audioSpace.GetOwningFaction();
            var audioSpaceIsPlayerFaction = audioSpaceOwningFaction != null && audioSpaceOwningFaction.HasComponent<PlayerFactionComponent>();
            // The whole request is a single event tag built from the event's tag value.
            var eventTags = AudioTagCollection.Create(WwiseEventTag.Create(ev.EventTag));

            if (!audioSpaceIsPlayerFaction) {
                // Outside player factions the line plays on the mapped speaker itself.
                RequestSpeech(eventTags, speaker);
                return;
            }

            // For player factions we make sure that the dialogue always plays at the player root, as will all MVX dialogue.
            var playerCharacter = speaker.GetPlayerCharacter();
            if (playerCharacter != null) {
                RequestSpeech(eventTags, playerCharacter);
                return;
            }

            // Fallback when the speaker has no player character: the line plays on the focused
            // character of the player entity from the entity map.
            var playerEntity = mEntityMapper.PlayerMap.PlayerEntity;
            var playerCharacterEntity = playerEntity.GetFocusedCharacterEntity();
            RequestSpeech(eventTags, playerCharacterEntity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCancelSpeechEvent(CancelSpeechEvent ev)
        {
            if (TryMapSpeakerToPresentation(ev.Speaker, out Entity<Pres> presentationSpeaker))
            {
                CancelSpeech(presentationSpeaker);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSetSpeechTagEvent(SetSpeechTagEvent ev)
        {
            // Speakers that do not map, or that have no SpeechViewComponent, are ignored.
            // Otherwise the tag is stored on the SpeechObject, where
            // SpeechViewComponent.GetSpeechTag prefers it over a caller's key.
            if (!TryMapSpeakerToPresentation(ev.Speaker, out Entity<Pres> presentationEntity))
            {
                return;
            }

            var speechViewComponent = presentationEntity.GetComponent<SpeechViewComponent>();
            if (speechViewComponent == null)
            {
                return;
            }

            speechViewComponent.SpeechObject.SetSpeechTag(StringToWwiseTag(ev.AudioSwitchGroup));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTriggerSpeechFileIDEvent(TriggerSpeechFileIDEvent ev)
        {
            if (!TryMapSpeakerToPresentation(ev.Speaker, out Entity<Pres> presentationEntity))
            {
                return;
            }
            
            // The request carries an empty event tag collection and only the file ID.
            RequestSpeechByFileID(AudioTagCollection.Create(), ev.FileID, presentationEntity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAudioViewRemovedEvent(AudioViewRemovedEvent ev)
        {
            // Cancels any speech for an entity whose audio view is being removed.
            mAudioService.CancelSpeech(ev.Entity);
        }
        
        /// <summary>
        /// Each Bind stores its service, and each Unbind nulls the field regardless of the
        /// argument. Process and the handlers dereference these fields, so all of them must be
        /// bound while the processor runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<EntityMap<Simulation.Sim, Pres>>.Bind(EntityMap<Simulation.Sim, Pres> service)
        {
            mEntityMapper = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<EntityMap<Simulation.Sim, Pres>>.Unbind(EntityMap<Simulation.Sim, Pres> service)
        {
            mEntityMapper = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IEventSystem>.Bind(IEventSystem service)
        {
            mPresEventSystem = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IEventSystem>.Unbind(IEventSystem service)
        {
            mPresEventSystem = null;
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
        void IUse<SpeechService>.Bind(SpeechService service)
        {
            mSpeechService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<SpeechService>.Unbind(SpeechService service)
        {
            mSpeechService = null;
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

        #endregion
    }
}
