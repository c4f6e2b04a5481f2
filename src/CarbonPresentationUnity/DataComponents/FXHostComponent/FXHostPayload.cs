/*
 * A pooled record tying a hosted FX entity to its bone index, context hook, binding and display
 * adjustments. Instances come from a static StackPool set up by InitializePool, which must run
 * before any Reserve or Release. Equality and the hash code use only HostedFX. Two payloads for
 * the same entity therefore count as one in Remove calls and as dictionary keys.
 */
using System;
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Pooling;
using Carbon.Core.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using Pres = Carbon.Presentation.Pres;

namespace Carbon.Presentation.Unity
{
    [PooledType]
    public sealed class FXHostPayload : IEquatable<FXHostPayload>, IReleasable
    {
        /// <summary>
        /// Shared by every instance. It is null before InitializePool and after ShutdownPool.
        /// </summary>
        private static StackPool<FXHostPayload> sPool;
        public AssetContextHook ContextHookSource;
        public Entity<Pres> HostedFX;
        public int BoundIndex;
        public BoundFXAttribute FxBinding;
        public Target<Pres> EndPoint;
        public float ExtraScale;
        public UnityEngine.Color ExtraTint;
        public UnityEngine.Vector3 AdditionalOffset;
        public UnityEngine.Quaternion AdditionalRotation;
        public bool IgnoreStealthVisibility;
        public Entity<Sim> AttachedToEntity;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializePool(PoolManager poolManager)
        {
            sPool = poolManager.AcquireStackPool<FXHostPayload>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShutdownPool()
        {
            sPool = null;
        }

        /// <summary>
        /// Sets only HostedFX, BoundIndex and ContextHookSource. This overload clears
        /// ContextHookSource to null, and the other fields are not touched here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FXHostPayload Reserve(Entity<Pres> entity, int boundIndex)
        {
            var payload = sPool.Reserve();
            payload.HostedFX = entity;
            payload.BoundIndex = boundIndex;
            payload.ContextHookSource = null;
            return payload;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FXHostPayload Reserve(Entity<Pres> entity, int boundIndex, AssetContextHook assetContextHook)
        {
            var payload = sPool.Reserve();
            payload.HostedFX = entity;
            payload.BoundIndex = boundIndex;
            payload.ContextHookSource = assetContextHook;
            return payload;
        }

        /// <summary>
        /// Two references to the same object, including two nulls, are equal. A null on the left
        /// with a non-null on the right is unequal. Any other pair is decided by Equals.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(FXHostPayload a, FXHostPayload b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            return !ReferenceEquals(a, null) && a.Equals(b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(FXHostPayload a, FXHostPayload b)
        {
            return !(a == b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object o)
        {
            return o is FXHostPayload payload && Equals(payload);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(FXHostPayload o)
        {
            return !ReferenceEquals(o, null) && HostedFX == o.HostedFX;
        }

        /// <summary>
        /// Hashes HostedFX alone, which keeps it consistent with Equals.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return HostedFX.GetHashCode();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Release()
        {            
            sPool.Release(this);
        }
    }
}
