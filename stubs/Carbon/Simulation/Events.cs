// Stand-in for the simulation's events that the presentation handles (Carbon.Simulation): plain data; the simulation
// (the host here) takes one with GetEvent and posts it to the simulation-to-presentation event system.
using System.Collections.Generic;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Simulation.Data;
using Carbon.Simulation.ModelViewTypes;

namespace Carbon.Simulation
{
    public sealed class EntityLifetimeStageEvent<T> : SynchronousEvent<EntityLifetimeStageEvent<T>>
    {
        public Entity<T> Entity { get; private set; }
        public EntityId EntityId { get; private set; }
        public EntityLifetimeStage LifetimeStage { get; private set; }
        public EntityLifetimeStage CurrentStage { get { return LifetimeStage; } }
        public EntityLifetimeStage Stage { get { return LifetimeStage; } }
        public EntityLifetimeStage NewStage { get { return LifetimeStage; } }

        // The simulation entity's id and type, and its parent's id.
        public EntityId EntityID { get { return EntityId; } }
        public EntityTypeID EntityType { get; private set; }
        public EntityId ParentID { get; private set; }

        public static EntityLifetimeStageEvent<T> GetEvent(Entity<T> entity, EntityId entityId, EntityLifetimeStage stage, EntityTypeID entityType = default, EntityId parentID = default)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            ev.EntityId = entityId;
            ev.LifetimeStage = stage;
            ev.EntityType = entityType;
            ev.ParentID = parentID;
            return ev;
        }
    }

    public sealed class EntityDeletedEvent<T> : SynchronousEvent<EntityDeletedEvent<T>>
    {
        public Entity<T> DeletedEntity { get; private set; }
        public Entity<T> Entity { get { return DeletedEntity; } }

        public static EntityDeletedEvent<T> GetEvent(Entity<T> deletedEntity)
        {
            var ev = GetEvent();
            ev.DeletedEntity = deletedEntity;
            return ev;
        }
    }

    public sealed class EntitySuspensionStateChangedEvent<T> : SynchronousEvent<EntitySuspensionStateChangedEvent<T>>
    {
        public Entity<T> Entity { get; private set; }
        public bool IsSuspended { get; private set; }

        public static EntitySuspensionStateChangedEvent<T> GetEvent(Entity<T> entity, bool isSuspended = false)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            ev.IsSuspended = isSuspended;
            return ev;
        }
    }

    public sealed class CommanderOwnershipChangedEvent<T> : SynchronousEvent<CommanderOwnershipChangedEvent<T>>
    {
        public Entity<T> Entity { get; private set; }

        public static CommanderOwnershipChangedEvent<T> GetEvent(Entity<T> entity)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            return ev;
        }
    }

    public sealed class CommanderCreatedEvent<T> : SynchronousEvent<CommanderCreatedEvent<T>>
    {
        public Entity<T> Entity { get; private set; }

        public static CommanderCreatedEvent<T> GetEvent(Entity<T> entity)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            return ev;
        }
    }

    public sealed class BuffCalculatedEvent<T> : SynchronousEvent<BuffCalculatedEvent<T>>
    {
        public EntityId EntityId { get; private set; }

        public static BuffCalculatedEvent<T> GetEvent(EntityId entityId)
        {
            var ev = GetEvent();
            ev.EntityId = entityId;
            return ev;
        }
    }

    public sealed class CommanderEntityPossessionEvent : SynchronousEvent<CommanderEntityPossessionEvent>
    {
    }

    public sealed class ObserverAddedEvent : SynchronousEvent<ObserverAddedEvent>
    {
        public CommanderRef CommanderRef { get; private set; }

        public static ObserverAddedEvent GetEvent(CommanderRef commanderRef)
        {
            var ev = GetEvent();
            ev.CommanderRef = commanderRef;
            return ev;
        }
    }

    public sealed class ObserverRemovedEvent : SynchronousEvent<ObserverRemovedEvent>
    {
        public CommanderRef CommanderRef { get; private set; }

        public static ObserverRemovedEvent GetEvent(CommanderRef commanderRef)
        {
            var ev = GetEvent();
            ev.CommanderRef = commanderRef;
            return ev;
        }
    }

    public sealed class ObserversUpdatedEvent : SynchronousEvent<ObserversUpdatedEvent>
    {
        public List<CommanderRef> CommandersList { get; } = new List<CommanderRef>();
    }

    // Construction, mesh and material events about a simulation entity.
    public sealed class ConstructionEnqueuedEvent : SynchronousEvent<ConstructionEnqueuedEvent>
    {
        public Entity<Sim> Subject { get; private set; }
        public int ConstructionSlot { get; private set; }

        public static ConstructionEnqueuedEvent GetEvent(Entity<Sim> subject, int constructionSlot)
        {
            var ev = GetEvent();
            ev.Subject = subject;
            ev.ConstructionSlot = constructionSlot;
            return ev;
        }
    }

    public sealed class ConstructionStartedEvent : SynchronousEvent<ConstructionStartedEvent>
    {
        public Entity<Sim> Subject { get; private set; }

        public static ConstructionStartedEvent GetEvent(Entity<Sim> subject)
        {
            var ev = GetEvent();
            ev.Subject = subject;
            return ev;
        }
    }

    public sealed class ToggleMeshActionEvent : SynchronousEvent<ToggleMeshActionEvent>
    {
        public Entity<Sim> Subject { get; private set; }
        public SubmeshTypes Submesh { get; private set; }
        public bool State { get; private set; }

        public static ToggleMeshActionEvent GetEvent(Entity<Sim> subject, SubmeshTypes submesh, bool state)
        {
            var ev = GetEvent();
            ev.Subject = subject;
            ev.Submesh = submesh;
            ev.State = state;
            return ev;
        }
    }

    public sealed class ToggleNamedMeshActionEvent : SynchronousEvent<ToggleNamedMeshActionEvent>
    {
        public Entity<Sim> Subject { get; private set; }
        public string Submesh { get; private set; }
        public bool State { get; private set; }

        public static ToggleNamedMeshActionEvent GetEvent(Entity<Sim> subject, string submesh, bool state)
        {
            var ev = GetEvent();
            ev.Subject = subject;
            ev.Submesh = submesh;
            ev.State = state;
            return ev;
        }
    }

    public sealed class SetModelMaterialOverrideEvent : SynchronousEvent<SetModelMaterialOverrideEvent>
    {
        public Entity<Sim> Subject { get; private set; }
        public int AssetIndex { get; private set; }

        public static SetModelMaterialOverrideEvent GetEvent(Entity<Sim> subject, int assetIndex)
        {
            var ev = GetEvent();
            ev.Subject = subject;
            ev.AssetIndex = assetIndex;
            return ev;
        }
    }

    public sealed class SetModelMaterialByDiplomacyStateEvent : SynchronousEvent<SetModelMaterialByDiplomacyStateEvent>
    {
        public Entity<Sim> Subject { get; private set; }
        public DiplomacyStates DiplomacyState { get; private set; }

        public static SetModelMaterialByDiplomacyStateEvent GetEvent(Entity<Sim> subject, DiplomacyStates diplomacyState)
        {
            var ev = GetEvent();
            ev.Subject = subject;
            ev.DiplomacyState = diplomacyState;
            return ev;
        }
    }

    public sealed class ClearModelMaterialOverrideEvent : SynchronousEvent<ClearModelMaterialOverrideEvent>
    {
        public Entity<Sim> Subject { get; private set; }

        public static ClearModelMaterialOverrideEvent GetEvent(Entity<Sim> subject)
        {
            var ev = GetEvent();
            ev.Subject = subject;
            return ev;
        }
    }

    public sealed class InventoryRegistrationEvent<T> : SynchronousEvent<InventoryRegistrationEvent<T>>
    {
        public int Type { get; private set; }
        public InventoryAttributes Attributes { get; private set; }

        public static InventoryRegistrationEvent<T> GetEvent(int type, InventoryAttributes attributes)
        {
            var ev = GetEvent();
            ev.Type = type;
            ev.Attributes = attributes;
            return ev;
        }
    }

    public sealed class InventoryTransactionHandlingModeChangedEvent : SynchronousEvent<InventoryTransactionHandlingModeChangedEvent>
    {
    }

    // The simulation's speech: a speaker speaks an event's line in an audio space, stops, takes a speech tag, or
    // speaks a speech file.
    public sealed class TriggerSpeechActionEvent : SynchronousEvent<TriggerSpeechActionEvent>
    {
        public Entity<Sim> Speaker { get; private set; }
        public Entity<Sim> AudioSpace { get; private set; }
        public string EventTag { get; private set; }

        public static TriggerSpeechActionEvent GetEvent(Entity<Sim> speaker, Entity<Sim> audioSpace, string eventTag)
        {
            var ev = GetEvent();
            ev.Speaker = speaker;
            ev.AudioSpace = audioSpace;
            ev.EventTag = eventTag;
            return ev;
        }
    }

    public sealed class CancelSpeechEvent : SynchronousEvent<CancelSpeechEvent>
    {
        public Entity<Sim> Speaker { get; private set; }

        public static CancelSpeechEvent GetEvent(Entity<Sim> speaker)
        {
            var ev = GetEvent();
            ev.Speaker = speaker;
            return ev;
        }
    }

    public sealed class SetSpeechTagEvent : SynchronousEvent<SetSpeechTagEvent>
    {
        public Entity<Sim> Speaker { get; private set; }
        public string AudioSwitchGroup { get; private set; }

        public static SetSpeechTagEvent GetEvent(Entity<Sim> speaker, string audioSwitchGroup)
        {
            var ev = GetEvent();
            ev.Speaker = speaker;
            ev.AudioSwitchGroup = audioSwitchGroup;
            return ev;
        }
    }

    public sealed class TriggerSpeechFileIDEvent : SynchronousEvent<TriggerSpeechFileIDEvent>
    {
        public Entity<Sim> Speaker { get; private set; }
        public Carbon.Audio.WwiseShortID FileID { get; private set; }

        public static TriggerSpeechFileIDEvent GetEvent(Entity<Sim> speaker, Carbon.Audio.WwiseShortID fileID)
        {
            var ev = GetEvent();
            ev.Speaker = speaker;
            ev.FileID = fileID;
            return ev;
        }
    }
}
