/*
 * Builds an entity initializer for selectable views. For blueprint elements that are
 * SelectableViewAttributes with DisplayMarkerOnWeb false, it attaches a pooled
 * SelectableViewComponent and broadcasts SelectableViewAttachedEvent. Any other element, including
 * one with DisplayMarkerOnWeb true, gets no component and no event.
 */
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Presentation.Unity.Data;
using Carbon.Core.Unity;
using Carbon.Simulation;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity
{
    public sealed class SelectableViewInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Initializer(Entity<Pres> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint, IEventBroadcaster eventSystem)
        {
            if (attributes is SelectableViewAttributes selectableViewAttributes && !selectableViewAttributes.DisplayMarkerOnWeb)
            {
                var selectableView = SelectableViewComponent.Reserve(selectableViewAttributes);
                entity.AttachComponent(selectableView);
                eventSystem.BroadcastEvent(SelectableViewAttachedEvent.GetEvent(entity));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EntityInitializer<Pres> CreateInitializer(IEventBroadcaster eventSystem)
        {
            // The lambda captures eventSystem, so every initializer built here broadcasts through
            // the same receiver.
            return (entity, attributes, blueprint) => Initializer(entity, attributes, blueprint, eventSystem);
        }
    }
}
