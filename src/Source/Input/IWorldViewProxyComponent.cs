using Carbon.Core.Entities;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// Links an on-screen view to its Pres entity and turns screen positions into world positions
	/// for input handling.
	/// </summary>
	public interface IWorldViewProxyComponent
	{
		#region Properties

		/// <summary>
		/// Flags whether or not mouse hovering should target entities or the ground.
		/// </summary>
		bool AllowEntityCursorHover { get; }

		/// <summary>
		/// The entity this view shows.
		/// </summary>
		Entity<Pres> Entity { get; }

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Gets the world position corresponding to the specified screen position.
		/// </summary>
		/// <param name="screenPosition">A position in screen space.</param>
		/// <returns>A position in world space.</returns>
		Vector3 GetWorldPosition(Vector2 screenPosition);

		#endregion // Methods
	}
}
