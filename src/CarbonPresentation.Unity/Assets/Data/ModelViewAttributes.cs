/*
 * A blueprint element describing an entity's model: the prefab streamed from "models", its
 * submeshes keyed by type, whether it joins occlusion rendering when hidden behind objects, and
 * the layer name for its game object.
 */
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    public sealed class ModelViewAttributes : EntityBlueprintElement
    {
        [PropertyMetadata( true, "ModelPath", "Model", "Model prefab object path" )]
        [StreamableAssetTypeProperty( AssetBundleSubPath = "models" )]
        public StreamableAssetDescriptor ModelPath { get; set; }

        /// <summary>
        /// This has no initial value, unlike FXBindings, so it is null when the data lists no
        /// submeshes.
        /// </summary>
        [PropertyMetadata( true, "Submeshes", "Meshes", "Any submeshes within the model" )]
        public ModelSubmeshCollection Submeshes { get; set; }

        [PropertyMetadata( true, "Draw behind objects", "Model", "Does this model participate in occlusion rendering when behind objects?" )]
        public bool DrawBehindObjects { get; set; }

        /// <summary>
        /// Holds a layer name, not a layer index.
        /// </summary>
        [PropertyMetadata( true, "Rendering Layer Name", "Rendering", "The name of the layer that will be applied to the entity Game Object." )]
        public string RenderingLayer { get; set; }
    }
}
