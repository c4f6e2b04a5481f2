/*
 * Asks for an ability's autocast to be switched on or off for a group of caster presentation
 * entities. GetEvent asserts the ability, stores the flag and appends the casters to the readonly
 * list. OnEventReleased clears the list and returns the flag to false, so a reset instance reads
 * as a deactivate request with no casters.
 */
#region

using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Simulation;
using Carbon.Simulation.Data;

#endregion

namespace Carbon.Presentation.Unity
{
	public class ToggleAutocastAbilityDispatchEvent : SynchronousEvent<ToggleAutocastAbilityDispatchEvent>
	{
		public AbilityAttributes Ability { get; private set; }

		public readonly Collection<Entity<Pres>> CasterPresEntities = new Collection<Entity<Pres>>();

		public bool ActivateAutocast { get; private set; }

		public static ToggleAutocastAbilityDispatchEvent GetEvent(AbilityAttributes ability, Collection<Entity<Pres>> casterPresEntities,
			bool activateAutocast)
		{
			var event_ = GetEvent();

			AssertValid(ability);

			event_.Ability        = ability;
			event_.ActivateAutocast = activateAutocast;
			event_.CasterPresEntities.Append(casterPresEntities);

			return event_;
		}

		protected override void OnEventReleased()
		{
			Ability        = null;
			CasterPresEntities.Clear();
			ActivateAutocast = false;
		}
	}
}
