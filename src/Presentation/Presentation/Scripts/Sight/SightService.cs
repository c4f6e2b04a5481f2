using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Numerics.Q64;
using Carbon.Core.Attributes;
using Carbon.Audio;
using Carbon.Simulation;
using Carbon.Simulation.Combat;
using Carbon.Simulation.Data;
using Carbon.Simulation.EnemyActors;
using Carbon.Simulation.Screenshake;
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
        private EntityMap<Sim, Pres> mEntityMap;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool EntityCanSeePosition(Entity<Pres> entity, Vector2 position)
        {
            var playerMan = mEntityMap.GetOptional<IPlayerManager>(0);
            if (playerMan != null && playerMan.State != PlayerManagerState.Gameplay)
            {
               return true;
            }
            else
            {
               return EntityCanSee(entity, new SightPositionPredicate(position));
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
                return EntityCanSee(entity, new SightCirclePredicate(circle));
            }
        }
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
                return EntityCanSee(entity, new SightStealthPredicate(circle));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EntityCanSee<TPredicate>(Entity<Pres> entity, TPredicate predicate)
        where TPredicate : ISightPresPredicate
        {
            var isVis = entity.GetOptional<IsVisible>();
            if ((entity.Has<IBuildable>() && isVis != null && !isVis.Value) || (entity.Has<IsWorldBarricade>() || entity.Has<IsWorldBush>()))
            {
                return false;
            }
            bool visibleToAll = !entity.Has<VisibleToCommanderSightAccess>() && !mAreVisibilityRulesEnabled;
            var visibilityArray = visibleToAll ? null : entity.Get<VisibleToCommanderSightAccess>().Commanders;

            for (int obindex = OBserverCount - 1; obindex >= 0; obindex--)
            {
                var observer = GetObserver(obindex);

                var teamComp = observer.GetOptional<AllianceComponent>();
                if (teamComp != null && teamComp.Alliance == Alliance.Independent) { continue; }

                var observerData = observer.GetOptional<SightObserverData>();
                if (observerData == default(SightObserverData) || !observerData.Enabled) { continue; }

                if (entity.TryGet<IsPlayerOnlyVisible>(out var playerOnlyVisible) && !mCommanderInformation.IsPlayerControlled(observer.Get<Sim.Commander>().Commander))
                {
                    continue;
                }

                var observedCommander = new CommanderRef { ID = observer.ID };

                if (!visibleToAll
                    && !mCommanderInformation.CheckObserverCanSeeVisibleActor(observedCommander, visibilityArray))
                {
                    continue;
                }

                var observerPosition = mCompRepository.Get<TransformComponent>(observer.ID.ID).Position2;

                // visibility culling only if entity is buildable
                if (visibleToAll
                    && entity.TryGet(out IBuildable isBuildable)
                    && !IBuildingExtensions.ObserverCanSeeBuildable(observedCommander, observerPosition, isBuildable, mCommanderInformation))
                {
                    continue;
                }

                var ot = mCompRepository.Get<OrientedTransformComponent>(observer.ID.ID);
                var fanAngle = observerData.FanAngle;
                var viewRadius = observerData.FanRadius * SightCheckerBase<Sim>.kObserverRadiusToColliderCircleMultiplier;
                viewRadius += observerData.FlashViewRadiusIncrease;

                var vantage = mVantageUpdateService.GetVantage(observerData.VantageId);
                if (SimulationConfig.IsFlag(SimulationConfigData.Flags.EnableFanOrientingDisabling) && ShouldCheckOrientation(entity))
                {
                    if (predicate.CheckSight(observerPosition, ot.Orientation, fanAngle, viewRadius, vantage.VantageHeight, vantage.VantagePosition))
                    {
                        return true;
                    }
                }
                else
                {
                    if (predicate.CheckSight(observerPosition, null, fanAngle, viewRadius, vantage.VantageHeight, vantage.VantagePosition))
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
            mCommanderToObserverMap.Clear();

            foreach (var cmdID in ev.CommandersList)
            {
                var entity = mEntityMap.Get(cmdID.ID);

                var commander = entity.Get<Sim.Commander>();
                mCommanderToObserverMap[commander.Commander.ID] = new CommanderRef { ID = cmdID.Value };
            }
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
