using System;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// A bitflag enumeration describing the current state of an AbilityView.
	/// </summary>
	[Flags]
	public enum AbilityViewState
	{
		#region Constants

		None		= 0

		// Main Control Flags
		, Visible		=		1
		, Locked		=		2
		, Casting		=		4
		, Activated		=		8
		, Executing		=		16

		#endregion // Constants
	}
}
