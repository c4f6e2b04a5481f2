/*
 * A pooled synchronous event saying that a view has been attached to a presentation entity. The
 * selectable and interactable initializers both raise it. GetEvent reserves an event and sets the
 * entity. On release the entity is reset to InvalidEntity before the base release runs.
 */
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Pooling;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity
{
    public class SelectableViewAttachedEvent : SynchronousEvent<SelectableViewAttachedEvent>,
                                               IComponentAttachedEvent<Pres>
    {
        public Entity<Pres> AttachedToEntity { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SelectableViewAttachedEvent GetEvent(Entity<Pres> attachedToEntity)
        {
            SelectableViewAttachedEvent ev = Reserve();
            ev.AttachedToEntity = attachedToEntity;
            return ev;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            AttachedToEntity = InvalidEntity;
            base.OnEventReleased();
        }
    }
}
