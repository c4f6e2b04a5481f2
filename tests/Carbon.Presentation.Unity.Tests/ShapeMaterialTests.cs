/*
 * Checks that a shape material controller writes a targeting shape's dimensions into the decal
 * material the bank gives that controller, and does so only when both the material and the shape
 * match it.
 */
using Carbon.Simulation.Data;
using UnityEngine;
using Xunit;

namespace Carbon.Presentation.Unity.Tests
{
    public sealed class ShapeMaterialTests : PresentationTest
    {
        [Fact]
        public void TheCircleControllerSetsTheRadiiOnItsRangeMaterialFromTheDecalBank()
        {
            var circle = new AreaCircleAttributes { OuterRadius = 12f, InnerRadius = 3f };
            var controller = Get<ShapeMaterialControllers>().Find(circle);
            var material = Get<TargetingDecalMaterialBank>().GetTargetingDecalMaterialForShape(controller);

            // The circle's outer 12 and inner 3 land on the material's radius properties, and the
            // material uses the range circle shader.
            controller.ConfigureMaterialForShape(material, circle);
            Assert.Equal(ShaderPasses.RangeCircle, material.shader.name);
            Assert.Equal(12f, material.GetFloat(MaterialPropertyIDs.OuterRadius));
            Assert.Equal(3f, material.GetFloat(MaterialPropertyIDs.InnerRadius));
        }

        [Fact]
        public void AControllerLeavesAMaterialOfAnotherShaderOrAShapeOfAnotherKindAlone()
        {
            var controllers = Get<ShapeMaterialControllers>();
            var cone = new AreaConeAttributes { OuterRadius = 8f, ConeAngleDeg = 45f };
            var coneController = controllers.Find(cone);
            var circleMaterial = Get<TargetingDecalMaterialBank>().GetTargetingDecalMaterialForShape(controllers.Find(new AreaCircleAttributes()));

            // Both calls mismatch: a circle material for the cone, then a ring shape for the
            // cone's own material, so Angle stays 0.
            coneController.ConfigureMaterialForShape(circleMaterial, cone);
            coneController.ConfigureMaterialForShape(Get<TargetingDecalMaterialBank>().GetTargetingDecalMaterialForShape(coneController), new AreaRingAttributes());
            Assert.Equal(0f, circleMaterial.GetFloat(MaterialPropertyIDs.Angle));
            Assert.Equal(0f, Get<TargetingDecalMaterialBank>().GetTargetingDecalMaterialForShape(coneController).GetFloat(MaterialPropertyIDs.Angle));
            Assert.Null(controllers.Find(new AreaBaseless()));
        }

        /// <summary>
        /// A shape type that no controller handles, so Find returns null for it.
        /// </summary>
        private sealed class AreaBaseless : AreaBase
        {
        }
    }
}
