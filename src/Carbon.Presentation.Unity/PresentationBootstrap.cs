/*
 * Builds, runs and tears down the presentation on one GameObject. Awake fills a single
 * ServiceContainer in a fixed order: event systems and the entity system, then asset, pool, audio,
 * simulation-facing, input and debug services, and then the processors, which also join as
 * services. It then sets up pooled components and entity initializers, binds every service, and
 * finally attaches each processor's handlers and sets it up. Update dispatches the simulation's
 * events, ticks the camera and input, dispatches presentation events and runs the processors in
 * list order. OnDestroy undoes this in reverse and clears the static state Awake set.
 */
using System.Linq;
using Carbon.Attributes;
using Carbon.Audio.Unity;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Graphs;
using Carbon.Core.Map;
using Carbon.Core.Metrics;
using Carbon.Core.Pooling;
using Carbon.Core.Rendering;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using Carbon.Core.Utility.Profiler;
using Carbon.Presentation.Data;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using Carbon.Simulation.Modules.AttributeIntercepts;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The presentation's start, called by Unity: it creates the presentation's event systems, entities, services and
    /// processors and joins them, ticks them each frame and tears them down in reverse order.
    /// </summary>
    public sealed class PresentationBootstrap : MonoBehaviour
    {
        // The simulation's state is shown as it last arrived.
        private const float kSubframeInterpolant = 1f;

        /// <summary>
        /// Set from the scene before the component wakes, and Awake reads every one of them. The
        /// attribute database must hold an FX-target pool, a GlobalAudioAttributes entry and a
        /// GameAttributes entry, because First() throws when nothing matches.
        /// </summary>
        [SerializeField] private InputServiceSettings m_InputServiceSettings;
        [SerializeField] private CameraServiceSettings m_CameraServiceSettings;
        [SerializeField] private bool m_ConfineCursor;
        [SerializeField] private LODGroupController m_LODGroupController;
        [SerializeField] private SightViewEasingAttributes m_SightViewEasingAttributes;
        [SerializeField] private PresentationAssetHolder m_PresentationAssetHolder;
        [SerializeField] private ResourceMaterialAssetHolder m_ResourceMaterialAssetHolder;
        [SerializeField] private BlueprintAssetHolder m_BlueprintAssetHolder;
        [SerializeField] private AttributeDatabase m_AttributeDatabase;
        [SerializeField] private AudioServiceSettings m_AudioServiceSettings;
        [SerializeField] private RTSGameMap m_GameMap;

        /// <summary>
        /// One container holds every service and processor, and BindAll and UnbindAll act on all of
        /// it.
        /// </summary>
        private readonly ServiceContainer mServices = new ServiceContainer();
        private readonly UpdateRegistry mUpdateRegistry = new UpdateRegistry();
        /// <summary>
        /// This list's order is the order of SetUp and of Process each frame, and OnDestroy walks
        /// it backwards.
        /// </summary>
        private readonly Collection<PresentationProcessor> mProcessors = new Collection<PresentationProcessor>();
        private CameraService mCameraService;
        private GameplayInputService mGameplayInputService;
        private CarbonProfilerLoggerView mProfilerLoggerView;
        private DebugAudioParamaterControlSourceService mControlSourceDebugView;
        private AudioParameterControlSourceService mControlSourceService;
        /// <summary>
        /// Reused each frame: it is cleared before GetControlSources fills it.
        /// </summary>
        private readonly Collection<AudioParameterControlSource> mControlSources = new Collection<AudioParameterControlSource>();

        public AsynchronousEventSystem SimToPresEventSystem { get; private set; }
        public SynchronousEventSystem PresEventSystem { get; private set; }
        public EntitySystem<Pres> EntitySystem { get; private set; }
        public EntityMap<Sim, Pres> EntityMap { get; private set; }
        public ServiceContainer Services { get { return mServices; } }

        private void Awake()
        {
            // The event systems come first: the entity system is built on PresEventSystem, and
            // CommandScheduler and SimController are built on SimToPresEventSystem.
            SimToPresEventSystem = mServices.Add(new AsynchronousEventSystem());
            // Wraps EventSystem.current, so a UI EventSystem must exist before this object wakes.
            PresEventSystem = mServices.Add(new SynchronousEventSystem { eventSystem = EventSystem.current });
            EntitySystem = mServices.Add(new EntitySystem<Pres>(PresEventSystem));
            EntityMap = mServices.Add(new EntityMap<Sim, Pres>());
            mServices.Add(mUpdateRegistry);
            // The bundle manager is a component on this GameObject, and the three asset holders
            // are stored in it under their ResourcePath keys.
            var bundleManager = mServices.Add(gameObject.AddComponent<AssetBundleManager>());
            bundleManager.AddAsset(ResourcePath.kPresentationAssetPath, m_PresentationAssetHolder);
            bundleManager.AddAsset(ResourcePath.kResourceMaterialAssetPath, m_ResourceMaterialAssetHolder);
            bundleManager.AddAsset(ResourcePath.kBlueprintAssetPath, m_BlueprintAssetHolder);
            // This pool manager is handed below to the model view and sight view initializers.
            var spawnPoolManager = mServices.Add(gameObject.AddComponent<SpawnPoolManager>());
            mServices.Add(m_AttributeDatabase);
            mServices.Add(new AssetHookService());
            mServices.Add(new PresentationAssetManager());
            // A second SpawnPoolManager, for FX. It is kept out of the container and given to
            // CarbonFXSpawner, and its spawn properties come from the first database pool whose
            // Target is FXPool.
            var fxPool = gameObject.AddComponent<SpawnPoolManager>();
            fxPool.PrefabPoolFactory = mServices.Add(new PresPrefabPoolFactory());
            fxPool.SpawnProperties = m_AttributeDatabase.Query<UnityObjectPoolAttributes>().First(pool => pool.Target == UnityObjectPoolAttributes.TargetPool.FXPool).SpawnProperties;
            mServices.Add(new CarbonFXSpawner(fxPool));
            var fxSpawnerService = mServices.Add(new FXSpawnerService());
            mServices.Add(new FXSpawnEventHandler());
            mServices.Add(new RequirementValidator<Pres>());

            var audioService = mServices.Add(new AudioService());
            mServices.Add(new StimulusResponseService());
            mServices.Add(new SpeechService());
            mServices.Add(m_AudioServiceSettings);
            mServices.Add(m_GameMap);
            mServices.Add(new WwiseNameService());
            mServices.Add(new AudioParameterControlSourceReader());
            mControlSourceService = mServices.Add(new AudioParameterControlSourceService());
            mServices.Add(new AudioViewController());
            mServices.Add(m_AttributeDatabase.Query<GlobalAudioAttributes>().First());
            mServices.Add(new EntityMaker<Pres, PresCreationPayload>(EntitySystem));
            mServices.Add(new SessionAudioService());
            mServices.Add(new SessionNISService());
            mServices.Add(new SessionSpeechService());
            mServices.Add(new UnityDebugDraw());
            // Static state: OnDestroy sets it back to null.
            PresPool.Current = new PresPool();
            var commandScheduler = mServices.Add(new CommandScheduler(SimToPresEventSystem));
            var gameAttributes = mServices.Add(m_AttributeDatabase.Query<GameAttributes>().First());
            ClientPres.RoutedInputService = mServices.Add(new LocalCommanderService());
            var sightService = mServices.Add(new SightService());
            mServices.Add(new ResolutionSettings());
            var simController = mServices.Add(new SimController(SimToPresEventSystem));
            var gridMapViewService = mServices.Add(new GridMapViewService());
            mServices.Add(new SimToPresGlobalIDFactory());
            // Casts from the brain's output camera, and its raycast plane mask holds the terrain
            // layer only.
            mServices.Add(new CarbonRaycaster(m_CameraServiceSettings.CinemachineBrain.OutputCamera) { CameraRaycastPlane = 1 << Layers.kTerrainLayer });
            mServices.Add(new CarbonProfilerLoggerService());

            var inputService = mServices.Add(new InputService(m_InputServiceSettings));
            inputService.SetSource(InputService.InputSourceType.SourceUnity);
            inputService.UserAPMCounter = new Counter("UserAPM");
            mCameraService = mServices.Add(new CameraService(m_CameraServiceSettings));
            var mapSpace = m_GameMap.GridRect.Space;
            // Bounds the gameplay rig by the map's grid space, flat in y: the centre is the
            // midpoint of each axis and the size is the space's width and height. For example, X =
            // -100 and XMax = 100 give a centre x of (-100 + 100) / 2 = 0 and a width of 200.
            mCameraService.SetGameplayRigBounds(new Bounds(new Vector3((mapSpace.X + mapSpace.XMax).ToFloat() / 2f, 0f, (mapSpace.Y + mapSpace.YMax).ToFloat() / 2f), new Vector3(mapSpace.Width.ToFloat(), 0f, mapSpace.Height.ToFloat())));
            mGameplayInputService = mServices.Add(new GameplayInputService());
            mServices.Add(new UnityCursorService(m_ConfineCursor));

            gameObject.AddComponent<DebuggerHost>();
            mProfilerLoggerView = mServices.Add(new CarbonProfilerLoggerView());
            // Both debug views are registered with DebuggerHost here and unregistered in
            // OnDestroy.
            DebuggerHost.Register(new DebuggerEntry(mProfilerLoggerView));
            mControlSourceDebugView = mServices.Add(new DebugAudioParamaterControlSourceService());
            DebuggerHost.Register(new DebuggerEntry(mControlSourceDebugView));
            mServices.Add(new CameraVisualizer());
            // Culls each entity by its ModelView's model instance, and entities without a pooled
            // ModelView give null.
            mServices.Add(new ViewCulling<Pres>(EntitySystem, entity => entity.HasPooledComponent<ModelView>() ? entity.GetPooledComponent<ModelView>().ModelInstance : null));
            var shapeMaterialControllers = mServices.Add(new ShapeMaterialControllers());
            var decalMaterialBank = mServices.Add(new TargetingDecalMaterialBank());
            // The decal bank gets the shaders the shape controllers require, plus three targeting
            // shaders.
            decalMaterialBank.AddMaterials(shapeMaterialControllers.RequiredShaders());
            decalMaterialBank.AddMaterials(new[] { Shaders.PlayerTargetedAbilityRange, Shaders.NullAbilityTargeting, Shaders.PlacementFeedback });

            mProcessors.Add(new ModelViewProcessor(EntityMap));
            mProcessors.Add(new LODProcessor(EntityMap, PresEventSystem, commandScheduler, m_LODGroupController));
            mProcessors.Add(new SightViewProcessor(EntityMap, commandScheduler, gameAttributes, sightService));
            mProcessors.Add(new FXProcessor(EntityMap));
            mProcessors.Add(new AudioViewProcessor());
            mProcessors.Add(new SessionMusicProcessor());
            mProcessors.Add(new DamageViewProcessor(EntityMap, gameAttributes, commandScheduler, mServices.Get<CarbonFXSpawner>()));
            mProcessors.Add(new ProjectileViewProcessor(EntityMap));
            mProcessors.Add(new InteractableViewProcessor());
            mProcessors.Add(new SpeechViewProcessor());
            mProcessors.Add(new AbilityViewCollectionProcessor(PresEventSystem, simController, EntityMap));
            mProcessors.Add(new ProductionViewProcessor(EntityMap, commandScheduler, PresEventSystem));
            // Each processor is also a service, so BindAll hands it the entity system through
            // IUse<EntitySystem<Pres>>.
            foreach (var processor in mProcessors)
            {
                mServices.Add(processor);
            }

            // Pooled component IDs and the FX host pool are set up before the initializers are
            // registered, and each is shut down in OnDestroy.
            var poolManager = new PoolManager();
            ModelView.InitializePooledComponentID(EntitySystem, poolManager);
            FXHostPayload.InitializePool(poolManager);
            AbilityViewCollectionComponent.InitializePooledComponentID(EntitySystem, poolManager);
            EntitySystem.RegisterInitializer(AttributeTypes.ModelView, ModelViewInitializer.CreateInitializer(spawnPoolManager, bundleManager, PresEventSystem));
            EntitySystem.RegisterInitializer(AttributeTypes.AbilityPowerNetworkProvider, PowerGridProviderViewInitializer.CreateInitializer(bundleManager));
            EntitySystem.RegisterInitializer<SightViewAttributes>(SightViewInitializer.CreateInitializer(spawnPoolManager, bundleManager, PresEventSystem, m_SightViewEasingAttributes));
            EntitySystem.RegisterInitializer<FXViewAttributes>(FXViewInitializer.CreateInitializer(fxSpawnerService));
            EntitySystem.RegisterInitializer<AudioParameterAttributes>(AudioParameterInitializer.CreateInitializer(audioService));
            EntitySystem.RegisterInitializer<AudioViewAttributes>(AudioViewInitializer.CreateInitializer(audioService, PresEventSystem));
            EntitySystem.RegisterInitializer<DamageViewAttributes>(DamageViewInitializer.Initializer);
            // Projectiles get both a manager, ProjectileService, and an initializer.
            EntitySystem.RegisterManager(new ProjectileService());
            EntitySystem.RegisterInitializer<ProjectileAttributes>(ProjectileViewInitializer.Initializer);
            EntitySystem.RegisterInitializer<InteractionViewAttributes>(InteractableViewInitializer.CreateInitializer(PresEventSystem));
            EntitySystem.RegisterInitializer<SelectableViewAttributes>(SelectableViewInitializer.CreateInitializer(PresEventSystem));
            EntitySystem.RegisterInitializer<SpeechViewAttributes>(SpeechViewInitializer.Initializer);
            EntitySystem.RegisterInitializer<AbilityCollectionAttributes>(AbilityViewCollectionInitializer.Initializer);

            // Runs once every service and processor is in the container; after it, SetUp can read
            // each processor's entity system.
            mServices.BindAll();
            AbilityPresHelpers.Init(gridMapViewService, mServices.Get<RequirementValidator<Pres>>());

            // Each processor attaches its handlers and then sets up, one by one in list order.
            foreach (var processor in mProcessors)
            {
                processor.AttachHandlers(SimToPresEventSystem, PresEventSystem);
                processor.SetUp();
            }
        }

        private void Update()
        {
            // Simulation events are dispatched first, so the camera, input and processors see this
            // frame's state, and presentation events are dispatched after input has ticked.
            SimToPresEventSystem.DispatchEvents();
            mUpdateRegistry.Update();
            mCameraService.Update();
            mCameraService.GameplayCameraRig.UpdateRig();
            mGameplayInputService.Tick();
            PresEventSystem.DispatchEvents();
            mControlSources.Clear();
            // Expired control sources in the default channel are deactivated before the positions
            // of the remaining sources are updated.
            mControlSourceService.DeactivateExpiredControlSourcesInChannel(default, mControlSourceService.GetControlSources(mControlSources));
            mControlSourceService.UpdateControlSourcePositions();

            foreach (var processor in mProcessors)
            {
                // Every processor gets the same entity system, an interpolant of 1 and Unity's
                // frame delta.
                processor.Process(EntitySystem, kSubframeInterpolant, Time.deltaTime);
            }
        }

        private void OnDestroy()
        {
            // Processors come down in the reverse order of setup, each removing its handlers
            // before its TearDown.
            for (var i = mProcessors.Count - 1; i >= 0; --i)
            {
                mProcessors[i].RemoveHandlers(SimToPresEventSystem, PresEventSystem);
                mProcessors[i].TearDown();
            }

            // The entries are built afresh around the same views that were registered in Awake.
            DebuggerHost.Unregister(new DebuggerEntry(mProfilerLoggerView));
            DebuggerHost.Unregister(new DebuggerEntry(mControlSourceDebugView));
            // Services are unbound before the static helpers and pools are shut down and
            // PresPool.Current is cleared.
            mServices.UnbindAll();
            AbilityPresHelpers.Shutdown();
            ModelView.ShutdownPooledComponentID();
            AbilityViewCollectionComponent.ShutdownPooledComponentID();
            FXHostPayload.ShutdownPool();
            PresPool.Current = null;
        }
    }
}
