// Stand-in for the Carbon engine's event systems (Carbon.Core.Events). Handlers are attached per event type under
// the several names the engine's versions use (one implementation, with aliases). Broadcast delivers at once; Post and Queue hold the event until
// the frame runs DispatchEvents. The presentation event system is the IEventSystem; the simulation-to-presentation
// one, which the simulation posts to, is the IAsynchronousEventSystem. The presentation event system also answers
// for the UI's pointers: their event data from the UI event system, and the client data and cursor of each pointer.
using System;
using System.Collections.Generic;
using Carbon.Core.Unity;
using UnityEngine.EventSystems;

namespace Carbon.Core.Events
{
    public interface IEventReceiver
    {
        void AddHandler<E>(Action<E> handler);
        void AddHandler<E, TOwner>(Action<E> handler);
        void RemoveHandler<E>(Action<E> handler);
        void Attach<E>(Action<E> handler);
        void Detach<E>(Action<E> handler);
        void AttachHandler<E>(Action<E> handler);
        void AttachEventHandler<E>(Action<E> handler);
        void DetachEventHandler<E>(Action<E> handler);
        void AddArchetypedEventHandler<E>(Action<E> handler);
        void RemoveArchetypedEventHandler<E>(Action<E> handler);
        void Subscribe<E>(Action<E> handler);
        void Unsubscribe<E>(Action<E> handler);
        void AddListener<E>(Action<E> handler);
        void RemoveListener<E>(Action<E> handler);
        void AddHandlers(params Delegate[] handlers);
        void RemoveHandlers(params Delegate[] handlers);
        void Add<E>(Action<E> handler);
        void Remove<E>(Action<E> handler);
    }

    public interface IEventBroadcaster
    {
        void Broadcast<E>(E ev);
        void BroadcastEvent<E>(E ev);
        void PostEvent<E>(E ev);
        void QueueEvent<E>(E ev);
        void Post<E>(E ev);
    }

    public interface IEventSystem : IEventReceiver, IEventBroadcaster
    {
        EventSystem eventSystem { get; }
        PointerEventData GetPointerEventDataForId(int pointerId);
        PointerClientData EventData(int pointerId);
        void SetPointerCursor(int pointerId, eMouseCursor cursor);
    }

    public sealed class AbilityTargetingClientData
    {
        public eMouseCursor CursorType;
    }

    public sealed class PointerClientData
    {
        public readonly AbilityTargetingClientData mAbilityTargetingClientData = new AbilityTargetingClientData();
        public eMouseCursor Cursor;
    }

    public interface IAsynchronousEventSystem : IEventReceiver, IEventBroadcaster
    {
    }

    // What broadcasts events; the event systems do.
    public abstract class EventBroadcaster : IEventBroadcaster
    {
        public abstract void Broadcast<E>(E ev);
        public abstract void PostEvent<E>(E ev);
        public void BroadcastEvent<E>(E ev) { Broadcast(ev); }
        public void QueueEvent<E>(E ev) { PostEvent(ev); }
        public void Post<E>(E ev) { PostEvent(ev); }
    }

    public abstract class EventSystemBase : EventBroadcaster, IEventReceiver
    {
        private readonly Dictionary<Type, List<KeyValuePair<Delegate, Action<object>>>> mHandlers = new Dictionary<Type, List<KeyValuePair<Delegate, Action<object>>>>();
        private readonly Queue<object> mQueue = new Queue<object>();

        public void AddHandler<E>(Action<E> handler)
        {
            if (!mHandlers.TryGetValue(typeof(E), out var handlers))
                mHandlers.Add(typeof(E), handlers = new List<KeyValuePair<Delegate, Action<object>>>());
            handlers.Add(new KeyValuePair<Delegate, Action<object>>(handler, ev => handler((E)ev)));
        }

        public void AddHandler<E, TOwner>(Action<E> handler)
        {
            AddHandler(handler);
        }

        public void RemoveHandler<E>(Action<E> handler)
        {
            if (mHandlers.TryGetValue(typeof(E), out var handlers))
            {
                var index = handlers.FindIndex(pair => Equals(pair.Key, handler));
                if (index >= 0)
                    handlers.RemoveAt(index);
            }
        }

        // Handlers whose event type is their parameter's.
        public void AddHandlers(params Delegate[] handlers)
        {
            foreach (var handler in handlers)
            {
                var eventType = handler.Method.GetParameters()[0].ParameterType;
                if (!mHandlers.TryGetValue(eventType, out var list))
                    mHandlers.Add(eventType, list = new List<KeyValuePair<Delegate, Action<object>>>());
                list.Add(new KeyValuePair<Delegate, Action<object>>(handler, ev => handler.Method.Invoke(handler.Target, System.Reflection.BindingFlags.DoNotWrapExceptions, null, new[] { ev }, null)));
            }
        }

        public void RemoveHandlers(params Delegate[] handlers)
        {
            foreach (var handler in handlers)
            {
                if (mHandlers.TryGetValue(handler.Method.GetParameters()[0].ParameterType, out var list))
                {
                    var index = list.FindIndex(pair => Equals(pair.Key, handler));
                    if (index >= 0)
                        list.RemoveAt(index);
                }
            }
        }

        public void Attach<E>(Action<E> handler) { AddHandler(handler); }
        public void Detach<E>(Action<E> handler) { RemoveHandler(handler); }
        public void AttachHandler<E>(Action<E> handler) { AddHandler(handler); }
        public void AttachEventHandler<E>(Action<E> handler) { AddHandler(handler); }
        public void DetachEventHandler<E>(Action<E> handler) { RemoveHandler(handler); }
        public void AddArchetypedEventHandler<E>(Action<E> handler) { AddHandler(handler); }
        public void RemoveArchetypedEventHandler<E>(Action<E> handler) { RemoveHandler(handler); }
        public void Subscribe<E>(Action<E> handler) { AddHandler(handler); }
        public void Unsubscribe<E>(Action<E> handler) { RemoveHandler(handler); }
        public void AddListener<E>(Action<E> handler) { AddHandler(handler); }
        public void RemoveListener<E>(Action<E> handler) { RemoveHandler(handler); }
        public void Add<E>(Action<E> handler) { AddHandler(handler); }
        public void Remove<E>(Action<E> handler) { RemoveHandler(handler); }

        // To the handlers of the event's type and of the types it derives from.
        public override void Broadcast<E>(E ev)
        {
            for (var type = ev.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (mHandlers.TryGetValue(type, out var handlers))
                {
                    foreach (var handler in handlers.ToArray())
                        handler.Value(ev);
                }
            }
            (ev as EventBase)?.Release();
        }

        public override void PostEvent<E>(E ev)
        {
            mQueue.Enqueue(ev);
        }

        public int QueuedEventCount
        {
            get { return mQueue.Count; }
        }

        // Delivers the queued events, and those their handlers queue, in order.
        public void DispatchEvents()
        {
            while (mQueue.Count > 0)
                Broadcast(mQueue.Dequeue());
        }
    }

    public sealed class SynchronousEventSystem : EventSystemBase, IEventSystem
    {
        private readonly Dictionary<int, PointerClientData> mPointers = new Dictionary<int, PointerClientData>();

        public EventSystem eventSystem { get; set; }

        public PointerEventData GetPointerEventDataForId(int pointerId)
        {
            var module = eventSystem == null ? null : eventSystem.currentInputModule as PointerInputModule;
            return (module == null ? null : module.GetLastPointerEventData(pointerId)) ?? new PointerEventData(eventSystem) { pointerId = pointerId };
        }

        public PointerClientData EventData(int pointerId)
        {
            if (!mPointers.TryGetValue(pointerId, out var data))
                mPointers.Add(pointerId, data = new PointerClientData());
            return data;
        }

        public void SetPointerCursor(int pointerId, eMouseCursor cursor)
        {
            EventData(pointerId).Cursor = cursor;
        }
    }

    public sealed class AsynchronousEventSystem : EventSystemBase, IAsynchronousEventSystem
    {
    }
}
