/*
 * Keeps LOD group tokens in step with presentation entities and feeds camera-frustum information
 * to the LOD group controller. When a model instance is spawned or attached the entity gets a
 * token, created once and remembered in a token-to-entity map, and each Process copies the model
 * position into it. The controller reports LOD changes through OnLODChanged, which toggles the
 * instance and queues a PresLODStateChangedEvent. Two trackers record entities in the frustum:
 * every visible entity, whose changes are broadcast, and entities the local commander can
 * identify, which become the controller's population requesters.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Graphs;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Modules.AttributeIntercepts;
using UnityEngine;
using UnityEngine.Profiling;
using LOD = Carbon.Core.Unity.LOD;

namespace Carbon.Presentation.Unity
{
    public sealed class LODProcessor : PresentationProcessor, IUse<LocalCommanderService>
    {
        /// <summary>
        /// Label for the profiler sample wrapped around Process.
        /// </summary>
        private const string kLODProcessorSystemName = "LODComponents";
        private readonly EntityMap<Sim, Pres> mEntityMapper;
        private readonly IEventSystem mPresentationEventSystem;
        private readonly ICommandScheduler mCommandScheduler;
        private readonly LODGroupController mLODGroupController;
        /// <summary>
        /// Filled when a token is first created and emptied only on entity deletion; OnLODChanged
        /// ignores tokens missing from it.
        /// </summary>
        private readonly Dictionary<LODGroupController.LODGroupToken, Entity<Pres>> mTokenToEntityMap;
        private EntitiesInCameraFrustumTracker mEntitiesInCameraFrustum;
        /// <summary>
        /// Holds only entities the local commander can read that also carry a readable
        /// IdentityAndProgressData; its contents are handed to the controller's population
        /// dynamics.
        /// </summary>
        private EntitiesInCameraFrustumTracker mIdentifiedEntitiesInCameraFrustum;
        private readonly System.Action<Entity<Pres>> mUpdateLODTokenPositionDelegate;
        private readonly LODGroupController.LODChangedDelegate mLODChangedDelegate;
        private LocalCommanderService mLocalCommanderService;

        public LODProcessor(EntityMap<Sim, Pres> entityMapper, IEventSystem presentationEventSystem, ICommandScheduler commandScheduler, LODGroupController lodGroupController)
        {
            mEntityMapper = entityMapper;
            mPresentationEventSystem = presentationEventSystem;
            mCommandScheduler = commandScheduler;
            mLODGroupController = lodGroupController;
            mTokenToEntityMap = new Dictionary<LODGroupController.LODGroupToken, Entity<Pres>>();
            mEntitiesInCameraFrustum = new EntitiesInCameraFrustumTracker();
            mIdentifiedEntitiesInCameraFrustum = new EntitiesInCameraFrustumTracker();
            mUpdateLODTokenPositionDelegate = UpdateLODTokenPosition;
            // Created once so every token gets the same callback instance rather than a new
            // delegate per token.
            mLODChangedDelegate = OnLODChanged;
        }

        // Pres Event Handlers

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AttachHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            // RemoveHandlers unregisters exactly this set, so the two lists must change together.
            presEventSystem.AddHandlers(
                ModelInstanceSpawnedEventHandler,
                ModelInstanceAttachedEventHandler,
                ModelInstanceDetachedEventHandler,
                ModelInstanceDespawnedEventHandler,
                ShowViewEventHandler,
                ViewVisibilityUpdatedHandler,
                HideViewEventHandler);

            simToPresEventSystem.AddHandlers(
                CommanderOwnershipChangedEventHandler,
                PresEntitiesKilledEventHandler,
                EntityDeletedEventHandler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RemoveHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            presEventSystem.RemoveHandlers(
                ModelInstanceSpawnedEventHandler,
                ModelInstanceAttachedEventHandler,
                ModelInstanceDetachedEventHandler,
                ModelInstanceDespawnedEventHandler,
                ShowViewEventHandler,
                ViewVisibilityUpdatedHandler,
                HideViewEventHandler);

            simToPresEventSystem.RemoveHandlers(
                CommanderOwnershipChangedEventHandler,
                PresEntitiesKilledEventHandler,
                EntityDeletedEventHandler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetUp()
        {
            mLODGroupController.SetUp();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void TearDown()
        {
            mLODGroupController.TearDown();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Process(EntitySystem<Pres> entitySystem, float subframeInterpolant, float deltaTime)
        {
            Profiler.BeginSample(kLODProcessorSystemName);

            // Each tracked entity's token follows its model every frame; the loop walks the map's
            // values, so the map must not change during Process.
            foreach (var entity in mTokenToEntityMap.Values)
            {
                UpdateLODTokenPosition(entity);
            }

            Profiler.EndSample();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateLODTokenPosition(Entity<Pres> entity)
        {
            entity.TryGetReadableAttribute(PresAttributes.LODToken, out LODGroupController.LODGroupToken token);
            token.SphereViewPosition = entity.GetModelOrPooledPRS().Position;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ModelInstanceSpawnedEventHandler(ModelInstanceSpawnedEvent ev)
        {
            OnModelInstanceSpawnedOrAttached(ev.Entity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ModelInstanceAttachedEventHandler(ModelInstanceAttachedEvent ev)
        {
            OnModelInstanceSpawnedOrAttached(ev.Entity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ModelInstanceDetachedEventHandler(ModelInstanceDetachedEvent ev)
        {
            OnModelInstanceDespawnedOrDetached(ev.Entity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ModelInstanceDespawnedEventHandler(ModelInstanceDespawnedEvent ev)
        {
            OnModelInstanceDespawnedOrDetached(ev.Entity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowViewEventHandler(ShowViewEvent ev)
        {
            UpdateCameraFrustumForEntity(ev.ViewController);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ViewVisibilityUpdatedHandler(ViewVisibilityUpdatedEvent ev)
        {
            UpdateEntityFrustumVisibility(ev.ViewController);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HideViewEventHandler(HideViewEvent ev)
        {
            UpdateCameraFrustumForEntity(ev.ViewController);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CommanderOwnershipChangedEventHandler(CommanderOwnershipChangedEvent<Pres> ev)
        {
            // Dead entities are skipped rather than re-evaluated for identification.
            if (!ev.Entity.IsAlive)
            {
                return;
            }

            UpdateCameraFrustumForEntity(ev.Entity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PresEntitiesKilledEventHandler(PresEntitiesKilledEvent ev)
        {
            foreach (var killedEntity in ev.GetKilledEntities())
            {
                // Killed entities leave only the identified tracker; the general frustum tracker
                // is cleared on despawn, detach or deletion.
                TryRemoveIdentifiedEntityInCameraFrustum(killedEntity);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EntityDeletedEventHandler(EntityDeletedEvent<Pres> ev)
        {
            // The entity leaves the frustum tracker first, even when it never had an LOD token.
            RemoveEntityInCameraFrustum(ev.DeletedEntity);
            ev.DeletedEntity.TryGetReadableAttribute(PresAttributes.LODToken, out LODGroupController.LODGroupToken token);

            if (token == null)
            {
                return;
            }

            if (mTokenToEntityMap.ContainsKey(token))
            {
                mTokenToEntityMap.Remove(token);
            }

            // The controller drops the token as well, so it stops producing LOD changes for the
            // deleted entity.
            mLODGroupController.PopulationDynamics.RemoveToken(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnModelInstanceSpawnedOrAttached(Entity<Pres> entity)
        {
            // Without a model or pooled object no token is created; the entity can get one when a
            // later spawn or attach brings an instance.
            var instance = entity.GetModelOrPooledGameObject();

            if (instance == null)
                return;

            // A token already stored on the entity is reused, for example when a model is attached
            // again after a detach, so each entity keeps a single token and map entry.
            if (!entity.TryGetReadableAttribute(PresAttributes.LODToken, out LODGroupController.LODGroupToken token))
            {
                token = mLODGroupController.CreateToken();
                token.LODChangedCallback = mLODChangedDelegate;
                entity.SetWriteReadableAttribute(PresAttributes.LODToken, token);
                mTokenToEntityMap[token] = entity;
            }

            var animDrivenVisualizer = instance.GetComponent<AnimDrivenVisualizer>();

            if (animDrivenVisualizer != null)
            {
                // The visualizer gets a back reference to the entity, which is cleared again on
                // despawn or detach.
                animDrivenVisualizer.PresEntity = entity;
            }

            // Identification is re-evaluated right away instead of waiting for a frustum
            // visibility update.
            UpdateCameraFrustumForEntity(entity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnModelInstanceDespawnedOrDetached(Entity<Pres> entity)
        {
            // Both trackers are updated before the instance check, so the entity leaves them even
            // when its instance is already gone.
            RemoveEntityInCameraFrustum(entity);
            if (mIdentifiedEntitiesInCameraFrustum.TryRemove(entity))
            {
                OnIdentifiedEntitiesInCameraFrustumChanged();
            }

            var instance = entity.GetModelOrPooledGameObject();

            if (instance == null)
            {
                return;
            }

            var visualizer = instance.GetComponent<AnimDrivenVisualizer>();
            if (visualizer != null)
            {
                visualizer.PresEntity = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateCameraFrustumForEntity(Entity<Pres> entity)
        {
            // Without a local commander, or when the commander cannot read the entity, it is
            // removed from the identified tracker; otherwise it is added only if it also passes
            // EntityIsIdentifiedByLocalCommander.
            var commanderOk = mLocalCommanderService.TryGetLocalCommander(out var localCommander);

            if (commanderOk && entity.CanBeReadBy(localCommander))
            {
                TryAddIdentifiedEntityInCameraFrustum(entity);
            }
            else
            {
                TryRemoveIdentifiedEntityInCameraFrustum(entity);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLODChanged(LOD fromLOD, LOD toLOD, bool forcedByPopulation, LODGroupController.LODGroupToken token)
        {
            if (!mTokenToEntityMap.TryGetValue(token, out var entity))
            {
                return;
            }

            var instance = entity.GetModelOrPooledGameObject();

            if (instance == null)
            {
                return;
            }

            // The instance is shown or hidden by the new LOD's visibility; the state change event
            // is queued rather than broadcast, so listeners receive it later.
            instance.SetLODPresence(toLOD.IsVisible);
            mPresentationEventSystem.QueueEvent(PresLODStateChangedEvent.GetEvent(entity, fromLOD, toLOD, forcedByPopulation));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddEntityInCameraFrustum(Entity<Pres> entity)
        {
            if (mEntitiesInCameraFrustum.TryAdd(entity))
            {
                OnEntitiesInCameraFrustumChanged();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveEntityInCameraFrustum(Entity<Pres> entity)
        {
            if (mEntitiesInCameraFrustum.TryRemove(entity))
            {
                OnEntitiesInCameraFrustumChanged();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TryAddIdentifiedEntityInCameraFrustum(Entity<Pres> entity)
        {
            if (EntityIsIdentifiedByLocalCommander(entity)
                && mIdentifiedEntitiesInCameraFrustum.TryAdd(entity))
            {
                OnIdentifiedEntitiesInCameraFrustumChanged();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TryRemoveIdentifiedEntityInCameraFrustum(Entity<Pres> entity)
        {
            if (mIdentifiedEntitiesInCameraFrustum.TryRemove(entity))
            {
                OnIdentifiedEntitiesInCameraFrustumChanged();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEntitiesInCameraFrustumChanged()
        {
            // The change event is broadcast at once and the tracker's change set cleared
            // afterwards, so each event carries only the changes since the previous one.
            mPresentationEventSystem.Broadcast(mEntitiesInCameraFrustum.GetEntitiesInCameraFrustumChangedEvent());
            mEntitiesInCameraFrustum.ClearChangedEntities();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnIdentifiedEntitiesInCameraFrustumChanged()
        {
            // The controller receives the whole identified set each time it changes, and an empty
            // set clears all requesters.
            if (mIdentifiedEntitiesInCameraFrustum.EntitiesInFrustum.Count > 0)
            {
                mLODGroupController.PopulationDynamics.AddRequesters(mIdentifiedEntitiesInCameraFrustum.EntitiesInFrustum);
            }
            else
            {
                mLODGroupController.PopulationDynamics.RemoveAllRequesters();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityIsIdentifiedByLocalCommander(Entity<Pres> entity)
        {
            var commanderOk = mLocalCommanderService.TryGetLocalCommander(out var localCommander);
            // Readability by the local commander alone is not enough; the entity must also expose
            // a readable IdentityAndProgressData.
            return commanderOk && entity.CanBeReadBy(localCommander) && entity.CanReadAttribute(PresAttributes.IdentityAndProgressData);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateEntityFrustumVisibility(Entity<Pres> entity)
        {
            // Entities without a frustum visibility attribute or without an LOD token are ignored.
            if (!entity.TryGetReadableAttribute(CommonAttributes.FrustumVisibility, out bool frustumVisibility)
                || !entity.HasAttribute(PresAttributes.LODToken))
            {
                return;
            }

            if (frustumVisibility)
            {
                // Becoming visible adds the entity to the frustum tracker and re-evaluates
                // identification; becoming invisible only removes it from the frustum tracker and
                // leaves the identified tracker as it is.
                AddEntityInCameraFrustum(entity);
                UpdateCameraFrustumForEntity(entity);
            }
            else
            {
                RemoveEntityInCameraFrustum(entity);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<LocalCommanderService>.Bind(LocalCommanderService service)
        {
            // Camera-frustum updates and identification checks use this service without a null
            // check, so it must be bound while handlers are attached.
            mLocalCommanderService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<LocalCommanderService>.Unbind(LocalCommanderService service)
        {
            mLocalCommanderService = null;
        }
    }
}
