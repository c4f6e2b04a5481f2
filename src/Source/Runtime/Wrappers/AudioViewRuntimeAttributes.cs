/*
 * Derives runtime audio data from a view's audio attributes; the constructor sets ThreatLevel to
 * the highest threat level among the view's parameter blocks. Both scratch pads are static and
 * shared by every instance. Their contents therefore reflect only the most recent construction and
 * are overwritten by the next one.
 */
#region

using Carbon.Core.Collections;
using Carbon.Presentation.Unity.Data;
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

		// Built from the view attributes: the threat level of their parameter blocks.
		public AudioViewRuntimeAttributes(AudioViewAttributes audioViewAttributes)
		{
			// This call must come first, because the loop below reads the static scratch pad it
			// fills rather than reading the attributes directly.
			BuildParameterLists(audioViewAttributes);
			foreach (AudioParameterAttributes parameters in sParameterAttributesScratchPad)
			{
				// ThreatLevel starts at the int default of 0, so a view with no parameters gives 0
				// and negative levels never lower it. For example, levels 2, 5 and 3 yield 5.
				ThreatLevel = System.Math.Max(ThreatLevel, parameters.ThreatLevel);
			}
		}
		
		private void BuildParameterLists(AudioViewAttributes audioViewAttributes)
		{
			// The scratch pad is cleared before appending so that parameters from a previously
			// built view are not counted.
			sParameterAttributesScratchPad.Clear();
			sParameterAttributesScratchPad.Append(audioViewAttributes.AudioParameters);

			sAllParametersScratchPad.Clear();
			
			// Capacity grows only when it is below the parameter count. Starting from 16, a view
			// with 20 parameter blocks raises it to at least 20, while one with 10 leaves it
			// unchanged.
			if (sAllParametersScratchPad.Capacity < audioViewAttributes.AudioParameters.Count)
				sAllParametersScratchPad.SetCapacityMinimum(audioViewAttributes.AudioParameters.Count);

		}
	}
}
