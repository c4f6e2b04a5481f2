using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Numerics.Q64;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// An event triggered when a region of a heat map exceeds its threshold
    /// </summary>
    public sealed class HeatMapRegionThresholdHitEvent : SynchronousEvent<HeatMapRegionThresholdHitEvent> {
        /// <summary>
        /// Which threshold triggered this event
        /// </summary>
        public HeatMapThreshold Threshold {
            [MethodImpl(Optimization.Inline)]
            get;
            [MethodImpl(Optimization.Inline)]
            private set;
        }

        /// <summary>
        /// The new total value in this region
        /// </summary>
        public Real Value {
            [MethodImpl(Optimization.Inline)]
            get;
            [MethodImpl(Optimization.Inline)]
            private set;
        }
        
        /// <summary>
        /// The rect that surrounds this region
        /// </summary>
        public Rect Rect {
            [MethodImpl(Optimization.Inline)]
            get;
            [MethodImpl(Optimization.Inline)]
            private set;
        }
        
        /// <summary>
        /// Indicates if the <see cref="Rect"/> is normalized.  Normalized means, the top left is 0,0 and the bottom right is 1,1.
        /// </summary>
        public bool RectIsNormalized {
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
        /// Retrieve an OS friendly/GC managed event from the <see cref="SynchronousEvent{HeatMapRegionThresholdHitEvent}"/> cache or from the OS heap if it does not have any left in the cache.
        /// </summary>
        /// <param name="threshold">The threshold of this entered event</param>
        /// <param name="value">The new total value in this region</param>
        /// <param name="rect">The rect that surrounds this region</param>
        /// <param name="rectIsNormalized">Indicates if the <see cref="Rect"/> is normalized.  Normalized means, the top left is 0,0 and the bottom right is 1,1.</param>
        /// <param name="heatMap">The heat map entering this thresold</param>
        [MethodImpl(Optimization.Inline)]
        public static HeatMapRegionThresholdHitEvent GetEvent(HeatMapThreshold threshold, Real value, Rect rect, bool rectIsNormalized, Entity<Pres> heatMap) {
            // Only the threshold and the heat map are checked. Value, rect and the flag are
            // accepted as given. Checking happens before GetEvent, so bad input throws without
            // taking an event from the cache.
            Argument.MustNotBeNull(threshold, nameof(threshold));
            Argument.MustNotBeNullEntity(heatMap, nameof(heatMap));
            HeatMapRegionThresholdHitEvent evt = GetEvent();
            evt.Threshold = threshold;
            evt.Value = value;
            evt.Rect = rect;
            // Readers must check this flag before treating Rect as 0..1 coordinates. Otherwise
            // Rect is in whatever units the heat map uses.
            evt.RectIsNormalized = rectIsNormalized;
            evt.HeatMap = heatMap;
            return evt;
        }

        /// <summary>
        /// Releases the event
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        protected override void OnEventReleased() {
            // Value and Rect are not reset here because GetEvent overwrites every property before
            // handing the event out again. The threshold reference, the flag and the heat map are
            // cleared so nothing carries over.
            this.Threshold = null;
            this.RectIsNormalized = false;
            this.HeatMap = Entity<Pres>.Null;
        }
    }
}
