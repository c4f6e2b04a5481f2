/*
 * Implements ICondition for a Stimulus. Its state is a context slot, an audio tag collection and a
 * context tag provider, all fixed once constructed, plus a mutable equality check type.
 */
using Carbon.Audio;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Speech
{
	public class ContextHasTagCondition : ICondition
	{
		private readonly ContextSlot mSlot;

		private readonly AudioTagCollection mTags;

		private readonly ContextTagProvider mContextTagProvider;

		private EqualityCheckType mType;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsTrueFor(Stimulus stimulus)
		{
			return false;
		}
	}
}
