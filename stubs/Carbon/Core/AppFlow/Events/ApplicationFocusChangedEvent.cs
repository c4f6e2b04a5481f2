// Stand-in for the Carbon engine's app-flow event (Carbon.Core.AppFlow.Events): the game window gained or lost focus.
using Carbon.Core.Events;

namespace Carbon.Core.AppFlow.Events
{
    public sealed class ApplicationFocusChangedEvent : SynchronousEvent<ApplicationFocusChangedEvent>
    {
        public bool HasFocus { get; private set; }

        public static ApplicationFocusChangedEvent GetEvent(bool hasFocus)
        {
            var ev = GetEvent();
            ev.HasFocus = hasFocus;
            return ev;
        }
    }
}
