/*
 * A blueprint element with a streamed model prefab path and an array of colour overrides, both
 * tagged with the "EditorOnly" category.
 */
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity.Data.EditorOnly
{
    [AttributeType]
    public sealed class EditorOnlyModelViewAttributes : EntityBlueprintElement
    {
        /// <summary>
        /// Resolved from the "models" asset bundle sub-path, the same one ModelViewAttributes uses.
        /// </summary>
        [PropertyMetadata(true, "ModelPath", "EditorOnly", "Model prefab object path")]
        [StreamableAssetTypeProperty(AssetBundleSubPath = "models")]
        public StreamableAssetDescriptor ModelPath { get; set; }

        [PropertyMetadata( true, "Colour Overrides", "EditorOnly", "Override some colours in the provided mesh." )]
        public Colour[] OverrideColours { get; set; }
    }
}
