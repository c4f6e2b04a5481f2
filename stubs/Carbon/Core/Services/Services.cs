// Stand-in for the Carbon engine's service framework (Carbon.Core.Services): services declare what they use
// with IUse<T>; the container binds each to every registered service assignable to T, sets up the ISetUp
// services (a dependent subsystem's parts are added to it through a service context), and undoes both in reverse
// order, then disposes them. The service world is the last container made. The update registry ticks the IUpdate
// services each frame.
using System;
using System.Collections.Generic;

namespace Carbon.Core.Services
{
    public interface IUse<T>
    {
        void Bind(T service);
        void Unbind(T service);
    }

    public interface ISetUp
    {
        void SetUp();
        void TearDown();
    }

    public interface IUpdate
    {
        void Update();
    }

    public interface IUpdateRegistry
    {
        void Register(IUpdate update);
        void Unregister(IUpdate update);
    }

    public sealed class UpdateRegistry : IUpdateRegistry
    {
        private readonly List<IUpdate> mUpdates = new List<IUpdate>();

        public void Register(IUpdate update)
        {
            mUpdates.Add(update);
        }

        public void Unregister(IUpdate update)
        {
            mUpdates.Remove(update);
        }

        public void Update()
        {
            foreach (var update in mUpdates.ToArray())
                update.Update();
        }
    }

    // A part with parts of its own that use services: it adds them to the context, which binds them with it.
    public interface IDependentSubsystem
    {
        void AddSubsystemDependents(ServiceContext context);
    }

    public sealed class ServiceContext
    {
        private readonly ServiceContainer mContainer;

        public ServiceContext(ServiceContainer container)
        {
            mContainer = container;
        }

        public void AddSubsystemDependent(object dependent)
        {
            if (dependent == null)
                return;
            mContainer.Add(dependent);
            (dependent as IDependentSubsystem)?.AddSubsystemDependents(this);
        }
    }

    // The services of the running world: those of its last container.
    public static class ServiceWorld
    {
        internal static ServiceContainer sCurrent;

        public static ServiceContainer Current { get { return sCurrent; } }

        public static T Get<T>() { return sCurrent.Get<T>(); }
    }

    public sealed class ServiceContainer
    {
        private readonly List<object> mServices = new List<object>();

        public ServiceContainer()
        {
            ServiceWorld.sCurrent = this;
        }

        public IReadOnlyList<object> Services
        {
            get { return mServices; }
        }

        public T Add<T>(T service)
        {
            mServices.Add(service);
            return service;
        }

        public T Get<T>()
        {
            foreach (var service in mServices)
            {
                if (service is T found)
                    return found;
            }
            return default;
        }

        public void BindAll()
        {
            ForEachUse(false);
            foreach (var service in mServices)
                (service as ISetUp)?.SetUp();
        }

        public void UnbindAll()
        {
            for (var i = mServices.Count - 1; i >= 0; --i)
                (mServices[i] as ISetUp)?.TearDown();
            ForEachUse(true);
            for (var i = mServices.Count - 1; i >= 0; --i)
                (mServices[i] as IDisposable)?.Dispose();
        }

        private void ForEachUse(bool unbind)
        {
            var count = mServices.Count;
            for (var n = 0; n < count; ++n)
            {
                var user = mServices[unbind ? count - 1 - n : n];
                foreach (var use in user.GetType().GetInterfaces())
                {
                    if (!use.IsGenericType || use.GetGenericTypeDefinition() != typeof(IUse<>))
                        continue;
                    var usedType = use.GetGenericArguments()[0];
                    var method = use.GetMethod(unbind ? "Unbind" : "Bind");
                    foreach (var service in mServices)
                    {
                        if (!ReferenceEquals(service, user) && usedType.IsInstanceOfType(service))
                            method.Invoke(user, System.Reflection.BindingFlags.DoNotWrapExceptions, null, new[] { service }, null);
                    }
                }
            }
        }
    }
}
