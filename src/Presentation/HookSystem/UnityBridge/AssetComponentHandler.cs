/*
 * Base classes for handlers that react when asset instances spawn and despawn. Binding to an
 * AssetHookService stores the service and registers the handler with it; unbinding deregisters
 * first and then drops the reference. The generic subclass fixes the component attribute type, so
 * registration and every lookup it offers are limited to that type.
 */
using System.Runtime.CompilerServices;

using Carbon.Core.Collections;
using Carbon.Core.Services;

namespace Carbon.Presentation.Unity
{
    public abstract class AssetComponentHandler : IUse<AssetHookService>
    {
        protected AssetHookService mAssetHookService;

        public abstract void OnInstanceSpawned(Carbon.Attributes.StreamableAssetDescriptor assetDescriptor, UnityEngine.GameObject gameObject);
        public abstract void OnInstanceDespawned(UnityEngine.GameObject gameObject);
        protected abstract void RegisterAssetComponentHandler();
        protected abstract void DeregisterSystem();

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AssetHookService>.Bind(AssetHookService service)
        {
            // The service has to be stored before registering, because the registration call goes
            // through mAssetHookService.
            mAssetHookService = service;
            RegisterAssetComponentHandler();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<AssetHookService>.Unbind(AssetHookService service)
        {
            // Deregistering runs while the service reference is still set; clearing the field
            // first would leave nothing to call.
            DeregisterSystem();
            mAssetHookService = null;
        }
    }

    public abstract class AssetComponentHandler<TComponentAttribute> : AssetComponentHandler where TComponentAttribute : Carbon.Presentation.Unity.Data.AssetComponentAttribute
    {
        /// <summary>
        /// Every helper below goes through mAssetHookService, so it needs the handler to be bound;
        /// after Unbind the field is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool TryGetAssetAttribute(Carbon.Attributes.StreamableAssetDescriptor assetDescriptor, out Carbon.Presentation.Unity.Data.AssetAttribute assetAttribute)
        {
            return mAssetHookService.TryGetAssetAttribute(assetDescriptor, out assetAttribute);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool TryGetComponents(Carbon.Attributes.StreamableAssetDescriptor assetDescriptor, out TComponentAttribute[] component)
        {
            return mAssetHookService.TryGetAssetComponents<TComponentAttribute>(assetDescriptor, out component);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool TryGetAllComponents(out Collection<TComponentAttribute>.Enumerator components)
        {
            return mAssetHookService.TryGetAllComponents<TComponentAttribute>(out components);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool TryGetAllValidAssetDescriptors(out Collection<Carbon.Attributes.StreamableAssetDescriptor>.Enumerator assetDescriptors)
        {
            return mAssetHookService.TryGetAlAssetDescriptorsForType<TComponentAttribute>(out assetDescriptors);
        }

        /// <summary>
        /// Sealed so that registration always uses this class's TComponentAttribute, which also
        /// makes the service cache components of that type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override void RegisterAssetComponentHandler()
        {
            mAssetHookService.RegisterAssetComponentHandler<TComponentAttribute>(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected sealed override void DeregisterSystem()
        {
            mAssetHookService.DeRegisterAssetComponentHandler<TComponentAttribute>(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected AssetComponentHandler()
        {
        }
    }
}
