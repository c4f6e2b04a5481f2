/*
 * Fills a material with a cone area's outer radius, inner radius and opening angle. It first
 * guards against a null material and against one whose shader is not the RangeCone pass.
 */
#region

using Carbon.Core.Logging;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation;
using Carbon.Simulation.Data;
using UnityEngine;

#endregion

namespace Carbon.Presentation.Unity
{
	public sealed class ConeMaterialController : ShapeMaterialController<AreaConeAttributes>
	{
		public override string ShaderName => ShaderPasses.RangeCone;

		protected override void ConfigureMaterialForShape(Material material, AreaConeAttributes shape)
		{
			if (material == null)
			{
				Log.Error("Material is null");
				return;
			}

			if (material.shader.name != ShaderName)
			{
				Log.Error($"Material {material.name} does not use shader {ShaderName}");
				return;
			}

			material.SetFloat(MaterialPropertyIDs.OuterRadius, shape.OuterRadius);
			material.SetFloat(MaterialPropertyIDs.InnerRadius, shape.InnerRadius);
			// The angle is passed on in degrees exactly as the shape holds it, with no conversion
			// to radians.
			material.SetFloat(MaterialPropertyIDs.Angle, shape.ConeAngleDeg);
		}
	}
}
