/*
 * Implements IPresEntityProvider, whose Get maps a Stimulus to an Entity<Pres>. It also implements
 * IUse<AudioViewController>, whose explicit Bind and Unbind receive an AudioViewController
 * service, and it has a field of that type.
 */
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Core.Services;
using Carbon.Presentation;
using Carbon.Presentation.Speech;
using Carbon.Presentation.Unity;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Speech
{
	public class LocalCommanderProvider : IPresEntityProvider, IUse<AudioViewController>
	{
		private AudioViewController mAudioViewController;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Entity<Pres> Get(Stimulus stimulus)
		{
			return default(Entity<Pres>);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IUse<AudioViewController>.Bind(AudioViewController service)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IUse<AudioViewController>.Unbind(AudioViewController service)
		{
		}
	}
}
