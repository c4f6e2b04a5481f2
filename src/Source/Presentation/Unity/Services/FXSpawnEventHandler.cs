/*
 * Connects simulation FX events to the presentation FX spawner. Services arrive through the IUse
 * Bind calls; SetUp then subscribes three handlers on the sim-to-presentation receiver, and
 * TearDown removes the same three. A trigger event either posts a load-complete event on client
 * sims or reserves a pooled FXBaseComponent and spawns the bound prefab. Stop events and an
 * entity's release or destruction tick the spawner and then visit its FX with a DespawnHandle
 * visitor.
 */
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Logging;
using Carbon.Core.Services;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;
using ILogger = Carbon.Core.Logging.ILogger;

namespace Carbon.Presentation.Unity
{
    public class FXSpawnEventHandler : ISetUp,
        IUse<ISimController>,
        IUse<EntityMap<Sim, Pres>>,
        IUse<IEventSystem>,
        IUse<IFXSpawnerService>
    {
        private IEventSystem mPresEventSystem;
        private IEventReceiver mSimToPresEventSystem;
        private IFXSpawnerService mFXSpawnerService;
        private EntityMap<Sim, Pres> mEntityMap;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISetUp.SetUp()
        {
            // ISimController must be bound first, since subscribing reads mSimToPresEventSystem.
            AddEventHandlers();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISetUp.TearDown()
        {
            RemoveEventHandlers();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddEventHandlers()
        {
            // These subscriptions must match the three removals in RemoveEventHandlers, or a
            // handler is left attached after TearDown.
            mSimToPresEventSystem.Add<TriggerBoundFXEvent>(OnTriggerBoundFXActionEvent);
            mSimToPresEventSystem.Add<StopBoundFXEvent>(OnStopBoundFXActionEvent);
            mSimToPresEventSystem.Add<EntityLifetimeStageEvent<Pres>>(OnEntityLifetimeStageEvent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveEventHandlers()
        {
            mSimToPresEventSystem.Remove<TriggerBoundFXEvent>(OnTriggerBoundFXActionEvent);
            mSimToPresEventSystem.Remove<StopBoundFXEvent>(OnStopBoundFXActionEvent);
            mSimToPresEventSystem.Remove<EntityLifetimeStageEvent<Pres>>(OnEntityLifetimeStageEvent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTriggerBoundFXActionEvent(TriggerBoundFXEvent ev)
        {
            bool isClientSim = ev.Sim.IsClientSim();
            // Client sims skip the event only when it asks for that; otherwise they take the
            // load-event path below.
            if (ev.IgnoreIfClientSim && isClientSim)
            {
                return;
            }

            BoundFXAttribute boundFx = ev.BoundFX;
            Entity<Pres> entity = ev.Entity;
            Entity<Pres> endEntity = ev.EndPoint.Entity;
            
            CarbonLogger.LogDebug(LogTag.TriggerBoundFX, () => $"[FXSpawnEventHandler] Triggering BoundFX {boundFx.ToString()} for Entity:{entity.Index.Value}");

            // For a dead entity only an error is logged; nothing is loaded or spawned.
            if (!EntityCollection<Pres>.IsAlive(entity))
            {
                CarbonLogger.LogError(LogTag.TriggerBoundFX, $"[FXSpawnEventHandler] Entity:{entity.Index.Value} is dead.");
            }
            else
            {
                FXLoadCompleteEvent loadFXEvent;
                
                // Client sims return after posting an FXLoadCompleteEvent on the entity's own
                // event system, and never reach the prefab lookup or the spawner.
                if (isClientSim)
                {
                    loadFXEvent = FXLoadCompleteEvent.GetEvent(entity, boundFx.PrefabPath, boundFx.ParticleBinding);
                    entity.EventSystem.Post(loadFXEvent);
                    return;
                }

                GameObject prefab = PresentationAssetManager.Instance.GetAsset(boundFx.PrefabPath);
                string poolLabel = Carbon.Core.Unity.FXSpawnerService.kBoundFXPoolLabel;
                // The pooled component carries the event's end point, scale, tint and local
                // offsets to the spawned prefab.
                FXBaseComponent fxComponent = FXBaseComponent.Reserve(boundFx, ev.EndPoint, ev.AdditionalScale, ev.AdditionalTint, ev.LocalPositionOffset, ev.LocalRotationOffset);
                
                mFXSpawnerService.Spawn(prefab, poolLabel, entity, fxComponent);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStopBoundFXActionEvent(StopBoundFXEvent ev)
        {
            // Stop events whose sim entity has no presentation entity in the map are ignored.
            if (mEntityMap.TryGetValue(ev.Entity, out Entity<Pres> presEntity))
            {
                StopBoundFXEvent.FXStopType fxStopType = ev.FxStopType;
                BoundFXAttribute fxAttribute = ev.BoundFX;
                // The spawner is ticked before the visit in both stop paths and in the lifetime
                // handler.
                mFXSpawnerService.Tick();
                // AllInstanceOfFX matches by the BoundFX attribute alone; SingleIteration matches
                // by an FXStopEvent built from the attribute and the presentation entity; other
                // stop types do nothing.
                if (fxStopType == StopBoundFXEvent.FXStopType.AllInstanceOfFX)
                {
                    CarbonLogger.LogDebug(LogTag.TriggerBoundFX, () => $"[FXSpawnEventHandler] Stopping ALL BoundFX on target EntityId {ev.Entity.Index} for BoundFX {fxAttribute.ToString()}");
                    FXSpawnVisitors.DespawnHandle<FXBaseComponent, BoundFXAttribute> visitor = new FXSpawnVisitors.DespawnHandle<FXBaseComponent, BoundFXAttribute>(fxAttribute);
                    mFXSpawnerService.Visit(visitor.Visit);
                }
                else if (fxStopType == StopBoundFXEvent.FXStopType.SingleIteration)
                {
                    FXSpawnVisitors.DespawnHandle<FXBaseComponent, FXStopEvent> visitor = new FXSpawnVisitors.DespawnHandle<FXBaseComponent, FXStopEvent>(FXStopEvent.GetEvent(fxAttribute, presEntity));
                    mFXSpawnerService.Visit(visitor.Visit);
                }
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEntityLifetimeStageEvent(EntityLifetimeStageEvent<Pres> ev)
        {
            EntityLifetimeStage lifetimeStage = ev.CurrentStage;
            // Only the Releasing and Destroying stages act; every other stage is ignored.
            switch (lifetimeStage)
            {
                case EntityLifetimeStage.Releasing:
                case EntityLifetimeStage.Destroying:
                {
                    Entity<Pres> entity = ev.Entity;
                    mFXSpawnerService.Tick();
                    // The stop event is built with a null binding and only the entity.
                    FXSpawnVisitors.DespawnHandle<FXBaseComponent, FXStopEvent> visitor = new FXSpawnVisitors.DespawnHandle<FXBaseComponent, FXStopEvent>(FXStopEvent.GetEvent(null, entity));
                    mFXSpawnerService.Visit(visitor.Visit);
                    break;
                }
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ISimController>.Bind(ISimController service)
        {
            // The receiver is handed back through an out parameter instead of being returned.
            service.GetSimToPresEventSystem(out mSimToPresEventSystem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<ISimController>.Unbind(ISimController service)
        {
            // Cleared on unbind; a later SetUp or TearDown needs a new Bind first.
            mSimToPresEventSystem = default;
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
        void IUse<IFXSpawnerService>.Bind(IFXSpawnerService service)
        {
            mFXSpawnerService = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IFXSpawnerService>.Unbind(IFXSpawnerService service)
        {
            mFXSpawnerService = null;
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
    }
}
