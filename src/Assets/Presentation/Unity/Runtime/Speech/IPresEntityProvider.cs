/*
 * Maps a stimulus to the presentation entity it belongs to.
 */
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Entities;

namespace Carbon.Presentation.Speech
{
    public interface IPresEntityProvider
    {
        Entity<Pres> Get( Stimulus stimulus );
    }
}
