// Stand-in for the Carbon engine's asset bundle manager (Carbon.Core.Unity): it serves the assets the host has put
// in it, by path or by asset descriptor.
using System.Collections.Generic;
using Carbon.Attributes;

namespace Carbon.Core.Unity
{
    public class AssetBundleManager
    {
        private readonly Dictionary<string, object> mAssets = new Dictionary<string, object>();

        public void AddAsset(string path, object asset)
        {
            mAssets[path] = asset;
        }

        public T GetAsset<T>(string path) where T : class
        {
            mAssets.TryGetValue(path, out var asset);
            return asset as T;
        }

        public T LoadAsset<T>(StreamableAssetDescriptor descriptor) where T : class
        {
            return descriptor.Path == null ? null : GetAsset<T>(descriptor.Path);
        }
    }
}
