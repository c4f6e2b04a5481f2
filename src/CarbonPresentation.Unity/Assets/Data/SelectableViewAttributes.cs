/*
 * Configures the selection markers of an entity. There is a selected-state effect and an
 * action-state effect, each with its own size, and the action effect also has a lifetime. A
 * further flag moves marker display to the web.
 */
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity.Data
{
    [AttributeType]
    public sealed class SelectableViewAttributes : EntityBlueprintElement
    {
        #region Selected State Config
        [PropertyMetadata( true, "Selected State Size", "Selection", "The size of the selection circle" )]
        public float SelectedStateSize { get; set; }

        /// <summary>
        /// Marked as a required reference, as ActionStateFXAsset is too. Both load from the "fx"
        /// sub-path.
        /// </summary>
        [RequiredReference]
        [PropertyMetadata( true, "Selected State Asset", "Selection", "The configuration for the Selected State." )]
        [StreamableAssetTypeProperty( AssetBundleSubPath = "fx" )]
        public StreamableAssetDescriptor SelectedStateFXAsset { get; set; }
        #endregion Selected State Config

        #region Action State Config
        /// <summary>
        /// The description text is the same as SelectedStateSize's, so only the display name tells
        /// the two apart in the editor.
        /// </summary>
        [PropertyMetadata( true, "Action State Size", "Selection", "The size of the selection circle" )]
        public float ActionStateSize { get; set; }

        [RequiredReference]
        [PropertyMetadata( true, "Action State Asset", "Selection", "The asset for the Action State." )]
        [StreamableAssetTypeProperty( AssetBundleSubPath = "fx" )]
        public StreamableAssetDescriptor ActionStateFXAsset { get; set; }

        /// <summary>
        /// ValueRange sets a lower bound of 0 and no upper bound. The description gives the unit as
        /// seconds.
        /// </summary>
        [PropertyMetadata( true, "FX lifetime (s)", "Selection", "The duration for which the FX will live." )]
        [ValueRange( MinValue = 0.0 )]
        public float ActionStateLifetime { get; set; }
        #endregion Action State Config

        /// <summary>
        /// According to its description, setting this to true shows the marker on the web rather
        /// than through a selectable view.
        /// </summary>
        [PropertyMetadata( true, "Display Marker On Web", "Selection", "Whether the selection marker is displayed on the web rather than by a selectable view." )]
        public bool DisplayMarkerOnWeb { get; set; }
    }
}
