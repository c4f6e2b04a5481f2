// Stand-in for the Carbon engine's asset bundle manager (Carbon.Core.Unity), a component of the scene: it serves the
// assets the host has put in it, by path, by bundle and file, or by asset descriptor.
using System.Collections.Generic;
using Carbon.Attributes;
using UnityEngine;

namespace Carbon.Core.Unity
{
    public class AssetBundleManager : MonoBehaviour
    {
        public sealed class UpdateState
        {
            public bool UpdateEnabled { get; private set; }

            public void EnableUpdate()
            {
                UpdateEnabled = true;
            }
        }

        private readonly Dictionary<string, object> mAssets = new Dictionary<string, object>();

        public UpdateState EntityState { get; } = new UpdateState();

        public void AddAsset(string path, object asset)
        {
            mAssets[path] = asset;
        }

        public T GetAsset<T>(string path) where T : class
        {
            mAssets.TryGetValue(path, out var asset);
            return asset as T;
        }

        public T Load<T>(string bundleName, string folder, string fileName) where T : class
        {
            return GetAsset<T>(bundleName + "/" + folder + fileName);
        }

        public T LoadAsset<T>(StreamableAssetDescriptor descriptor) where T : class
        {
            return descriptor == null || descriptor.Url == null ? null : GetAsset<T>(descriptor.Url);
        }

        // A component asked of a prefab asset is the prefab's.
        public T LoadStreamableAsset<T>(StreamableAssetDescriptor descriptor, bool synchronous) where T : class
        {
            var asset = LoadAsset<object>(descriptor);
            return asset as T ?? (asset as GameObject)?.GetComponent<T>();
        }

        public T LoadAssetFromAssetBundle<T>(StreamableAssetDescriptor descriptor) where T : class
        {
            return LoadAsset<T>(descriptor);
        }

        // A blueprint's asset, by its path.
        public GameObject LoadAssetFromBundle(Carbon.Simulation.EntityBlueprint blueprint, string assetPath)
        {
            return GetAsset<GameObject>(assetPath);
        }
    }
}
