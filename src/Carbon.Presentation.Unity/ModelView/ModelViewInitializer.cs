/*
 * Builds the ModelView component for an entity from its blueprint. The ModelView attribute's
 * integer, minus GameplayConstants.kInvalidModelID, selects the same slot in the asset holder's
 * model prefab, model attribute and skeleton attribute arrays. CreateInitializer closes over the
 * services, so the entity system can call it with only the entity and blueprint data.
 */
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Unity;
using Carbon.Presentation.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Components;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity
{

    public static class ModelViewInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Initializer(Entity<Pres> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint, SpawnPoolManager spawnPoolManager, AssetBundleManager assetBundleManager, IEventSystem eventSystem)
        {
            // Without this attribute there is no model index, so the method stops after the fatal
            // assert.
            if (!attributes.Has(AttributeTypes.ModelView))
            {
                Assert.Fatal(false, $"Model View Initializer Requires a Model View Attribute {entity}");
                return;
            }

            PresentationAssetHolder assetHolder = assetBundleManager.GetAsset<PresentationAssetHolder>(ResourcePath.kPresentationAssetPath);
            // For example, an attribute value of kInvalidModelID + 3 selects element 3 of all
            // three arrays.
            ModelView modelView = ModelView.Reserve(assetHolder.ModelVisualisers[attributes[AttributeTypes.ModelView].AsInt - GameplayConstants.kInvalidModelID], spawnPoolManager, assetHolder.ModelViewAttributes[attributes[AttributeTypes.ModelView].AsInt - GameplayConstants.kInvalidModelID], assetHolder.SkeletonAttributes[attributes[AttributeTypes.ModelView].AsInt - GameplayConstants.kInvalidModelID]);
            entity.AddComponent(modelView);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EntityInitializer<Pres> CreateInitializer(SpawnPoolManager spawnPoolManager, AssetBundleManager assetBundleManager, IEventSystem eventSystem)
        {
            return delegate (Entity<Pres> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint) { Initializer(entity, attributes, entityBlueprint, spawnPoolManager, assetBundleManager, eventSystem); };
        }
    }
}
