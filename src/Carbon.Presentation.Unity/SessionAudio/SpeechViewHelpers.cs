/*
 * Looks up an audio tag by Wwise short ID on a presentation entity. On entities whose blueprint
 * type is "SpeechView" it tries the tag container view first; otherwise it uses the entity's first
 * AudioView.
 */
using System.Linq;
using Carbon.Audio;
using Carbon.Core.Entities;
using Carbon.Core.Extensions;
using Carbon.Core.Services;
using Carbon.Presentation.Speech;
using Carbon.Simulation;

namespace Carbon.Presentation.Unity
{
    public class SpeechViewHelpers 
    { 
        public static AudioTag FindTagOnSpeechViewOrAudioView(WwiseShortID key, Entity<Pres> entity)
        {
            bool isSpeechView = entity.GetBlueprintType() == "SpeechView";
            AudioTag tag = null;

            if (isSpeechView)
            {
                IAudioTagContainerView container = entity.GetView<IAudioTagContainerView>();

                if (container != null)
                    tag = container.TryFindTag(key);

                // Falls back to the first AudioView when there is no container view or the
                // container has no tag for this key; later AudioViews are not searched.
                if(tag == null)
                {
                    var views = entity.GetViews<AudioView>().ToList();

                    if(views != null && views.Count > 0)
                    {
                        tag = views[0].TryFindTag(key);
                    }
                }
            }
            else
            {
                var views = entity.GetViews<AudioView>().ToList();

                if (views != null && views.Count > 0)
                {
                    tag = views[0].TryFindTag(key);
                }
            }

            // Returns null when no view consulted holds the key.
            return tag;
        }
    }
}
