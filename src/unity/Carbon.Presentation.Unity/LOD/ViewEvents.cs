/*
 * Declares two synchronous events, one for a view being shown and one for it being hidden, each
 * carrying the controlling presentation entity. GetEvent takes an instance through the base
 * GetEvent() and sets ViewController. OnEventReleased resets ViewController to Entity<Pres>.Null,
 * so a reused instance does not keep the previous entity. The two classes are identical apart from
 * their type, which is what tells handlers which case happened.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Events;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// An entity's view was shown.
    /// </summary>
    public sealed class ShowViewEvent : SynchronousEvent<ShowViewEvent>
    {
        public Entity<Pres> ViewController { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ShowViewEvent GetEvent(Entity<Pres> viewController)
        {
            var ev = GetEvent();
            ev.ViewController = viewController;
            return ev;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            // If this reset were removed, a later GetEvent caller that skipped setting the entity
            // would expose a stale one.
            ViewController = Entity<Pres>.Null;
        }
    }

    /// <summary>
    /// An entity's view was hidden.
    /// </summary>
    public sealed class HideViewEvent : SynchronousEvent<HideViewEvent>
    {
        public Entity<Pres> ViewController { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static HideViewEvent GetEvent(Entity<Pres> viewController)
        {
            var ev = GetEvent();
            ev.ViewController = viewController;
            return ev;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            ViewController = Entity<Pres>.Null;
        }
    }
}
