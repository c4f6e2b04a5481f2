// Stand-in for the simulation's abilities (Carbon.Simulation, Carbon.Simulation.Data): plain data the simulation
// fills in (the host here). An entity made from a blueprint with AbilityCollectionAttributes gets the abilities'
// collection component (the entity system attaches it before the presentation's initializers run). An ability has
// its state (ready, on cooldown, blocked and why), its trigger events, each a list of responses, and its orders.
// Running a response (its engine's part) records the entity it ran on; an order's responses are the trigger event
// named after the order.
using System;
using System.Collections;
using System.Collections.Generic;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Numerics.Q64;
using Carbon.Core.Sequencing;
using Carbon.Simulation.Data;

namespace Carbon.Core.Sequencing
{
    // A frame of the simulation, by number.
    public readonly struct SimFrameNumber : IEquatable<SimFrameNumber>
    {
        public readonly long Value;

        public SimFrameNumber(long value)
        {
            Value = value;
        }

        public bool Equals(SimFrameNumber other) { return Value == other.Value; }
        public override bool Equals(object other) { return other is SimFrameNumber frame && Equals(frame); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public static bool operator ==(SimFrameNumber a, SimFrameNumber b) { return a.Value == b.Value; }
        public static bool operator !=(SimFrameNumber a, SimFrameNumber b) { return a.Value != b.Value; }
    }
}

namespace Carbon.Simulation.Data
{
    public interface IKeyedAbility
    {
    }

    public abstract class AbilityObjectBase
    {
    }

    public enum ParentAbilityTypeID
    {
        None,
        InventoryItem
    }

    // An ability's id; a later sequence of the same ability diverges from it.
    public struct AbilityID : IEquatable<AbilityID>
    {
        public AbilityID(int rawValue, int sequence = 0)
        {
            RawValue = rawValue;
            Sequence = sequence;
        }

        public int RawValue { get; }
        public int Sequence { get; }

        public bool CheckSequenceDivergence(AbilityID other) { return RawValue == other.RawValue && Sequence != other.Sequence; }
        public bool Equals(AbilityID other) { return RawValue == other.RawValue && Sequence == other.Sequence; }
        public override bool Equals(object other) { return other is AbilityID id && Equals(id); }
        public override int GetHashCode() { return HashCode.Combine(RawValue, Sequence); }
    }

    public enum TargetType
    {
        NonTargeted,
        Position,
        Entity
    }

    public sealed class TargetMask
    {
        public List<TargetType> Types { get; } = new List<TargetType>();

        public bool Has(TargetType type) { return Types.Contains(type); }
    }

    public sealed class RawSupportTargetConfig
    {
        public sealed class TargetConfig
        {
            public TargetMask TargetMask { get; } = new TargetMask();
        }

        public TargetConfig Config { get; } = new TargetConfig();
    }

    // An ability's command types, by type.
    public sealed class RawCommandTypeCollection : List<object>
    {
        public bool TryFind<T>(out T found)
        {
            foreach (var item in this)
            {
                if (item is T typed)
                {
                    found = typed;
                    return true;
                }
            }
            found = default;
            return false;
        }
    }

    public abstract class AbilityState
    {
    }

    public sealed class ReadyState : AbilityState
    {
    }

    public sealed class CooldownState : AbilityState
    {
        public Real Duration { get; set; }
    }

    public enum AbilityBlockedPriority
    {
        Optional,
        Required
    }

    public sealed class BlockedState : AbilityState
    {
        public AbilityBlockedPriority Priority { get; set; }
    }

    public static class AbilityBlockReason
    {
        public const string BLOCKED_MANUAL_CONTROL = "BLOCKED_MANUAL_CONTROL";
        public const string BLOCKED_UI = "BLOCKED_UI";
        public const string BLOCKED_LOW_RESOURCES = "BLOCKED_LOW_RESOURCES";
        public const string BLOCKED_NOT_ENOUGH_ENERGY = "BLOCKED_NOT_ENOUGH_ENERGY";
        public const string BLOCKED_INSUFFICIENT_HP = "BLOCKED_INSUFFICIENT_HP";
        public const string BLOCKED_RESEARCH = "BLOCKED_RESEARCH";
        public const string BLOCKED_COOLDOWN = "BLOCKED_COOLDOWN";
        public const string BLOCKED_GLOBAL_COOLDOWN = "BLOCKED_GLOBAL_COOLDOWN";
    }

    // A response to a trigger event; the entities it ran on, and whether it was to last (stateful).
    public sealed class AbilityResponse
    {
        public List<(EntityHandle Entity, bool IsStateful)> Executions { get; } = new List<(EntityHandle, bool)>();
    }

    public sealed class TriggerEvent
    {
        public Collection<AbilityResponse> Responses { get; } = new Collection<AbilityResponse>();
    }

    public sealed class TriggerEventCollection : Dictionary<string, TriggerEvent>
    {
        public bool TryGet(string name, out TriggerEvent triggerEvent) { return TryGetValue(name, out triggerEvent); }
    }

    // The abilities an entity has chosen; the views of its abilities.
    public class AbilityCollection<T> : IEnumerable<T>
    {
        private readonly List<T> mItems;

        public AbilityCollection() : this(0)
        {
        }

        public AbilityCollection(int capacity)
        {
            mItems = new List<T>(capacity);
        }

        public int Count { get { return mItems.Count; } }
        public T this[int index] { get { return mItems[index]; } }

        public void Add(T item) { mItems.Add(item); }
        public void RemoveAt(int index) { mItems.RemoveAt(index); }
        public void AtIndexRemove(int index) { mItems.RemoveAt(index); }

        public bool TryFind(Predicate<T> match, out T found) { return Find(match, out found); }

        public bool Find(Predicate<T> match, out T found)
        {
            var index = mItems.FindIndex(match);
            found = index >= 0 ? mItems[index] : default;
            return index >= 0;
        }

        public Enumerator GetEnumerator() { return new Enumerator(mItems); }
        IEnumerator<T> IEnumerable<T>.GetEnumerator() { return mItems.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mItems.GetEnumerator(); }

        public struct Enumerator : IDisposable
        {
            private List<T>.Enumerator mEnumerator;

            internal Enumerator(List<T> items)
            {
                mEnumerator = items.GetEnumerator();
            }

            public T Current { get { return mEnumerator.Current; } }
            public bool MoveNext() { return mEnumerator.MoveNext(); }
            public void Dispose() { mEnumerator.Dispose(); }
        }
    }

    public class AbilityAttributes : AbilityObjectBase
    {
        public AbilityID ID { get; set; }
        public ParentAbilityTypeID ParentAbilityTypeID { get; set; }
        public object ParentObject { get; set; }
        public RawCommandTypeCollection RawCommandTypes { get; } = new RawCommandTypeCollection();
        public AbilityState CurrentState { get; set; } = new ReadyState();
        public List<string> BlockReasons { get; } = new List<string>();
        public TriggerEventCollection TriggerEvents { get; } = new TriggerEventCollection();
        public bool AutocastActive { get; set; }
        public AbilityCasterSelectionType CasterSelectionType { get; set; }
        public AbilityGroundTargetType GroundTargetType { get; set; }
        public RangeToTarget RangeToTarget { get; set; } = new RangeToTarget();
        public Carbon.Attributes.Reference<RequirementBase>[] Requirements { get; set; } = new Carbon.Attributes.Reference<RequirementBase>[0];
        public Carbon.Attributes.Reference<RequirementBase>[] ActivationRequirements { get; set; } = new Carbon.Attributes.Reference<RequirementBase>[0];
        public CommandTypeCollection CommandTypes { get; } = new CommandTypeCollection();

        // The views the presentation made of the ability.
        public List<IKeyedAbility> Views { get; } = new List<IKeyedAbility>();

        public void ViewAddedToCollection(IKeyedAbility view) { Views.Add(view); }
    }

    // An ability that toggles between two: its current one is one of them.
    public class ToggleAbilityAttributes : AbilityAttributes
    {
        public AbilityAttributes ToAbilityAttributes { get; set; }
        public AbilityAttributes FromAbilityAttributes { get; set; }
        public AbilityAttributes CurrentAbilityAttributes { get; set; }
    }

    public class InventorySummonAbilityAttributes : AbilityAttributes
    {
        public int PairedToIndex { get; set; }
    }

    public sealed class AbilityCollectionAttributes : EntityBlueprintElement
    {
        public AbilityCollection<AbilityObjectBase> Abilities { get; } = new AbilityCollection<AbilityObjectBase>();
    }

    public sealed class CursorAttributes
    {
    }
}

namespace Carbon.Simulation
{
    // What a target is, or an entity can be targeted as.
    public enum SelectType
    {
        None,
        Position,
        Entity,
        Ability
    }

    public interface IFrameController
    {
        SimFrameNumber SimFrameNumber { get; }
    }

    public static class SimulationConstants
    {
        public static SimFrameNumber FrameZero { get { return default; } }
    }

    public sealed class AbilityCollectionComponent<T>
    {
        public AbilityCollectionComponent(AbilityCollection<AbilityObjectBase> chosenAbilities)
        {
            ChosenAbilities = chosenAbilities;
        }

        public AbilityCollection<AbilityObjectBase> ChosenAbilities { get; }
    }

    public enum OrderID
    {
        Cast
    }

    public enum OrderState
    {
        Queued,
        Ordered,
        Executing,
        Finished
    }

    public enum CommandFunction
    {
        Move,
        Cast
    }

    public enum OrderQueueOption
    {
        Clear,
        Append,
        Insert
    }

    public sealed class RawCasterConfig
    {
        public RawCasterConfig(OrderQueueOption queueOption, AbilityAttributes ability)
        {
            QueueOption = queueOption;
            Ability = ability;
        }

        public OrderQueueOption QueueOption { get; }
        public AbilityAttributes Ability { get; }
    }

    public sealed class OrderStatus
    {
        public CommandFunction DispatchFunction { get; set; }
        public object CommandConfig { get; set; }
    }

    public static class ExecuteResponses<T>
    {
        public static void ExecuteResponsesForID(OrderID orderID, Entity<T> entity, Target<T> target, AbilityAttributes ability)
        {
            if (ability.TriggerEvents.TryGet(orderID.ToString(), out var triggerEvent))
                Execute(triggerEvent.Responses, entity, target, ability, false);
        }

        public static void Execute(IEnumerable<AbilityResponse> responses, Entity<T> entity, Target<T> target, AbilityAttributes ability, bool isStateful)
        {
            foreach (var response in responses)
                response.Executions.Add((entity, isStateful));
        }
    }

    public sealed class AbilityCollectionComponentAttachedEvent : SynchronousEvent<AbilityCollectionComponentAttachedEvent>
    {
        public Entity<Sim> Entity { get; private set; }

        public static AbilityCollectionComponentAttachedEvent GetEvent(Entity<Sim> entity)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            return ev;
        }
    }

    public sealed class AbilityCreatedEvent : SynchronousEvent<AbilityCreatedEvent>
    {
        public AbilityObjectBase Object { get; private set; }
        public EntityId CasterID { get; private set; }

        public static AbilityCreatedEvent GetEvent(AbilityObjectBase ability, EntityId casterID)
        {
            var ev = GetEvent();
            ev.Object = ability;
            ev.CasterID = casterID;
            return ev;
        }
    }

    public sealed class AbilityRemovedEvent : SynchronousEvent<AbilityRemovedEvent>
    {
        public AbilityObjectBase Object { get; private set; }
        public EntityId CasterID { get; private set; }

        public static AbilityRemovedEvent GetEvent(AbilityObjectBase ability, EntityId casterID)
        {
            var ev = GetEvent();
            ev.Object = ability;
            ev.CasterID = casterID;
            return ev;
        }
    }

    public sealed class AbilityCastedEvent : SynchronousEvent<AbilityCastedEvent>
    {
        public Entity<Sim> Entity { get; private set; }
        public AbilityAttributes Ability { get; private set; }

        public static AbilityCastedEvent GetEvent(Entity<Sim> entity, AbilityAttributes ability)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            ev.Ability = ability;
            return ev;
        }
    }

    // An ability's state changed: the types of the states it left and entered, and the state it is now in.
    public sealed class GroupAbilityStateTransitionEvent : SynchronousEvent<GroupAbilityStateTransitionEvent>
    {
        public Entity<Sim> Entity { get; private set; }
        public AbilityAttributes Ability { get; private set; }
        public AbilityState State { get; private set; }
        public Type FromStateType { get; private set; }
        public Type ToStateType { get; private set; }
        public Real CurrentStateDuration { get; private set; }

        public static GroupAbilityStateTransitionEvent GetEvent(Entity<Sim> entity, AbilityAttributes ability, AbilityState fromState)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            ev.Ability = ability;
            ev.State = ability.CurrentState;
            ev.FromStateType = fromState.GetType();
            ev.ToStateType = ability.CurrentState.GetType();
            ev.CurrentStateDuration = ability.CurrentState is CooldownState cooldown ? cooldown.Duration : Real.Zero;
            return ev;
        }
    }

    public sealed class AbilityAutocastToggledEvent : SynchronousEvent<AbilityAutocastToggledEvent>
    {
        public Entity<Sim> Entity { get; private set; }
        public AbilityAttributes Ability { get; private set; }

        public static AbilityAutocastToggledEvent GetEvent(Entity<Sim> entity, AbilityAttributes ability)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            ev.Ability = ability;
            return ev;
        }
    }

    public sealed class AbilityOrderTransitionEvent : SynchronousEvent<AbilityOrderTransitionEvent>
    {
        public Entity<Sim> Entity { get; private set; }
        public OrderState ToState { get; private set; }
        public OrderStatus OrderStatus { get; private set; }

        public static AbilityOrderTransitionEvent GetEvent(Entity<Sim> entity, OrderState toState, OrderStatus orderStatus)
        {
            var ev = GetEvent();
            ev.Entity = entity;
            ev.ToState = toState;
            ev.OrderStatus = orderStatus;
            return ev;
        }
    }
}
