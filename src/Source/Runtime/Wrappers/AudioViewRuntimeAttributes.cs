#region

using Carbon.Core.Collections;
using Carbon.Presentation.Unity.Data;
using Carbon.Presentation.Views;
using Carbon.Simulation;

#endregion

namespace Carbon.Presentation.Unity
{
	public class AudioViewRuntimeAttributes
	{
		private const int kInitialRtpcListSize             = 8;
		private const int kInitialSwitchListSize           = 8;
		private const int kInitialParameterListSize        = 16;
		private const int kInitialControlSourceListSize    = 8;

		private static Collection<AudioParameterAttributes> sParameterAttributesScratchPad = new Collection<AudioParameterAttributes>(kInitialParameterListSize);
		private static Collection<AudioParameterProviderBase> sAllParametersScratchPad = new Collection<AudioParameterProviderBase>(kInitialParameterListSize);
		
		public Collection<AudioRtpcProviderBase>              RtpcProviders         { get; private set; }
		public Collection<AudioSwitchProviderBase>            SwitchProviders       { get; private set; }
		public Collection<AudioParameterControlSourceAttributes> ControlSources       { get; private set; }

		public int ThreatLevel { get; private set; }
		
		private void BuildParameterLists(AudioViewAttributes audioViewAttributes)
		{
			sParameterAttributesScratchPad.Clear();
			sParameterAttributesScratchPad.Append(audioViewAttributes.AudioParameters);

			sAllParametersScratchPad.Clear();
			
			if (sAllParametersScratchPad.Capacity < audioViewAttributes.AudioParameters.Count)
				sAllParametersScratchPad.SetCapacityMinimum(audioViewAttributes.AudioParameters.Count);

		}
	}
}
