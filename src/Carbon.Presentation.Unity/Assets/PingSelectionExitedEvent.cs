using System.Runtime.CompilerServices;
using Carbon.Core;
using Carbon.Core.Events;
using UnityEngine.EventSystems;

namespace Carbon.Presentation.Unity {
    /// <summary>
    /// An event that is triggered when a ping selection exits another input field
    /// </summary>
    public sealed class PingSelectionExitedEvent : SynchronousEvent<PingSelectionExitedEvent> {
        /// <summary>
        /// Retrieve an OS friendly/GC managed event from the <see cref="SynchronousEvent{PingSelectionExitedEvent}"/> cache or from the OS heap if it does not have any left in the cache.
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        public static PingSelectionExitedEvent GetEvent() {
            // Carries no data, so the cached instance is returned as it is and there is nothing to
            // reset on release.
            return SynchronousEvent<PingSelectionExitedEvent>.GetEvent();
        }

        /// <summary>
        /// Releases the event
        /// </summary>
        [MethodImpl(Optimization.Inline)]
        protected override void OnEventReleased() {
        }
    }
}
