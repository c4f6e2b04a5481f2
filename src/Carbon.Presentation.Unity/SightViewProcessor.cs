/*
 * Drives sight-radius views each presentation frame and in answer to events. Process runs
 * ProcessSightView for every active entity with a SightViewComponent: it moves the overlay,
 * updates the height tier, clears fog for player-faction entities and advances the scale easing.
 * When terrain chunk buffers exist, Process then decides for each entity whether its radius is
 * shown. The event handlers spawn radii on creation and attachment, despawn them on kill and
 * toggle them on suspension changes. They also refresh the material after buff recalculation and
 * reload terrain batching when the commander's possession or ownership changes.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Numerics;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

namespace Carbon.Presentation.Unity
{
    public sealed class SightViewProcessor : PresentationProcessor
    {
        /// <summary>
        /// Both delegates are built once in the constructor, so the per-frame ForEachActiveEntity
        /// calls do not convert a method group into a new delegate each frame.
        /// </summary>
        private readonly Action<Entity<Pres>, float> mProcessSightViewDelegate;
        private readonly Action<Entity<Pres>> mShowOrHideSightRadiusForEntityDelegate;
        private readonly EntityMap<Sim, Pres> mEntityMap;
        private readonly ICommandScheduler mCommandScheduler;
        private readonly GameAttributes mGameAttributes;
        private readonly SightService mSightService;

        public SightViewProcessor(EntityMap<Sim, Pres> entityMap, ICommandScheduler commandScheduler, GameAttributes gameAttributes, SightService sightService)
        {
            mEntityMap = entityMap;
            mCommandScheduler = commandScheduler;
            mGameAttributes = gameAttributes;
            mSightService = sightService;
            mProcessSightViewDelegate = ProcessSightView;
            mShowOrHideSightRadiusForEntityDelegate = ShowOrHideSightRadiusForEntity;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AttachHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            // This registers the processor with the entity map, attaches two game-time handlers
            // and five event handlers. RemoveHandlers undoes the same steps one by one, so both
            // lists must change together.
            base.AttachHandlers(simToPresEventSystem, presEventSystem);
            
            mEntityMap.Register<SightViewProcessor>();
            
            mCommandScheduler.AttachEventHandlerToGameTime(EntityLifetimeStageEventHandler);
            mCommandScheduler.AttachEventHandlerToGameTime(OnPresEntitiesKilled);

            simToPresEventSystem.AttachEventHandler<EntitySuspensionStateChangedEvent<Pres>>(OnSuspensionStateChangedHandler);
            simToPresEventSystem.AttachEventHandler<CommanderEntityPossessionEvent>(CommanderEntityPossessionEventHandler);
            presEventSystem.AttachEventHandler<SightViewAttachedEvent>(SightViewAttachedEventHandler);
            simToPresEventSystem.AttachEventHandler<CommanderOwnershipChangedEvent<Pres>>(CommanderOwnershipChangedEventHandler);
            simToPresEventSystem.AttachEventHandler<BuffCalculatedEvent<Pres>>(OnBuffCalculatedEvent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RemoveHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            base.RemoveHandlers(simToPresEventSystem, presEventSystem);

            mEntityMap.Unregister<SightViewProcessor>();
            
            mCommandScheduler.DetachEventHandlerFromGameTime(EntityLifetimeStageEventHandler);
            mCommandScheduler.DetachEventHandlerFromGameTime(OnPresEntitiesKilled);
            
            simToPresEventSystem.DetachEventHandler<EntitySuspensionStateChangedEvent<Pres>>(OnSuspensionStateChangedHandler);
            simToPresEventSystem.DetachEventHandler<CommanderEntityPossessionEvent>(CommanderEntityPossessionEventHandler);
            presEventSystem.DetachEventHandler<SightViewAttachedEvent>(SightViewAttachedEventHandler);
            simToPresEventSystem.DetachEventHandler<CommanderOwnershipChangedEvent<Pres>>(CommanderOwnershipChangedEventHandler);
            simToPresEventSystem.DetachEventHandler<BuffCalculatedEvent<Pres>>(OnBuffCalculatedEvent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetUp()
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void TearDown()
        {
            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Process(EntitySystem<Pres> entitySystem, Single subframeInterpolant, Single deltaTime)
        {
            base.Process(entitySystem, subframeInterpolant, deltaTime);

            // Sampled once per frame; the show/hide pass runs only when it is true.
            var hasChunkBuffers = TerrainRenderingBufferManager.HasChunkBuffers;

            // The predicate limits processing to entities that have a SightViewComponent, which
            // ProcessSightView fetches without a check.
            entitySystem.ForEachActiveEntity(mProcessSightViewDelegate, deltaTime, c => c.HasComponent<SightViewComponent>());
            
            if (hasChunkBuffers)
            {
                ShowOrHideSightRadii();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessSightView(Entity<Pres> entity, float timeDelta)
        {
            var sightViewComponent = entity.GetComponent<SightViewComponent>();
            var sightAttributes = sightViewComponent.Attributes;
            var overlayAttributes = sightViewComponent.ViewAttributes;

            if (overlayAttributes.OverlayActive)
            {
                // set material position
                var position = entity.GetComponent<PresentationTransformComponent>().Position;

                // Enemy-owned overlays are shifted down along y by EnemyElevation; for example,
                // (10, 4) with EnemyElevation 1.5 becomes (10, 2.5).
                if (entity.IsOwnedByEnemyOf(mCommandScheduler.CommanderEntity))
                {
                    position -= sightViewComponent.ViewAttributes.EnemyElevation * Vector2.up;
                }

                // The height tier is looked up at the shifted position, not at the raw transform
                // position.
                UpdateHeightTier(sightViewComponent, position);

                sightViewComponent.ViewAttributes.Position = position;

                // determine if this is owned by the current player, if so we need to update the fog of war
                mGameAttributes.GameData.PlayerFactionActiveEntities.TryGetValue(entity.Id, out var playerEntityRelationship);
                // Any relationship other than None in the player-faction map counts as player
                // faction.
                var isPlayerFaction = playerEntityRelationship != EntityRelationship.None;

                if (isPlayerFaction)
                {
                    // The commander's own entity clears fog only when it has no stealth component
                    // or its stealth state is Detected. Every other player-faction entity always
                    // clears fog.
                    var isActiveFaction = mCommandScheduler.CommanderEntity.Id != entity.Id || !entity.HasComponent<StealthComponent>() || entity.GetComponent<StealthComponent>().StealthState == StealthState.Detected;

                    if (isActiveFaction)
                    {
                        // Clears the fog buffer around the position out to the entity's
                        // SightRange.
                        sightViewComponent.ViewAttributes.ClearBuffer.ClearInterior(position, sightAttributes.SightRange);
                    }
                }
            }

            // Scale easing runs every frame, even when the overlay is inactive.
            ScaleSight(sightViewComponent, timeDelta);
        }

        /// <summary>
        /// The easing clock advances by a fixed rate, not by timeDelta: DistanceRate when the frame
        /// took longer than 0.1 s, otherwise CurrentRate. Below EasingLimit and within [0,
        /// Duration], the scale is eased and the material refreshed; at or past the limit the
        /// radius is despawned. The clock is stored in every case. Example: 0.4 + CurrentRate 0.05
        /// = 0.45 with Duration 1 is eased, while 1.98 + 0.05 = 2.03 with limit 2 despawns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ScaleSight(SightViewComponent sightView, float timeDelta)
        {
            var current = sightView.ScaleEasingTime;
            var easing = sightView.ScaleEasingParameters;
            var attributes = sightView.EasingAttributes;

            current += timeDelta > 0.1f
                ? attributes.DistanceRate
                : attributes.CurrentRate;

            if (current < attributes.EasingLimit)
            {
                if (current >= 0 && current <= easing.Duration)
                {
                    sightView.SetScale(easing.Ease(current));
                    sightView.UpdateMaterialPropertyBlock();
                }
            }
            else
            {
                sightView.DespawnSightRadius();
            }

            sightView.ScaleEasingTime = current;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHeightTier(SightViewComponent sightView, Vector2 position)
        {
            if (sightView.EasingAttributes.UseHeightTiers)
            {
                // Tiers are queried only when the easing attributes turn them on; otherwise the
                // component keeps its last tier.
                sightView.SetHeightTier(mSightService.CurrentHeightTierAt(position));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSuspensionStateChangedHandler(EntitySuspensionStateChangedEvent<Pres> ev)
        {
            // Any suspension change re-checks every active entity, not just the one named in the
            // event.
            mEntitySystem.ForEachActiveEntity(UpdateSightRadiusForEntity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CommanderEntityPossessionEventHandler(CommanderEntityPossessionEvent ev)
        {
           // Possession and ownership changes both only reload the terrain batching manager.
           ObtemexTerrainRenderBatchingManager.ReloadManager();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SightViewAttachedEventHandler(SightViewAttachedEvent ev)
        {
            var entity = ev.AttachedToEntity;
            // The attach event can arrive for an entity without the component; in that case
            // nothing is spawned.
            if (entity.HasComponent<SightViewComponent>())
            {
                var sightView = entity.GetComponent<SightViewComponent>();
                sightView.SpawnSightRadius();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CommanderOwnershipChangedEventHandler(CommanderOwnershipChangedEvent<Pres> ev)
        {
            ObtemexTerrainRenderBatchingManager.ReloadManager();
        }

        /// <summary>
        /// Switches the vision emitter between Active and Inactive to match the suspension state,
        /// spawning or despawning the radius when the state changes. States that already match fall
        /// through with no effect. Entities with a vision emitter must also carry
        /// SuspensionComponent and SightViewComponent, since both are fetched without a check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSightRadiusForEntity(Entity<Pres> entity)
        {
            if (entity.HasComponent<VisionEmitterComponent>())
            {
                var visionEmitterComponent = entity.GetComponent<VisionEmitterComponent>();
                var isInactive = entity.GetComponent<SuspensionComponent>().SuspensionState == SuspensionState.Inactive;

                switch (visionEmitterComponent.VisionEmitterState)
                {
                    case VisionEmitterState.Inactive when !isInactive:
                    {
                        visionEmitterComponent.VisionEmitterState = VisionEmitterState.Active;
                        entity.GetComponent<SightViewComponent>().SpawnSightRadius();
                        break;
                    }
                    case VisionEmitterState.Active when isInactive:
                    {
                        visionEmitterComponent.VisionEmitterState = VisionEmitterState.Inactive;
                        entity.GetComponent<SightViewComponent>().DespawnSightRadius();
                        break;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EntityLifetimeStageEventHandler(EntityLifetimeStageEvent<Pres> ev)
        {
            // Only the Created stage counts. A radius is spawned only for a mapped entity with a
            // sight view whose sight range is not zero.
            if (ev.LifetimeStage == EntityLifetimeStage.Created)
            {
                var entity = mEntityMap[ev.EntityId];
                if (entity != null && entity.HasComponent<SightViewComponent>() && entity.GetComponent<SightViewComponent>().Attributes.SightRange.IsNotZero())
                {
                    entity.GetComponent<SightViewComponent>().SpawnSightRadius();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnBuffCalculatedEvent(BuffCalculatedEvent<Pres> ev)
        {
            var entity = mEntityMap[ev.EntityId];
            if (entity.HasComponent<SightViewComponent>())
            {
                // A buff recalculation can change the attribute values, so the shader values are
                // written again.
                entity.GetComponent<SightViewComponent>().UpdateMaterialPropertyBlock();
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPresEntitiesKilled(PresEntitiesKilledEvent ev)
        {
            // For each killed entity with a sight view, the radius is despawned; the component
            // itself stays on the entity here.
            foreach (var args in ev.Entities)
            {
                var entity = mEntityMap[args.Id];
                if (entity.HasComponent<SightViewComponent>())
                {
                    entity.GetComponent<SightViewComponent>().DespawnSightRadius();   
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void EaseScale(SightViewComponent sightView)
        {
            sightView.SetScale(sightView.ScaleEasingParameters.Ease(sightView.ScaleEasingTime));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowOrHideSightRadii()
        {
            mEntitySystem.ForEachActiveEntity(mShowOrHideSightRadiusForEntityDelegate);
        }

        /// <summary>
        /// Visibility is decided in stages, and each stage can only turn it off. The entity must
        /// provide sight to the commander and be alive. If enemy-owned, it must be actively
        /// attacking or be a missile. Unless it is the commander itself, it must also be in sight.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowOrHideSightRadiusForEntity(Entity<Pres> entity)
        {
            var playerEntityId = mCommandScheduler.CommanderEntityId;

            if (entity.HasComponent<SightViewComponent>())
            {
                var sightView = entity.GetComponent<SightViewComponent>();
                var showSightRadius = ProvidesSight(entity, mCommandScheduler.CommanderEntity);

                if (showSightRadius && !entity.IsAlive)
                {
                    showSightRadius = false;
                }

                if (showSightRadius && entity.IsOwnedByEnemyOf(mCommandScheduler.CommanderEntity))
                {
                    var attackable = false;

                    if (entity.TryGetComponent<AttackerComponent>(out var attacker) && attacker.IsAttackingActive)
                    {
                        attackable = true;    
                    }

                    attackable |= entity.HasComponent<MissileComponent>();

                    showSightRadius &= attackable;
                }

                if (showSightRadius && entity.Id != playerEntityId)
                {
                    var playerEntity = mEntitySystem.GetEntity(playerEntityId);
                    var playerVisionEmitterIds = mSightService.GetVisionEmitterIds(playerEntity, entity);

                    // This default applies when the sight service lists no emitters: the entity is
                    // in sight if any of its vision trackers is detected.
                    var inSight = entity.GetComponent<VisionReceiverComponent>().VisionTrackers.Any(kvp => kvp.Value.IsDetected);

                    if (playerVisionEmitterIds.Count > 0)
                    {
                        // With emitters listed, the earlier result is replaced, and EntityId.None
                        // among them means in sight at once. Otherwise, emitters are checked until
                        // one grants sight. An emitter whose owner is the commander's own player
                        // counts at once, an enemy-owned emitter counts only if this entity's
                        // tracker for it is detected, and other relationships add nothing.
                        inSight = playerVisionEmitterIds.Contains(EntityId.None);

                        for (var i = 0; i < playerVisionEmitterIds.Count && !inSight; ++i)
                        {
                            var emitterId = playerVisionEmitterIds[i];
                            var visionEmitterEntity = mEntityMap[emitterId];
                            var relationship = mEntitySystem.GetRelationship(visionEmitterEntity.GetComponent<CommanderComponent>().OwningEntityId, playerEntity.GetComponent<CommanderComponent>().OwningEntityId);
                            switch (relationship)
                            {
                                case EntityRelationship.Enemy:
                                    var detected = entity.GetComponent<VisionReceiverComponent>().VisionTrackers.TryGetValue(emitterId, out var vision) && vision.IsDetected;
                                    inSight |= detected;
                                    break;

                                case EntityRelationship.Player:
                                    inSight = true;
                                    break;
                            }
                        }
                    }

                    showSightRadius &= inSight;
                }

                if (showSightRadius)
                {
                    // Unity's bool conversion treats a null or destroyed GameObject as false. So a
                    // radius is spawned only when it is missing or inactive, not again each frame.
                    if (!sightView.SightRadiusInstance || !sightView.SightRadiusInstance.activeInHierarchy)
                    {
                        sightView.SpawnSightRadius();
                    }
                }
                else
                {
                    sightView.DespawnSightRadius();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ProvidesSight(Entity<Pres> visionProvider, Entity<Pres> visionReceiver)
        {
            // A provider gives sight if it is in the game's player-entity map, or if the sight
            // service says it provides vision on the receiver.
            return mGameAttributes.PlayerEntities.ContainsKey(visionProvider.Id) || mSightService.ProvidesVisionOnEntity(visionProvider, visionReceiver);
        }
    }
}
