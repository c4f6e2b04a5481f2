/*
 * Creates prefab pools for Unity objects. An FX-specific pool is built when the poolable type is
 * FXElement, a generic typed pool is built otherwise, and plain GameObject prefabs get their own
 * pool type. The camera service arrives through IUse binding and is passed only to FX pools, so it
 * is null before Bind and after Unbind.
 */
namespace Carbon.Presentation.Unity
{
    using Carbon.Core;
    using Carbon.Core.Services;
    using Carbon.Core.Unity;

    using UnityEngine;

    using static Carbon.Core.Unity.UnityObjectPoolAttributes;

    public sealed class PresPrefabPoolFactory : IPrefabPoolFactory, IUse<CameraService>
    {
        private CameraService mCameraService;

        public PrefabPoolBase CreatePrefabPoolFor<TPoolableType>(
            TPoolableType prefab,
            PoolsSpawnProperties spawnPoolProperties)
            where TPoolableType : UnityEngine.Object, IPoolAwareScript
        {
            // The test compares the generic type argument with FXElement, not the runtime type of
            // the prefab instance.
            if (ReflectionTypeHelpers.GetType<TPoolableType>.kType == ReflectionTypeHelpers.GetType<FXElement>.kType)
            {
                // The camera service is passed as it stands when the pool is created, so a pool
                // made before Bind receives null.
                return new FXElementPrefabPool(prefab as FXElement, spawnPoolProperties, this.mCameraService);
            }
                
            return new UnityPrefabPool<TPoolableType>(prefab, spawnPoolProperties);
        }

        public PrefabPoolBase CreatePrefabPoolFor(GameObject prefab, PoolsSpawnProperties spawnPoolProperties)
        {
            return new UnityGameObjectPrefabPool(prefab, spawnPoolProperties);
        }
        
        void IUse<CameraService>.Bind(CameraService service)
        {
            this.mCameraService = service;
        }

        void IUse<CameraService>.Unbind(CameraService service)
        {
            this.mCameraService = null;
        }
    }
}
