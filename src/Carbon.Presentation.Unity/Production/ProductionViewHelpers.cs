using System;
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Levels.Spatial;
using Carbon.Simulation;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// What the production views read of an entity: its production and production view (a producer's view is made when
    /// first asked for), its lifetime stage, blueprint, representation (its model view) and follower controller.
    /// </summary>
    public static class ProductionEntityExtensions
    {
        /// <summary>
        /// Every accessor here is kept out of line by NoInlining. Only GetProductionView creates a
        /// component when it is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ProductionComponent GetProduction(this Entity<Pres> entity)
        {
            return entity.GetComponent<ProductionComponent>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ProductionViewComponent GetProductionView(this Entity<Pres> entity)
        {
            // A view is made only for an entity that has a ProductionComponent. For any other
            // entity, callers check the result for null and skip it.
            if (!entity.TryGetComponent(out ProductionViewComponent productionView) && entity.HasComponent<ProductionComponent>())
            {
                // Reserve is paired with AddComponent so the view is attached once; later calls
                // find it through TryGetComponent.
                productionView = ProductionViewComponent.Reserve();
                entity.AddComponent(productionView);
            }
            return productionView;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasLifetimeStage(this Entity<Pres> entity)
        {
            return entity.HasComponent<LifetimeStageComponent>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LifetimeStageComponent GetLifetimeStage(this Entity<Pres> entity)
        {
            return entity.GetComponent<LifetimeStageComponent>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BlueprintComponent GetBlueprint(this Entity<Pres> entity)
        {
            return entity.GetComponent<BlueprintComponent>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelView GetRepresentation(this Entity<Pres> entity)
        {
            return entity.GetComponent<ModelView>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UberdrainFollowerComponent GetUberdrainFollower(this Entity<Pres> entity)
        {
            return entity.GetComponent<UberdrainFollowerComponent>();
        }
    }

    public static class MathExtension
    {
        /// <summary>
        /// An entity's value between the simulation's frames: the simulation keeps its last frame's value only.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float Lerp(Entity<Pres> entity, Func<Entity<Pres>, float> value, float subframeInterpolant)
        {
            return value(entity);
        }
    }

    public static class EntityExtension
    {
        /// <summary>
        /// A transform's position (in level space) and its yaw, as the direction it faces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryDecomposeTransform3(Transform3 transform, out Transform3 positionL3, out Carbon.Core.Numerics.Q64.Vector3 yawL3)
        {
            // The whole transform is passed through as the position; callers read only its world
            // position from it.
            positionL3 = transform;
            // The forward axis rotated by the transform gives the facing direction. This always
            // returns true, so DrawRallyPoint's condition rests on its other tests.
            yawL3 = transform.Rotation * Vector3.forward;
            return true;
        }
    }

    /// <summary>
    /// The types of the entities that rally points are.
    /// </summary>
    public static class Store
    {
        /// <summary>
        /// EntityLifetimeStageEventHandler tests this both as a tag and as the exact entity type.
        /// </summary>
        public static readonly EntityTypeID RallyPoint = "RallyPoint";
        public static readonly EntityTypeID RallyPointForTeam = "RallyPointForTeam";
    }

    /// <summary>
    /// Maps the simulation's global ids to the presentation's types: its configuration, and the followers' type.
    /// </summary>
    public sealed class SimToPresGlobalIDFactory
    {
        /// <summary>
        /// Compared with a follower's entity type to decide whether its controller gets the
        /// producer's view.
        /// </summary>
        public static readonly EntityTypeID WarriorFollower = "WarriorFollower";

        /// <summary>
        /// Made once per factory and returned on every read.
        /// </summary>
        public PresTypesConfiguration Configuration { get; } = new PresTypesConfiguration();
    }

    /// <summary>
    /// The presentation's types, as the global id factory configures them.
    /// </summary>
    public sealed class PresTypesConfiguration
    {
    }

    /// <summary>
    /// The selection of entities, which the production views keep for cancelling production.
    /// </summary>
    public sealed class SelectionControllerService
    {
    }
}
