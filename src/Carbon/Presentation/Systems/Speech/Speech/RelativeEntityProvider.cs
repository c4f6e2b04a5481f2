/*
 * Implements IPresEntityProvider to map a Stimulus to an Entity<Pres>. It is configured at
 * construction by a context slot and a RelationType, both readonly afterwards. It also implements
 * IUse<SessionSpeechService>, so a SessionSpeechService can be bound and unbound.
 */
using System.Runtime.CompilerServices;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Entities;
using Carbon.Core.Services;
using Carbon.Presentation.Unity;

namespace Carbon.Presentation.Speech
{
	public class RelativeEntityProvider : IPresEntityProvider, IUse<SessionSpeechService>
	{
		/// <summary>
		/// These three relations are the values that the Relation property on
		/// RelativeEntityProviderAttributes offers.
		/// </summary>
		public enum RelationType
		{
			Self,
			Commander,
			Ops
		}

		private SessionSpeechService mSessionSpeechService;

		private readonly RelationType mRelationType;

		private readonly ContextSlot mContextSlot;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RelativeEntityProvider(ContextSlot slot, RelationType relationType)
		{
			mContextSlot = slot;
			mRelationType = relationType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Entity<Pres> Get(Stimulus stimulus)
		{
			return default(Entity<Pres>);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IUse<SessionSpeechService>.Bind(SessionSpeechService service)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IUse<SessionSpeechService>.Unbind(SessionSpeechService service)
		{
		}
	}
}
