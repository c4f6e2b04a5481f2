using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Core.Events;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// An event triggered when a heat map view has been created
    /// </summary>
    public sealed class HeatMapViewCreatedEvent : SynchronousEvent<HeatMapViewCreatedEvent> {
        /// <summary>
        /// Which heat map raised this view creation
        /// </summary>
        public Entity<Pres> HeatMap {
            [MethodImpl(Optimization.Inline)]
            get;
            [MethodImpl(Optimization.Inline)]
            private set;
        }

        /// <summary>
        /// Retrieve an OS friendly/GC managed event from the <see cref="SynchronousEvent{HeatMapViewCreatedEvent}"/> cache or from the OS heap if it does not have any left in the cache.
        /// </summary>
        /// <param name="heatMap">The heat map that was created</param>
        [MethodImpl(Optimization.Inline)]
        public static HeatMapViewCreatedEvent GetEvent(Entity<Pres> heatMap) {
            // The heat map is validated before GetEvent, so a null entity throws without taking an
            // event from the cache.
            Argument.MustNotBeNullEntity(heatMap, nameof(heatMap));
            HeatMapViewCreatedEvent evt = GetEvent();
            evt.HeatMap = heatMap;
            return evt;
        }

        /// <summary>
        /// Releases the event
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        protected override void OnEventReleased() {
            // Cleared so a cached event keeps no heat map between uses.
            this.HeatMap = Entity<Pres>.Null;
        }
    }
}
