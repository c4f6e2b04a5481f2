using UnityEngine;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// A container used for recording indexed references to shared renderer materials.
	/// </summary>
	/// <remarks>This reduces the amount of material allocations made by material
    /// tinting components.</remarks>
	public class RendererCache
	{
		#region Fields

		/// <summary>
		/// This is a jagged array: the outer index picks a renderer, and the inner one picks that
		/// renderer's shared material slot.
		/// </summary>
		public Material[][] RendererIndexedSharedMaterials;

		#endregion // Fields
	}
}
