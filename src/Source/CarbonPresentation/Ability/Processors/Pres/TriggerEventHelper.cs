using System.Runtime.CompilerServices;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Simulation;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity
{
	/// <summary>
	/// Runs the responses of an ability's trigger event on the entity casting it, at the target of its view: a one-shot
	/// response plays once, a stateful one lasts until the ability's next state.
	/// </summary>
	public static class TriggerEventHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ExecuteResponsesForOneShot(IEventBroadcaster eventBroadcaster, Entity<Pres> casterEntity, AbilityView abilityView, Collection<AbilityResponse> responses)
		{
			ExecuteResponses<Pres>.Execute(responses, casterEntity, abilityView.AbilityTarget, abilityView.Attributes, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ExecuteResponsesForStateful(IEventBroadcaster eventBroadcaster, Entity<Pres> casterEntity, AbilityView abilityView, Collection<AbilityResponse> responses)
		{
			ExecuteResponses<Pres>.Execute(responses, casterEntity, abilityView.AbilityTarget, abilityView.Attributes, true);
		}
	}
}
