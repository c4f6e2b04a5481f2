/*
 * Drives a factory's production view with events broadcast the way the simulation would send them.
 * Each queue view keeps one item view per queue place while items are added, started, moved,
 * cancelled and finished. SpawnFactory maps a simulation entity to a presentation entity, so
 * events that carry only the simulation ID reach the presentation view. Further tests cover
 * cancelling by key, which turns the item in production back into a command for the simulation,
 * and the rally point decorator, its line and its pooled marker.
 */
using System.Linq;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Levels.Spatial;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using Carbon.Simulation.Events;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;
using SimVector3 = Carbon.Core.Numerics.Q64.Vector3;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class ProductionTests : PresentationTest
    {
        /// <summary>
        /// Tag of the factory's only queue; the rally point test also puts it in the production's
        /// rally point tags.
        /// </summary>
        private static readonly Tag kUnits = new Tag { Name = "Units" };

        // Plays the simulation's part: a factory with a queue of three places gets its production, then is set up.
        private Entity<Pres> SpawnFactory(out Entity<Sim> simFactory, EntityBlueprint blueprint = null)
        {
            simFactory = mSimulation.CreateEntity();
            var factory = Bootstrap.EntitySystem.CreateEntity(blueprint ?? new EntityBlueprint());
            // The events below carry only simFactory's ID, and this registration pairs that ID
            // with the presentation factory they are meant for.
            Bootstrap.EntityMap.Register(simFactory, factory);
            var production = new ProductionComponent();
            // One active slot and three places, so the queue view read back in the tests holds
            // three item views, one per place.
            production.Queues.Add(new ProductionQueue { Tag = kUnits, ActiveSlots = 1, QueueSize = 3 });
            factory.AddComponent(production);
            // The production component is added before the attached event, and the Setup stage
            // comes last; the tests expect the view to exist as soon as this method returns.
            Bootstrap.PresEventSystem.Broadcast(ProductionComponentAttachedEvent.GetEvent(simFactory.ID, 1));
            Bootstrap.SimToPresEventSystem.Broadcast(EntityLifetimeStageEvent<Pres>.GetEvent(factory, simFactory.ID, LifetimeStage.Setup, new EntityTypeID("Factory", "ProducerType")));
            return factory;
        }

        [Fact]
        public void AQueuedItemMovesThroughTheQueueViewAndFinishes()
        {
            var factory = SpawnFactory(out var simFactory);
            var queue = factory.GetProductionView().QueueViews[0];
            Assert.Equal(kUnits, queue.Tag);
            Assert.Equal(3, queue.Items.Count);

            // The queued ID and the started ID are both 7, so place 0 shows 7 and places 1 and 2
            // keep the invalid ID.
            Bootstrap.PresEventSystem.Broadcast(EntityAddToProductionQueueEvent.GetEvent(simFactory.ID, 0, 7));
            Bootstrap.PresEventSystem.Broadcast(ProductionStartedEvent<Sim>.GetEvent(simFactory.ID, 0, 7));
            Assert.Equal(new[] { 7, ProductionComponent.kInvalidProductionItemID, ProductionComponent.kInvalidProductionItemID }, queue.Items.Select(item => item.ProductionItemID));

            // ProgressNoSubframe takes the event's 0.5 at once, but Progress is checked only after
            // a frame, and then it shows the component's CurrentProductionProgress of 0.75 rather
            // than the event's value.
            Bootstrap.PresEventSystem.Broadcast(ProductionProgressUpdatedEvent.GetEvent(simFactory.ID, 0, 0, 0.5f));
            Assert.Equal(0.5f, queue.Items[0].ProgressNoSubframe);
            factory.GetProduction().CurrentProductionProgress = 0.75f;
            RunFrame();
            Assert.Equal(0.75f, queue.Items[0].Progress);

            // Moving place 1 drops that item view from the list; place 0 still holds item 7, and
            // the view now at place 1 reports the 0.75 progress.
            var moved = queue.Items[1];
            Bootstrap.PresEventSystem.Broadcast(ProductionItemMovedEvent.GetEvent(simFactory.ID, 0, 1));
            Assert.DoesNotContain(moved, queue.Items);
            Assert.Equal(7, queue.Items[0].ProductionItemID);
            Assert.Equal(0.75f, queue.Items[1].Progress);

            // Finishing sets place 0 back to the invalid ID without shrinking the list.
            Bootstrap.PresEventSystem.Broadcast(ProductionFinishedEvent<Sim>.GetEvent(simFactory.ID, 0));
            Assert.Equal(ProductionComponent.kInvalidProductionItemID, queue.Items[0].ProductionItemID);
            Assert.Equal(3, queue.Items.Count);
        }

        [Fact]
        public void ACancelledItemOfTheViewedQueueLeavesItsPlace()
        {
            // The catalogue lists the tank among its production items, and the factory and the
            // tank both point their ViewBlueprintID at the catalogue's simulation ID.
            var tank = new EntityBlueprint { Name = "Tank" };
            var catalogue = Spawn(out var simCatalogue);
            catalogue.AddComponent(new ProductionComponentBlueprint { Items = new[] { tank } });
            var factory = SpawnFactory(out var simFactory, new EntityBlueprint { ViewBlueprintID = simCatalogue.ID });
            // Set before the tank's presentation entity is made from this blueprint, because the
            // cancel event names the tank by its simulation ID.
            tank.ViewBlueprintID = simCatalogue.ID;
            var simTank = mSimulation.CreateEntity();
            Bootstrap.EntityMap.Register(simTank, Bootstrap.EntitySystem.CreateEntity(tank));
            var queue = factory.GetProductionView().QueueViews[0];
            // Captured before the cancel so the asserts can tell the replaced view at place 0
            // apart from the views at places 1 and 2.
            var cancelled = queue.Items[0];
            var others = queue.Items.Skip(1).ToArray();

            // Cancelling queue 0, place 0 replaces only the view at that place; the other two keep
            // their places and the count stays at three.
            Bootstrap.PresEventSystem.Broadcast(ProductionCancelledEvent<Sim>.GetEvent(simFactory.ID, simTank.ID, 0, 0));
            Assert.DoesNotContain(cancelled, queue.Items);
            Assert.Equal(others, queue.Items.Skip(1));
            Assert.Equal(3, queue.Items.Count);
        }

        [Fact]
        public void CancellingByKeyNamesTheItemBeingProduced()
        {
            var factory = SpawnFactory(out var simFactory);
            Bootstrap.PresEventSystem.Broadcast(EntityAddToProductionQueueEvent.GetEvent(simFactory.ID, 0, 7));
            // The started event carries 11, not the queued 7, and place 0 shows the started ID.
            Bootstrap.PresEventSystem.Broadcast(ProductionStartedEvent<Sim>.GetEvent(simFactory.ID, 0, 11));
            Assert.Equal(11, factory.GetProductionView().QueueViews[0].Items[0].ProductionItemID);

            var scheduler = Get<CommandScheduler>();
            // The helper returns true and issues exactly one command, which names the producer by
            // its simulation ID and the item by the 11 in production, in queue 0.
            Assert.True(ProductionViewProcessor.CancelProductionByKeyHelper(new Collection<Entity<Pres>> { factory }, scheduler, Bootstrap.EntityMap));
            var command = (CancelProductionCommand)scheduler.IssuedCommands.Single();
            Assert.Equal(simFactory.ID, command.ProducerID);
            Assert.Equal(11, command.ProductionItemIndex);
            Assert.Equal(0, command.ProducerQueueIndex);
        }

        [Fact]
        public void ARallyPointEventPlacesTheDecoratorWhichShowsWhileTheProducerLives()
        {
            var factory = SpawnFactory(out var simFactory);
            var view = factory.GetProductionView();
            var rallyPoint = new RallyPoint { LowerPosition = new Vector3(10f, 1f, 5f), Position = new Vector3(12f, 1f, 5f) };
            // The decorator sits at Position (12,1,5); the line runs from LowerPosition to
            // Position, with each y lowered from 1 to 0.75.
            Bootstrap.PresEventSystem.Broadcast(AssignRallyPointEvent.GetEvent(simFactory.ID, rallyPoint, new Vector3(1f, 0f, 0f)));
            Assert.Equal(new Vector3(12f, 1f, 5f), view.RallyPointDecorator.Value);
            Assert.Equal(new[] { new Vector3(10f, 0.75f, 5f), new Vector3(12f, 0.75f, 5f) }, view.RallyPointVertices.Value);

            var production = factory.GetProduction();
            // Once the production has a rally point for its tag and the factory has a lifetime
            // stage, a frame shows the decorator at (20,0,8); the identity rotation gives the
            // forward direction.
            production.RallyPointTags.Add(kUnits);
            production.RallyPoint = new Transform3(new Vector3(20f, 0f, 8f), Quaternion.identity);
            factory.AddComponent(new LifetimeStageComponent());
            RunFrame();
            Assert.True(view.RallyPointDecorator.Enabled);
            Assert.Equal(new Vector3(20f, 0f, 8f), view.RallyPointDecorator.Value);
            Assert.Equal(Vector3.forward, view.RallyPointDirection.Value);

            // In the Closing stage the next frame hides both the decorator and the puck.
            factory.GetLifetimeStage().Stage = EntityLifetimeStage.Closing;
            RunFrame();
            Assert.False(view.RallyPointDecorator.Enabled);
            Assert.False(view.RallyPointPuckInstance.activeSelf);
        }

        [Fact]
        public void ARallyPointMarkerShowsShortlyAfterItSpawnsFromItsPool()
        {
            var prefab = new GameObject("RallyPoint").AddComponent<RallyPointGameObj>();
            // Spawn passes the command, and its Scale of 2 becomes a uniform local scale of
            // (2,2,2).
            var pool = Get<PresPrefabPoolFactory>().CreatePrefabPoolFor(prefab, null);
            var command = new ProductionAgentCreateRallyPointPresCommand { Attributes = new RallyPointAttributes { Scale = 2f } };
            var marker = (RallyPointGameObj)pool.Spawn(new Vector3(3f, 0f, 4f), Quaternion.identity, command);
            // The marker counts as spawned at once but stays inactive; the test runs two frames
            // before expecting it to show.
            Assert.True(marker.IsSpawned);
            Assert.False(marker.gameObject.activeSelf);
            Assert.Equal(new Vector3(2f, 2f, 2f), marker.transform.localScale);
            RunFrame();
            RunFrame();
            Assert.True(marker.gameObject.activeSelf);
        }
    }
}
