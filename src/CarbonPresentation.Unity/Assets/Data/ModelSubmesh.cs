/*
 * Pairs a submesh type with the name of a bone or renderer, and gathers those pairs in a
 * collection keyed by type.
 */
using Carbon.Core;
using Carbon.Core.Data;
using Carbon.Core.Collections;
using Carbon.Simulation;
using Carbon.Simulation.ModelViewTypes;

namespace Carbon.Presentation.Unity.Data
{
    public class ModelSubmeshDefinition
    {
        [PropertyMetadata( true, "Submesh type", "Submesh", "The type" )]
        public SubmeshTypes Type { get; set; }

        /// <summary>
        /// Marked for asset transform lookup, so it holds a name within the model rather than a
        /// path.
        /// </summary>
        [PropertyMetadata( true, "Submesh bone", "Submesh", "The bone/renderer associated with this submesh type" )]
        [AssetTransformLookup]
        public string ModelBone { get; set; }
    }

    /// <summary>
    /// The key of each definition is its Type, which GetKeyForItem reads straight from the item.
    /// </summary>
    public class ModelSubmeshCollection : KeyedCollection<SubmeshTypes, ModelSubmeshDefinition>
    {
        protected override SubmeshTypes GetKeyForItem( ModelSubmeshDefinition item )
        {
            return item.Type;
        }
    }
}
