/*
 * Keeps the presentation-side view of each producer's production queues in step with simulation
 * events, and draws the producer's rally point. A lifetime Setup event builds the queue views. The
 * attach, add, start, move, finish and cancel events then shift item views through a queue with
 * MoveItemFromQueueToSlot or MoveItemFromSlotToQueue, keyed by queue index, with simulation IDs
 * mapped to entities through mEntityMapper. Every frame, Process walks all presentation entities,
 * copies the producing entity's current progress into item 0 of each queue, and shows or hides the
 * rally point decorator. SetUp must run before any queue-shifting event, because those paths
 * despawn through mSpawnPoolManager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Unity;
using Carbon.Levels;
using Carbon.Levels.Spatial;
using Carbon.Presentation;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using Carbon.Simulation.Events;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Carbon.Presentation.Unity
{
    public sealed class ProductionViewProcessor : PresentationProcessor
    {
        /// <summary>
        /// Result of GetProductionCancelCandidate. It holds the first producer found with a
        /// non-empty queue, that queue's tag and the ID of its item 0. When nothing qualifies, it
        /// holds an unassigned producer with kInvalidItemID.
        /// </summary>
        public struct ProductionCancelCandidates
        {
            /// <summary>
            /// Sentinel for ItemID in the not-found result. CancelProductionByKeyHelper decides by
            /// checking Producer.IsAssigned, not this value.
            /// </summary>
            public const int kInvalidItemID = -1;

            public Entity<Pres> Producer;
            public Tag QueueTag;
            public int ItemID;
        }

        private readonly EntityMap<Sim, Pres> mEntityMapper;
        private readonly ICommandScheduler mCommandScheduler;
        private readonly IEventBroadcaster mEventBroadcaster;
        private readonly SelectionControllerService mSelectionControllerService;

        private AssetBundleManager mAssetBundleManager;
        private SpawnPoolManager mSpawnPoolManager;

        /// <summary>
        /// The method group is converted to a delegate once, so Process hands the same instance to
        /// ForEach every frame instead of creating a new delegate per call.
        /// </summary>
        private readonly Action<Entity<Pres>, float, float> mProcessProductionViewDelegate;

        /// <summary>
        /// Only the mapper and the two event-side dependencies come in here. The asset and spawn
        /// pool managers are fetched later in SetUp.
        /// </summary>
        public ProductionViewProcessor(EntityMap<Sim, Pres> entityMapper, ICommandScheduler commandScheduler, IEventBroadcaster eventBroadcaster)
        {
            mEntityMapper = entityMapper;
            mCommandScheduler = commandScheduler;
            mEventBroadcaster = eventBroadcaster;
            mProcessProductionViewDelegate = ProcessProductionView;
        }

        /// <summary>
        /// Lifetime-stage events come from the simulation-to-presentation receiver, and every
        /// production event comes from the presentation receiver. RemoveHandlers unregisters from
        /// the same two receivers in the same split.
        /// </summary>
        public override void AttachHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            simToPresEventSystem.AddHandler<EntityLifetimeStageEvent<Pres>, ProductionViewProcessor>(
                EntityLifetimeStageEventHandler);
            presEventSystem.AddHandler<AssignRallyPointEvent, ProductionViewProcessor>(AssignRallyPointEventHandler);
            presEventSystem.AddHandler<ProductionComponentAttachedEvent, ProductionViewProcessor>(
                ProductionComponentAttachedEventHandler);
            presEventSystem.AddHandler<ProductionProgressUpdatedEvent, ProductionViewProcessor>(
                ProductionProgressUpdatedEventHandler);
            presEventSystem.AddHandler<EntityAddToProductionQueueEvent, ProductionViewProcessor>(
                EntityAddToProductionQueueEventHandler);
            presEventSystem.AddHandler<ProductionItemMovedEvent, ProductionViewProcessor>(
                ProductionItemMovedEventHandler);
            presEventSystem.AddHandler<ProductionStartedEvent<Sim>, ProductionViewProcessor>(
                ProductionStartedEventHandler);
            presEventSystem.AddHandler<ProductionFinishedEvent<Sim>, ProductionViewProcessor>(
                ProductionFinishedEventHandler);
            presEventSystem.AddHandler<ProductionCancelledEvent<Sim>, ProductionViewProcessor>(
                ProductionCancelledEventHandler);
        }

        public override void RemoveHandlers(IEventReceiver simToPresEventSystem, IEventReceiver presEventSystem)
        {
            simToPresEventSystem.RemoveHandler<EntityLifetimeStageEvent<Pres>>(EntityLifetimeStageEventHandler);
            presEventSystem.RemoveHandler<AssignRallyPointEvent>(AssignRallyPointEventHandler);
            presEventSystem.RemoveHandler<ProductionComponentAttachedEvent>(ProductionComponentAttachedEventHandler);
            presEventSystem.RemoveHandler<ProductionProgressUpdatedEvent>(ProductionProgressUpdatedEventHandler);
            presEventSystem.RemoveHandler<EntityAddToProductionQueueEvent>(EntityAddToProductionQueueEventHandler);
            presEventSystem.RemoveHandler<ProductionItemMovedEvent>(ProductionItemMovedEventHandler);
            presEventSystem.RemoveHandler<ProductionStartedEvent<Sim>>(ProductionStartedEventHandler);
            presEventSystem.RemoveHandler<ProductionFinishedEvent<Sim>>(ProductionFinishedEventHandler);
            presEventSystem.RemoveHandler<ProductionCancelledEvent<Sim>>(ProductionCancelledEventHandler);
        }

        /// <summary>
        /// Services are resolved here rather than in the constructor. mSpawnPoolManager is needed
        /// by every queue shift and by follower closing, while mAssetBundleManager is read only by
        /// the debug assertion.
        /// </summary>
        public override void SetUp()
        {
            mAssetBundleManager = Services.Get<AssetBundleManager>();
            mSpawnPoolManager = Services.Get<SpawnPoolManager>();
        }

        public override void TearDown()
        {   
        }

        public override void Process(EntitySystem<Pres> entitySystem, float subframeInterpolant, float deltaTime)
        {
            entitySystem.Entities.ForEach(mProcessProductionViewDelegate, subframeInterpolant, deltaTime);
        }
        
        // Process the next ProductionView
        private void ProcessProductionView(Entity<Pres> entity, float subframeInterpolant, float deltaTime)
        {
            // Entities without a production view are skipped, which lets Process run over every
            // presentation entity.
            var productionViewComponent = entity.GetProductionView();
            if (productionViewComponent == null)
            {
                return;
            }

            for (var index = 0; index < productionViewComponent.QueueViews.Length; index++)
            {
                ProcessProductionProgress(productionViewComponent, subframeInterpolant);
            }

            DrawRallyPoint(entity, productionViewComponent, showLine: true);
        }
        
        /// <summary>
        /// Only item 0 of each queue gets per-frame progress. Items behind it keep whatever the
        /// progress event or a queue shift last wrote. Null queue views, meaning queues the
        /// producer lacks, and empty queues are skipped.
        /// </summary>
        private void ProcessProductionProgress(ProductionViewComponent productionViewComponent,
            float subframeInterpolant)
        {
            for (var index = 0; index < productionViewComponent.QueueViews.Length; index++)
            {
                var queueView = productionViewComponent.QueueViews[index];

                if (queueView == null || queueView.Items.Count == 0)
                {
                    continue;
                }

                // The 0th item is always the item actively being produced
                var itemView = queueView.Items[0];
                
                // Progress is blended using subframeInterpolant through MathExtension.Lerp, while
                // ProgressNoSubframe holds the unblended current value read straight from the
                // producer's production component.
                itemView.Progress = MathExtension.Lerp(
                    mEntityMapper.Map(itemView.SimProducingEntityID),
                    x => x.GetProduction().CurrentProductionProgress,
                    subframeInterpolant);

                itemView.ProgressNoSubframe = mEntityMapper.Map(itemView.SimProducingEntityID)
                    .GetProduction()
                    .CurrentProductionProgress;
            }
        }
        
        private void DrawRallyPoint(Entity<Pres> entity, ProductionViewComponent productionView, bool showLine)
        {
            var productionComponent = entity.GetProduction();
            // The decorator shows only when three things hold: at least one queue tagged as a
            // rally-point queue has items, the production component holds a rally point, and that
            // point decomposes into a position and a yaw. Otherwise both decorators and the puck
            // are hidden.
            if (productionComponent.RallyPointTags.SelectNotNull(it => productionView.GetViewForTag(it))
                .SelectMany(it => it.Items)
                .NotEmpty()
                && productionComponent.RallyPoint.HasValue
                && EntityExtension.TryDecomposeTransform3(productionComponent.RallyPoint.Value,
                    out var rallyPositionL3,
                    out var rallyYawL3))
            {                 
                // Even though the LocalToWorld transform is available, we don't want this decorator to show on Checkpoint / dead unit (i.e. Rally points created by players)
                if (entity.HasLifetimeStage() && entity.GetLifetimeStage().IsAlive)
                {
                    // While shown, world position and yaw are rewritten every frame, replacing the
                    // decorator values AssignRallyPointEventHandler set.
                    productionView.RallyPointDecorator.Value = rallyPositionL3.GetPositionInWorld().ToVector3();
                    productionView.RallyPointDirection.Value = rallyYawL3.ToVector3();
                    productionView.RallyPointDecorator.Enabled = true;
                    productionView.RallyPointDirection.Enabled = true;
                }
                else
                {
                    // A producer with no lifetime stage, or one that is not alive, hides the
                    // decorators and the puck even though a rally point exists.
                    productionView.RallyPointDecorator.Enabled = false;
                    productionView.RallyPointDirection.Enabled = false;

                    productionView.RallyPointPuckInstance.SetActive(false);
                }
            }
            else
            {
                productionView.RallyPointDecorator.Enabled = false;
                productionView.RallyPointDirection.Enabled = false;

                productionView.RallyPointPuckInstance.SetActive(false);
            }
        }

        // Updates the view items representing this entity's production queue
        private void MoveItemFromQueueToSlot(int slotIndex, ProductionQueueView queueView, int itemID)
        {
            // slotIndex must address an existing item. The view instance in that slot goes back to
            // the spawn pool before the item is removed.
            Debug.Assert(queueView.Items.Count > slotIndex && slotIndex >= 0);
            mSpawnPoolManager.Despawn(queueView.Items[slotIndex].ViewInstance);

            // Record the item's context for when another one takes its place for continuity
            int? itemProgressPip = null;
            // Pip and progress are captured only when a later slot moves, so the freshly inserted
            // view can inherit the producing item's state.
            float producingProgress = 0f;

            // Item 0 is read here before any removal takes place.
            if (queueView.Items.Count > 0)
            {
                var currentlyProducingItem = queueView.Items[0];

                // We're moving all items in the queue up one index, but the item currently producing will stay put while the next takes over
                if (slotIndex > 0)
                {
                    // The item being produced is permitted to be moved so we'll ride on the coattails of current progress since it's similar to the old item
                    Debug.Assert(currentlyProducingItem.ProductionItemID == itemID);
                    // Example: moving slot 2 while item 0 is at progress 0.4 despawns the view
                    // instances of both slot 2 and item 0, then removes slot 2. The new item view
                    // gets item 0's pip and progress 0.4.
                    itemProgressPip = currentlyProducingItem.ProgressPipInstance;
                    producingProgress = currentlyProducingItem.Progress;
                    mSpawnPoolManager.Despawn(queueView.Items[0].ViewInstance);
                }

                // Removal comes after item 0 has been read. For slotIndex 0, the producing item
                // itself is the one that leaves the queue.
                queueView.Items.Remove(queueView.Items[slotIndex]);
            }

            // Insert a new view item to avoid a gap in the queue
            var itemView = queueView.Items.Insert(includeCameraFocus: itemID != ProductionComponent.kInvalidProductionItemID);
            itemView.ProductionItemID = itemID;

            // With no captured pip, as happens for slotIndex 0, the new item keeps whatever
            // progress Insert initialised.
            if (itemProgressPip != null)
            {
                itemView.ProgressPipInstance = itemProgressPip.Value;
                itemView.Progress = producingProgress;
            }
        }

        /// <summary>
        /// Used for cancellation. It removes the item at slotIndex and inserts a blank view without
        /// camera focus, so the queue keeps its length. Unlike MoveItemFromQueueToSlot, it carries
        /// no progress and sets no item ID.
        /// </summary>
        private void MoveItemFromSlotToQueue(int slotIndex, ProductionQueueView queueView)
        {
            Debug.Assert(queueView.Items.Count > slotIndex);

            // The cancelled item leaves its slot; a view at the end of the queue takes up its room
            mSpawnPoolManager.Despawn(queueView.Items[slotIndex].ViewInstance);
            queueView.Items.Remove(queueView.Items[slotIndex]);
            queueView.Items.Insert(includeCameraFocus: false);
        }

        // Assign a position that the player wants new units to arrive
        private void AssignRallyPointEventHandler(AssignRallyPointEvent ev)
        {
            // ProducerID must map to an entity that has a production view; there is no null check
            // on the result.
            var productionView =
                mEntityMapper.Map(ev.ProducerID).GetProductionView();

            // Both line vertices drop 0.25 units along Vector3.down, so a position of (10, 2, 5)
            // becomes (10, 1.75, 5). The decorator itself stays at the unlowered Position.
            const float kLowerZ = 0.25f; // put the decorator on the ground

            productionView.RallyPointVertices.Value = new Vector3[]
            {
                (ev.RallyPoint.LowerPosition.ToVector3() + Vector3.down * kLowerZ),
                ev.RallyPoint.Position.ToVector3() + Vector3.down * kLowerZ
            };

            productionView.RallyPointDecorator.Value = ev.RallyPoint.Position.ToVector3();
            productionView.RallyPointDirection.Value = ev.YawL3.ToVector3();
        }

        // Production Component has been attached to a Simulation entity this Presentation processor is managing
        private void ProductionComponentAttachedEventHandler(ProductionComponentAttachedEvent ev)
        {
            var productionView =
                mEntityMapper.Map(ev.EntityID)
                    .GetProductionView();

            // Allocates one null slot per queue, and GeneratePresView fills those nulls in the
            // Setup stage. Queue views are built only for slots allocated here before Setup, and
            // reassigning the array discards any existing queue views.
            productionView.QueueViews = new ProductionQueueView[ev.QueueCount];
        }

        // The production progress has updated on the the producer of this Presentation ProductionView
        private void ProductionProgressUpdatedEventHandler(ProductionProgressUpdatedEvent ev)
        {
            var productionView =
                mEntityMapper.Map(ev.ProducerID)
                    .GetProductionView();


            // QueueIndex and ItemIndex get no range check beyond the assertion. The event writes
            // the same value to both progress fields, so until the next Process the two match.
            var queueView = productionView.QueueViews[ev.QueueIndex];
            // Item View for ProductionProgressUpdatedEvent should only modify the latest
            Debug.Assert(queueView.Items.Count > ev.ItemIndex);
            var itemView = queueView.Items[(int)ev.ItemIndex];

            itemView.Progress = ev.ProductionProgress;
            itemView.ProgressNoSubframe = ev.ProductionProgress;
        }

        // Production has started on a Simulation entity
        private void EntityAddToProductionQueueEventHandler(EntityAddToProductionQueueEvent ev)
        {
            var productionView =
                mEntityMapper.Map(ev.ProducerID)
                    .GetProductionView();

            // Unlike the start handler, this one tolerates a queue the producer lacks.
            if (productionView.QueueViews[ev.QueueIndex] == null)
            {
                // The producing entity does not have this queue
                return;
            }

            // Slot 0 is shifted with the new item's ID, so the inserted view gets camera focus
            // whenever that ID is valid.
            MoveItemFromQueueToSlot(0, productionView.QueueViews[ev.QueueIndex], ev.ItemID);
        }

        // The item has been rearranged by the player in the build queue UI / another order may have been canceled
        private void ProductionItemMovedEventHandler(ProductionItemMovedEvent ev)
        {
            var productionView =
                mEntityMapper.Map(ev.ProducerID)
                    .GetProductionView();
            // ItemIndex chooses the slot to remove. Passing the invalid ID means the filler view
            // gets no camera focus, and for an ItemIndex above 0 the filler takes item 0's pip and
            // progress.
            MoveItemFromQueueToSlot(ev.ItemIndex, productionView.QueueViews[ev.QueueIndex],
                ProductionComponent.kInvalidProductionItemID);
        }

        // Production has started on a Simulation entity
        private void ProductionStartedEventHandler(ProductionStartedEvent<Sim> ev)
        {
            var productionView =
                mEntityMapper.Map(ev.ProducerID)
                    .GetProductionView();

            // Same shift as the add-to-queue handler, but with no null check on the queue view.
            MoveItemFromQueueToSlot(0, productionView.QueueViews[ev.QueueIndex], ev.ItemID);
        }

        // Production has successfully completed on a Simulation entity
        private void ProductionFinishedEventHandler(ProductionFinishedEvent<Sim> ev)
        {
            var productionView =
                mEntityMapper.Map(ev.ProducerID)
                    .GetProductionView();

            // The finished item leaves slot 0 and a filler without camera focus takes its place.
            // The producer's goo puff effect is then switched off.
            MoveItemFromQueueToSlot(0, productionView.QueueViews[ev.QueueIndex], ProductionComponent.kInvalidProductionItemID);

            productionView.BlackGooPuff.Enabled = false;
        }

        // Production was requested to be cancelled on a Simulation entity
        private void ProductionCancelledEventHandler(ProductionCancelledEvent<Sim> ev)
        {
            var productionView =
                mEntityMapper.Map(ev.ProducerID)
                    .GetProductionView();

            PresTypesConfiguration configuration =
                Services.Get<SimToPresGlobalIDFactory>().Configuration;
            // The producer's blueprint names a view blueprint entity whose
            // ProductionComponentBlueprint lists the producible items. ItemIndex picks the
            // cancelled one from that list.
            var blueprint =
                mEntityMapper.Map(ev.ProducerID).GetBlueprint().Blueprint;
            var productionItemBlueprint =
                mEntityMapper.Map(blueprint.ViewBlueprintID).GetComponent<ProductionComponentBlueprint>()
                    .Items[ev.ItemIndex];

            // The slot is removed only when the produced entity's view blueprint matches that
            // item. A mismatch leaves the queue untouched and only logs a warning.
            if (mEntityMapper.Map(ev.ProducedID).GetBlueprint().Blueprint
                .ViewBlueprintID == productionItemBlueprint.ViewBlueprintID)
            {
                // View is currently in the queue for the currently selected production queue / the queue is currently being viewed... therefore, remove the view
                MoveItemFromSlotToQueue((int) ev.ItemIndex, productionView.QueueViews[ev.QueueIndex]);
            }
            else
            {
                Debug.LogWarning("attempting to display in a queue not currently selected");
            }
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), the compiler drops every call to this method unless
        /// DEBUG is defined, so these checks cost nothing in other builds.
        /// </summary>
        [Conditional("DEBUG")]
        private void AssertProductionItemInQueueIndexIsValid(ProductionQueueView queueView, int index, EntityBlueprint blueprint)
        {
            var product = queueView.Items[index];
            // Checks that the slot's view instance is the game object loaded from the blueprint's
            // prefab path. The failure message names the slot's item ID and its prefab.
            Debug.Assert(mEntityMapper.Map(product.ViewInstance).gameObject == mAssetBundleManager.LoadAssetFromBundle(blueprint, blueprint.Components.GetComponentBlueprint<PrefabBlueprint>().AssetPath),
                $"There's a mishap when setting the item view for queueview {queueView.Tag}, as {nameof(index)} passed was {index} so it'd be associated with {queueView.Items[index].ProductionItemID} with a prefab name of {mEntityMapper.Map(queueView.Items[index].ViewInstance).gameObject.name}");
        }
        
        private void EntityLifetimeStageEventHandler(EntityLifetimeStageEvent<Pres> ev)
        {
            // The producer check does not return, so a producer type can also reach the
            // rally-point and follower checks below. Setup builds queue views, the other listed
            // stages do nothing, and any other stage value throws.
            if (ev.EntityType.HasTag("ProducerType"))
            {
                switch (ev.LifetimeStage)
                {
                    case LifetimeStage.Setup:
                        GeneratePresView(this, ev);
                        break;
                    case LifetimeStage.Teardown:
                        break;
                    case LifetimeStage.Opening:
                        break;
                    case LifetimeStage.Closing:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Rally point entities stop here. Team rally points additionally assert that they
            // never report Opening.
            if (ev.EntityType.HasTag(Store.RallyPoint) && ev.EntityType == Store.RallyPoint)
            {
                if (ev.EntityType.HasTag(Store.RallyPointForTeam))
                {
                    Debug.Assert(ev.LifetimeStage != LifetimeStage.Opening);
                }

                return;
            }

            if (ev.EntityType.HasTag("UberdrainFollower"))
            {
                
                // Both parent and follower are mapped by ID, so ParentID must map for every
                // follower event. Only WarriorFollower followers get pointed at the producer's
                // view.
                var producerPresView = mEntityMapper.Map(ev.ParentID);
                var followerView = mEntityMapper.Map(ev.EntityID);
                var followerController = followerView.GetUberdrainFollower();
                
                if (ev.EntityType == SimToPresGlobalIDFactory.WarriorFollower)
                {
                    followerController.PresView = producerPresView;
                }

                // On Closing, when a model is present, the three goo puffs and the cloak are
                // switched off and the model returns to the pool. BlackGooPuffs must hold at least
                // three entries.
                if (ev.LifetimeStage == LifetimeStage.Closing &&
                    mEntityMapper.Map(ev.EntityID).GetRepresentation().ModelInstance != null)
                {
                    for (uint i = 0; i < 3; ++i)
                    {
                        followerController.BlackGooPuffs[i].Enabled = false;
                    }
                    
                    followerController.HalfSphereCloak.Enabled = false;
                    mSpawnPoolManager.Despawn(mEntityMapper.Map(ev.EntityID).GetRepresentation().ModelInstance);
                }
            }
        }

        // Makes a producer's queue views (for the queues its production has), each with an item view per place.
        private static void GeneratePresView(ProductionViewProcessor processor, EntityLifetimeStageEvent<Pres> ev)
        {
            var production = ev.Entity.GetProduction();
            var productionView = ev.Entity.GetProductionView();

            // Queues are matched by index, so production.Queues needs at least QueueViews.Length
            // entries. The ??= keeps any existing queue view, so only slots still null get a
            // reserved view.
            for (var index = 0; index < productionView.QueueViews.Length; index++)
            {
                var queue = production.Queues[index];
                var queueView = productionView.QueueViews[index] ??= ProductionQueueView.Reserve(queue.ActiveSlots, queue.QueueSize, queue.Tag);
                // The items collection records the producing entity's ID.
                queueView.Items.SimProducingEntityID = ev.EntityID;

                // Pads each queue to its full size with blank views without camera focus. For
                // example, a QueueSize of 5 with 2 items already present inserts 3 more.
                while (queueView.Items.Count < queue.QueueSize)
                {
                    queueView.Items.Insert(includeCameraFocus: false);
                }
            }
        }

        /// <summary>
        /// Cancels from the first selected producer that has a non-empty queue and returns whether
        /// a command was issued. With no candidate, nothing is sent and it returns false.
        /// </summary>
        public static bool CancelProductionByKeyHelper(Collection<Entity<Pres>> selectedEntities, ICommandScheduler commandScheduler, EntityMap<Sim, Pres> entityMapper)
        {
            var cancelCandidates = GetProductionCancelCandidate(selectedEntities);

            if (cancelCandidates.Producer.IsAssigned == false)
            {
                return false;
            }
            
            // The producer is mapped back to its simulation ID and the queue tag back to its queue
            // index. The candidate's ItemID is sent as productionItemIndex.
            commandScheduler.Issue(new CancelProductionCommand(
                producerID: entityMapper.Map(cancelCandidates.Producer),
                productionItemIndex: cancelCandidates.ItemID,
                producerQueueIndex: cancelCandidates.Producer.GetProductionView().GetTagIndex(cancelCandidates.QueueTag)));
                
            return true;
        }
        
        /// <summary>
        /// Selection order decides the producer. Within that producer, the first non-null,
        /// non-empty queue in QueueViews order wins, and its item 0's ID is taken.
        /// </summary>
        private static ProductionCancelCandidates GetProductionCancelCandidate(Collection<Entity<Pres>> selectedEntities)
        {
            foreach (var entity in selectedEntities)
            {
                // We use the first selected unit that is currently producing/pending
                // Tthe most recent item will be dequeued and destroyed on the server.
                var productionView = entity.GetProductionView();
                   
                if (productionView == null)
                {
                    continue;
                }

                foreach (var productionQueueView in productionView.QueueViews)
                {
                    if (productionQueueView == null || productionQueueView.Items.Count == 0)
                    {
                        continue;
                    }
                    
                    return new ProductionCancelCandidates
                    {
                        Producer = entity,
                        QueueTag = productionQueueView.Tag,
                        ItemID = productionQueueView.Items[0].ProductionItemID,
                    };
                }
            }
            
            // The unassigned producer signals that there is no candidate; QueueTag and ItemID are
            // placeholders.
            return new ProductionCancelCandidates
            {
                Producer = Entity<Pres>.Unassigned,
                QueueTag = default,
                ItemID = ProductionCancelCandidates.kInvalidItemID,
            };
        }
    }
}
