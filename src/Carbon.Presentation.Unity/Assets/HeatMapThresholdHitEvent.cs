using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Grid;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// An event triggered when a heat map cell exceeds its threshold
    /// </summary>
    public sealed class HeatMapThresholdHitEvent : SynchronousEvent<HeatMapThresholdHitEvent> {
        /// <summary>
        /// Which threshold triggered this event
        /// </summary>
        public int Threshold {
            [MethodImpl(Optimization.Inline)]
            get;
            [MethodImpl(Optimization.Inline)]
            private set;
        }

        /// <summary>
        /// The new total value in this cell
        /// </summary>
        public int Value {
            [MethodImpl(Optimization.Inline)]
            get;
            [MethodImpl(Optimization.Inline)]
            private set;
        }

        /// <summary>
        /// The tag belonging the cell that exceeded its threshold
        /// </summary>
        public Name Tag {
            [MethodImpl(Optimization.Inline)]
            get;
            [MethodImpl(Optimization.Inline)]
            private set;
        }

        /// <summary>
        /// The id of the cell that exceeded its threshold
        /// </summary>
        public GridCellID CellID {
            [MethodImpl(Optimization.Inline)]
            get;
            [MethodImpl(Optimization.Inline)]
            private set;
        }

        /// <summary>
        /// Which heat map raised this entering event
        /// </summary>
        public Entity<Pres> HeatMap {
            [MethodImpl(Optimization.Inline)]
            get;
            [MethodImpl(Optimization.Inline)]
            private set;
        }

        /// <summary>
        /// Retrieve an OS friendly/GC managed event from the <see cref="SynchronousEvent{HeatMapThresholdHitEvent}"/> cache or from the OS heap if it does not have any left in the cache.
        /// </summary>
        /// <param name="threshold">The threshold of this entered event</param>
        /// <param name="value">The new value of the given cell (after it has been added)</param>
        /// <param name="tag">The tag of the given cell (null if it has no tag)</param>
        /// <param name="cellID">The cell that exceeded its threshold</param>
        /// <param name="heatMap">The heat map entering this thresold</param>
        [MethodImpl(Optimization.Inline)]
        public static HeatMapThresholdHitEvent GetEvent(int threshold, int value, Name tag, GridCellID cellID, Entity<Pres> heatMap) {
            // Only the heat map is checked. Threshold, value, tag and cell id are taken as given,
            // and the tag may be empty for an untagged cell.
            Argument.MustNotBeNullEntity(heatMap, nameof(heatMap));
            HeatMapThresholdHitEvent evt = GetEvent();
            evt.Threshold = threshold;
            evt.Value = value;
            evt.Tag = tag;
            evt.CellID = cellID;
            // Every property is assigned on each call, since a reused event still holds values
            // from its previous use.
            evt.HeatMap = heatMap;
            return evt;
        }

        /// <summary>
        /// Releases the event
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        protected override void OnEventReleased() {
            // Threshold, Value and CellID stay as they are because GetEvent always overwrites
            // them. Tag and HeatMap are reset so a cached event does not carry them into its next
            // use.
            this.Tag = Name.None;
            this.HeatMap = Entity<Pres>.Null;
        }
    }
}
