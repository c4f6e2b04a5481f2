/*
 * Pooled synchronous event that reports an exit from ability targeting, carrying the issuing
 * commander, the ability and the requester. GetEvent reserves an instance from the shared generic
 * pool and passes the three values to FillWith. OnEventReleased resets all three backing fields,
 * so a recycled instance keeps no reference to the previous commander, ability or requester.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Events.Sim;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity
{
	public sealed partial class AbilityTargetingExitedEvent : SynchronousEvent<AbilityTargetingExitedEvent>
	{
		public Entity<Pres> IssuingCommander
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => mIssuingCommander;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set => mIssuingCommander = value;
		}
		public AbilityAttributes Ability
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => mAbility;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set => mAbility = value;
		}
		public IAbilityTargetingRequester RequestedBy
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => mRequestedBy;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set => mRequestedBy = value;
		}
		
		private Entity<Pres> mIssuingCommander;
		private AbilityAttributes mAbility;
		private IAbilityTargetingRequester mRequestedBy;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static AbilityTargetingExitedEvent GetEvent(Entity<Pres> issuingCommander, AbilityAttributes ability, IAbilityTargetingRequester requestedBy)
		{
			return GenericPool<AbilityTargetingExitedEvent>.Shared.Reserve().FillWith( issuingCommander, ability, requestedBy);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnEventReleased()
		{
			// Runs when the event returns to the pool. Without these resets, the pooled instance
			// would keep pointing at the last entity, ability and requester.
			mIssuingCommander = default;
			mAbility = default;
			mRequestedBy = default;
		}
	}
}
