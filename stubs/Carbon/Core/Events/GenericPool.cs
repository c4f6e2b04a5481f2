// Stand-in for the Carbon engine's pool of simulation events (Carbon.Core.Events.Sim): it hands out reusable
// instances.
using System.Collections.Generic;

namespace Carbon.Core.Events.Sim
{
    public sealed class GenericPool<T> where T : class, new()
    {
        private readonly Stack<T> mFree = new Stack<T>();

        public static GenericPool<T> Shared { get; } = new GenericPool<T>();

        public T Reserve()
        {
            return mFree.Count > 0 ? mFree.Pop() : new T();
        }

        public void Release(T item)
        {
            mFree.Push(item);
        }
    }
}
