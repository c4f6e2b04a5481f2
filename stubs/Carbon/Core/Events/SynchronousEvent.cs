// Stand-in for the Carbon engine's pooled events (Carbon.Core.Events): an event is taken from its type's pool
// with GetEvent() (Reserve(), GetFromPool(), GetInstance() and Get<T>() in other versions), filled in, dispatched, then released back to the
// pool. An event about a component being attached names the entity it was attached to.
using System;
using System.Collections.Generic;
using Carbon.Core.Entities;

namespace Carbon.Core.Events
{
    public interface IComponentAttachedEvent<T>
    {
        Entity<T> AttachedToEntity { get; }
    }

    public abstract class EventBase
    {
        internal abstract void Release();
    }

    public abstract class SynchronousEvent<T> : EventBase where T : SynchronousEvent<T>
    {
        private static readonly Stack<T> sPool = new Stack<T>();
        private bool mReserved;

        public static T GetEvent()
        {
            var ev = sPool.Count > 0 ? sPool.Pop() : (T)Activator.CreateInstance(typeof(T), true);
            ev.mReserved = true;
            return ev;
        }

        public static T Reserve()
        {
            return GetEvent();
        }

        public static T GetFromPool()
        {
            return GetEvent();
        }

        public static T GetInstance()
        {
            return GetEvent();
        }

        protected static T Get()
        {
            return GetEvent();
        }

        protected static E Get<E>() where E : SynchronousEvent<E>
        {
            return SynchronousEvent<E>.GetEvent();
        }

        protected static E GetEvent<E>() where E : SynchronousEvent<E>
        {
            return SynchronousEvent<E>.GetEvent();
        }

        internal override void Release()
        {
            if (!mReserved)
                return;
            mReserved = false;
            OnEventReleased();
            sPool.Push((T)this);
        }

        protected virtual void OnEventReleased()
        {
        }

        // What a released event's entity is reset to.
        protected static EntityHandle InvalidEntity
        {
            get { return default; }
        }

        protected static void AssertValid(object value)
        {
            Assert.That(value != null, $"{typeof(T).Name}: a value is missing");
        }

        protected static void AssertValid<TWorld>(Entity<TWorld> entity)
        {
            Assert.That(!entity.IsNull, $"{typeof(T).Name}: an entity is missing");
        }

        protected static void AssertValidAndNotNone<TWorld>(Carbon.Simulation.Target<TWorld> target)
        {
            Assert.That(target.HasValue, $"{typeof(T).Name}: a target is missing");
        }
    }
}
