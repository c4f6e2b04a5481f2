// Stand-in for the Carbon engine's FX elements (Carbon.Core.Unity): an FX element is the component on an effect's
// prefab that its pool spawns and despawns. It tells the triggers added to it (the line renders, say) when it is
// spawned, with the options it was spawned with, and when it is despawned; the callbacks added for a spawn run when
// that spawn ends. It plays for its lifetime (none: until despawned); a forced despawn ends it after its forced
// despawn time. Its particles are not simulated: it draws nothing.
using System;
using System.Collections.Generic;
using Carbon.Attributes;
using Carbon.Core.Entities;
using UnityEngine;

namespace Carbon.Core.Unity
{
    public class FXElement : MonoBehaviour, IPoolAwareScript
    {
        public enum FXEvents
        {
            OnSpawned,
            OnDespawned
        }

        public delegate void FXEventPostDelegate(FXElement fromElement, FXEvents ev, FXSpawnOptions options, object data);

        [SerializeField] private float m_Lifetime;
        public float ForcedDespawnTime;
        public Bounds WorldCullingBounds = new Bounds(Vector3.zero, Vector3.one);

        private readonly List<Action<FXElement>> mSpawnedCallbacks = new List<Action<FXElement>>();
        [NonSerialized] private FXEventPostDelegate mDisposalTrigger;
        [NonSerialized] private PrefabPoolBase mPool;

        // Set on a playing element, its lifetime starts again.
        public float Lifetime
        {
            get { return m_Lifetime; }
            set
            {
                m_Lifetime = value;
                if (mPool != null && value > 0f)
                    mPool.ScheduleDespawn(this, Time.time + value);
            }
        }

        public GameObject GameObject
        {
            get { return gameObject; }
        }

        public StreamableAssetDescriptor CreatedFromAsset { get; set; }
        public EntityHandle Host { get; set; }
        public bool ForceDespawning { get; private set; }
        public bool IsSpawned { get { return mPool != null; } }

        public void AddSpawnedCallback(Action<FXElement> callback)
        {
            mSpawnedCallbacks.Add(callback);
        }

        // The trigger hears the element's events; the element's use ends on the event named.
        public void AddDisposalTrigger(FXEventPostDelegate trigger, FXEvents disposeOn)
        {
            mDisposalTrigger += trigger;
        }

        public void RemoveDisposalTrigger()
        {
            mDisposalTrigger = null;
        }

        public void ForceDespawn()
        {
            ForceDespawning = true;
            mPool?.ScheduleDespawn(this, Time.time + ForcedDespawnTime);
        }

        public void DisposeThis()
        {
            mPool?.Despawn(this);
        }

        void IPoolAwareScript.OnSpawned(PrefabPoolBase pool, FXSpawnOptions options)
        {
            mPool = pool;
            ForceDespawning = false;
            if (Lifetime > 0f)
                pool.ScheduleDespawn(this, Time.time + Lifetime);
            mDisposalTrigger?.Invoke(this, FXEvents.OnSpawned, options, null);
        }

        void IPoolAwareScript.OnDespawned()
        {
            mPool = null;
            mDisposalTrigger?.Invoke(this, FXEvents.OnDespawned, default, null);
            var callbacks = mSpawnedCallbacks.ToArray();
            mSpawnedCallbacks.Clear();
            foreach (var callback in callbacks)
                callback?.Invoke(this);
        }
    }

    public struct FXSpawnOptions
    {
        public enum TransformOption
        {
            Default,
            OverrideOffset,
            FromEndPoint
        }

        public float Scale;
        public TransformOption PositionToUse;
        public Vector3 PositionOverride;
        public TransformOption RotationToUse;
        public Quaternion RotationOverride;
        public FXTarget EndPoint;
        public Color Tint;
        public Color TintOverride;
        public bool IsBone;
        public bool IsStealthed;
        public AssetContextHook AssetContextHook;

        public static FXSpawnOptions GetDefault()
        {
            return new FXSpawnOptions
            {
                Scale = 1f,
                RotationOverride = Quaternion.identity,
                EndPoint = new FXTarget(),
                Tint = Color.white,
                TintOverride = Color.white
            };
        }
    }

    // Where an effect points: a point (none: NaN) or a visual, seen from a start point.
    public sealed class FXTarget
    {
        public Vector3 StartPoint { get; set; }
        public Vector3 Point { get; set; } = new Vector3(float.NaN, float.NaN, float.NaN);
        public Quaternion Quaternion { get; set; } = Quaternion.identity;
        public GameObject Visual { get; set; }
        public Vector3 LocalPosition { get; set; }

        public Vector3 Position
        {
            get { return Visual != null ? Visual.transform.TransformPoint(LocalPosition) : Point; }
        }

        public bool IsValid()
        {
            return Visual != null || !float.IsNaN(Point.x);
        }
    }

    // What the asset an effect was spawned for gives it to hook onto; opaque to the engine.
    public class AssetContextHook
    {
    }

    public static class FXSpawnerService
    {
        public const string kBoundFXPoolLabel = "BoundFX";
    }

    public class UnityDebugDrawContext
    {
    }
}
