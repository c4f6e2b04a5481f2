// Stand-in for the simulation's types that the presentation reads (Carbon.Simulation): plain data the simulation
// fills in. The simulation is not rebuilt; the sim controller stand-in records what the presentation asks of it and
// hands out the simulation-to-presentation event system. The requirement validator checks an entity against the
// requirements a blueprint names (none: nothing to validate), or an ability's (the reason of the first it fails).
using System;
using Carbon.Attributes;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Unity;
using UnityEngine;

namespace Carbon.Simulation
{
    public enum DiplomacyState
    {
        Self,
        Ally,
        Neutral,
        Enemy
    }

    [Serializable]
    public struct Colour
    {
        public byte R;
        public byte G;
        public byte B;

        public Colour(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }
    }

    // A target of another world, as the simulation sends it: an entity (by handle), or a point with an orientation.
    public struct Target
    {
        public enum Type
        {
            None,
            TargetPosition,
            TargetEntity
        }

        public EntityHandle Entity;
        public Vector3 Position;
        public Quaternion Rotation;
        public bool HasValue;
    }

    // A target: an entity, or a point with an orientation, seen from a start point; the none target has no value.
    // A target's end point is where its entity is, or its point (none: NaN).
    public struct Target<T> : IEquatable<Target<T>>
    {
        public static Target<T> None { get { return default; } }

        public Entity<T> Entity { get; set; }
        public SelectType Type { get; set; }
        public Transform Transform { get; private set; }
        public Vector3 Position { get; private set; }
        public Quaternion Rotation { get; private set; }
        public Vector3 StartPoint { get; set; }
        public bool HasValue { get; private set; }
        public bool Illegal { get { return !HasValue; } }

        public Target.Type TargetType
        {
            get { return !HasValue ? Target.Type.None : Entity.IsNull ? Target.Type.TargetPosition : Target.Type.TargetEntity; }
        }

        public Vector3 EndPoint
        {
            get { return !HasValue ? new Vector3(float.NaN, float.NaN, float.NaN) : Entity.IsAlive ? Entity.GetPosition() : Position; }
        }

        public static Target<T> Create(Vector3 position, Quaternion rotation)
        {
            return new Target<T> { Position = position, Rotation = rotation, HasValue = true };
        }

        // A point (and the map cell it lies in), or an entity at a point, of a kind, owned by an owner.
        public Target(Position position, Core.Grid.GridCellID gridCellID = default)
        {
            this = Create(position.Point, Quaternion.identity);
            GridCellID = gridCellID;
            Type = SelectType.Position;
        }

        public Target(Position position, Entity<T> entity, SelectType type, Ownership ownership, bool fromMap = false)
        {
            this = Create(position.Point, Quaternion.identity);
            Entity = entity;
            Type = type;
            Ownership = ownership;
        }

        public Core.Grid.GridCellID GridCellID { get; private set; }
        public Ownership Ownership { get; private set; }

        public static Target<T> Create(Entity<T> entity)
        {
            return new Target<T> { Entity = entity, Position = entity.GetPosition(), Rotation = Quaternion.identity, HasValue = true };
        }

        // The target as a point: where it ends now.
        public Target<T> ResolveTargetPosition()
        {
            return HasValue ? Create(EndPoint, Rotation) : None;
        }

        public bool TryGetEntityWriteableAttribute<V>(AttributeHandle<V> handle, out V value)
        {
            return Entity.TryGetReadableAttribute(handle, out value);
        }

        public bool UseTargetEntity { get { return HasValue && !Entity.IsNull; } }
        public Entity<T> TargetEntity { get { return Entity; } }
        public Carbon.Core.Numerics.Q64.Vector3 TargetPosition { get { return Position; } }

        // The engine lets null stand for the none target.
        public sealed class NullTarget
        {
            private NullTarget()
            {
            }
        }

        public static implicit operator Target<T>(NullTarget nullTarget) { return None; }

        public static implicit operator Target<T>(Vector3 position) { return Create(position, Quaternion.identity); }

        public static implicit operator Target<T>(Target target)
        {
            return new Target<T> { Entity = target.Entity, Position = target.Position, Rotation = target.Rotation, HasValue = target.HasValue };
        }

        public static bool operator ==(Target<T> a, Target<T> b) { return a.Equals(b); }
        public static bool operator !=(Target<T> a, Target<T> b) { return !a.Equals(b); }

        public bool Equals(Target<T> other) { return HasValue == other.HasValue && Entity == other.Entity && Position == other.Position; }
        public override bool Equals(object other) { return other is Target<T> target && Equals(target); }
        public override int GetHashCode() { return Entity.GetHashCode(); }
    }

    public class HeatMapThreshold
    {
        public int Value { get; set; }
    }

    public class HeatMapRegionThreshold : HeatMapThreshold
    {
    }

    public sealed class SimVisibility
    {
        public bool GlobalVisibility { get; private set; }

        public void ToggleGlobalVisibility(bool visible)
        {
            GlobalVisibility = visible;
        }
    }

    public interface ISimController
    {
        SimVisibility Visibility { get; }
        IEventReceiver EventSystem { get; }
        void GetSimToPresEventSystem(out IEventReceiver simToPresEventSystem);
    }

    public sealed class SimController : ISimController, IFrameController
    {
        private readonly IEventReceiver mSimToPresEventSystem;

        public SimController(IEventReceiver simToPresEventSystem)
        {
            mSimToPresEventSystem = simToPresEventSystem;
        }

        public SimVisibility Visibility { get; } = new SimVisibility();
        public IEventReceiver EventSystem { get { return mSimToPresEventSystem; } }

        // The simulation plays a frame with each of the presentation's.
        public Carbon.Core.Sequencing.SimFrameNumber SimFrameNumber { get { return new Carbon.Core.Sequencing.SimFrameNumber(Time.frameCount); } }

        public void GetSimToPresEventSystem(out IEventReceiver simToPresEventSystem)
        {
            simToPresEventSystem = mSimToPresEventSystem;
        }
    }

    // The simulation spreads its entities' work over its frame buckets.
    public static class Simulation
    {
        public const int SimulationTotalFrameBuckets = 4;
    }

    // A game starts and ends (posted on the presentation event system).
    public sealed class GameStartEvent
    {
    }

    public sealed class GameOverEvent
    {
    }

    // A transaction the simulation applied; an attribute change of an entity is one.
    public class TransactionAppliedEvent
    {
        public T Cast<T>() where T : TransactionAppliedEvent { return this as T; }
    }

    public sealed class AttributeAppliedEvent : TransactionAppliedEvent
    {
        public sealed class AttributeChange
        {
            public float Delta { get; set; }
        }

        public Entity<Sim> SimEntity { get; set; }
        public AttributeChange AdjustedAttributeChangedEvent { get; } = new AttributeChange();
    }

    public sealed class HealthComponent
    {
        public float Health { get; set; }
        public float MaxHealth { get; set; }
    }

    // A condition on an entity, which blueprints name; unmet, it fails for its reason.
    public abstract class RequirementBase
    {
        public abstract bool IsMet<T>(Entity<T> entity);

        public virtual FailureID FailureID { get { return FailureID.Blocked; } }
    }

    public sealed class RequirementValidator<T>
    {
        public RequirementValidator()
        {
            Instance = this;
        }

        // The validator of the running world.
        public static RequirementValidator<T> Instance { get; private set; }

        // The reason of the first requirement the entity fails, or success.
        public FailureID ValidateAttributesForEntity(Entity<T> entity, Entity<T> issuingCommander, Data.GameAttributes gameAttributes, Reference<RequirementBase>[] requirements, Core.Collections.Collection<Data.InventoryCostData> costs)
        {
            foreach (var requirement in requirements)
            {
                if (!requirement.Value.IsMet(entity))
                    return requirement.Value.FailureID;
            }
            return FailureID.Success;
        }

        public FailureID ValidateActivationRequirements(Entity<T> entity, Target<T> target, Reference<RequirementBase>[] requirements)
        {
            return ValidateAttributesForEntity(entity, Entity<T>.Null, null, requirements, null);
        }

        public struct Status
        {
            public enum Result
            {
                NoRequirementsToValidate,
                Success,
                Failure
            }

            public Result Success;
        }

        public Status GetRequirementStatus(Entity<T> entity, Reference<RequirementBase>[] requirements)
        {
            var result = requirements.Length == 0 ? Status.Result.NoRequirementsToValidate : Status.Result.Success;
            foreach (var requirement in requirements)
            {
                if (!requirement.Value.IsMet(entity))
                    result = Status.Result.Failure;
            }
            return new Status { Success = result };
        }
    }
}
