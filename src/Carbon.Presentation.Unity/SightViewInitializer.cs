/*
 * Creates the initializer that gives a presentation entity its sight-radius view. The view is
 * built only for an entity with no SightViewComponent yet whose view attributes name both a prefab
 * and a bundle. It loads the prefab from the asset bundle and reserves the component with the
 * entity's presentation transform as the parent. It adds the component and broadcasts
 * SightViewAttachedEvent, which the sight view processor answers by spawning the radius. It then
 * registers a blueprint handler that spawns the radius again when the entity is spawned by
 * infection or resurrection.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Unity;
using Carbon.Presentation.Data;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public static partial class SightViewInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Initializer(Entity<Pres> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint, SpawnPoolManager spawnPool, AssetBundleManager bundleManager, IEventSystem eventSystem, SightViewEasingAttributes easingAttributes)
        {
            var sightViewAttributes = GetAttributes<SightViewAttributes>(attributes, true);

            // An entity that already has a SightViewComponent is left as is, so a second run adds
            // no second component. A missing prefab or bundle name also skips the whole setup.
            if (!entity.HasComponent<SightViewComponent>() && sightViewAttributes.SightRadiusPrefabName != null && sightViewAttributes.SightRadiusBundleAssetName != null)
            {
                var sightAttributes = GetAttributes<SightAttributes>(attributes, true);
                var shapeAttributes = GetAttributes<ShapeAttributes>(attributes, true);
                var sightRadiusPrefab = bundleManager.Load<GameObject>(sightViewAttributes.SightRadiusBundleAssetName, "Assets/ObtemexLib/Art/07_Prefabs/Game/", sightViewAttributes.SightRadiusPrefabName + ".prefab");
                // The parent is the Transform of the entity's PresentationEntityComponent, so that
                // component must already be present.
                var sightView = SightViewComponent.Reserve(sightAttributes, sightViewAttributes, shapeAttributes, sightRadiusPrefab, spawnPool, entity.GetComponent<PresentationEntityComponent>().Transform, easingAttributes);

                entity.AddComponent(sightView);
                // The broadcast comes after AddComponent because the receiving handler looks the
                // component up on the entity.
                eventSystem.Broadcast(SightViewAttachedEvent.GetEvent(entity));

                bool handleSpawnRequested(Entity<Pres> e, Simulation.EntityBlueprintElement element, Simulation.EntityBlueprint blueprint)
                {
                    // Only SpawnRequested blueprints with reason Infection or Resurrection respawn
                    // the radius; every other blueprint is ignored.
                    if (blueprint.Type == EntityBlueprintType.SpawnRequested 
                            && (blueprint.Reason == SpawnReason.Infection || blueprint.Reason == SpawnReason.Resurrection))
                    {
                        sightView.SpawnSightRadius();
                    }

                    // The handler returns false for every blueprint, whether or not it spawned
                    // anything.
                    return false;
                }

                entity.HandleBlueprints(handleSpawnRequested);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EntityInitializer<Pres> CreateInitializer(SpawnPoolManager spawnPool, AssetBundleManager bundleManager, IEventSystem eventSystem, SightViewEasingAttributes easingAttributes)
        {
            // The lambda captures the pool, bundle manager, event system and easing attributes, so
            // each returned initializer reuses the same services.
            return (e, a, b) => Initializer(e, a, b, spawnPool, bundleManager, eventSystem, easingAttributes);
        }
    }
}
