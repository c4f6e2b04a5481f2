using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// The result of an AbilityRequirementsContext check against an AbilityRequirementsAttribute: why it failed, if it did.
	/// </summary>
	public readonly struct AbilityRequirementsCheckResult
	{
		public static readonly AbilityRequirementsCheckResult Success = FailureID.Success;

		public AbilityRequirementsCheckResult(FailureID id)
		{
			ID = id;
		}

		public FailureID ID { get; }

		/// <summary>
		/// Lets a check return a bare FailureID; Success above is built through this conversion.
		/// </summary>
		public static implicit operator AbilityRequirementsCheckResult(FailureID id) => new AbilityRequirementsCheckResult(id);
	}
}
