/*
 * Keeps each presentation entity's audio object in step with game state. On an AudioViewAddedEvent
 * the audio object is subscribed to a sound bank, named, given a faction profile, recorded in
 * mEntityAudioObjects and registered under the event's Transform; on an AudioViewRemovedEvent its
 * loops stop, it is destroyed and its entry is dropped. Each Process call advances a frame bucket
 * and refreshes switches, RTPCs and visibility only for entities in that bucket, while lifetime
 * and camera-frustum events update single entities at once. Services arrive through the IUse Bind
 * methods and must be bound before Process or any handler runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Carbon.Audio.Unity;
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Logging;
using Carbon.Core.Services;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using UnityEngine;
using Logger = Carbon.Core.Logging.Logger;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// Processor for managing an AudioObject on entities with an AudioViewComponent attached.
    /// </summary>
    public partial class AudioViewProcessor : PresentationProcessor, IUse<IAudioService>, IUse<AudioParameterControlSourceService>, IUse<IEventSystem>, IUse<AudioViewController> {
        private const int kControlSourceScratchpadCapacity = 128;
        /// <summary>
        /// Initial capacity of mEntityAudioObjects, so up to this many registered entities fit
        /// before the dictionary has to grow.
        /// </summary>
        private const int kExpectedNumAudioObjectsOnEntities = 512;

        /// <summary>
        /// Entities whose audio object has been registered: OnAudioViewAddedEvent adds entries and
        /// OnAudioViewRemovedEvent removes them. Every per-entity update looks here first, so an
        /// entity with no entry gets no audio updates.
        /// </summary>
        private readonly Dictionary<Entity<Pres>, IAudioObject>
            mEntityAudioObjects = new Dictionary<Entity<Pres>, IAudioObject>(kExpectedNumAudioObjectsOnEntities);
        private readonly Collection<AudioParameterControlSource> mControlSourceScratchpad =
            new Collection<AudioParameterControlSource>(kControlSourceScratchpadCapacity);

        /// <summary>
        /// These delegates are built once in the constructor. Converting an instance method group
        /// to a delegate allocates, so caching them keeps the per-entity calls in Process from
        /// allocating.
        /// </summary>
        private readonly Action<Entity<Pres>> mProcessReceiversAction;
        private readonly Action<Entity<Pres>> mProcessAudioViewAction;
        private readonly Action<Entity<Pres>, bool> mSetAudioObjectIsOnScreenAction;

        /// <summary>
        /// Bucket handled by the current Process call; it cycles through 0 to
        /// SimulationTotalFrameBuckets - 1.
        /// </summary>
        private int mActiveFrameBucket;
        private AudioParameterControlSourceService mControlSourceService;
        private IEventSystem mEventSystem;
        private IAudioService mAudioService;
        private AudioViewController mAudioViewController;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AudioViewProcessor() {
            mProcessReceiversAction = ProcessReceivers;
            mProcessAudioViewAction = ProcessAudioView;
            mSetAudioObjectIsOnScreenAction = SetAudioObjectIsOnScreen;
        }

        /// <summary>
        /// True only for entities whose AudioViewComponent has a FrameBucket equal to
        /// mActiveFrameBucket. Entities without that component are never updated by Process, even
        /// if they have a ReceiverComponent or an AudioObstructionComponent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityIsActiveThisFrameBucket(Entity<Pres> entity) {
            var audioViewComponent = entity.GetComponent<AudioViewComponent>();
            if (audioViewComponent == null) {
                return false;
            }

            return audioViewComponent.FrameBucket == mActiveFrameBucket;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Process(EntitySystem<Pres> entitySystem, float subframeInterpolant, float deltaTime) {
            var entities = entitySystem.Entities.BoundsSafeAndUnsafeArray;
            var count = entitySystem.EntityCount;
            // The bucket advances before the loop, and the field starts at 0. With, say, 4 total
            // buckets, the first call handles bucket 1 and the sequence runs 1, 2, 3, 0, 1, so
            // each entity is refreshed once every four calls.
            mActiveFrameBucket = (mActiveFrameBucket + 1) % Simulation.Simulation.SimulationTotalFrameBuckets;
            
            for (var i = 0; i < count; i++) {
                var entity = entities[i];
                
                if(!EntityIsActiveThisFrameBucket(entity)){ continue;}
                
                // Receivers get their faction switch and RTPCs, entities with an audio view also
                // get provider values, and obstruction entities take their visibility from
                // IsOnScreenComponent.
                if (entity.HasComponent<ReceiverComponent>()) {
                    mProcessReceiversAction(entity);
                }

                if (entity.HasComponent<AudioViewComponent>()) {
                    mProcessAudioViewAction(entity);
                }

                if (entity.HasComponent<AudioObstructionComponent>()) {
                    mSetAudioObjectIsOnScreenAction(entity, entity.HasComponent<IsOnScreenComponent>());
                }
            }
            
            // Runs once per Process call, after every entity in the active bucket has been
            // updated.
            mAudioViewController.DropQueuedEvents();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetAudioObjectIsOnScreen(Entity<Pres> presEntity, bool onScreen) {
            // Unregistered entities are ignored, so this has no effect until OnAudioViewAddedEvent
            // has recorded the entity.
            if (mEntityAudioObjects.TryGetValue(presEntity, out IAudioObject audioObject)) {
                audioObject.IsVisible = onScreen;
            }
        }

        /// <summary>
        /// Full per-entity refresh: the faction switch and built-in RTPCs come first, then the
        /// component's own RTPC and switch providers. Providers run last, so a provider that writes
        /// the same parameter as UpdateRtpcs or UpdateSwitches overrides it for this pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessAudioView(Entity<Pres> presEntity) {
            var sound = presEntity.GetComponent<AudioViewComponent>();
            if (sound == null) {
                return;
            }

            // Entities not yet recorded by OnAudioViewAddedEvent, or recorded with a null object,
            // are skipped.
            if (!mEntityAudioObjects.TryGetValue(presEntity, out var audioObject) || audioObject == null) {
                return;
            }

            UpdateSwitches(sound, presEntity);
            UpdateRtpcs(sound, presEntity);

            foreach (var provider in sound.RtpcProviders) {
                audioObject.SetRTPC(provider.ParameterOut, provider.ProvideValue(presEntity, mAudioViewController));
            }

            foreach (var provider in sound.SwitchProviders) {
                audioObject.SetSwitch(provider.ParameterOut, provider.ProvideValue(presEntity, mAudioViewController));
            }
        }

        /// <summary>
        /// Same guards and the same switch and RTPC updates as ProcessAudioView, but without the
        /// providers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessReceivers(Entity<Pres> presEntity) {
            var sound = presEntity.GetComponent<AudioViewComponent>();
            if (sound == null) {
                return;
            }

            if (!mEntityAudioObjects.TryGetValue(presEntity, out var audioObject) || audioObject == null) {
                return;
            }

            UpdateSwitches(sound, presEntity);
            UpdateRtpcs(sound, presEntity);
        }

        /// <summary>
        /// Sets the audio object's switch to the Wwise switch group and value from the owning
        /// faction's FactionViewComponent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSwitches(AudioViewComponent audioViewComponent, Entity<Pres> presEntity) {
            // if the switch is a faction-based switch, don't apply it.
            var switchContainer = audioViewComponent.AudioObject?.SwitchContainer;
            if (switchContainer != null && switchContainer.IsFactionContainer) {
                return;
            }

            // An entity with no owning faction keeps whatever switch it already has.
            var owningFaction = presEntity.GetOwningFaction();
            if (owningFaction == null) {
                return;
            }

            var factionView = owningFaction.GetComponent<FactionViewComponent>();
            var switchGroup = factionView?.WwiseSwitchGroup;
            var switchValue = factionView?.WwiseSwitchValue;
            if (switchGroup != null && switchValue != null) {
                // SetSwitch is called only when the stored SwitchValue differs from the faction's
                // value, so an unchanged faction costs one comparison per update.
                if (audioViewComponent.AudioObject.SwitchValue != switchValue.ShortId) {
                    audioViewComponent.AudioObject.SetSwitch(switchGroup.ShortId, switchValue.ShortId);
                }
            }
        }

        /// <summary>
        /// Every source component is optional. A missing component or null value turns its variable
        /// null through the ?. chain, and that RTPC is left unchanged. The dialogue and lethal
        /// values come from the owning entity; all the others come from this entity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateRtpcs(AudioViewComponent audioViewComponent, Entity<Pres> presEntity) {
            var audioObject = audioViewComponent.AudioObject;
            var receptionComponent = presEntity.GetComponent<ReceiverComponent>();
            var perceptionComponent = presEntity.GetComponent<AdvancedPerceptionReceiverComponent>();
            var levelComponent = presEntity.GetComponent<LevelComponent>();
            var ownerEntity = presEntity.GetOwningEntity();
            var factionTeamContainer = ownerEntity?.GetComponent<FactionTeamContainerComponent>();
            var factionDialogueRtpc = factionTeamContainer?.FactionDialogueRtpc;
            var factionDialogueMappingContainer = ownerEntity?.GetComponent<FactionDialogueMappingContainerComponent>();
            var isLethalRtpc = factionDialogueMappingContainer?.DamageRtpc;
            var perceptionData = perceptionComponent?.PerceptionOfPlayer;
            var factionComponent = presEntity.GetComponent<FactionContainerComponent>();
            var friendlyRtpc = factionComponent?.FriendlyRtpc;
            var reactionLevelValue = receptionComponent?.ReactionLevelRtpc;
            var bulletImpactRtpc = perceptionComponent?.BulletImpactRtpc;
            var bulletPenetrationRtpc = perceptionComponent?.BulletPenetrationRtpc;
            var distanceRtpc = perceptionData?.DistanceRtpc;
            var weight = levelComponent?.WeightRtpc;
            var size = levelComponent?.SizeRtpc;

            // These six write to RTPC ids held by the shared AudioViewController, so every entity
            // uses the same parameter for a given source.
            if (reactionLevelValue != null) {
                audioObject.SetRTPC(mAudioViewController.ReactionLevel.RtpcId, reactionLevelValue.Value);
            }

            if (bulletImpactRtpc != null) {
                audioObject.SetRTPC(mAudioViewController.BulletImpact.RtpcId, bulletImpactRtpc.Value);
            }

            if (bulletPenetrationRtpc != null) {
                audioObject.SetRTPC(mAudioViewController.BulletPenetration.RtpcId, bulletPenetrationRtpc.Value);
            }

            if (distanceRtpc != null) {
                audioObject.SetRTPC(mAudioViewController.Distance.RtpcId, distanceRtpc.Value);
            }

            if (weight != null) {
                audioObject.SetRTPC(mAudioViewController.Weight.RtpcId, weight.Value);
            }

            if (size != null) {
                audioObject.SetRTPC(mAudioViewController.Size.RtpcId, size.Value);
            }

            // These three use RTPC ids configured on the entity's own AudioViewComponent, so each
            // needs both that id and a value to be present.
            if (audioViewComponent.FriendlyRtpc != null && friendlyRtpc != null) {
                audioObject.SetRTPC(audioViewComponent.FriendlyRtpc.RtpcId, friendlyRtpc.Value);
            }

            if (audioViewComponent.DialogueTeamRtpc != null && factionDialogueRtpc != null) {
                audioObject.SetRTPC(audioViewComponent.DialogueTeamRtpc.RtpcId, factionDialogueRtpc.Value);
            }

            if (audioViewComponent.IsLethalRtpc != null && isLethalRtpc != null) {
                audioObject.SetRTPC(audioViewComponent.IsLethalRtpc.RtpcId, isLethalRtpc.Value);
            }
        }
        
        /// <summary>
        /// Runs the action on the entity first. Only when the entity has an AttacksComponent does
        /// it also run on each direct child that carries a WeaponViewComponent; grandchildren are
        /// not visited, and every call receives the same parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyActionToEntityAndWeapons<TParameter>(Entity<Pres> entity, Action<Entity<Pres>, TParameter> action, TParameter parameter) {
            action(entity, parameter);

            if (entity.HasComponent<AttacksComponent>()) {
                var count = entity.Children.Count;
                for (var i = 0; i < count; i++) {
                    var childEntity = entity.Children[i];

                    if (childEntity.HasComponent<WeaponViewComponent>()) {
                        action(childEntity, parameter);
                    }
                }
            }
        }

        /// <summary>
        /// For each ID playing on the audio object, first frees the parameter control sources tied
        /// to that ID, then asks the controller to stop the loop or queue the stop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StopAllLoopingSounds(AudioViewComponent audioViewComponent) {
            // A weapon without an audio view of its own has no loops to stop.
            if (audioViewComponent == null) {
                return;
            }

            foreach (var playingID in audioViewComponent.AudioObject.PlayingIDs) {
                mControlSourceService.FreeAllForPlayID(playingID);
                mAudioViewController.StopLoopingAudioIfUsedOrQueue(playingID, audioViewComponent.AudioObject, 0,
                                                                   string.Empty);
            }
        }

        #region INITIALIZATION

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AttachHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem) {
            // Subscribes only on the presentation event system; nothing here listens to simulation
            // events.
            presEventSystem.Subscribe<EntityLifetimeStageEvent<Pres>>(OnEntityLifetimeStageEvent);
            presEventSystem.Subscribe<AudioViewAddedEvent>(OnAudioViewAddedEvent);
            presEventSystem.Subscribe<AudioViewRemovedEvent>(OnAudioViewRemovedEvent);
            presEventSystem.Subscribe<EntitiesInCameraFrustumChangedEvent>(OnEntitiesInCameraFrustumChangedEvent);
        }

        /// <summary>
        /// Mirrors AttachHandlers so that the same four handlers are removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RemoveHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem) {
            presEventSystem.Unsubscribe<EntityLifetimeStageEvent<Pres>>(OnEntityLifetimeStageEvent);
            presEventSystem.Unsubscribe<AudioViewAddedEvent>(OnAudioViewAddedEvent);
            presEventSystem.Unsubscribe<AudioViewRemovedEvent>(OnAudioViewRemovedEvent);
            presEventSystem.Unsubscribe<EntitiesInCameraFrustumChangedEvent>(OnEntitiesInCameraFrustumChangedEvent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetUp() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void TearDown() {
            IAudioObject audioObject;
            // Loops over a copy of the keys, so the work done for each entry does not run against
            // the dictionary's live enumerator.
            var entities = new List<Entity<Pres>>(mEntityAudioObjects.Keys);
            var count = entities.Count;
            for (var i = 0; i < count; i++) {
                if (mEntityAudioObjects.TryGetValue(entities[i], out audioObject)) {
                    // Loops on the entity and its weapons stop before the object is destroyed,
                    // because StopAllLoopingSounds reads PlayingIDs from the audio object. The
                    // lambda ignores its second argument and looks up each target's own
                    // AudioViewComponent.
                    ApplyActionToEntityAndWeapons(entities[i], (target, audioView) => StopAllLoopingSounds(target.GetComponent<AudioViewComponent>()),
                                                  entities[i].GetComponent<AudioViewComponent>());
                    mAudioService.Destroy(audioObject);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEntityLifetimeStageEvent(EntityLifetimeStageEvent<Pres> ev) {
            // Only the step into Persisting matters; every other stage change is ignored.
            if (ev.NewStage != EntityLifetimeStage.Persisting) {
                return;
            }

            var presEntity = ev.Entity;

            // Applies the same three updates as Process at once, without the frame-bucket check. A
            // newly persisting entity that is already registered therefore gets its switches,
            // RTPCs and visibility set before its bucket comes up.
            if (presEntity.HasComponent<ReceiverComponent>()) {
                mProcessReceiversAction(presEntity);
            }

            if (presEntity.HasComponent<AudioViewComponent>()) {
                mProcessAudioViewAction(presEntity);
            }

            if (presEntity.HasComponent<AudioObstructionComponent>()) {
                mSetAudioObjectIsOnScreenAction(presEntity, presEntity.HasComponent<IsOnScreenComponent>());
            }
        }

        /// <summary>
        /// Registers the entity's audio object only after two faction checks: the tag-faction check
        /// must succeed and the victim-faction check must fail. If either check goes the other way,
        /// nothing is recorded and the entity gets no audio updates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAudioViewAddedEvent(AudioViewAddedEvent ev) {
            var presEntity = ev.Entity;
            var presFaction = presEntity.GetOwningFaction();
            var isInTagFaction = AudioViewController.GetIsInTagFaction(presEntity, presFaction);
            if (!isInTagFaction.Success) {
                return;
            }
                
            var isInVictimFaction = AudioViewController.GetIsInVictimFaction(presEntity, presFaction);
            if (isInVictimFaction.Success) {
                return;
            }
            
            var viewComponent = presEntity.GetComponent<AudioViewComponent>();

            // The music path subscribes to the controller's music sound bank, while the faction
            // path passes the faction and the tag-faction result. Both paths pass the parent
            // Transform's name as the object name.
            if (ev.UseMusicAudioObject) {
                SubscribeTargetEventsToSoundBank(presEntity,
                                                 mAudioViewController.MusicSoundBankKey, viewComponent.AudioObject,
                                                 audioObjectName: ev.Parent.name);
            } else {
                SubscribeTargetEventsToSoundBank(presEntity, presFaction,
                                                 isInTagFaction, viewComponent.AudioObject,
                                                 audioObjectName: ev.Parent.name);
            }
            
            // A non-blank OverrideFriendlyName wins; otherwise the name is built from the faction
            // and the parent Transform.
            var attributes = viewComponent.AudioObject.Attributes;
            if (attributes != null &&
                !string.IsNullOrWhiteSpace(attributes.OverrideFriendlyName)) {
                viewComponent.AudioObject.FriendlyName = attributes.OverrideFriendlyName;
            } else {
                viewComponent.AudioObject.FriendlyName = CreateFriendlyNameForAudioObject(ev.Entity, ev.Parent);
            }

            viewComponent.AudioObject.Profile = presEntity.GetFactionAudioProfile();

            // The object is recorded before Register is called, and the indexer replaces any entry
            // the entity already had.
            mEntityAudioObjects[presEntity] = viewComponent.AudioObject;
            viewComponent.AudioObject.Register(ev.Parent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAudioViewRemovedEvent(AudioViewRemovedEvent ev) {
            var presEntity = ev.Entity;

            // Only entities recorded by OnAudioViewAddedEvent are torn down. The order is
            // unsubscribe, stop loops on the entity and its weapons, destroy, then forget the
            // entry, so the loops stop while the audio object still exists.
            if (mEntityAudioObjects.TryGetValue(presEntity, out var audioObject)) {
                mAudioViewController.UnsubscribeFromEvents(presEntity);

                ApplyActionToEntityAndWeapons(presEntity, (target, audioView) => StopAllLoopingSounds(target.GetComponent<AudioViewComponent>()), presEntity.GetComponent<AudioViewComponent>());
                mAudioService.Destroy(audioObject);

                mEntityAudioObjects.Remove(presEntity);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEntitiesInCameraFrustumChangedEvent(EntitiesInCameraFrustumChangedEvent ev) {
            // Entities entering the camera frustum become visible and those leaving become
            // invisible. The added list is handled first, so an entity in both lists ends up
            // invisible; unregistered entities are skipped.
            var count = ev.EntitiesAdded.Count;

            for (var i = 0; i < count; i++) {
                var entity = ev.EntitiesAdded[i];
                if (!mEntityAudioObjects.TryGetValue(entity, out var audioObject) || audioObject == null) {
                    continue;
                }

                audioObject.IsVisible = true;
            }

            count = ev.EntitiesRemoved.Count;
            for (var i = 0; i < count; i++) {
                var entity = ev.EntitiesRemoved[i];
                if (!mEntityAudioObjects.TryGetValue(entity, out var audioObject) || audioObject == null) {
                    continue;
                }

                audioObject.IsVisible = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEntityDeletedEvent(EntityDeletedEvent<Pres> ev) {
            if (mEntityAudioObjects.TryGetValue(ev.Entity, out IAudioObject audioObject)) {
                mAudioService.Destroy(audioObject);
                mEntityAudioObjects.Remove(ev.Entity);
            }
        }

        /// <summary>
        /// Builds "Faction.Transform" and uses "Unknown" when the entity has no owning faction. For
        /// example, faction Raiders and a transform named Turret give "Raiders.Turret".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string CreateFriendlyNameForAudioObject(Entity<Pres> entity, Transform transformComponent) {
            var owningFaction = entity.GetOwningFaction();
            var factionName = owningFaction != null ? owningFaction.Name : "Unknown";
            return $"{factionName}.{transformComponent.name}";
        }

        #endregion

        #region DEPENDENCY INJECTION

        /// <summary>
        /// Each Bind stores its service, and each Unbind clears the field without checking which
        /// service is passed. Process and the handlers dereference these fields, so they must not
        /// run between an Unbind and the next Bind.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioParameterControlSourceService>.Bind(AudioParameterControlSourceService service) {
            mControlSourceService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioParameterControlSourceService>.Unbind(AudioParameterControlSourceService service) {
            mControlSourceService = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IEventSystem>.Bind(IEventSystem service) {
            mEventSystem = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IEventSystem>.Unbind(IEventSystem service) {
            mEventSystem = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioService>.Bind(IAudioService service) {
            mAudioService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAudioService>.Unbind(IAudioService service) {
            mAudioService = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioViewController>.Bind(AudioViewController service) {
            mAudioViewController = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AudioViewController>.Unbind(AudioViewController service) {
            mAudioViewController = null;
        }

        #endregion
    }
}
