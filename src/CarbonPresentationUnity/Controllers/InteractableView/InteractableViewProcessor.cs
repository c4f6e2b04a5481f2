/*
 * Destroys interactable view game objects when their presentation entity shuts down or is killed.
 * Both events arrive on the sim-to-pres receiver. Each handler first checks for a live
 * InteractableViewComponent. CleanupInteractableView then shuts the view down, unparents its
 * object and destroys it. In DEBUG builds it first checks that the component found from the object
 * is the same one that was passed in.
 */
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// This processor handles the presentation of interactables.
    /// </summary>
    public sealed class InteractableViewProcessor : PresentationProcessor
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AttachHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            // RemoveHandlers passes new delegates built from the same method groups. Delegates
            // compare equal when their target and method match, so removal undoes these
            // registrations.
            simToPresEventSystem.AddArchetypedEventHandler<EntityLifetimeStageEvent<Pres>>(EntityLifetimeStageEventHandler);
            simToPresEventSystem.AddArchetypedEventHandler<PresEntitiesKilledEvent>(PresEntitiesKilledEventHandler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RemoveHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            simToPresEventSystem.RemoveArchetypedEventHandler<EntityLifetimeStageEvent<Pres>>(EntityLifetimeStageEventHandler);
            simToPresEventSystem.RemoveArchetypedEventHandler<PresEntitiesKilledEvent>(PresEntitiesKilledEventHandler);            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetUp()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void TearDown()
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EntityLifetimeStageEventHandler(EntityLifetimeStageEvent<Pres> ev)
        {
            // Only the SHUTTING_DOWN stage triggers cleanup. Other lifetime stages, and entities
            // without a live view, are ignored.
            if (ev.LifetimeStage == EntityLifetimeStage.SHUTTING_DOWN &&
                EntitySystem.GetComponentContainsLive<InteractableViewComponent>(ev.Entity))
            {
                CleanupInteractableView(ev.Entity, EntitySystem.GetComponent<InteractableViewComponent>(ev.Entity));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PresEntitiesKilledEventHandler(PresEntitiesKilledEvent ev)
        {
            // Every entity in the killed batch is checked on its own. Entities without a view are
            // skipped.
            foreach (var entity in ev.KilledEntities)
            {
                if (EntitySystem.GetComponentContainsLive<InteractableViewComponent>(entity))
                {
                    CleanupInteractableView(entity, EntitySystem.GetComponent<InteractableViewComponent>(entity));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CleanupInteractableView(Entity<Pres> entity, InteractableViewComponent interactableView)
        {
            AssertMatchingInteractableView(entity, interactableView);

            interactableView.Shutdown();
            // The object is unparented before being destroyed, so it leaves its former parent's
            // hierarchy straight away.
            interactableView.gameObject.transform.parent = null;
            GameObjectFactory.Destroy(interactableView.gameObject);
        }

        /// <summary>
        /// Conditional("DEBUG") drops every call to this method from builds without DEBUG. The
        /// check and its exception therefore exist only in debug builds. It throws when the view
        /// resolved from the game object, first the object itself and then its parents, is not the
        /// one passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Conditional("DEBUG")]
        private void AssertMatchingInteractableView(Entity<Pres> entity, InteractableViewComponent interactableView)
        {
            var objectInteractableView = InteractableViewComponent.GetInteractableFromColliderGameObject(interactableView.gameObject);

            if (interactableView != objectInteractableView)
            {
                throw new InvalidOperationException($"Could not find the associate interactable view for entity: {entity}");
            }
        }
    }
}
