using Carbon.Core.Entities;
using Carbon.Core.Numerics.Q64;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// A numeric query for the visibility of an Entity in the SightPresRouter.
	/// </summary>
	public interface ISightPresPredicate
	{
		#region Properties

		/// <summary>
		/// Gets the position used to determine the visibility of an Entity.
		/// </summary>
		Vector2 Position { get; }

		#endregion // Properties

		#region Methods

		/// <summary>
		/// Tests the specified Entity against an implementation-specific visibility criterion.
		/// </summary>
		/// <param name="entity">The Entity object to test.</param>
		/// <param name="sightRange">The sight range to test (always world-space linear units).</param>
		/// <returns>True if the Entity matches the criterion, false otherwise.</returns>
		bool Invoke(Entity<Pres> entity, float sightRange);

		#endregion // Methods
	}
}
