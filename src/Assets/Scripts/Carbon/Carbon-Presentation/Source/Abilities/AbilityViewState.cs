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

		/// <summary>
		/// Each value is a distinct power of two so states combine with OR, e.g. Visible | Locked =
		/// 3. None is zero, so HasFlag(None) is always true.
		/// </summary>
		None		= 0

		// Main Control Flags
		, Visible		=		1
		, Locked		=		2
		, Casting		=		4
		, Activated		=		8
		, Executing		=		16

		// View States
		, Hidden		=		32
		, Ready			=		64
		, Blocked		=		128
		, NotReadyHP		=		256
		, NotReadyEnergy	=		512
		, LowPower		=		1024
		, Cooldown		=		2048
		, GlobalCooldown	=		4096
		, ManualControlling	=		8192
		, Unavailable		=		16384
		, MinRangeNotMet	=		32768
		, NotEnoughResources	=		65536

		#endregion // Constants
	}
}
