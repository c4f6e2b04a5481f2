using UnityEngine;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Describes the direction to lay out ArrangerItems.
    /// </summary>
	public enum ArrangerOrientation
	{
		#region Constants

		/// <summary>
		/// Members take implicit values from zero, so inserting or reordering them renumbers any
		/// stored value.
		/// </summary>
		Horizontal,
		Vertical,
		PositiveX,
		NegativeX,
		PositiveZ,
		NegativeZ

		#endregion // Constants
	}
}
