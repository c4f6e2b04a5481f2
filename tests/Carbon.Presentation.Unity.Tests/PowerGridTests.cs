/*
 * Spawns a power network provider and checks the radius, decal colour and decal texture that its
 * view component reads from the blueprint.
 */
using Carbon.Simulation;
using UnityEngine;
using Xunit;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class PowerGridTests : PresentationTest
    {
        [Fact]
        public void APowerProviderCarriesItsRadiusTeamColourAndFactionDecal()
        {
            var element = new EntityBlueprintElement();
            // The inner values are 12 and 1: the radius, and the index that picks
            // PowerGridDecals[1].
            element[AttributeTypes.AbilityPowerNetworkProvider] = new AttributeValue(new AttributeValue(12), new AttributeValue(1));
            element[AttributeTypes.TeamRampColour] = new AttributeValue(Color.red);

            var provider = Spawn(out _, element).GetComponent<PowerGridProviderViewComponent>();

            Assert.Equal(12, provider.Radius);
            Assert.Equal(Color.red, provider.DecalColour);
            Assert.Same(mScene.PowerGridDecals[1], provider.GridDecalTexture);
        }
    }
}
