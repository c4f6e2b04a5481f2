/*
 * Writes a range circle's outer and inner radius into a material, after checking that the material
 * exists and uses the RangeCircle shader. If either check fails, an error is logged and the
 * material is left unchanged.
 */
#region

using Carbon.Core.Logging;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation.Data;
using UnityEngine;

#endregion

namespace Carbon.Presentation.Unity
{
	public class CircleMaterialController : ShapeMaterialController<AreaCircleAttributes>
	{
		public override string ShaderName => ShaderPasses.RangeCircle;

		protected override void ConfigureMaterialForShape(Material material, AreaCircleAttributes shape)
		{
			if (material == null)
			{
				Log.Error("Material is null");
				return;
			}

			// The shader is matched by name, so a material using any other shader never receives
			// these float properties.
			if (material.shader.name != ShaderName)
			{
				Log.Error($"Material {material.name} does not use shader {ShaderName}");
				return;
			}

			material.SetFloat(MaterialPropertyIDs.OuterRadius, shape.OuterRadius);
			material.SetFloat(MaterialPropertyIDs.InnerRadius, shape.InnerRadius);
		}
	}
}
