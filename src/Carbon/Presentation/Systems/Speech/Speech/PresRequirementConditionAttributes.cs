/*
 * Holds the settings for a requirement check as three References: a subject entity provider, a
 * context entity provider and a RequirementBase. Each is a property with PropertyMetadata in the
 * Audio category. Create overrides the ConditionAttributesBase factory, which is typed to return
 * an ICondition.
 */
using Carbon.Attributes;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core;
using Carbon.Simulation;

using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Speech
{
	[AttributeType]
	public sealed class PresRequirementConditionAttributes : ConditionAttributesBase
	{
		private Reference<PresEntityProviderAttributesBase> subject;

		private Reference<PresEntityProviderAttributesBase> context;

		private Reference<RequirementBase> requirement;

		/// <summary>
		/// Subject is the only property here marked RequiredReference; ContextEntity and
		/// Requirement have no such mark.
		/// </summary>
		[RequiredReference]
		[PropertyMetadata(true, "Subject", "Audio", "The subject of the requirement")]
		public Reference<PresEntityProviderAttributesBase> Subject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return subject;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				subject = value;
			}
		}

		/// <summary>
		/// The property is named ContextEntity, while its metadata label is "Context" and its
		/// backing field is context.
		/// </summary>
		[PropertyMetadata(true, "Context", "Audio", "The context of the requirement")]
		public Reference<PresEntityProviderAttributesBase> ContextEntity
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return context;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				context = value;
			}
		}

		[PropertyMetadata(true, "Requirement", "Audio", "The requirement to evaluate.")]
		public Reference<RequirementBase> Requirement
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return requirement;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				requirement = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ICondition Create()
		{
			return null;
		}
	}
}
