/*
 * Configures a RangeRing material from a ring area. Unlike the circle and cone controllers, it
 * sets only the inner radius. It logs and returns early when the material is null or uses a
 * different shader.
 */
#region

using Carbon.Core.Logging;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation.Data;
using UnityEngine;

#endregion

namespace Carbon.Presentation.Unity
{
	public class RingMaterialController : ShapeMaterialController<AreaRingAttributes>
	{
		public override string ShaderName => ShaderPasses.RangeRing;

		protected override void ConfigureMaterialForShape(Material material, AreaRingAttributes shape)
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

			material.SetFloat(MaterialPropertyIDs.InnerRadius, shape.InnerRadius);
		}
	}
}
