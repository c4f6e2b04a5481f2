/*
 * Editor-only data for a linked child entity. It holds the blueprint to place, the cell offset
 * from the main entity, and the starting orientation, each exposed with property metadata.
 */
namespace Carbon.Presentation.Unity.Data.EditorOnly
{
    using Carbon.Attributes;
    using Carbon.Core;
    using Carbon.Core.Grid;
    using Carbon.Simulation;

    public class LinkEntity
    {
        [PropertyMetadata(true, "Link Blueprint", "EditorOnly", "link blueprint as children")]
        public Reference<EntityBlueprint> Blueprint
        {
            get;
            set;
        }

        [PropertyMetadata(true, "Offset Cell X", "EditorOnly", "Offset from main entity cell x.")]
        public int OffsetCellX
        {
            get;
            set;
        }

        /// <summary>
        /// The offsets are signed, so links can sit on either side of the main entity's cell.
        /// </summary>
        [PropertyMetadata(true, "Offset Cell Y", "EditorOnly", "Offset from main entity cell y.")]
        public int OffsetCellY
        {
            get;
            set;
        }

        [PropertyMetadata(true, "Initialize Orientation", "EditorOnly", "Initialize Orientation of the link entity.")]
        public GridCellNeighbour InitOrientation
        {
            get;
            set;
        }

        /// <summary>
        /// By default there is no blueprint, the link sits on the main entity's own cell, and it
        /// faces Top.
        /// </summary>
        public LinkEntity()
        {
            this.Blueprint = null;
            this.OffsetCellX = 0;
            this.OffsetCellY = 0;
            this.InitOrientation = GridCellNeighbour.Top;
        }
    }
}
