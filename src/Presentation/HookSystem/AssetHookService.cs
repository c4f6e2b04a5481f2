/*
 * Caches per-asset attribute data from an attribute database and passes instance spawn and despawn
 * events on to registered component handlers. Binding to IAttributeDatabase loads every
 * AssetAttribute into AssetHookServiceCache, keyed by its asset descriptor. Registering a handler
 * for a component attribute type then scans those loaded assets and files their components of that
 * type into a per-type map, which the query methods read from. The cache and the handler list are
 * shared by all handlers, and the cache is emptied on both Unbind and Dispose.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

using UnityEngine;

using Carbon.Attributes;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Services;

using Carbon.Presentation;
using Carbon.Presentation.Unity.Data;

namespace Carbon.Presentation.Unity
{
    public class AssetHookService : IDisposable,  
        IUse<IAttributeDatabase>
    {
        private readonly AssetHookServiceCache mAssetHookServiceCache = new AssetHookServiceCache();
        /// <summary>
        /// Holds handlers of every component type in registration order. Spawn and despawn events
        /// go to each of them, and each handler decides whether the asset concerns it.
        /// </summary>
        private readonly Collection<AssetComponentHandler> mComponentHandlerList = new Collection<AssetComponentHandler>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IDisposable.Dispose()
        {
            // Dispose and Unbind both empty the cache, but only Dispose also drops the registered
            // handlers.
            mAssetHookServiceCache.Clear();

            mComponentHandlerList.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterAssetComponentHandler<TComponentAttribute>(AssetComponentHandler<TComponentAttribute> assetComponentHandler) where TComponentAttribute : Carbon.Presentation.Unity.Data.AssetComponentAttribute
        {
            // Components are cached only from assets that Bind has already loaded. A handler
            // registered before Bind, or assets loaded after registration, leave the type's map
            // without those assets.
            mComponentHandlerList.Add(assetComponentHandler);
            mAssetHookServiceCache.CacheAssetComponentsForType<TComponentAttribute>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeRegisterAssetComponentHandler<TComponentAttribute>(AssetComponentHandler<TComponentAttribute> assetComponentHandler) where TComponentAttribute : Carbon.Presentation.Unity.Data.AssetComponentAttribute
        {
            // Only the handler list changes here. The components cached for this type stay, and
            // other handlers of the same type can still see them.
            mComponentHandlerList.Remove(assetComponentHandler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetAssetAttribute(StreamableAssetDescriptor assetDescriptor, out AssetAttribute assetAttribute)
        {
            return mAssetHookServiceCache.TryGetAssetAttribute(assetDescriptor, out assetAttribute);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetAssetComponents<TComponentAttribute>(StreamableAssetDescriptor assetDescriptor, out TComponentAttribute[] outputComponent) where TComponentAttribute : AssetComponentAttribute
        {
            return mAssetHookServiceCache.TryGetAssetComponents(assetDescriptor, out outputComponent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetAllComponents<TComponentAttribute>(out Collection<TComponentAttribute>.Enumerator output) where TComponentAttribute : Carbon.Presentation.Unity.Data.AssetComponentAttribute
        {
            // Returns false when the type has no cached components; the enumerator is still
            // returned and is simply empty.
            return mAssetHookServiceCache.TryGetAllComponents<TComponentAttribute>(out output);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetAlAssetDescriptorsForType<TComponentAttribute>(out Collection<StreamableAssetDescriptor>.Enumerator assetDescriptors) where TComponentAttribute : AssetComponentAttribute
        {
            return mAssetHookServiceCache.TryGetAlAssetDescriptorsForType<TComponentAttribute>(out assetDescriptors);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnInstanceSpawned(StreamableAssetDescriptor assetDescriptor, GameObject gameObject)
        {
            foreach(var handler in mComponentHandlerList)
            {
                handler.OnInstanceSpawned(assetDescriptor, gameObject);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnInstanceDespawned(GameObject gameObject)
        {
            foreach(var handler in mComponentHandlerList)
            {
                handler.OnInstanceDespawned(gameObject);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAttributeDatabase>.Bind(IAttributeDatabase service)
        {
            mAssetHookServiceCache.Initialize(service.Query<AssetAttribute>());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<IAttributeDatabase>.Unbind(IAttributeDatabase service)
        {
            mAssetHookServiceCache.Clear();
        }
    }


    /// <summary>
    /// Keeps two lookups. mAssetAttributes maps each asset descriptor to its attribute.
    /// mStreamableAssetToComponentsList maps a component attribute type to the
    /// StreamableAssetComponentsMap&lt;T&gt; that holds that type's components for each asset.
    /// </summary>
    internal class AssetHookServiceCache
    {
        private readonly Dictionary<StreamableAssetDescriptor, AssetAttribute> mAssetAttributes = new Dictionary<StreamableAssetDescriptor, AssetAttribute>();
        private readonly Dictionary<Type, StreamableAssetToComponentsMap> mStreamableAssetToComponentsList = new Dictionary<Type, StreamableAssetToComponentsMap>();
        private IEnumerable<AssetComponentAttribute> mPresComponentAttributes;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Initialize(IEnumerable<AssetAttribute> assetAttributes)
        {
            foreach(var asset in assetAttributes)
            {
                // Dictionary.Add throws ArgumentException on a descriptor that is already present,
                // including one left over from an earlier Initialize with no Clear in between.
                mAssetAttributes.Add(asset.Asset, asset);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TryGetAssetAttribute(StreamableAssetDescriptor assetDescriptor, out AssetAttribute assetAttribute)
        {
            if (mAssetAttributes.TryGetValue(assetDescriptor, out assetAttribute))
            {
                return true;
            }

            assetAttribute = default;

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TryGetAllComponents<T>(out Collection<T>.Enumerator output) where T : AssetComponentAttribute
        {
            // Asking for a type that was never registered creates an empty map for it, so these
            // queries return false instead of failing.
            var assetComponentsMap = GetOrCreateAssetComponentsMap<T>();
            output = assetComponentsMap.GetAllComponents();

            // Example: two assets carrying two and one components of T give a count of 3, and the
            // method returns true.
            return output.Count > 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TryGetAlAssetDescriptorsForType<T>(out Collection<StreamableAssetDescriptor>.Enumerator assetDescriptors) where T : AssetComponentAttribute
        {
            var assetComponentsMap = GetOrCreateAssetComponentsMap<T>();
            assetDescriptors = assetComponentsMap.GetAllAssetDescriptors();

            return assetDescriptors.Count > 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TryGetAssetComponents<T>(StreamableAssetDescriptor assetDescriptor, out T[] outputComponent) where T : AssetComponentAttribute
        {
            var assetComponentsMap = GetOrCreateAssetComponentsMap<T>();

            if (assetComponentsMap.TryGetComponents(assetDescriptor, out outputComponent))
            {
                return true;
            }

            outputComponent = default;

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Clear()
        {
            // Per-type maps are emptied but kept, so their types stay in the dictionary, and a
            // later registration refills the same map objects.
            mAssetAttributes.Clear();
            foreach(var assetComponentMap in mStreamableAssetToComponentsList.Values)
            {
                assetComponentMap.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CacheAssetComponentsForType<T>() where T : AssetComponentAttribute
        {
            foreach (var asset in mAssetAttributes.Values)
            {
                CacheComponentsForAsset<T>(asset);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CacheComponentsForAsset<T>(AssetAttribute assetAttribute) where T : AssetComponentAttribute
        {
            // An asset whose attribute has no components of T adds nothing, so the map lists only
            // assets that carry T.
            if (assetAttribute.TryGetComponents(out T[] components))
            {
                var assetComponentsMap = GetOrCreateAssetComponentsMap<T>();

                assetComponentsMap.Add(assetAttribute.Asset, components);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private StreamableAssetComponentsMap<T> GetOrCreateAssetComponentsMap<T>() where T : AssetComponentAttribute
        {
            var type = typeof(T);

            if (!mStreamableAssetToComponentsList.TryGetValue(type, out var assetComponentsMap))
            {
                assetComponentsMap = new StreamableAssetComponentsMap<T>();
                mStreamableAssetToComponentsList[type] = assetComponentsMap;
            }

            // The cast always holds, because the entry for typeof(T) is only ever created here, as
            // StreamableAssetComponentsMap<T>.
            return (StreamableAssetComponentsMap<T>)assetComponentsMap;
        }

        /// <summary>
        /// Stores one type's components in three ways: descriptors in insertion order, all
        /// components flattened across assets, and each asset's own array keyed by descriptor.
        /// </summary>
        private sealed class StreamableAssetComponentsMap<TComponentAttribute> : StreamableAssetToComponentsMap where TComponentAttribute : AssetComponentAttribute
        {
            private readonly Collection<StreamableAssetDescriptor> mAssetDescriptors = new Collection<StreamableAssetDescriptor>();
            private readonly Collection<TComponentAttribute> mComponents = new Collection<TComponentAttribute>();
            private readonly Dictionary<StreamableAssetDescriptor, TComponentAttribute[]> mComponentsByDescriptor = new Dictionary<StreamableAssetDescriptor, TComponentAttribute[]>();

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal StreamableAssetComponentsMap()
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal bool TryGetComponents(StreamableAssetDescriptor assetDescriptor, out TComponentAttribute[] components)
            {
                return mComponentsByDescriptor.TryGetValue(assetDescriptor, out components);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void Add(Carbon.Attributes.StreamableAssetDescriptor assetDescriptor, TComponentAttribute[] components)
            {
                // Another handler of the same component type has cached the asset already.
                if (mComponentsByDescriptor.ContainsKey(assetDescriptor))
                {
                    return;
                }

                mAssetDescriptors.Add(assetDescriptor);
                // Flattening example: asset A with components [a1, a2], then asset B with [b1],
                // leaves mComponents as a1, a2, b1 and mAssetDescriptors as A, B.
                foreach (var component in components)
                {
                    mComponents.Add(component);
                }

                // The caller's array is stored as given, and TryGetComponents hands back that same
                // array reference.
                mComponentsByDescriptor.Add(assetDescriptor, components);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal override void Clear()
            {
                mAssetDescriptors.Clear();
                mComponents.Clear();
                mComponentsByDescriptor.Clear();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal Collection<TComponentAttribute>.Enumerator GetAllComponents()
            {
                return mComponents.GetEnumerator();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal Collection<StreamableAssetDescriptor>.Enumerator GetAllAssetDescriptors()
            {
                return mAssetDescriptors.GetEnumerator();
            }
        }

        /// <summary>
        /// A non-generic base, so maps of different component types can share one dictionary and be
        /// cleared together.
        /// </summary>
        private abstract class StreamableAssetToComponentsMap
        {
            internal abstract void Clear();
        }
    }

}
