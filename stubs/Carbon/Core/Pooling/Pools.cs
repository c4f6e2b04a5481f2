// Stand-in for the Carbon engine's pools (Carbon.Core.Pooling): component pools handed out by the pool manager, a stack
// pool of reusable objects made by a factory, and pooled lists taken for the length of a using block.
using System;
using System.Collections.Generic;

namespace Carbon.Core.Pooling
{
    public sealed class ComponentPool<T>
    {
    }

    public sealed class PoolManager
    {
        private readonly Dictionary<Type, object> mPools = new Dictionary<Type, object>();

        public ComponentPool<T> RequestPool<T>()
        {
            if (!mPools.TryGetValue(typeof(T), out var pool))
                mPools.Add(typeof(T), pool = new ComponentPool<T>());
            return (ComponentPool<T>)pool;
        }

        public StackPool<T> AcquireStackPool<T>() where T : new()
        {
            return new StackPool<T>(() => new T());
        }
    }

    // An object that goes back to its pool when released.
    public interface IReleasable
    {
        void Release();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PooledTypeAttribute : Attribute
    {
    }

    // Objects made by the factory; a released one is reset before it waits for its next reservation.
    public sealed class StackPool<T>
    {
        public delegate void ResetAction(ref T item);

        private readonly Func<T> mFactory;
        private readonly ResetAction mReset;
        private readonly Stack<T> mFree = new Stack<T>();

        public StackPool(Func<T> factory, ResetAction reset = null)
        {
            mFactory = factory;
            mReset = reset;
        }

        // A pool of new objects of T, by its size and name.
        public StackPool(int capacity, string name) : this(() => (T)Activator.CreateInstance(typeof(T), true))
        {
        }

        public T RequestObject(bool fromStack) { return Reserve(); }
        public void ReleaseObject(T item) { Release(item); }

        public T Reserve()
        {
            return mFree.Count > 0 ? mFree.Pop() : mFactory();
        }

        public void Release(T item)
        {
            mReset?.Invoke(ref item);
            mFree.Push(item);
        }

        public void Clear()
        {
            mFree.Clear();
        }

        public void Dispose()
        {
            mFree.Clear();
        }
    }

    public static class ListPool<T>
    {
        private static readonly Stack<List<T>> sFree = new Stack<List<T>>();

        public struct ListHandle : IDisposable
        {
            public List<T> Target { get; internal set; }

            public void Dispose()
            {
                Target.Clear();
                sFree.Push(Target);
            }
        }

        public static ListHandle GetList()
        {
            return new ListHandle { Target = sFree.Count > 0 ? sFree.Pop() : new List<T>() };
        }
    }
}

namespace Carbon.Core.Pooling
{
    // A pool of objects made by its builder; borrowed objects are active until released and removed.
    public sealed class ObjectPool<T> where T : class
    {
        private readonly List<T> mActive = new List<T>();
        private readonly Stack<T> mFree = new Stack<T>();
        private Func<T> mBuilder;

        public ObjectPool(int capacity = 0)
        {
            mActive.Capacity = capacity;
        }

        public int ActiveCount { get { return mActive.Count; } }

        public void Init()
        {
            mActive.Clear();
            mFree.Clear();
        }

        public void SetUp(Func<T> builder = null, Action<T> onBorrow = null, Action<T> onRelease = null)
        {
            mBuilder = builder ?? (() => (T)Activator.CreateInstance(typeof(T), true));
        }

        public void TearDown()
        {
            Init();
        }

        public T BorrowObject()
        {
            var item = mFree.Count > 0 ? mFree.Pop() : (mBuilder ?? (() => (T)Activator.CreateInstance(typeof(T), true)))();
            mActive.Add(item);
            return item;
        }

        public void ReleaseAndRemove(T item)
        {
            if (!mActive.Remove(item))
                return;
            (item as IReleasable)?.Release();
            mFree.Push(item);
        }

        public List<T> GetActiveObjects() { return new List<T>(mActive); }

        public void GetActiveObjects(Collections.Collection<T> into)
        {
            foreach (var item in mActive)
                into.Add(item);
        }
    }
}
