/*
 * Fills a pooled targeting-exited event with the commander, ability and requester, then returns
 * the same instance so that the call can be chained.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Entities;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity
{
	public sealed partial class AbilityTargetingExitedEvent
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private AbilityTargetingExitedEvent FillWith(Entity<Pres> issuingCommander, AbilityAttributes ability, IAbilityTargetingRequester requestedBy)
		{
			IssuingCommander = issuingCommander;
			Ability = ability;
			RequestedBy = requestedBy;
			return this;
		}
	}
}
