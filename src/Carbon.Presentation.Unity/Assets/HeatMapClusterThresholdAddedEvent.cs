using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Grid;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// An event triggered when a cluster heat map has a threshold added to it
    /// </summary>
    public sealed class HeatMapClusterThresholdAddedEvent : SynchronousEvent<HeatMapClusterThresholdAddedEvent> {
        /// <summary>
        /// Which heat map raised this threshold added
        /// </summary>
        public Entity<Pres> HeatMap {
            [MethodImpl(Optimization.Inline)]
            get;
            [MethodImpl(Optimization.Inline)]
            private set;
        }

        /// <summary>
        /// A collection of thresholds that were added
        /// </summary>
        public Collection<HeatMapThreshold> Thresholds {
            [MethodImpl(Optimization.Inline)]
            get;
            [MethodImpl(Optimization.Inline)]
            private set;
        }

        /// <summary>
        /// Retrieve an OS friendly/GC managed event from the <see cref="SynchronousEvent{HeatMapClusterThresholdAddedEvent}"/> cache or from the OS heap if it does not have any left in the cache.
        /// </summary>
        /// <param name="heatMap">The heat map that was added</param>
        /// <param name="thresholds">The thresholds added</param>
        [MethodImpl(Optimization.Inline)]
        public static HeatMapClusterThresholdAddedEvent GetEvent(Entity<Pres> heatMap, Collection<HeatMapThreshold> thresholds) {
            // Arguments are validated before GetEvent, so bad input throws without taking an event
            // from the cache.
            Argument.MustNotBeNullEntity(heatMap, nameof(heatMap));
            Argument.MustNotBeNull(thresholds, nameof(thresholds));
            HeatMapClusterThresholdAddedEvent evt = GetEvent();
            evt.HeatMap = heatMap;
            // Both properties are always set here, because a reused event still holds the values
            // written on release.
            evt.Thresholds = thresholds;
            return evt;
        }

        /// <summary>
        /// Releases the event
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        protected override void OnEventReleased() {
            // Reset to the null values so a cached event keeps no heat map or threshold collection
            // between uses.
            this.HeatMap = Entity<Pres>.Null;
            this.Thresholds = Collection<HeatMapThreshold>.Null;
        }
    }
}
