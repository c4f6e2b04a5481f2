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

    public sealed class StackPool<T>
    {
        private readonly Func<T> mFactory;
        private readonly Stack<T> mFree = new Stack<T>();

        public StackPool(Func<T> factory)
        {
            mFactory = factory;
        }

        public T Reserve()
        {
            return mFree.Count > 0 ? mFree.Pop() : mFactory();
        }

        public void Release(T item)
        {
            mFree.Push(item);
        }

        public void Clear()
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
