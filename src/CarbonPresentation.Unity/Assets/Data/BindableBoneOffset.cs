/*
 * Holds an editable positional offset of three floats tied to a chosen bindable skeleton, with
 * every property carrying editor metadata under the same "Bone Offset" category.
 */
using Carbon.Core;
using Carbon.Core.Data;

namespace Carbon.Presentation.Unity.Data
{
    public class BindableBoneOffset
    {
        [PropertyMetadata( true, "Bindable bone", "Bone Offset", "The Skeleton to use for this offset. Offsets calculated in the Skeleton's local coordinate space" )]
        public BindableSkeletons BoneRef { get; set; }

        /// <summary>
        /// The offset is stored as three separate floats rather than one vector, and all three
        /// share one category string with the skeleton reference.
        /// </summary>
        [PropertyMetadata( true, "Bone Offset (X)", "Bone Offset", "The X-coordinate offset for this bone. Offsets calculated in the bone's local coordinate space" )]
        public float XOffset { get; set; }

        [PropertyMetadata( true, "Bone Offset (Y)", "Bone Offset", "The Y-coordinate offset for this bone. Offsets calculated in the bone's local coordinate space" )]
        public float YOffset { get; set; }

        [PropertyMetadata( true, "Bone Offset (Z)", "Bone Offset", "The Z-coordinate offset for this bone. Offsets calculated in the bone's local coordinate space" )]
        public float ZOffset { get; set; }
    }
}
