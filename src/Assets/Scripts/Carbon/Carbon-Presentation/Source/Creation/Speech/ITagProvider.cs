/*
 * ITagProvider yields an AudioTag for an IContext; the abstract attribute base implements
 * IFactory, and each subclass's Create builds such a provider.
 */
using Carbon.Audio;
using Carbon.Audio.Unity.StimulusResponse;

namespace Carbon.Presentation.Speech
{
    public interface ITagProvider
    {
        #region Methods

        AudioTag GetValue(IContext context);

        #endregion // Methods
    }

    public abstract class TagProviderAttributesBase : Carbon.Attributes.ObjectBase, IFactory<ITagProvider>
    {
        #region Methods

        public abstract ITagProvider Create();

        #endregion // Methods
    }
}
