using System;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// The result of an AbilityRequirementsContext check against an AbilityRequirementsAttribute.
	/// </summary>
	[Flags]
	public enum AbilityRequirementsCheckResult
	{
		Success = 0,
		Fail_NotEnoughResource = (1 << 0),
		Fail_NotEnoughPrimaryResource = (1 << 1),
		Fail_NotEnoughSecondaryResource = (1 << 2),
		Fail_NotEnoughTertiaryResource = (1 << 3),
		Fail_NotEnoughQuaternaryResource = (1 << 4),
		Fail_NotEnoughPlayerPopulation = (1 << 5),
		Fail_NotEnoughVitals = (1 << 6),
		Fail_AbilityOnCooldown = (1 << 7),
		Fail_InvalidTarget = (1 << 8),
        Fail_InvalidConstruction = (1 << 9),
		Fail_NotControllable = (1 << 10),
        Fail_Unhandled = (unchecked((int)0x80000000))
	}
}
