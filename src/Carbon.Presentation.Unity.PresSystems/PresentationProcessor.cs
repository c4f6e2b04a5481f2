using System.Collections.Generic;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Services;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// A presentation system: it attaches its handlers to the simulation-to-presentation and presentation event systems,
    /// is set up once its services are bound, and processes the presentation entities each frame.
    /// </summary>
    public abstract class PresentationProcessor : IUse<EntitySystem<Pres>>
    {
        protected EntitySystem<Pres> mEntitySystem;

        private readonly List<object> mOwnedServices = new List<object>();

        protected EntitySystem<Pres> EntitySystem
        {
            get { return mEntitySystem; }
        }

        /// <summary>
        /// The services of the world the processor runs in.
        /// </summary>
        protected static ServiceContainer Services
        {
            get { return ServiceWorld.Current; }
        }

        /// <summary>
        /// Holds a service the processor took from the service world when set up, while it lives.
        /// </summary>
        protected void Own(object service)
        {
            mOwnedServices.Add(service);
        }

        public virtual void AttachHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
        }

        public virtual void RemoveHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
        }

        public virtual void SetUp()
        {
        }

        public virtual void TearDown()
        {
        }

        public virtual void Process(EntitySystem<Pres> entitySystem, float subframeInterpolant, float deltaTime)
        {
        }

        void IUse<EntitySystem<Pres>>.Bind(EntitySystem<Pres> service)
        {
            mEntitySystem = service;
        }

        void IUse<EntitySystem<Pres>>.Unbind(EntitySystem<Pres> service)
        {
            mEntitySystem = null;
        }
    }
}
