/*
 * Pushes a rectangle area's size into a material that uses the RangeRect shader. When the material
 * is null or uses another shader, it logs an error and skips the update.
 */
#region

using Carbon.Core.Logging;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation.Data;
using UnityEngine;

#endregion

namespace Carbon.Presentation.Unity
{
	public class RectMaterialController : ShapeMaterialController<AreaRectAttributes>
	{
		public override string ShaderName => ShaderPasses.RangeRect;

		protected override void ConfigureMaterialForShape(Material material, AreaRectAttributes shape)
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

			// Dimensions holds the width in x and the height in y, so for a 4 by 2 area Width gets
			// 4 and Height gets 2.
			material.SetFloat(MaterialPropertyIDs.Width,  shape.Dimensions.x);
			material.SetFloat(MaterialPropertyIDs.Height, shape.Dimensions.y);
		}
	}
}
