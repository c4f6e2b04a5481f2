/*
 * Configures how a power provider's grid range is drawn, using a decal texture and a tint colour.
 */
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Simulation;
using UnityEngine;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    public sealed class PowerGridProviderViewAttributes : EntityBlueprintElement
    {
        #region Setup the viz of range
        /// <summary>
        /// Neither property carries PropertyMetadata. The texture loads from "ui/decals" as a
        /// Texture2D.
        /// </summary>
        [StreamableAssetTypeProperty(AssetBundleSubPath = "ui/decals", UnityType = typeof(Texture2D))]
        public StreamableAssetDescriptor GridRadiusTexture { get; set; }

        public Colour RadiusTint { get; set; }
        #endregion Setup the viz of range
    }
}
