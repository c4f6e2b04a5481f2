/*
 * Describes a prefab asset for the presentation layer: a streamable asset descriptor, an array of
 * references to component data, and an expected pool size. TryGetComponents reads the component
 * array and returns only those entries whose resolved value is of a requested subtype.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Core;

namespace Carbon.Presentation.Unity.Data
{
    using UnityGameObj = UnityEngine.GameObject;
    
    [AttributeType]
    public sealed class AssetAttribute : ObjectBase
    {
        /// <summary>
        /// Starts as StreamableAssetDescriptor.None until data assigns an asset.
        /// </summary>
        StreamableAssetDescriptor _asset = StreamableAssetDescriptor.None;
        /// <summary>
        /// May stay null when no components are set; TryGetComponents treats null as an empty
        /// array.
        /// </summary>
        Reference<AssetComponentAttribute>[] _components;
        int _poolSize;

        [PropertyMetadata(true, "Asset", "Model", Description = "Unique prefab object path")]
        [StreamableAssetTypeProperty(UnityType = typeof(UnityGameObj))]
        public StreamableAssetDescriptor Asset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _asset;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _asset = value;
            }
        }

        [PropertyMetadata(true, "Components", "Model", Description = "List of Presentation Components")]
        public Reference<AssetComponentAttribute>[] Components
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _components;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _components = value;
            }
        }

        [PropertyMetadata(true, "PoolSize",
            Description = "Expected number of GameObject instances active at the same time")]
        public int PoolSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _poolSize;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _poolSize = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryGetComponents<T>(out T[] components) where T : AssetComponentAttribute
        {
            // Resolves each reference through Value, then OfType keeps only values whose runtime
            // type is T and skips null values; for components resolving to one T and one other
            // subtype, the result holds just the T.
            components = (_components ?? new Reference<AssetComponentAttribute>[0]).Select(component => component.Value).OfType<T>().ToArray();
            // Returns false with an empty array, not null, when nothing matches.
            return components.Length > 0;
        }
    }
}
