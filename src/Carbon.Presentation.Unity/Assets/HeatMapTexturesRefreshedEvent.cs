using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Events;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// An event triggered when heat map textures are refreshed
    /// </summary>
    public sealed class HeatMapTexturesRefreshedEvent : SynchronousEvent<HeatMapTexturesRefreshedEvent> {
        /// <summary>
        /// Retrieve an OS friendly/GC managed event from the <see cref="SynchronousEvent{HeatMapTexturesRefreshedEvent}"/> cache or from the OS heap if it does not have any left in the cache.
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        public static HeatMapTexturesRefreshedEvent GetEvent() {
            // Carries no data, so the cached instance is returned as it is and there is nothing to
            // reset on release.
            return SynchronousEvent<HeatMapTexturesRefreshedEvent>.GetEvent();
        }

        /// <summary>
        /// Releases the event
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        protected override void OnEventReleased() {
        }
    }
}
