/*
 * Gives out GameObject assets by path, read through an AssetBundleManager that the service
 * framework binds. While bound, the manager is also exposed as the static Instance. GetAsset
 * dereferences the bound manager, so it only works between Bind and Unbind.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Services;
using Carbon.Core.Unity;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The presentation's prefabs by path, from the asset bundles.
    /// </summary>
    public sealed class PresentationAssetManager : IUse<AssetBundleManager>
    {
        private AssetBundleManager mAssetBundleManager;

        /// <summary>
        /// A later Bind replaces this with its own instance, and any Unbind sets it to null,
        /// whichever instance was set.
        /// </summary>
        public static PresentationAssetManager Instance { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GameObject GetAsset(string path)
        {
            return mAssetBundleManager.GetAsset<GameObject>(path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AssetBundleManager>.Bind(AssetBundleManager service)
        {
            mAssetBundleManager = service;
            Instance = this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AssetBundleManager>.Unbind(AssetBundleManager service)
        {
            // Instance is cleared before the manager, so a reader of Instance never sees this
            // object after its manager is gone.
            Instance = null;
            mAssetBundleManager = null;
        }
    }
}
