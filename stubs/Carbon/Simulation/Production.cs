// Stand-in for the simulation's production (Carbon.Simulation, Carbon.Simulation.Data, Carbon.Simulation.Events): plain
// data and events the simulation fills in and posts (the host here). A producer's production component has its queues
// (by tag, with their slots and sizes), the progress of the item it produces and its rally point. An entity remembers
// the blueprint it was made from; its lifetime stage (setup, opening, closing, teardown) and its type (with its tags)
// come with the simulation's lifetime events. A command issued to the command scheduler is recorded.
using System.Collections.Generic;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Levels.Spatial;
using Carbon.Simulation.Data;

namespace Carbon.Simulation.Data
{
    public sealed class ProductionAttributes
    {
        public float Duration { get; set; }
    }

    // The prefab of a blueprint's view, by its path among the bundles' assets.
    public sealed class PrefabBlueprint : EntityBlueprintElement
    {
        public string AssetPath { get; set; }
    }

    // The blueprints a producer can produce, in order.
    public sealed class ProductionComponentBlueprint
    {
        public EntityBlueprint[] Items { get; set; } = new EntityBlueprint[0];
    }
}

namespace Carbon.Simulation
{
    // An entity's type, by name, with the tags that group it.
    public readonly struct EntityTypeID : System.IEquatable<EntityTypeID>
    {
        public EntityTypeID(string name, params string[] tags)
        {
            Name = name;
            Tags = tags;
        }

        public string Name { get; }
        public string[] Tags { get; }

        public bool HasTag(EntityTypeID tag) { return tag.Name == Name || System.Array.IndexOf(Tags ?? new string[0], tag.Name) >= 0; }

        public static implicit operator EntityTypeID(string name) { return new EntityTypeID(name); }
        public static bool operator ==(EntityTypeID a, EntityTypeID b) { return a.Name == b.Name; }
        public static bool operator !=(EntityTypeID a, EntityTypeID b) { return a.Name != b.Name; }
        public bool Equals(EntityTypeID other) { return Name == other.Name; }
        public override bool Equals(object other) { return other is EntityTypeID id && Equals(id); }
        public override int GetHashCode() { return Name == null ? 0 : Name.GetHashCode(); }
    }

    // The stages of an entity's life, as the simulation's lifetime events name them.
    public static class LifetimeStage
    {
        public const EntityLifetimeStage Setup = EntityLifetimeStage.Setup;
        public const EntityLifetimeStage Opening = EntityLifetimeStage.Opening;
        public const EntityLifetimeStage Closing = EntityLifetimeStage.Closing;
        public const EntityLifetimeStage Teardown = EntityLifetimeStage.Teardown;
    }

    // Where an entity is in its life; it is alive until it closes.
    public sealed class LifetimeStageComponent
    {
        public EntityLifetimeStage Stage { get; set; } = EntityLifetimeStage.Opening;
        public bool IsAlive { get { return Stage == EntityLifetimeStage.Setup || Stage == EntityLifetimeStage.Opening; } }
    }

    // The blueprint an entity was made from.
    public sealed class BlueprintComponent
    {
        public EntityBlueprint Blueprint { get; set; }
    }

    public sealed class ProductionQueue
    {
        public Tag Tag { get; set; }
        public int ActiveSlots { get; set; } = 1;
        public int QueueSize { get; set; } = 5;
    }

    public sealed class ProductionComponent
    {
        public const int kInvalidProductionItemID = -1;

        public List<ProductionQueue> Queues { get; } = new List<ProductionQueue>();
        public float CurrentProductionProgress { get; set; }
        public List<Tag> RallyPointTags { get; } = new List<Tag>();
        public Transform3? RallyPoint { get; set; }
    }

    public sealed class CancelProductionCommand
    {
        public CancelProductionCommand(EntityId producerID, int productionItemIndex, int producerQueueIndex)
        {
            ProducerID = producerID;
            ProductionItemIndex = productionItemIndex;
            ProducerQueueIndex = producerQueueIndex;
        }

        public EntityId ProducerID { get; }
        public int ProductionItemIndex { get; }
        public int ProducerQueueIndex { get; }
    }
}

namespace Carbon.Simulation.Events
{
    public sealed class ProductionComponentAttachedEvent : SynchronousEvent<ProductionComponentAttachedEvent>
    {
        public EntityId EntityID { get; private set; }
        public int QueueCount { get; private set; }

        public static ProductionComponentAttachedEvent GetEvent(EntityId entityID, int queueCount)
        {
            var ev = GetEvent();
            ev.EntityID = entityID;
            ev.QueueCount = queueCount;
            return ev;
        }
    }

    public sealed class ProductionProgressUpdatedEvent : SynchronousEvent<ProductionProgressUpdatedEvent>
    {
        public EntityId ProducerID { get; private set; }
        public int QueueIndex { get; private set; }
        public uint ItemIndex { get; private set; }
        public float ProductionProgress { get; private set; }

        public static ProductionProgressUpdatedEvent GetEvent(EntityId producerID, int queueIndex, uint itemIndex, float productionProgress)
        {
            var ev = GetEvent();
            ev.ProducerID = producerID;
            ev.QueueIndex = queueIndex;
            ev.ItemIndex = itemIndex;
            ev.ProductionProgress = productionProgress;
            return ev;
        }
    }

    public sealed class EntityAddToProductionQueueEvent : SynchronousEvent<EntityAddToProductionQueueEvent>
    {
        public EntityId ProducerID { get; private set; }
        public int QueueIndex { get; private set; }
        public int ItemID { get; private set; }

        public static EntityAddToProductionQueueEvent GetEvent(EntityId producerID, int queueIndex, int itemID)
        {
            var ev = GetEvent();
            ev.ProducerID = producerID;
            ev.QueueIndex = queueIndex;
            ev.ItemID = itemID;
            return ev;
        }
    }

    public sealed class ProductionItemMovedEvent : SynchronousEvent<ProductionItemMovedEvent>
    {
        public EntityId ProducerID { get; private set; }
        public int QueueIndex { get; private set; }
        public int ItemIndex { get; private set; }

        public static ProductionItemMovedEvent GetEvent(EntityId producerID, int queueIndex, int itemIndex)
        {
            var ev = GetEvent();
            ev.ProducerID = producerID;
            ev.QueueIndex = queueIndex;
            ev.ItemIndex = itemIndex;
            return ev;
        }
    }

    public sealed class ProductionStartedEvent<T> : SynchronousEvent<ProductionStartedEvent<T>>
    {
        public EntityId ProducerID { get; private set; }
        public int QueueIndex { get; private set; }
        public int ItemID { get; private set; }

        public static ProductionStartedEvent<T> GetEvent(EntityId producerID, int queueIndex, int itemID)
        {
            var ev = GetEvent();
            ev.ProducerID = producerID;
            ev.QueueIndex = queueIndex;
            ev.ItemID = itemID;
            return ev;
        }
    }

    public sealed class ProductionFinishedEvent<T> : SynchronousEvent<ProductionFinishedEvent<T>>
    {
        public EntityId ProducerID { get; private set; }
        public int QueueIndex { get; private set; }

        public static ProductionFinishedEvent<T> GetEvent(EntityId producerID, int queueIndex)
        {
            var ev = GetEvent();
            ev.ProducerID = producerID;
            ev.QueueIndex = queueIndex;
            return ev;
        }
    }

    public sealed class ProductionCancelledEvent<T> : SynchronousEvent<ProductionCancelledEvent<T>>
    {
        public EntityId ProducerID { get; private set; }
        public EntityId ProducedID { get; private set; }
        public int QueueIndex { get; private set; }
        public uint ItemIndex { get; private set; }

        public static ProductionCancelledEvent<T> GetEvent(EntityId producerID, EntityId producedID, int queueIndex, uint itemIndex)
        {
            var ev = GetEvent();
            ev.ProducerID = producerID;
            ev.ProducedID = producedID;
            ev.QueueIndex = queueIndex;
            ev.ItemIndex = itemIndex;
            return ev;
        }
    }
}
