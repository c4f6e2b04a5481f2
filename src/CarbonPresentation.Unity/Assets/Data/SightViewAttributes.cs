/*
 * Holds sight-radius display data: a prefab streamed from "ui/fow", plus untagged properties for
 * names, heights, elevations, an overlay flag, a 2D position, a Unity compute buffer and a
 * fog-of-war clear buffer.
 */
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Core.Unity;
using Carbon.Simulation;
using UnityEngine;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    public sealed class SightViewAttributes : EntityBlueprintElement
    {
        [PropertyMetadata( true, "SightRadiusPrefab", "Sight", "Prefab to represent the entity's sight radius" )]
        [StreamableAssetTypeProperty( AssetBundleSubPath = "ui/fow" )]
        public StreamableAssetDescriptor SightRadiusPrefab { get; set; }

        /// <summary>
        /// None of the properties from here down carries PropertyMetadata, unlike the prefab above.
        /// </summary>
        public string SightRadiusPrefabName { get; set; }
        public string SightRadiusBundleAssetName { get; set; }
        public float SightHeight { get; set; }
        /// <summary>
        /// A Unity ComputeBuffer owns GPU memory that is freed by Release or Dispose. This type
        /// only stores the reference.
        /// </summary>
        public ComputeBuffer ValidMainBuffer { get; set; }
        public float EnemyElevation { get; set; }
        public float EnemyElevationLimit { get; set; }
        public bool OverlayActive { get; set; }
        public Vector2 Position { get; set; }
        public FogOfWarClearBuffer ClearBuffer { get; set; }
    }
}
