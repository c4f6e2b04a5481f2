/*
 * Holds the settings for a tag check on a context: a context slot, a set of audio tags and an
 * equality check type. Each one is exposed as a plain property with PropertyMetadata under the
 * Audio category. The class derives from ConditionAttributesBase and overrides its Create factory,
 * which is typed to return an ICondition.
 */
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core;

using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Speech
{
	[AttributeType]
	public sealed class ContextHasTagConditionAttributes : ConditionAttributesBase
	{
		private ContextSlot slot;

		private AudioTagCollection tags;

		private EqualityCheckType checkType;

		[PropertyMetadata(true, "Slot", "Audio", "Context to check for tag(s)")]
		public ContextSlot Slot
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return slot;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				slot = value;
			}
		}

		[PropertyMetadata(true, "Tags", "Audio", "The set of tags to check for")]
		public AudioTagCollection Tags
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return tags;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				tags = value;
			}
		}

		/// <summary>
		/// The metadata text defines the modes: None means the entity has none of the tags, Any
		/// means at least one, and All means every tag in Tags.
		/// </summary>
		[PropertyMetadata(true, "Type", "Audio", "None: Entity has none of the tags. Any: Entity has any of the tags. All: Entity has all of the tags")]
		public EqualityCheckType CheckType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return checkType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				checkType = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ICondition Create()
		{
			return null;
		}
	}
}
