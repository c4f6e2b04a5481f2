/*
 * Supplies the session's music entity as a speaker for stimulus responses, whatever the stimulus
 * is. It reads the entity from the bound SessionAudioService, which must be bound before Get is
 * called. MusicEntityProviderAttributes creates a new provider each time.
 */
using Carbon.Attributes;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Entities;
using Carbon.Core.Services;
using Carbon.Presentation.Unity;

namespace Carbon.Presentation.Speech
{
    public class MusicEntityProvider : IPresEntityProvider, IUse<SessionAudioService>
    {
        // services
        private SessionAudioService mSessionAudioService;

        public MusicEntityProvider()
        {
        }

        public Entity<Pres> Get(Stimulus stimulus)
        {
            // The stimulus is ignored. Every call returns whatever entity the session audio
            // service currently holds.
            return mSessionAudioService.MusicEntity;
        }

        void IUse<SessionAudioService>.Bind(SessionAudioService service) { mSessionAudioService = service; }

        void IUse<SessionAudioService>.Unbind(SessionAudioService service) { mSessionAudioService = null; }
    }

    [AttributeType]
    public class MusicEntityProviderAttributes : PresEntityProviderAttributesBase
    {
        public override IPresEntityProvider Create()
        {
            return new MusicEntityProvider();
        }
    }
}
