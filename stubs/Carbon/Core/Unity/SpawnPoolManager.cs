// Stand-in for the Carbon engine's spawn pools (Carbon.Core.Unity): a pool per prefab keeps released instances
// inactive under its pool object and hands them out again before making new ones; a release with a delay waits
// for the delay to pass. Instances of pool-aware prefabs (FX elements) are spawned from the pools its prefab pool
// factory makes, with the spawn properties given to the manager.
using System.Collections.Generic;
using UnityEngine;

namespace Carbon.Core.Unity
{
    public sealed class PrefabPool
    {
        private readonly GameObject mPrefab;

        public GameObject Prefab { get { return mPrefab; } }
        private readonly Stack<GameObject> mFree = new Stack<GameObject>();
        private readonly List<KeyValuePair<GameObject, float>> mDelayed = new List<KeyValuePair<GameObject, float>>();

        internal PrefabPool(GameObject prefab, Transform parent)
        {
            mPrefab = prefab;
            PoolObject = new GameObject(prefab.name + " Pool");
            PoolObject.transform.SetParent(parent);
        }

        public GameObject PoolObject { get; }

        public GameObject Spawn(Vector3 position, Quaternion rotation)
        {
            GameObject instance = null;
            while (instance == null && mFree.Count > 0)
                instance = mFree.Pop();
            if (instance == null)
            {
                instance = Object.Instantiate(mPrefab, PoolObject.transform);
                SpawnPoolManager.sInstancePools[instance] = this;
            }
            instance.transform.SetParent(null);
            instance.transform.SetPositionAndRotation(position, rotation);
            instance.SetActive(true);
            return instance;
        }

        public void Release(GameObject instance)
        {
            if (instance == null || mFree.Contains(instance))
                return;
            mDelayed.RemoveAll(pair => pair.Key == instance);
            instance.SetActive(false);
            instance.transform.SetParent(PoolObject.transform);
            mFree.Push(instance);
        }

        public void ReleaseWithDelay(GameObject instance, float delay)
        {
            mDelayed.Add(new KeyValuePair<GameObject, float>(instance, Time.time + delay));
        }

        internal void ReleaseDue()
        {
            foreach (var pair in mDelayed.ToArray())
            {
                if (pair.Value <= Time.time)
                    Release(pair.Key);
            }
        }
    }

    public class SpawnPoolManager : MonoBehaviour
    {
        internal static readonly Dictionary<GameObject, PrefabPool> sInstancePools = new Dictionary<GameObject, PrefabPool>();
        private readonly Dictionary<GameObject, PrefabPool> mPools = new Dictionary<GameObject, PrefabPool>();
        private readonly Dictionary<Object, PrefabPoolBase> mPrefabPools = new Dictionary<Object, PrefabPoolBase>();

        public IPrefabPoolFactory PrefabPoolFactory { get; set; }
        public UnityObjectPoolAttributes.PoolsSpawnProperties SpawnProperties { get; set; }

        public bool Alive { get; private set; }

        public void Awake()
        {
            Alive = true;
        }

        public void Instantiate(bool dontDestroyOnLoad)
        {
        }

        private void Update()
        {
            foreach (var pool in mPools.Values)
                pool.ReleaseDue();
            foreach (var pool in mPrefabPools.Values)
                pool.Update();
        }

        public Object SpawnInstance<T>(T prefab, bool activate, Vector3 position, Quaternion rotation, FXSpawnOptions options) where T : Object, IPoolAwareScript
        {
            if (!mPrefabPools.TryGetValue(prefab, out var pool))
            {
                mPrefabPools.Add(prefab, pool = PrefabPoolFactory.CreatePrefabPoolFor(prefab, SpawnProperties));
                pool.Parent = transform;
            }
            return pool.Spawn(position, rotation, options);
        }

        public void Despawn(Component instance)
        {
            foreach (var pool in mPrefabPools.Values)
            {
                if (pool.Owns(instance))
                    pool.Despawn(instance);
            }
        }

        public PrefabPool GetPoolForPrefab(GameObject prefab)
        {
            if (!mPools.TryGetValue(prefab, out var pool))
                mPools.Add(prefab, pool = new PrefabPool(prefab, transform));
            return pool;
        }

        public GameObject Spawn(GameObject prefab, Transform parent)
        {
            var instance = GetPoolForPrefab(prefab).Spawn(parent.position, parent.rotation);
            instance.transform.SetParent(parent);
            return instance;
        }

        public GameObject GetAnyInstance(GameObject prefab)
        {
            return GetPoolForPrefab(prefab).Spawn(Vector3.zero, Quaternion.identity);
        }

        public static GameObject GetPrefabOf(GameObject instance)
        {
            return sInstancePools.TryGetValue(instance, out var pool) ? pool.Prefab : null;
        }

        // Despawning no instance does nothing.
        public void Despawn(GameObject instance)
        {
            if (instance == null)
                return;
            instance.ReturnToPool();
        }
    }

    // Makes and destroys the engine's GameObjects.
    public static class GameObjectFactory
    {
        public static void Destroy(GameObject instance)
        {
            Object.Destroy(instance);
        }
    }

    public static class PooledGameObjectExtensions
    {
        // Back to the pool the instance was spawned from; an instance of no pool is destroyed.
        public static void ReturnToPool(this GameObject instance)
        {
            if (SpawnPoolManager.sInstancePools.TryGetValue(instance, out var pool))
                pool.Release(instance);
            else
                Object.Destroy(instance);
        }
    }
}
