/*
 * Implements ICondition for a Stimulus, configured by two mutable context slots, to and from, and
 * a DiplomacyState from the simulation layer.
 */
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Entities;
using Carbon.Simulation;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Speech
{
	public class EntitiesHaveDiplomacyState : ICondition
	{
		private ContextSlot mSlotTo;

		private ContextSlot mSlotFrom;

		private DiplomacyState mDiplomacyState;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsTrueFor(Stimulus stimulus)
		{
			return false;
		}
	}
}
