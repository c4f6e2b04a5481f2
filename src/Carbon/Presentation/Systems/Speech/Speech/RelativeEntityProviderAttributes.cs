/*
 * Holds the settings for a RelativeEntityProvider: a context slot and a RelationType, which match
 * that class's two constructor arguments. Each is a plain property with PropertyMetadata in the
 * Audio category. Create overrides the PresEntityProviderAttributesBase factory, which is typed to
 * return an IPresEntityProvider.
 */
using Carbon.Attributes;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core;
using Carbon.Presentation.Speech;

using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Speech
{
	[AttributeType]
	public class RelativeEntityProviderAttributes : PresEntityProviderAttributesBase
	{
		private ContextSlot contextSlot;

		private RelativeEntityProvider.RelationType relationType;

		[PropertyMetadata(true, "ContextSlot", "Audio", "The context slot the entity is in")]
		public ContextSlot ContextSlot
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return contextSlot;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				contextSlot = value;
			}
		}

		/// <summary>
		/// The metadata describes this as the relation the final entity has to the entity in
		/// ContextSlot.
		/// </summary>
		[PropertyMetadata(true, "Relation", "Audio", "What relation the final entity has to the entity in the context slot")]
		public RelativeEntityProvider.RelationType Relation
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return relationType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				relationType = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IPresEntityProvider Create()
		{
			return null;
		}
	}
}
