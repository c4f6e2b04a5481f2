/*
 * Reads the value stored under TagKey from a context and resolves it to an AudioTag through the
 * tag database.
 */
using Carbon.Audio;
using Carbon.Audio.Unity.StimulusResponse;

namespace Carbon.Presentation.Speech
{
    public class ContextTagProvider : ITagProvider 
    {
        public WwiseShortID TagKey { get; set; }
        public AudioTag GetValue(IContext context)
        {
            AudioTagValue value = context.Get(TagKey);
            return AudioTagDatabase.Instance.Retrieve(value);
        }
    }

}
