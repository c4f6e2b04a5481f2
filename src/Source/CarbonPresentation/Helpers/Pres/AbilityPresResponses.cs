using System.Runtime.CompilerServices;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Simulation;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// The presentation's responses to what happens to an ability's commands: a command that the blocked state of its
	/// casters filtered out runs, on each caster, the responses of the ability's trigger event of that name.
	/// </summary>
	public static class AbilityPresResponses
	{
		public const string kCommandFilteredByBlocked = "ON_COMMAND_FILTERED_BY_BLOCKED";

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ProcessCommandFilteredByBlockedEventResponse(EventBroadcaster eventBroadcaster, AbilityAttributes ability, Collection<Entity<Pres>> casters)
		{
			if (ability.TriggerEvents.TryGet(kCommandFilteredByBlocked, out TriggerEvent triggerEvent))
			{
				foreach (var caster in casters)
				{
					ExecuteResponses<Pres>.Execute(triggerEvent.Responses, caster, new Target<Pres>(), ability, false);
				}
			}
		}
	}
}
