using Carbon.Simulation.Data;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Provides a query for getting the correct shader to use on a shape game object, and a method
    /// to update shape's materials based on a specific shape data component set on the probe.
    /// </summary>
    public interface ShapeMaterialController
    {
	    #region Properties

	    /// <summary>
	    /// Names the shader that shape materials should use. Because it is a string, a mismatch
	    /// with a real shader name only shows at run time.
	    /// </summary>
	    string ShaderName { get; }

	    #endregion // Properties

		#region Methods

		/// <summary>
		/// Updates a shape's material with a component set at its probe.
		/// </summary>
		/// <param name="material">A material used by the game object hosting the shape.</param>
		/// <param name="shape">The shape data probe.</param>
		void ConfigureMaterialForShape(Material material, AreaBase shape);

		#endregion // Methods
	}
}
