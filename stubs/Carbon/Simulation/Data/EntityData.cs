// Stand-in for the simulation's entity attribute data (Carbon.Simulation.Data): attribute types, sight, shape,
// skeleton and inventory attributes, the game's global attributes, commanders; plain data the simulation loads.
using System.Collections.Generic;
using Carbon.Core.Collections;
using Carbon.Core.Data;
using Carbon.Core.Entities;

namespace Carbon.Simulation.Data
{
    public enum DiplomacyStates
    {
        Allied,
        Neutral,
        Hostile,
        HideHostile
    }

    public enum InventorySlots
    {
        Health,
        Barrier,
        Count
    }

    public enum InventoryBasedMeshes
    {
        Default = 8
    }

    // An inventory's capacity, its slots and how many of them are common slots.
    public class InventoryAttributes
    {
        public int Capacity { get; set; }
        public int Slots { get; set; }
        public int CommonSlotCapacity { get; set; }
        public Core.Collections.Collection<SlotAttributes> SlotAttributes { get; } = new Core.Collections.Collection<SlotAttributes>();

        public void Copy(InventoryAttributes other)
        {
            Capacity = other.Capacity;
        }
    }

    public class SightAttributes : EntityBlueprintElement
    {
        public float SightRange { get; set; }
        public float StealthDetectionRange { get; set; }
        public float Scale { get; set; }
        public float TargetScale { get; set; } = 1f;
        public float Elevation { get; set; }
    }

    public class ShapeAttributes : EntityBlueprintElement
    {
        public float ShapeRadius { get; set; }
        public Carbon.Core.Numerics.Q64.Real Radius { get { return Carbon.Core.Numerics.Q64.Real.UnsafeFromFloat(ShapeRadius); } }
    }

    public struct BoundingCircle
    {
        public float Radius;
    }

    public sealed class SkeletonBindingAttributes
    {
        public BindableSkeletons Type { get; set; }
        public string ID { get; set; }
    }

    public sealed class SkeletonAttributes
    {
        public Collection<SkeletonBindingAttributes> Bone { get; } = new Collection<SkeletonBindingAttributes>();
    }

    public struct CommanderRef
    {
        public EntityId ID;
        public EntityId Value { get { return ID; } }
    }

    public sealed class GameAttributes
    {
        public sealed class GameDataAttributes
        {
            public Dictionary<EntityId, EntityRelationship> PlayerFactionActiveEntities { get; } = new Dictionary<EntityId, EntityRelationship>();
        }

        public GameDataAttributes GameData { get; } = new GameDataAttributes();
        public Dictionary<EntityId, EntityRelationship> PlayerEntities { get; } = new Dictionary<EntityId, EntityRelationship>();

        // The damage view: the health share lost past which an entity smokes, then burns, and the FX and audio of it.
        public float? DamageViewHealthThresholdPercentage { get; set; } = 0.5f;
        public BoundFXAttribute DamageViewLowSmokeColorFXBindings { get; set; }
        public BoundFXAttribute DamageViewHighSmokeColorFXBindings { get; set; }
        public BoundFXAttribute DamageViewFireBasicFXBinding { get; set; }
        public BoundFXAttribute DamageViewFireIntenseFXBinding { get; set; }
        public BoundFXAttribute DamageViewFireIntensePhysicalAndSmokeFXBinding { get; set; }
        public float DamageViewOutOfRangeVolume { get; set; }
        public float NearRange { get; set; }
        public float FarRange { get; set; }
    }
}
