/*
 * Moves model views along with their entities each frame and applies simulation and presentation
 * events to them. Process walks every pooled ModelView, spawning its instance at the entity's
 * transform the first time and moving it on later frames. Each event handler maps a simulation
 * entity to its presentation entity through mEntityMapper and checks that the entity is alive and
 * has a ModelView. It then changes submesh visibility, the material override, the ghost overlay or
 * the outline. The asset bundle service must be bound before any material event arrives.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Collections;
using Carbon.Core.Data;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Components;
using Carbon.Simulation.Data;
using Carbon.Simulation.ModelViewTypes;
using Carbon.Simulation.Util;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public sealed class ModelViewProcessor : PresentationProcessor, IUse<AssetBundleManager>, IUse<ICommandScheduler>
    {
        private readonly EntityMap<Sim, Pres> mEntityMapper;
        /// <summary>
        /// A cached delegate, so Process passes the same instance every frame instead of creating a
        /// new one per call.
        /// </summary>
        private readonly System.Action<Entity<Pres>> mProcessModelView;

        private ICommandScheduler mCommandScheduler;
        private AssetBundleManager mBundleManager;

        /// <summary>
        /// Filled by OnInventoryRegistrationEvent and shared by all entities, so the latest
        /// registration for each slot wins.
        /// </summary>
        private InventoryAttributes mHealthAttributes;
        private InventoryAttributes mBarrierAttributes;
        /// <summary>
        /// Shared by all entities. The Neutral diplomacy case lowers its alpha to 0.5, and the
        /// material override event resets it to white.
        /// </summary>
        private Color mGhostStageColor;

        public ModelViewProcessor(EntityMap<Sim, Pres> entityMapper)
        {
            mEntityMapper = entityMapper;
            mProcessModelView = ProcessModelView;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AttachHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            simToPresEventSystem.Attach<ConstructionEnqueuedEvent>(OnConstructionEnqueuedEvent);
            simToPresEventSystem.Attach<ConstructionStartedEvent>(OnConstructionStartedEvent);

            presEventSystem.Attach<ToggleMeshActionEvent>(OnToggleMeshActionEvent);
            presEventSystem.Attach<ToggleNamedMeshActionEvent>(OnToggleNamedMeshActionEvent);
            presEventSystem.Attach<SetModelMaterialOverrideEvent>(OnSetModelMaterialOverrideEvent);
            presEventSystem.Attach<SetModelMaterialByDiplomacyStateEvent>(OnSetModelMaterialByDiplomacyStateEvent);
            presEventSystem.Attach<ClearModelMaterialOverrideEvent>(OnClearModelMaterialOverrideEvent);
            presEventSystem.Attach<InventoryRegistrationEvent<Pres>>(OnInventoryRegistrationEvent);
            presEventSystem.Attach<InventoryTransactionHandlingModeChangedEvent>(OnInventoryTransactionHandlingModeChangedEvent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RemoveHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            simToPresEventSystem.Detach<ConstructionEnqueuedEvent>(OnConstructionEnqueuedEvent);
            simToPresEventSystem.Detach<ConstructionStartedEvent>(OnConstructionStartedEvent);

            presEventSystem.Detach<ToggleMeshActionEvent>(OnToggleMeshActionEvent);
            presEventSystem.Detach<ToggleNamedMeshActionEvent>(OnToggleNamedMeshActionEvent);
            presEventSystem.Detach<SetModelMaterialOverrideEvent>(OnSetModelMaterialOverrideEvent);
            presEventSystem.Detach<SetModelMaterialByDiplomacyStateEvent>(OnSetModelMaterialByDiplomacyStateEvent);
            presEventSystem.Detach<ClearModelMaterialOverrideEvent>(OnClearModelMaterialOverrideEvent);
            presEventSystem.Detach<InventoryRegistrationEvent<Pres>>(OnInventoryRegistrationEvent);
            presEventSystem.Detach<InventoryTransactionHandlingModeChangedEvent>(OnInventoryTransactionHandlingModeChangedEvent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetUp()
        {
            // Gives the ghost outline colour and the inventory attribute holders their starting
            // values before any event arrives.
            mGhostStageColor = Color.white;
            mHealthAttributes = new InventoryAttributes();
            mBarrierAttributes = new InventoryAttributes();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void TearDown()
        {
        }

        // Run Modelview Processing Per Entity
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Process(EntitySystem<Pres> entitySystem, float subframeInterpolant, float deltaTime)
        {
            entitySystem.ForEachPooledComponent(mProcessModelView);
        }

        /// <summary>
        /// Expects the entity to have a PresentationEntityComponent. The instance is spawned here,
        /// lazily, rather than at Reserve time, and a failed spawn is tried again next frame
        /// because ModelInstance stays null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessModelView(Entity<Pres> entity)
        {
            ModelView modelView = entity.GetPooledComponent<ModelView>();
            Transform entityTransform = entity.GetComponent<PresentationEntityComponent>().Transform;

            // The model instance stands where its entity is.
            if (modelView.ModelInstance == null)
            {
                modelView.SpawnModelInstance(entityTransform.position, entityTransform.rotation);
            }
            else
            {
                modelView.ModelInstance.transform.SetPositionAndRotation(entityTransform.position, entityTransform.rotation);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConstructionEnqueuedEvent(ConstructionEnqueuedEvent ev)
        {
            Entity<Sim> unit = ev.Subject;
            // Only construction slots whose number is below the integer value of
            // InventoryBasedMeshes.Default switch the ghost on.
            if (unit.IsAlive && ev.ConstructionSlot < (int)InventoryBasedMeshes.Default)
            {
                ToggleModelViewGhostState(ev.Subject, true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnConstructionStartedEvent(ConstructionStartedEvent ev)
        {
            Entity<Sim> unit = ev.Subject;
            // The start of construction turns the ghost on for any live subject, with no slot
            // check.
            if (unit.IsAlive)
            {
                ToggleModelViewGhostState(ev.Subject, true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnToggleMeshActionEvent(ToggleMeshActionEvent ev)
        {
            // The mapper is checked before the lookup, and the mapped entity may still be null,
            // dead or without a ModelView.
            if (!mEntityMapper.Exists(ev.Subject))
            {
                return;
            }

            Entity<Pres> presEntity = mEntityMapper[ev.Subject];
            if ((presEntity == null) || !presEntity.IsAlive || !presEntity.HasPooledComponent<ModelView>())
            {
                return;
            }

            ModelView modelView = presEntity.GetPooledComponent<ModelView>();
            modelView.SetSubmeshState(ev.Submesh, ev.State);
            // Neutral, Team1 and Team2 are kept mutually exclusive: the named submesh gets the
            // event's state and the other two get its inverse. For example, Team1 on leaves
            // Neutral and Team2 off, while Team1 off turns both of them on. Other submesh types
            // change only themselves.
            if (ev.Submesh == SubmeshTypes.Neutral)
            {
                modelView.SetSubmeshState(SubmeshTypes.Team1, !ev.State);
                modelView.SetSubmeshState(SubmeshTypes.Team2, !ev.State);
            }
            else if (ev.Submesh == SubmeshTypes.Team1)
            {
                modelView.SetSubmeshState(SubmeshTypes.Neutral, !ev.State);
                modelView.SetSubmeshState(SubmeshTypes.Team2, !ev.State);
            }
            else if (ev.Submesh == SubmeshTypes.Team2)
            {
                modelView.SetSubmeshState(SubmeshTypes.Team1, !ev.State);
                modelView.SetSubmeshState(SubmeshTypes.Neutral, !ev.State);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnToggleNamedMeshActionEvent(ToggleNamedMeshActionEvent ev)
        {
            if (!mEntityMapper.Exists(ev.Subject))
            {
                return;
            }

            Entity<Pres> presEntity = mEntityMapper[ev.Subject];
            if ((presEntity == null) || !presEntity.IsAlive || !presEntity.HasPooledComponent<ModelView>())
            {
                return;
            }

            ModelView modelView = presEntity.GetPooledComponent<ModelView>();
            modelView.SetNamedSubmeshState(ev.Submesh, ev.State);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSetModelMaterialOverrideEvent(SetModelMaterialOverrideEvent ev)
        {
            if (!mEntityMapper.Exists(ev.Subject))
            {
                return;
            }

            Entity<Pres> presEntity = mEntityMapper[ev.Subject];
            if ((presEntity == null) || !presEntity.IsAlive || !presEntity.HasPooledComponent<ModelView>())
            {
                return;
            }

            ModelView modelView = presEntity.GetPooledComponent<ModelView>();

            // A new Material copy is made on each event, so the texture and colour copy in
            // AdditionalMaterialPropertyCopy changes this view's copy and not the shared asset.
            ResourceMaterialAssetHolder assetHolder = mBundleManager.GetAsset<ResourceMaterialAssetHolder>(ResourcePath.kResourceMaterialAssetPath);
            modelView.OverriddenMaterial = new Material(assetHolder.ModelViewMaterials[ev.AssetIndex]);

            mGhostStageColor = Color.white;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSetModelMaterialByDiplomacyStateEvent(SetModelMaterialByDiplomacyStateEvent ev)
        {
            if (!mEntityMapper.Exists(ev.Subject))
            {
                return;
            }

            Entity<Pres> presEntity = mEntityMapper[ev.Subject];
            if ((presEntity == null) || !presEntity.IsAlive || !presEntity.HasPooledComponent<ModelView>())
            {
                return;
            }

            ModelView modelView = presEntity.GetPooledComponent<ModelView>();

            ResourceMaterialAssetHolder assetHolder = mBundleManager.GetAsset<ResourceMaterialAssetHolder>(ResourcePath.kResourceMaterialAssetPath);
            // Allied clears the override, which puts the original materials back, while Hostile
            // and HideHostile put on the enemy visualisation material. Both switch the ghost
            // overlay off, but with an override set that call only records the flag. Neutral and
            // all other states change only the outline colour.
            switch (ev.DiplomacyState)
            {
                case DiplomacyStates.Allied:
                    {
                        modelView.OverriddenMaterial = null;
                        modelView.ToggleGhostOverlay(false);
                        break;
                    }
                case DiplomacyStates.Hostile:
                case DiplomacyStates.HideHostile:
                    {
                        modelView.OverriddenMaterial = new Material(assetHolder.ModelViewMaterials[(int)ResourceMaterialAssetHolder.MaterialType.kMaterialTypeVisualisationEnemy]);
                        modelView.ToggleGhostOverlay(false);
                        break;
                    }
                case DiplomacyStates.Neutral:
                    {
                        // This writes into the shared field, so the half alpha stays for later
                        // Neutral events until an override event resets the colour to white.
                        mGhostStageColor.a = 0.5f;
                        modelView.OutlineColour = mGhostStageColor;
                        break;
                    }
                default:
                    {
                        modelView.OutlineColour = Color.black;
                        break;
                    }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnClearModelMaterialOverrideEvent(ClearModelMaterialOverrideEvent ev)
        {
            if (!mEntityMapper.Exists(ev.Subject))
            {
                return;
            }

            Entity<Pres> presEntity = mEntityMapper[ev.Subject];
            if ((presEntity == null) || !presEntity.IsAlive || !presEntity.HasPooledComponent<ModelView>())
            {
                return;
            }

            ModelView modelView = presEntity.GetPooledComponent<ModelView>();

            // Clearing the override puts the recorded original materials back and reruns the team
            // ramp.
            modelView.OutlineColour = Color.black;
            modelView.OverriddenMaterial = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnInventoryRegistrationEvent(InventoryRegistrationEvent<Pres> ev)
        {
            // The event's attributes are copied rather than kept, and other slot types are
            // ignored.
            if (ev.Type == (int)InventorySlots.Health)
            {
                mHealthAttributes.Copy(ev.Attributes);
            }
            else if (ev.Type == (int)InventorySlots.Barrier)
            {
                mBarrierAttributes.Copy(ev.Attributes);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnInventoryTransactionHandlingModeChangedEvent(InventoryTransactionHandlingModeChangedEvent ev)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToggleModelViewGhostState(Entity<Sim> simEntity, bool ghostViewState)
        {
            // Takes a simulation entity and maps it to its presentation entity first.
            if (!mEntityMapper.Exists(simEntity))
            {
                return;
            }

            Entity<Pres> presEntity = mEntityMapper[simEntity];
            if ((presEntity == null) || !presEntity.IsAlive || !presEntity.HasPooledComponent<ModelView>())
            {
                return;
            }

            ModelView modelView = presEntity.GetPooledComponent<ModelView>();

            // While an override material is set, the ghost state is left alone, so the override
            // stays visible.
            if (modelView.OverriddenMaterial != null)
            {
                // Ghost override not permitted on overlays.
                return;
            }

            modelView.ToggleGhostOverlay(ghostViewState);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToggleModelViewShieldState(Entity<Pres> presEntity, bool shieldViewState)
        {
            // Unlike the ghost variant, this takes a presentation entity directly and makes no
            // existence or component checks, so the caller must make sure a ModelView is present.
            ModelView modelView = presEntity.GetPooledComponent<ModelView>();

            if (modelView.OverriddenMaterial != null)
            {
                // Shield override not permitted on overlays.
                return;
            }

            modelView.ToggleShieldOverlay(shieldViewState);
        }

        //- IUse<AssetBundleManager>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AssetBundleManager>.Bind(AssetBundleManager service)
        {
            // The material event handlers read mBundleManager, so this binding has to happen
            // before they run; Unbind sets it back to null.
            mBundleManager = service;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AssetBundleManager>.Unbind(AssetBundleManager service)
        {
            mBundleManager = null;
        }

        //- IUse<ICommandScheduler>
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
    }
}
