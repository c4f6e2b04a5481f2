namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// A class for tracking new component type ids without adding them all to
	/// Carbon Core's ComponentID.cs.
	/// </summary>
	public static class ComponentID
	{
		#region Constants

		/// <summary>
		/// This is a static field that is not readonly, so it holds its default until something
		/// assigns it.
		/// </summary>
		public static Carbon.Core.Entities.ComponentID<Pres, InteractableViewComponent> InteractableView;

		#endregion // Constants
	}
}
