/*
 * Maps each supported area attribute type to its material controller, so callers can look up the
 * controller for an area and list every shader those controllers need.
 */
#region

using System;
using System.Collections.Generic;
using Carbon.Core.Collections.Extensions;
using Carbon.Presentation.Unity.Data;
using Carbon.Simulation.Data;

#endregion

namespace Carbon.Presentation.Unity
{
	public class ShapeMaterialControllers
	{
		/// <summary>
		/// Used as the dictionary's initial capacity, and equal to the four entries registered
		/// below.
		/// </summary>
		public const int kNumMaterialControllers = 4;
		
		private readonly Dictionary<Type, ShapeMaterialController> mMaterialControllers = new Dictionary<Type, ShapeMaterialController>(kNumMaterialControllers)
		{
			{typeof(AreaConeAttributes),   new ConeMaterialController()},
			{typeof(AreaCircleAttributes), new CircleMaterialController()},
			{typeof(AreaRingAttributes),   new RingMaterialController()},
			{typeof(AreaRectAttributes),   new RectMaterialController()},
		};
		
		public ShapeMaterialController Find(AreaBase area)
		{
			// The lookup uses the exact runtime type, so a type derived from a registered area
			// type finds no controller and null is returned.
			var type = area.GetType();
			
			if (mMaterialControllers.TryGetValue(type, out var controller))
				return controller;
			
			return null;
		}
		
		/// <summary>
		/// Shader names are produced lazily, one per registered controller, each time the sequence
		/// is enumerated.
		/// </summary>
		public IEnumerable<string> RequiredShaders()
		{
			foreach (var materialController in mMaterialControllers.ValueIterator())
				yield return materialController.ShaderName;
		}
	}
}
