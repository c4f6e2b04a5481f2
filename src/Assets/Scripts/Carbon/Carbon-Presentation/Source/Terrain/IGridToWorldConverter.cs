using Carbon.Core;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// Maps between world space and terrain cells. CellToWorldPosition returns a cell's center, so
	/// a world point converted to a cell and back snaps to that center instead of coming back
	/// unchanged. Both WorldPositionToCell overloads give the same cell in different forms.
	/// </summary>
	public interface IGridToWorldConverter
	{
		#region Methods

		/// <summary>
		/// Passed in a world position, will return the cell x and y coordinates
		/// that point is in.
		/// </summary>
		/// <param name="worldPos">A point in world space.</param>
		/// <param name="cellX">On return, the tile's x coordinate.</param>
		/// <param name="cellY">On return, the tile's y coordinate.</param>
		void WorldPositionToCell(Vector3 worldPos, out int cellX, out int cellY);

		/// <summary>
		/// Passed in a world position, will return the cell grid coordinates
		/// that point is in.
		/// </summary>
		/// <param name="worldPos">A point in world space.</param>
		/// <returns>The cell grid coordinates for the specified world point.</returns>
		IntVector2 WorldPositionToCell(Vector3 worldPos);

		/// <summary>
		/// Passed in the tile's x and y coordinates, will return a world position at the
		/// center of the tile.
		/// </summary>
		/// <param name="cellX">The tile's x coordinate.</param>
		/// <param name="cellY">The tile's y coordinate.</param>
		/// <returns>A position in world space.</returns>
		Vector3 CellToWorldPosition(int cellX, int cellY);

		/// <summary>
		/// Returns the position along the Y axis in world space.
		/// </summary>
		/// <param name="cellX">Terrain tile X</param>
		/// <param name="cellY">Terrain tile Y</param>
		/// <returns>A height along the Y axis</returns>
		float GetWorldHeight(int cellX, int cellY);

		#endregion // Methods
	}
}
