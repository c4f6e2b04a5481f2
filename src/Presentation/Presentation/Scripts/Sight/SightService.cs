/*
 * Answers, on the presentation side, whether any registered observer can see a position, circle or
 * entity. The IUse bindings supply the entity map and subscribe handlers. Observer add and remove
 * events from the simulation-to-presentation system go to the base class's ObserverAdded and
 * ObserverRemoved, and observers-updated events rebuild the commander-to-observer map. Queries
 * walk the observer list from last to first, skip disabled or filtered observers, and test each
 * with a predicate against a radius from its sight data. Outside the Gameplay state the three
 * EntityCan overrides answer true.
 */
using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Numerics.Q64;
using Carbon.Core.Unity;
using Carbon.Audio;
using Carbon.Simulation;
using Carbon.Simulation.Combat;
using Carbon.Simulation.Data;
using Carbon.Simulation.EnemyActors;
using Carbon.Simulation.Statuses;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Vector2 = Carbon.Core.Numerics.Q64.Vector2;

namespace Carbon.Presentation.Unity
{
    public sealed class SightService : SightCheckerBase<Pres>,
        Carbon.Core.Services.IUse<EntityMap<Sim, Pres>>,
        Carbon.Core.Services.IUse<IEventSystem>,
        Carbon.Core.Services.IUse<IAsynchronousEventSystem>
    {
        /// <summary>
        /// The probe ray starts this high and runs twice this far down, covering heights from +1000
        /// to -1000.
        /// </summary>
        private const float kTerrainProbeHeight = 1000f;
        /// <summary>
        /// World height per tier when converting a terrain hit into a tier number.
        /// </summary>
        private const float kHeightTierHeight = 4f;

        /// <summary>
        /// Set by Bind and cleared by Unbind; every EntityCan query dereferences it, so those
        /// queries need it bound.
        /// </summary>
        private EntityMap<Sim, Pres> mEntityMap;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool EntityCanSeePosition(Entity<Pres> entity, Vector2 position)
        {
            // If no player manager exists at id 0 the normal sight test runs; any state other than
            // Gameplay makes everything visible.
            var playerMan = mEntityMap.GetOptional<IPlayerManager>(0);
            if (playerMan != null && playerMan.State != PlayerManagerState.Gameplay)
            {
               return true;
            }
            else
            {
               return EntityCanSee(entity, new CanSeePositionPresPredicate(position));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool EntityCanSeeCircle(Entity<Pres> entity, Circle circle)
        {
            var playerMan = mEntityMap.GetOptional<IPlayerManager>(0);
            if (playerMan != null && playerMan.State != PlayerManagerState.Gameplay)
            {
                return true;
            }
            else
            {
                return EntityCanSee(entity, new CanSeeCirclePresPredicate(circle));
            }
        }
        /// <summary>
        /// Uses the same circle predicate as EntityCanSeeCircle, so stealth detection gives the
        /// same answer as plain circle sight.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool EntityCanDetectStealthAtCircle(Entity<Pres> entity, Circle circle)
        {
            var playerMan = mEntityMap.GetOptional<IPlayerManager>(0);
            if (playerMan != null && playerMan.State != PlayerManagerState.Gameplay)
            {
                return true;
            }
            else
            {
                return EntityCanSee(entity, new CanSeeCirclePresPredicate(circle));
            }
        }

        /// <summary>
        /// Returns true at the first observer that passes every filter and the predicate, and false
        /// when no observers exist or all are skipped or fail.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityCanSee<TPredicate>(Entity<Pres> entity, TPredicate predicate)
        where TPredicate : ISightPresPredicate
        {
            var isVis = entity.GetOptional<IsVisible>();
            // Hidden buildables, world barricades and world bushes are never seen by any observer.
            if ((entity.Has<IBuildable>() && isVis != null && !isVis.Value) || (entity.Has<IsWorldBarricade>() || entity.Has<IsWorldBush>()))
            {
                return false;
            }
            // An entity counts as visible to all only when it lacks a sight-access list and
            // visibility rules are off. The access list is then null and the per-commander access
            // check below is skipped.
            bool visibleToAll = !entity.Has<VisibleToCommanderSightAccess>() && !mAreVisibilityRulesEnabled;
            var visibilityArray = visibleToAll ? null : entity.GetOptional<VisibleToCommanderSightAccess>()?.Commanders;

            for (int observerIndex = ObserverCount - 1; observerIndex >= 0; observerIndex--)
            {
                var observer = GetObserver(observerIndex);

                var teamComp = observer.GetOptional<AllianceComponent>();
                // Observers of the Independent alliance never grant sight.
                if (teamComp != null && teamComp.Alliance == Alliance.Independent) { continue; }

                var observerData = observer.GetOptional<SightObserverData>();
                // Observers with no sight data or with sight disabled contribute nothing.
                if (observerData == default(SightObserverData) || !observerData.Enabled) { continue; }

                // Player-only entities are seen only by observers whose commander is
                // player-controlled, which requires each observer reaching this point to carry a
                // Sim.Commander.
                if (entity.TryGet<IsPlayerOnlyVisible>(out var playerOnlyVisible) && !mCommanderInformation.IsPlayerControlled(observer.Get<Sim.Commander>().Ref))
                {
                    continue;
                }

                // The observer's own id serves as the commander reference for the access and
                // buildable checks.
                var observerCommander = new CommanderRef { ID = observer.ID };

                if (!visibleToAll
                    && !mCommanderInformation.CheckObserverCanSeeVisibleActor(observerCommander, visibilityArray))
                {
                    continue;
                }

                // The observer's 2D position is needed only for the buildable culling below.
                var observerPosition = mCompRepository.Get<Simulation.Components.TransformComponent>(observer.ID.ID).Position2;

                // visibility culling only if entity is buildable
                if (visibleToAll
                    && entity.TryGet(out IBuildable isBuildable)
                    && !IBuildingExtensions.ObserverCanSeeBuildable(observerCommander, observerPosition, isBuildable, mCommanderInformation))
                {
                    continue;
                }

                var ot = mCompRepository.Get<OrientedTransformComponent>(observer.ID.ID);
                var fanAngle = observerData.FanAngle;
                // The sight radius is the fan radius scaled to collider size plus any flash
                // increase; with FanRadius 10 and FlashViewRadiusIncrease 2 it is 10 × the
                // multiplier + 2.
                var viewRadius = observerData.FanRadius * SightCheckerBase<Sim>.kObserverRadiusToColliderCircleMultiplier;
                viewRadius += observerData.FlashViewRadiusIncrease;

                var vantage = mVantageUpdateService.GetVantage(observerData.VantageId);
                if (SimulationConfig.IsFlag(SimulationConfigData.Flags.EnableFanOrientingDisabling) && ShouldCheckOrientation(entity))
                {
                    if (predicate.Invoke(observer, viewRadius))
                    {
                        return true;
                    }
                }
                else
                {
                    if (predicate.Invoke(observer, viewRadius))
                    {
                        return true;
                    }
                }

            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCommanderCreatedEvent(CommanderCreatedEvent<Pres> ev)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnObserverAddedEvent(ObserverAddedEvent ev)
        {
            ObserverAdded(ev.CommanderRef);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnObserverRemovedEvent(ObserverRemovedEvent ev)
        {
            ObserverRemoved(ev.CommanderRef);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnObserversUpdatedEvent(ObserversUpdatedEvent ev)
        {
            // The map is rebuilt from scratch, so commanders missing from the event drop out.
            mCommanderToObserverMap.Clear();

            foreach (var cmdID in ev.CommandersList)
            {
                var entity = mEntityMap.Get(cmdID.ID);

                var commander = entity.Get<Sim.Commander>();
                // Keyed by the id in the entity's Sim.Commander reference, mapped to a reference
                // built from the listed id's value; each listed id must resolve to an entity
                // carrying Sim.Commander.
                mCommanderToObserverMap[commander.Ref.ID] = new CommanderRef { ID = cmdID.Value };
            }
        }

        // The terrain's height tier under a position on the ground.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ushort CurrentHeightTierAt(UnityEngine.Vector2 position)
        {
            // The 2D position's y becomes world z, and the ray points straight down from the probe
            // height.
            var probe = new Ray(new UnityEngine.Vector3(position.x, kTerrainProbeHeight, position.y), UnityEngine.Vector3.down);
            // Only colliders on the terrain layer are hit; a miss reports tier 0.
            if (!Physics.Raycast(probe, out var ground, kTerrainProbeHeight * 2f, 1 << Layers.kTerrainLayer))
            {
                return 0;
            }

            // A hit at y 9.5 gives 9.5 / 4 = 2.375, floored to tier 2; a hit at -3 floors to -1
            // and is clamped to 0.
            return (ushort)Mathf.Max(0, Mathf.FloorToInt(ground.point.y / kHeightTierHeight));
        }

        // The simulation ids of the observers whose sight covers the entity.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Carbon.Core.Collections.Collection<EntityId> GetVisionEmitterIds(Entity<Pres> player, Entity<Pres> entity)
        {
            // Entries follow observer order from last to first, each converted to its simulation
            // id through the entity map.
            var emitterIds = new Carbon.Core.Collections.Collection<EntityId>();
            for (int observerIndex = ObserverCount - 1; observerIndex >= 0; observerIndex--)
            {
                var observer = GetObserver(observerIndex);
                if (ObserverSees(observer, entity))
                {
                    emitterIds.Add(mEntityMap.Map(observer));
                }
            }

            return emitterIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ProvidesVisionOnEntity(Entity<Pres> visionProvider, Entity<Pres> visionReceiver)
        {
            // Vision is reported only when the provider is a registered observer; any other entity
            // yields false.
            for (int observerIndex = ObserverCount - 1; observerIndex >= 0; observerIndex--)
            {
                if (GetObserver(observerIndex) == visionProvider)
                {
                    return ObserverSees(visionProvider, visionReceiver);
                }
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ObserverSees(Entity<Pres> observer, Entity<Pres> entity)
        {
            // Unlike EntityCanSee, this applies no alliance, access or buildable filtering, only
            // enabled sight data and the distance predicate.
            var observerData = observer.GetOptional<SightObserverData>();
            if (observerData == default(SightObserverData) || !observerData.Enabled)
            {
                return false;
            }

            var position = entity.GetComponent<PresentationTransformComponent>().Position;
            var viewRadius = observerData.FanRadius * SightCheckerBase<Sim>.kObserverRadiusToColliderCircleMultiplier + observerData.FlashViewRadiusIncrease;
            // The presentation position's x and y are converted to Q64 reals to build the 2D point
            // tested by the predicate.
            return new CanSeePositionPresPredicate(new Vector2(Real.UnsafeFromFloat(position.x), Real.UnsafeFromFloat(position.y))).Invoke(observer, viewRadius);
        }

        #region Bindings

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<EntityMap<Sim, Pres>>.Bind(EntityMap<Sim, Pres> service)
        {
            mEntityMap = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<EntityMap<Sim, Pres>>.Unbind(EntityMap<Sim, Pres> service)
        {
            mEntityMap = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<IEventSystem>.Bind(IEventSystem presentationEventSystem)
        {
            // The same delegates are passed to Unsubscribe in Unbind, which is what lets those
            // subscriptions be removed.
            presentationEventSystem.Subscribe<CommanderCreatedEvent<Pres>>(OnCommanderCreatedEvent);
            presentationEventSystem.Subscribe<ObserversUpdatedEvent>(OnObserversUpdatedEvent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<IEventSystem>.Unbind(IEventSystem presentationEventSystem)
        {
            presentationEventSystem.Unsubscribe<CommanderCreatedEvent<Pres>>(OnCommanderCreatedEvent);
            presentationEventSystem.Unsubscribe<ObserversUpdatedEvent>(OnObserversUpdatedEvent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<IAsynchronousEventSystem>.Bind(IAsynchronousEventSystem simToPresEventSystem)
        {
            // These events arrive through the asynchronous system from the simulation, separate
            // from the presentation event system subscribed above.
            simToPresEventSystem.Subscribe<ObserverAddedEvent>(OnObserverAddedEvent);
            simToPresEventSystem.Subscribe<ObserverRemovedEvent>(OnObserverRemovedEvent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Carbon.Core.Services.IUse<IAsynchronousEventSystem>.Unbind(IAsynchronousEventSystem simToPresEventSystem)
        {
            simToPresEventSystem.Unsubscribe<ObserverAddedEvent>(OnObserverAddedEvent);
            simToPresEventSystem.Unsubscribe<ObserverRemovedEvent>(OnObserverRemovedEvent);
        }

        #endregion
    }
}
