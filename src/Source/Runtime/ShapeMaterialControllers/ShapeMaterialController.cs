/*
 * Lets callers holding an untyped AreaBase reach a controller written for one concrete area type.
 * The public ConfigureMaterialForShape checks the shape's runtime type and, on a match, forwards
 * to the protected typed overload that each subclass implements.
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
	public abstract class ShapeMaterialController<TShape> : ShapeMaterialController
		where TShape : AreaBase
	{
		public abstract string ShaderName { get; }

		protected abstract void ConfigureMaterialForShape(Material material, TShape shape);

		public void ConfigureMaterialForShape(Material material, AreaBase shape)
		{
			// A shape of any other type is logged and ignored; the pattern test does not throw a
			// cast exception.
			if (shape is not TShape concreteShape)
			{
				Log.Error($"Shape {shape.GetType().Name} is not of expected type {typeof(TShape).Name}");
				return;
			}
			
			ConfigureMaterialForShape(material, concreteShape);
		}
	}
}
