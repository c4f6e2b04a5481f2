// Stand-in for the simulation's targeting and command data (Carbon.Simulation, Carbon.Simulation.Data) and the
// engine's geometry and pathfinding types (Carbon.Core.Geometry, Carbon.Core.Pathfinding): plain data the simulation
// fills in (the host here). An entity's components tell how it can be selected and targeted, who owns it, what it
// carries and where it stands (on the ground, x and z); its shape is a circle around that point. The simulation's
// map has a tile map (the entity standing on each cell) and a collision map (what blocks each cell), one cell per
// world unit. A command sent to the simulation goes out as an outbound command event on the presentation's event
// system.
using System;
using System.Collections.Generic;
using Carbon.Attributes;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Grid;
using Carbon.Core.Numerics.Q64;
using Carbon.Simulation.Data;

namespace Carbon.Core.Numerics.Q64
{
    // A whole number of the simulation.
    public readonly struct Int : IEquatable<Int>, IComparable<Int>
    {
        private readonly int mValue;

        public Int(int value)
        {
            mValue = value;
        }

        public static implicit operator Int(int value) { return new Int(value); }
        public static implicit operator int(Int value) { return value.mValue; }
        public static Int operator ++(Int value) { return new Int(value.mValue + 1); }

        public bool Equals(Int other) { return mValue == other.mValue; }
        public override bool Equals(object other) { return other is Int value && Equals(value); }
        public override int GetHashCode() { return mValue; }
        public int CompareTo(Int other) { return mValue.CompareTo(other.mValue); }
    }
}

namespace Carbon.Core.Numerics
{
    public static class GroundVectorExtensions
    {
        // A point of the world on the ground: its x and z.
        public static UnityEngine.Vector2 ToVector2(this UnityEngine.Vector3 position)
        {
            return new UnityEngine.Vector2(position.x, position.z);
        }

        public static Simulation.Position ToPosition(this UnityEngine.Vector3 position, Simulation.PositionType positionType = Simulation.PositionType.XZ)
        {
            return new Simulation.Position(position, positionType);
        }
    }
}

namespace Carbon.Core.Geometry
{
    // An entity's shape: a circle of its radius.
    public sealed class Shape
    {
        public Real Radius { get; set; }
    }

    public static class RawInteract
    {
        // The squared distance between two shapes' edges.
        public static Real GetApproxSqrDistance<T>(Entity<T> a, Shape aShape, Entity<T> b, Shape bShape)
        {
            var distance = Carbon.Core.Numerics.Q64.Math.Max(Real.Zero, Real.UnsafeFromFloat(UnityEngine.Vector3.Distance(a.GetPosition(), b.GetPosition())) - aShape.Radius - bShape.Radius);
            return distance * distance;
        }
    }
}

namespace Carbon.Core.Pathfinding
{
    public enum PathfindingGridLayer
    {
        Props,
        LargeStructures,
        DeploySpots
    }

    [Flags]
    public enum CollisionType : byte
    {
        None = 0,
        Units = 1,
        Structures = 2,
        DeploySpot = 4
    }

    public static class EnumUtility
    {
        public static bool HasFlagFast(CollisionType value, CollisionType flag) { return (value & flag) != 0; }
    }
}

namespace Carbon.Core.Grid
{
    // The entity standing on a tile, if any.
    public readonly struct TileContent
    {
        public TileContent(int rawValue)
        {
            RawValue = rawValue;
        }

        public int RawValue { get; }
    }

    public readonly struct TileView
    {
        public TileView(EntityHandle entity)
        {
            TileContentEntity = entity;
            TileContent = new TileContent(entity.IsNull ? 0 : entity.Id.ID);
        }

        public TileContent TileContent { get; }
        public EntityHandle TileContentEntity { get; }
    }

    // A map of the grid's cells, one per world unit from the map's corner.
    public abstract class GridMapView
    {
        protected GridMapView(GridRect bounds)
        {
            Bounds = bounds;
        }

        public GridRect Bounds { get; }

        public GridCellID GetCellID(UnityEngine.Vector2 position)
        {
            return new GridCellID((int)System.Math.Floor(position.x), (int)System.Math.Floor(position.y));
        }

        public bool Contains(GridCellID cell)
        {
            return cell.X >= Bounds.MinX && cell.X <= Bounds.MaxX && cell.Z >= Bounds.MinZ && cell.Z <= Bounds.MaxZ;
        }
    }

    public sealed class TileMapView : GridMapView
    {
        private readonly Dictionary<GridCellID, EntityHandle> mTiles = new Dictionary<GridCellID, EntityHandle>();

        public TileMapView(GridRect bounds) : base(bounds)
        {
        }

        public void SetTileContent(GridCellID cell, EntityHandle entity) { mTiles[cell] = entity; }

        public bool TryGetTileAtWorldPosition2D(UnityEngine.Vector2 position, out TileView tile)
        {
            var cell = GetCellID(position);
            mTiles.TryGetValue(cell, out var entity);
            tile = new TileView(entity);
            return Contains(cell);
        }
    }

    public sealed class CollisionMapView : GridMapView
    {
        private readonly Dictionary<GridCellID, byte> mCells = new Dictionary<GridCellID, byte>();

        public CollisionMapView(GridRect bounds) : base(bounds)
        {
        }

        public byte this[GridCellID cell]
        {
            get { mCells.TryGetValue(cell, out var collision); return collision; }
            set { mCells[cell] = value; }
        }

        public bool IsOutsideRange(GridRect rect)
        {
            return rect.MinX < Bounds.MinX || rect.MaxX > Bounds.MaxX || rect.MinZ < Bounds.MinZ || rect.MaxZ > Bounds.MaxZ;
        }
    }
}

namespace Carbon.Simulation
{
    public enum PositionType
    {
        XZ,
        XYZ
    }

    // A point of the simulation; on the ground (XZ) its height is not kept.
    public readonly struct Position
    {
        public Position(UnityEngine.Vector3 point, PositionType type)
        {
            Point = type == PositionType.XZ ? new UnityEngine.Vector3(point.x, 0f, point.z) : point;
            Type = type;
        }

        public Position(Position position) : this(position.Point, position.Type)
        {
        }

        public UnityEngine.Vector3 Point { get; }
        public PositionType Type { get; }

        public UnityEngine.Vector2 ToVector2() { return new UnityEngine.Vector2(Point.x, Point.z); }
    }

    // The teams an owner counts as its own and its allies'.
    public sealed class TeamMask
    {
        public List<int> Teams { get; } = new List<int>();

        public bool Contains(int team) { return Teams.Contains(team); }
    }

    public sealed class Ownership
    {
        public TeamMask SelfAndAlliedMask { get; } = new TeamMask();
    }

    public sealed class Selectable
    {
        public bool IsSelectable { get; set; } = true;
    }

    public enum FailureID
    {
        Success,
        Blocked,
        InsufficientResources,
        HitPointsMissing,
        EnergyMissing,
        Unavailable,
        MinRangeMissed
    }

    public enum Allocator
    {
        Temp,
        Persistent
    }

    // The entities within an entity's range.
    public sealed class RawInRangeCollection
    {
        public List<EntityHandle> Entities { get; } = new List<EntityHandle>();

        public Enumerator GetRawIterator() { return new Enumerator(Entities); }

        public struct Enumerator
        {
            private List<EntityHandle>.Enumerator mEnumerator;

            internal Enumerator(List<EntityHandle> entities)
            {
                mEnumerator = entities.GetEnumerator();
            }

            public EntityHandle Current { get { return mEnumerator.Current; } }
            public bool MoveNext() { return mEnumerator.MoveNext(); }
        }
    }

    public sealed class InRange<T>
    {
        public RawInRangeCollection Entities { get; } = new RawInRangeCollection();
    }

    // The commands the presentation sends the simulation: the entities, the function, its configuration and targets.
    public sealed class OutboundCommandEvents : SynchronousEvent<OutboundCommandEvents>
    {
        public Collection<EntityHandle> Entities { get; } = new Collection<EntityHandle>();
        public CommandFunction Function { get; private set; }
        public object Config { get; private set; }
        public List<object> Targets { get; } = new List<object>();

        public static OutboundCommandEvents GetEvent<T>(Collection<Entity<T>> entities, CommandFunction function, object config, Collection<Target<T>> targets)
        {
            var ev = GetEvent();
            ev.Entities.Clear();
            ev.Targets.Clear();
            foreach (var entity in entities)
                ev.Entities.Add(entity);
            ev.Function = function;
            ev.Config = config;
            foreach (var target in targets)
                ev.Targets.Add(target);
            return ev;
        }
    }

    // The components of the entity that carries the presentation's event broadcaster (a commander's).
    public sealed class GeneralComponent
    {
        public EventBroadcaster EventBroadcaster { get; set; }
    }
}

namespace Carbon.Simulation.Data
{
    public enum AbilityCasterSelectionType
    {
        All,
        Closest,
        InRange
    }

    public enum AbilityGroundTargetType
    {
        None,
        Free,
        Blocked,
        BlockedCircle
    }

    public enum CommandTypeID
    {
        General,
        Specific
    }

    public sealed class CommandType
    {
        public EntityBlueprint BlueprintToUse { get; set; }
    }

    public sealed class CommandTypeCollection : Dictionary<CommandTypeID, CommandType>
    {
        public bool ContainsAny(CommandTypeID id) { return ContainsKey(id); }
    }

    // How far from its target an ability can be cast (undefined: anywhere).
    public sealed class RangeToTarget
    {
        public Real? Distance { get; set; }

        public bool IsUndefined() { return Distance == null; }

        public Real SqrDistanceMinusBuffer(Core.Geometry.Shape casterShape, Core.Geometry.Shape targetShape, Real buffer)
        {
            var distance = Carbon.Core.Numerics.Q64.Math.Max(Real.Zero, Distance.Value - buffer);
            return distance * distance;
        }
    }

    public class CastTypeBuildingAttributes : AbilityAttributes
    {
    }

    // The parts a blueprint gives its entity that the presentation asks about.
    public sealed class Components : EntityBlueprintElement
    {
        public object Power { get; set; }
        public object StructureFuelPackElements { get; set; }
    }

    public sealed class InventoryCostData
    {
    }

    public enum SelectionType
    {
        Common,
        Stash
    }

    public sealed class SlotAttributes
    {
        public SelectionType Type { get; set; }
        public int Capacity { get; set; }
    }

    public sealed class InventoryComponent
    {
        public InventoryAttributes InventoryAttributes { get; set; }
        public Collection<EntityHandle> InventorySlots { get; } = new Collection<EntityHandle>();
    }

    public sealed class ItemAttributes
    {
        public AbilityCollection<AbilityAttributes> AbilityAttributes { get; } = new AbilityCollection<AbilityAttributes>();
    }
}
