/*
 * Abstract attribute object implementing IFactory for IPresEntityProvider; each concrete subclass
 * supplies Create to build its provider.
 */
using Carbon.Attributes;
using Carbon.Audio.Unity.StimulusResponse;

namespace Carbon.Presentation.Speech
{
    public abstract class PresEntityProviderAttributesBase : ObjectBase, IFactory<IPresEntityProvider>
    {
        #region Methods

        public abstract IPresEntityProvider Create();

        #endregion // Methods
    }
}
