// Stand-in for the simulation's components that the presentation reads (Carbon.Simulation.Components and the
// simulation's status types): plain data the simulation keeps on its entities.
using System.Collections.Generic;
using Carbon.Core.Entities;
using Carbon.Core.Numerics.Q64;

namespace Carbon.Simulation.Components
{
    public sealed class TransformComponent
    {
        public Vector2 Position2 { get; set; }
    }

}

namespace Carbon.Simulation
{
    public sealed class OrientedTransformComponent
    {
        public Real Orientation { get; set; }
    }

    public enum VisionEmitterState
    {
        Inactive,
        Active
    }

    public enum SuspensionState
    {
        Active,
        Inactive
    }

    public enum StealthState
    {
        Hidden,
        Detected
    }

    public sealed class VisionEmitterComponent
    {
        public VisionEmitterState VisionEmitterState { get; set; }
    }

    public sealed class SuspensionComponent
    {
        public SuspensionState SuspensionState { get; set; }
    }

    public sealed class StealthComponent
    {
        public StealthState StealthState { get; set; }
    }

    public sealed class AttackerComponent
    {
        public bool IsAttackingActive { get; set; }
    }

    public sealed class MissileComponent
    {
    }

    public sealed class VisionTracker
    {
        public bool IsDetected { get; set; }
    }

    public sealed class VisionReceiverComponent
    {
        public Dictionary<EntityId, VisionTracker> VisionTrackers { get; } = new Dictionary<EntityId, VisionTracker>();
    }

    public sealed class CommanderComponent
    {
        public EntityId OwningEntityId { get; set; }
    }
}

namespace Carbon.Simulation.Statuses
{
    public sealed class IsVisible
    {
        public bool Value { get; set; }
    }

    public sealed class IsPlayerOnlyVisible
    {
    }

    public sealed class VisibleToCommanderSightAccess
    {
        public Carbon.Simulation.Data.CommanderRef[] Commanders { get; set; }
    }
}

namespace Carbon.Simulation.EnemyActors
{
    public sealed class IsWorldBarricade
    {
    }

    public sealed class IsWorldBush
    {
    }
}

namespace Carbon.Simulation.Combat
{
    public enum Alliance
    {
        Team,
        Independent
    }

    public sealed class AllianceComponent
    {
        public Alliance Alliance { get; set; }
    }
}
