/*
 * Builds a PowerGridProviderViewComponent for entities whose blueprint has a power network
 * provider attribute. The radius and the faction index come from that attribute's sub-values, and
 * the decal colour comes from the team ramp colour attribute. The faction index selects the decal
 * texture from the blueprint asset holder's list.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Core.Unity;
using Carbon.Simulation;
using Carbon.Simulation.Components;
using Carbon.Simulation.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{

    public sealed class PowerGridProviderViewInitializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Initializer(Entity<Pres> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint, AssetBundleManager bundleMan)
        {
            // Without the provider attribute, the fatal assert fires and no component is added.
            if (!attributes.Has(AttributeTypes.AbilityPowerNetworkProvider))
            {
                Assert.Fatal(false, $"Power grid provider view initializer requires a power grid provider attribute {entity}");
                return;
            }

            PowerGridProviderViewComponent component = PowerGridProviderViewComponent.Reserve(attributes[AttributeTypes.AbilityPowerNetworkProvider][(int)AbilityPowerNetworkAttributes.Radius].As<int>(), attributes[AttributeTypes.TeamRampColour].As<Color>(), bundleMan.GetAsset<BlueprintAssetHolder>(ResourcePath.kBlueprintAssetPath).PowerGridGridDecals[attributes[AttributeTypes.AbilityPowerNetworkProvider][(int)AbilityPowerNetworkAttributes.FactionIndex].As<int>()]);
            entity.AddComponent(component);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EntityInitializer<Pres> CreateInitializer(AssetBundleManager bundleMan)
        {
            // Captures the bundle manager, so the entity system can call the initializer with only
            // the entity and blueprint data.
            return delegate (Entity<Pres> entity, EntityBlueprintElement attributes, EntityBlueprint entityBlueprint) { Initializer(entity, attributes, entityBlueprint, bundleMan); };
        }
    }
}
