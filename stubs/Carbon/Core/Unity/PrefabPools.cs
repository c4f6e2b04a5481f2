// Stand-in for the Carbon engine's prefab pools (Carbon.Core.Unity): the spawn pool manager asks its prefab pool
// factory for a pool per prefab. A pool hands out an inactive instance (made from the prefab when none is free),
// places and activates it, and takes it back when it is despawned or its scheduled despawn time comes. Before a spawn
// it asks its pre-spawn policy, and past its instance or per-frame limits its limit policies, whether to spawn. The
// base pool has none: it spawns, and refuses past a limit.
using System.Collections.Generic;
using Carbon.Attributes;
using Carbon.Core.Collections;
using Carbon.Core.Unity.Data;
using UnityEngine;

namespace Carbon.Core.Unity
{
    // A script of a pooled instance hears when the pool makes, spawns and despawns it (with the data of the spawn),
    // in the FX form or the data form: what it does not hear of does nothing.
    public interface IPoolAwareScript
    {
        PrefabPoolBase SpawnedFromPool { get { return null; } }
        void OnInstantiated(PrefabPoolBase fromPool) { }
        void OnSpawned(PrefabPoolBase pool, FXSpawnOptions options) { }
        void OnSpawned(object data) { }
        void OnDespawned() { }
        void OnDespawned(object data) { }
    }

    public interface IPrefabPoolFactory
    {
        PrefabPoolBase CreatePrefabPoolFor<TPoolableType>(TPoolableType prefab, UnityObjectPoolAttributes.PoolsSpawnProperties spawnPoolProperties)
            where TPoolableType : Object, IPoolAwareScript;

        PrefabPoolBase CreatePrefabPoolFor(GameObject prefab, UnityObjectPoolAttributes.PoolsSpawnProperties spawnPoolProperties);
    }

    public struct PolicyResult
    {
        public bool ShouldSpawn { get; private set; }
        public object Policy { get; private set; }

        public static PolicyResult Spawn()
        {
            return new PolicyResult { ShouldSpawn = true };
        }

        public static PolicyResult DontSpawn(object policy = null)
        {
            return new PolicyResult { Policy = policy };
        }
    }

    // The instances due to be despawned, by time.
    public sealed class PoolDespawnScheduler
    {
        public struct DespawnData
        {
            public Object Instance;
        }

        public readonly SortedDictionary<float, Collection<DespawnData>> Schedule = new SortedDictionary<float, Collection<DespawnData>>();
        private readonly Dictionary<Object, float> mTimes = new Dictionary<Object, float>();

        public bool Contains(Object instance)
        {
            return mTimes.ContainsKey(instance);
        }

        public float GetDespawnTimeForInstance(Object instance)
        {
            return mTimes[instance];
        }

        internal void Add(Object instance, float time)
        {
            Remove(instance);
            mTimes.Add(instance, time);
            if (!Schedule.TryGetValue(time, out var instances))
                Schedule.Add(time, instances = new Collection<DespawnData>());
            instances.Add(new DespawnData { Instance = instance });
        }

        internal void Remove(Object instance)
        {
            if (!mTimes.TryGetValue(instance, out var time))
                return;
            mTimes.Remove(instance);
            var instances = Schedule[time];
            for (var i = 0; i < instances.Count; ++i)
            {
                if (ReferenceEquals(instances[i].Instance, instance))
                    instances.RemoveAt(i);
            }
            if (instances.Count == 0)
                Schedule.Remove(time);
        }

        internal List<Object> Due(float now)
        {
            var due = new List<Object>();
            foreach (var pair in Schedule)
            {
                if (pair.Key > now)
                    break;
                foreach (var data in pair.Value)
                    due.Add(data.Instance);
            }
            return due;
        }
    }

    public abstract class PrefabPoolBase
    {
        protected readonly PoolDespawnScheduler mDespawnScheduler = new PoolDespawnScheduler();
        protected readonly BBIHashSet<Object> mSpawnedInstances = new BBIHashSet<Object>();
        private readonly Stack<Object> mFree = new Stack<Object>();
        private readonly Object mPrefab;
        private int mSpawnFrame = -1;
        private int mSpawnsThisFrame;

        protected PrefabPoolBase(Object prefab, UnityObjectPoolAttributes.PoolsSpawnProperties spawnPoolProperties)
        {
            mPrefab = prefab;
            PoolProperties = spawnPoolProperties ?? new UnityObjectPoolAttributes.PoolsSpawnProperties();
        }

        public UnityObjectPoolAttributes.PoolsSpawnProperties PoolProperties { get; }
        internal Transform Parent { get; set; }

        protected virtual PolicyResult ProcessPreSpawnPolicy(Vector3 position) { return PolicyResult.Spawn(); }
        protected virtual PolicyResult ProcessTotalInstancesExceeded(Vector3 position) { return PolicyResult.DontSpawn(); }
        protected virtual PolicyResult ProcessSpawnsPerFrameExceeded(Vector3 position) { return PolicyResult.DontSpawn(); }

        // An instance spawned with data for its scripts.
        public Object Spawn(Vector3 position, Quaternion rotation, object data)
        {
            var instance = Spawn(position, rotation, default(FXSpawnOptions));
            (instance as IPoolAwareScript)?.OnSpawned(data);
            return instance;
        }

        internal Object Spawn(Vector3 position, Quaternion rotation, FXSpawnOptions options)
        {
            if (mSpawnFrame != Time.frameCount)
            {
                mSpawnFrame = Time.frameCount;
                mSpawnsThisFrame = 0;
            }
            if (!ProcessPreSpawnPolicy(position).ShouldSpawn
                || PoolProperties.MaxInstances > 0 && mSpawnedInstances.Count >= PoolProperties.MaxInstances && !ProcessTotalInstancesExceeded(position).ShouldSpawn
                || PoolProperties.MaxSpawnsPerFrame > 0 && mSpawnsThisFrame >= PoolProperties.MaxSpawnsPerFrame && !ProcessSpawnsPerFrameExceeded(position).ShouldSpawn)
            {
                return null;
            }

            var instance = mFree.Count > 0 ? mFree.Pop() : Instantiate();
            var instanceObject = GameObjectOf(instance);
            instanceObject.transform.SetParent(null);
            instanceObject.transform.SetPositionAndRotation(position, rotation);
            mSpawnedInstances.Add(instance);
            ++mSpawnsThisFrame;
            instanceObject.SetActive(true);
            (instance as IPoolAwareScript)?.OnSpawned(this, options);
            return instance;
        }

        internal bool Owns(Object instance)
        {
            return mSpawnedInstances.Contains(instance);
        }

        // An instance destroyed with what it was placed under is forgotten.
        internal void Despawn(Object instance)
        {
            if (!mSpawnedInstances.Remove(instance))
                return;
            mDespawnScheduler.Remove(instance);
            if (instance == null)
                return;
            (instance as IPoolAwareScript)?.OnDespawned();
            (instance as IPoolAwareScript)?.OnDespawned(null);
            var instanceObject = GameObjectOf(instance);
            instanceObject.SetActive(false);
            instanceObject.transform.SetParent(Parent);
            mFree.Push(instance);
        }

        internal void ScheduleDespawn(Object instance, float time)
        {
            mDespawnScheduler.Add(instance, time);
        }

        internal void Update()
        {
            foreach (var instance in mDespawnScheduler.Due(Time.time))
                Despawn(instance);
        }

        private Object Instantiate()
        {
            var instance = Object.Instantiate(GameObjectOf(mPrefab), Parent);
            var poolInstance = mPrefab is GameObject ? (Object)instance : instance.GetComponent(mPrefab.GetType());
            (poolInstance as IPoolAwareScript)?.OnInstantiated(this);
            return poolInstance;
        }

        private static GameObject GameObjectOf(Object instance)
        {
            return instance as GameObject ?? ((Component)instance).gameObject;
        }
    }

    public class UnityPrefabPool<T> : PrefabPoolBase where T : Object, IPoolAwareScript
    {
        public UnityPrefabPool(T prefab, UnityObjectPoolAttributes.PoolsSpawnProperties spawnPoolProperties) : base(prefab, spawnPoolProperties)
        {
        }
    }

    public class UnityGameObjectPrefabPool : PrefabPoolBase
    {
        public UnityGameObjectPrefabPool(GameObject prefab, UnityObjectPoolAttributes.PoolsSpawnProperties spawnPoolProperties) : base(prefab, spawnPoolProperties)
        {
        }
    }

    // The settings of a pool of the attribute database.
    public sealed class UnityObjectPoolAttributes
    {
        public enum TargetPool
        {
            FXPool
        }

        public sealed class PoolsSpawnProperties
        {
            public int MaxInstances { get; set; }
            public int MaxSpawnsPerFrame { get; set; }
            public SpawnPolicySet SpawnPolicies { get; set; }
        }

        public TargetPool Target { get; set; }
        public PoolsSpawnProperties SpawnProperties { get; set; } = new PoolsSpawnProperties();
    }

    public static class ReflectionTypeHelpers
    {
        public static class GetType<T>
        {
            public static readonly System.Type kType = typeof(T);
        }
    }
}

namespace Carbon.Core.Unity.Data
{
    // What a pool does before a spawn, and when a spawn would pass its limits.
    public abstract class PreSpawnPolicy
    {
    }

    public abstract class SpawnLimitExceededPolicy
    {
    }

    public sealed class FXPolicyDespawnWithinRadius : PreSpawnPolicy
    {
        public int SqrRadius { get; set; }
    }

    public sealed class FXPolicyDontSpawnWithinRadius : PreSpawnPolicy
    {
        public int SqrRadius { get; set; }
        public float RadiusDelay { get; set; }
        public int MaxInstances { get; set; }
    }

    public sealed class FXPolicyDontSpawnOnLimit : SpawnLimitExceededPolicy
    {
    }

    public sealed class FXPolicyRecycleOldestInstances : SpawnLimitExceededPolicy
    {
    }

    public sealed class FXPolicyRecycleFarthestInstances : SpawnLimitExceededPolicy
    {
        public int SqrMinimumDistance { get; set; }
    }

    public sealed class SpawnPolicySet
    {
        public Reference<PreSpawnPolicy>[] SpawnPolicies { get; set; } = new Reference<PreSpawnPolicy>[0];
        public Reference<SpawnLimitExceededPolicy>[] MaxInstancesLimitPolicies { get; set; } = new Reference<SpawnLimitExceededPolicy>[0];
        public Reference<SpawnLimitExceededPolicy>[] MaxSpawnsPerFrameLimitPolicies { get; set; } = new Reference<SpawnLimitExceededPolicy>[0];
    }
}
