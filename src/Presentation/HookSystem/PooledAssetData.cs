using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Data an asset component handler keeps for a spawned asset instance, taken from a pool of its type and given back
    /// (reset) when the instance is despawned.
    /// </summary>
    public abstract class PooledAssetData<T> where T : PooledAssetData<T>, new()
    {
        private static readonly Stack<T> sPool = new Stack<T>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Reserve()
        {
            return sPool.Count > 0 ? sPool.Pop() : new T();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Release(T data)
        {
            data.Reset();
            sPool.Push(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Reset()
        {
        }
    }
}
