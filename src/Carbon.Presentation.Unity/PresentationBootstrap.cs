using System;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Metrics;
using Carbon.Core.Services;
using Carbon.Simulation;
using UnityEngine;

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

        private readonly ServiceContainer mServices = new ServiceContainer();
        private readonly UpdateRegistry mUpdateRegistry = new UpdateRegistry();
        private readonly Collection<PresentationProcessor> mProcessors = new Collection<PresentationProcessor>();

        public AsynchronousEventSystem SimToPresEventSystem { get; private set; }
        public SynchronousEventSystem PresEventSystem { get; private set; }
        public EntitySystem<Pres> EntitySystem { get; private set; }
        public EntityMap<Sim, Pres> EntityMap { get; private set; }
        public ServiceContainer Services { get { return mServices; } }

        private void Awake()
        {
            SimToPresEventSystem = mServices.Add(new AsynchronousEventSystem());
            PresEventSystem = mServices.Add(new SynchronousEventSystem());
            EntitySystem = mServices.Add(new EntitySystem<Pres>());
            EntityMap = mServices.Add(new EntityMap<Sim, Pres>());
            mServices.Add(mUpdateRegistry);

            var inputService = mServices.Add(new InputService(m_InputServiceSettings));
            inputService.SetSource(InputService.InputSourceType.SourceUnity);
            inputService.UserAPMCounter = new Counter("UserAPM");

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

            mServices.UnbindAll();
        }
    }
}
