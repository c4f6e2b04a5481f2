/*
 * An attribute type derived from PresEntityProviderAttributesBase that has no settings of its own
 * and overrides only the Create factory.
 */
using System.Runtime.CompilerServices;
using Carbon.Attributes;
using Carbon.Presentation.Speech;

namespace Carbon.Presentation.Speech
{
	[AttributeType]
	public class LocalCommanderProviderAttributes : PresEntityProviderAttributesBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IPresEntityProvider Create()
		{
			return null;
		}
	}
}
