/*
 * Builds an entity initializer that acts only on blueprint elements that are
 * InteractionViewAttributes. For each such element it creates an interactable view through the
 * factory, attaches it to the entity and broadcasts SelectableViewAttachedEvent. Every other
 * element is ignored.
 */
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using System.Runtime.CompilerServices;
using ManagerOutOfBoundsException = Carbon.Core.Entities.ManagerOutOfBoundsException;

namespace Carbon.Presentation.Unity
{
    public static class InteractableViewInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Initializer(Entity<Pres> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint, IEventBroadcaster eventBroadcaster)
        {
            if (attributes is InteractionViewAttributes interactionAttributes)
            {                
                var interactableView = InteractableViewFactory.Create(entity, interactionAttributes);
                entity.AttachComponent(interactableView);
                eventBroadcaster.BroadcastEvent(SelectableViewAttachedEvent.GetEvent(entity));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EntityInitializer<Pres> CreateInitializer(IEventBroadcaster eventBroadcaster)
        {
            // The lambda captures eventBroadcaster, so every initializer built here broadcasts
            // through the receiver it was created with.
            return (entity, attributes, blueprint) => Initializer(entity, attributes, blueprint, eventBroadcaster);
        }
    }
}
