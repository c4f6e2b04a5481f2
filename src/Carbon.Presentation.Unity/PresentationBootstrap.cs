using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Metrics;
using Carbon.Core.Rendering;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using Carbon.Core.Utility.Profiler;
using Carbon.Simulation;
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

        [SerializeField] private InputServiceSettings m_InputServiceSettings;
        [SerializeField] private CameraServiceSettings m_CameraServiceSettings;
        [SerializeField] private bool m_ConfineCursor;

        private readonly ServiceContainer mServices = new ServiceContainer();
        private readonly UpdateRegistry mUpdateRegistry = new UpdateRegistry();
        private readonly Collection<PresentationProcessor> mProcessors = new Collection<PresentationProcessor>();
        private CameraService mCameraService;
        private GameplayInputService mGameplayInputService;
        private CarbonProfilerLoggerView mProfilerLoggerView;

        public AsynchronousEventSystem SimToPresEventSystem { get; private set; }
        public SynchronousEventSystem PresEventSystem { get; private set; }
        public EntitySystem<Pres> EntitySystem { get; private set; }
        public EntityMap<Sim, Pres> EntityMap { get; private set; }
        public ServiceContainer Services { get { return mServices; } }

        private void Awake()
        {
            SimToPresEventSystem = mServices.Add(new AsynchronousEventSystem());
            PresEventSystem = mServices.Add(new SynchronousEventSystem { eventSystem = EventSystem.current });
            EntitySystem = mServices.Add(new EntitySystem<Pres>());
            EntityMap = mServices.Add(new EntityMap<Sim, Pres>());
            mServices.Add(mUpdateRegistry);
            mServices.Add(new AssetBundleManager());
            mServices.Add(new ResolutionSettings());
            mServices.Add(new SimController());
            mServices.Add(new CarbonRaycaster(m_CameraServiceSettings.CinemachineBrain.OutputCamera));
            mServices.Add(new CarbonProfilerLoggerService());

            var inputService = mServices.Add(new InputService(m_InputServiceSettings));
            inputService.SetSource(InputService.InputSourceType.SourceUnity);
            inputService.UserAPMCounter = new Counter("UserAPM");
            mCameraService = mServices.Add(new CameraService(m_CameraServiceSettings));
            mGameplayInputService = mServices.Add(new GameplayInputService());
            mServices.Add(new UnityCursorService(m_ConfineCursor));

            gameObject.AddComponent<DebuggerHost>();
            mProfilerLoggerView = mServices.Add(new CarbonProfilerLoggerView());
            DebuggerHost.Register(new DebuggerEntry(mProfilerLoggerView));
            mServices.Add(new CameraVisualizer());

            mServices.BindAll();

            foreach (var processor in mProcessors)
            {
                processor.AttachHandlers(SimToPresEventSystem, PresEventSystem);
                processor.SetUp();
            }
        }

        private void Update()
        {
            SimToPresEventSystem.DispatchEvents();
            mUpdateRegistry.Update();
            mCameraService.Update();
            mCameraService.GameplayCameraRig.UpdateRig();
            mGameplayInputService.Tick();
            PresEventSystem.DispatchEvents();

            foreach (var processor in mProcessors)
            {
                processor.Process(EntitySystem, kSubframeInterpolant, Time.deltaTime);
            }
        }

        private void OnDestroy()
        {
            for (var i = mProcessors.Count - 1; i >= 0; --i)
            {
                mProcessors[i].RemoveHandlers(SimToPresEventSystem, PresEventSystem);
                mProcessors[i].TearDown();
            }

            DebuggerHost.Unregister(new DebuggerEntry(mProfilerLoggerView));
            mServices.UnbindAll();
        }
    }
}
