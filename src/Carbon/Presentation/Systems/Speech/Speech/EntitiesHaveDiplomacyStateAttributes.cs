/*
 * Holds the settings for a diplomacy check between two entities: a From slot, a To slot and a
 * required DiplomacyState. Each is a plain property with PropertyMetadata in the Audio category.
 * Create overrides the ConditionAttributesBase factory, which is typed to return an ICondition.
 */
using Carbon.Attributes;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core;
using Carbon.Simulation;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Speech
{
	[AttributeType]
	public sealed class EntitiesHaveDiplomacyStateAttributes : ConditionAttributesBase
	{
		private ContextSlot from;

		private ContextSlot to;

		/// <summary>
		/// The property below that exposes this field has the same name as its type,
		/// DiplomacyState, which C# allows.
		/// </summary>
		private DiplomacyState diploState;

		[PropertyMetadata(true, "From Entity", "Audio", "First entity to of the entities having their diplomacy state checked")]
		public ContextSlot From
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return from;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				from = value;
			}
		}

		[PropertyMetadata(true, "Second Entity", "Audio", "First entity to of the entities having their diplomacy state checked")]
		public ContextSlot To
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return to;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				to = value;
			}
		}

		/// <summary>
		/// Per its metadata, this is the state that must exist between the From and To entities for
		/// the condition to be true.
		/// </summary>
		[PropertyMetadata(true, "Diplomacy State", "Audio", "The diplomacy state that must exist between the first and second entities for this condition to be true")]
		public DiplomacyState DiplomacyState
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return diploState;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				diploState = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ICondition Create()
		{
			return null;
		}
	}
}
