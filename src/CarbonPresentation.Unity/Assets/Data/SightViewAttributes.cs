using Carbon.Attributes;
using Carbon.Core;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    public sealed class SightViewAttributes : EntityBlueprintElement
    {
        [PropertyMetadata( true, "SightRadiusPrefab", "Sight", "Prefab to represent the entity's sight radius" )]
        [StreamableAssetTypeProperty( AssetBundleSubPath = "ui/fow" )]
        public StreamableAssetDescriptor SightRadiusPrefab { get; set; }
    }
}
