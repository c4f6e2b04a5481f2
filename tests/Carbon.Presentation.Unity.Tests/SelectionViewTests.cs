/*
 * Checks the lifetime of interaction and selection views. An interactable can be found again from
 * its collider's GameObject and is destroyed once its entity is killed or shut down. A selectable
 * view comes with an attached event, unless its marker is meant to show on the web.
 */
using System.Collections.Generic;
using Carbon.Core.Entities;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class SelectionViewTests : PresentationTest
    {
        [Fact]
        public void AnInteractableIsFoundFromItsColliderAndDestroyedWhenKilledOrShutDown()
        {
            var killed = Spawn(out var simKilled, new InteractionViewAttributes());
            var killedView = killed.GetComponent<InteractableViewComponent>();
            var collider = SceneTransform(killed).GetComponentInChildren<BoxCollider>();
            Assert.Same(killedView, InteractableViewComponent.GetInteractableFromColliderGameObject(collider.gameObject));
            var shutDown = Spawn(out _, new InteractionViewAttributes());
            var shutDownView = shutDown.GetComponent<InteractableViewComponent>();

            Bootstrap.SimToPresEventSystem.Broadcast(PresEntitiesKilledEvent.GetEvent(simKilled, killed));
            // One entity gets the kill event and then the shutting-down stage, the other only the
            // stage; after one frame both views and the collider are gone.
            Bootstrap.SimToPresEventSystem.Broadcast(EntityLifetimeStageEvent<Pres>.GetEvent(killed, killed.ID, EntityLifetimeStage.SHUTTING_DOWN));
            Bootstrap.SimToPresEventSystem.Broadcast(EntityLifetimeStageEvent<Pres>.GetEvent(shutDown, shutDown.ID, EntityLifetimeStage.SHUTTING_DOWN));
            RunFrame();
            // Unity's overloaded equality reports a destroyed object as null even though the
            // reference remains, which Assert.Null would not detect.
            Assert.True(killedView == null);
            Assert.True(collider == null);
            Assert.True(shutDownView == null);
        }

        [Fact]
        public void ASelectableEntityGetsItsViewAndTheAttachedEventUnlessItsMarkerIsOnTheWeb()
        {
            var attached = new List<Entity<Pres>>();
            Bootstrap.PresEventSystem.AddHandler<SelectableViewAttachedEvent>(ev => attached.Add(ev.AttachedToEntity));
            var attributes = new SelectableViewAttributes { SelectedStateSize = 2f };

            var unit = Spawn(out _, attributes);
            // The component keeps the given attributes object itself, not a copy.
            Assert.Same(attributes, unit.GetComponent<SelectableViewComponent>().Attributes);
            Assert.Equal(new[] { unit }, attached);

            var webUnit = Spawn(out _, new SelectableViewAttributes { DisplayMarkerOnWeb = true });
            // With DisplayMarkerOnWeb set, no selectable view is added and no second attached
            // event is raised.
            Assert.False(webUnit.HasComponent<SelectableViewComponent>());
            Assert.Single(attached);
        }
    }
}
