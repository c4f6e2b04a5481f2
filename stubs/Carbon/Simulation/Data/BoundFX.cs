// Stand-in for the simulation's bound FX data (Carbon.Simulation.Data): a bound FX attribute names an effect's prefab
// and how it binds to its host (a bone, or the root transform, with offsets) and is coloured. Two bindings of the same
// prefab at the same place are the same binding. A host files the FX spawned for a binding under its payload.
using System;
using Carbon.Attributes;
using Carbon.Core.Entities;
using Carbon.Core.Unity;
using UnityEngine;

namespace Carbon.Simulation.Data
{
    public enum FxRole
    {
        None,
        PrimaryAttribute
    }

    public enum FxTeamColoringMethod
    {
        Unassigned,
        UnassignedTeamColorDefaultToGreyTeam,
        StrictlyEnemyTeam,
        StrictlyNeutralTeam,
        SpawnerAllyEnemyNeutral,
        SpawnerAllyEnemyNeutralMovementRules
    }

    public sealed class BoundFXAttribute : IEquatable<BoundFXAttribute>
    {
        public enum SpawnPolicy
        {
            Default,
            AllChildren,
            All
        }

        // Where an effect takes its position or rotation from.
        public enum TransformSource
        {
            Host,
            Offset,
            EndPoint
        }

        public const int kRootTransform = -1;

        public StreamableAssetDescriptor PrefabAssetDescriptor { get; set; }
        public StreamableAssetDescriptor FxAssetKey { get { return PrefabAssetDescriptor; } }
        public StreamableAssetDescriptor Prefab { get { return PrefabAssetDescriptor; } }
        public string PrefabPath { get { return PrefabAssetDescriptor?.Url; } }
        public int ParticleBinding { get; set; }
        public object Payload { get { return this; } }
        public FxRole Role { get; set; }
        public FxTeamColoringMethod TeamColoringMethod { get; set; }
        public int AnchorFx { get; set; }
        public bool RelativeToBone { get; set; }
        public int BoneIndex { get; set; } = kRootTransform;
        public Vector3 LocalPositionOffset { get; set; }
        public Quaternion LocalRotationOffset { get; set; } = Quaternion.identity;
        public bool RelativeOrientation { get; set; }
        public EntityId HostEntityID { get; set; }
        public TransformSource PositionToUse { get; set; }
        public TransformSource RotationToUse { get; set; }

        public static BoundFXAttribute ForBoneIndex(StreamableAssetDescriptor fxAssetKey, int boneIndex, Vector3 localPositionOffset)
        {
            return new BoundFXAttribute { PrefabAssetDescriptor = fxAssetKey, RelativeToBone = true, BoneIndex = boneIndex, LocalPositionOffset = localPositionOffset };
        }

        public static BoundFXAttribute ForRootTransform(StreamableAssetDescriptor fxAssetKey, Vector3 localPositionOffset)
        {
            return new BoundFXAttribute { PrefabAssetDescriptor = fxAssetKey, LocalPositionOffset = localPositionOffset };
        }

        public static FXSpawnOptions.TransformOption GetTransformOption(TransformSource source)
        {
            return (FXSpawnOptions.TransformOption)source;
        }

        public bool Equals(BoundFXAttribute other)
        {
            return other != null && Equals(PrefabAssetDescriptor, other.PrefabAssetDescriptor) && RelativeToBone == other.RelativeToBone
                && BoneIndex == other.BoneIndex && LocalPositionOffset == other.LocalPositionOffset;
        }

        public override bool Equals(object other) { return Equals(other as BoundFXAttribute); }
        public override int GetHashCode() { return HashCode.Combine(PrefabAssetDescriptor, BoneIndex); }
        public override string ToString() { return PrefabPath; }
    }

    // The simulation asks for a bound FX on an entity (a presentation entity, by handle), pointing at an end point.
    public sealed class TriggerBoundFXEvent
    {
        public Sim Sim { get; set; } = new Sim();
        public bool IgnoreIfClientSim { get; set; }
        public BoundFXAttribute BoundFX { get; set; }
        public EntityHandle Entity { get; set; }
        public Target EndPoint { get; set; }
        public float AdditionalScale { get; set; } = 1f;
        public Color AdditionalTint { get; set; } = Color.white;
        public Vector3 LocalPositionOffset { get; set; }
        public Quaternion LocalRotationOffset { get; set; } = Quaternion.identity;
    }

    // The simulation stops a bound FX on one of its entities: every instance, or one.
    public sealed class StopBoundFXEvent
    {
        public enum FXStopType
        {
            AllInstanceOfFX,
            SingleIteration
        }

        public Entity<Sim> Entity { get; set; }
        public FXStopType FxStopType { get; set; }
        public BoundFXAttribute BoundFX { get; set; }
    }
}
