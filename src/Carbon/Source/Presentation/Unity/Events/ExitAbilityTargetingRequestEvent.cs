/*
 * Requests that an issuing commander leave targeting mode for an ability, carrying the same three
 * fields as the event that announces entering it. GetEvent asserts only the commander and the
 * ability, and stores the requester as given. OnEventReleased resets every field to null.
 */
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity
{
	public sealed class ExitAbilityTargetingRequestEvent : SynchronousEvent<ExitAbilityTargetingRequestEvent>
	{
		public Entity<Pres>            IssuingCommander { get; private   set; }
		public AbilityAttributes      Ability           { get; private   set; }
		public IAbilityTargetingRequester RequestedBy       { get; private   set; }
		
		public static ExitAbilityTargetingRequestEvent GetEvent(Entity<Pres> issuingCommander, AbilityAttributes ability, IAbilityTargetingRequester requestBy)
		{
			var event_ = GetEvent();

			AssertValid(issuingCommander);
			AssertValid(ability);

			event_.IssuingCommander = issuingCommander;
			event_.Ability          = ability;
			event_.RequestedBy      = requestBy;

			return event_;
		}
		
		protected override void OnEventReleased()
		{
			IssuingCommander = null;
			Ability          = null;
			RequestedBy      = null;
		}
	}
}
