/*
 * Appends ability view update entries to mUpdatedAbilityViews, either one entry or a whole
 * collection in its iteration order. Each overload returns the same event, so fills can be
 * chained.
 */
using System.Runtime.CompilerServices;
using Carbon.Core.Collections;

namespace Carbon.Presentation.Unity
{
	public sealed partial class GroupAbilityViewUpdatedEvent
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private GroupAbilityViewUpdatedEvent FillWith(AbilityViewUpdateEntry entry)
		{
			mUpdatedAbilityViews.Add(entry);
			return this;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private GroupAbilityViewUpdatedEvent FillWith(Collection<AbilityViewUpdateEntry> entries)
		{
			foreach (var entry in entries)
			{
				mUpdatedAbilityViews.Add(entry);
			}
			return this;
		}
	}
}
