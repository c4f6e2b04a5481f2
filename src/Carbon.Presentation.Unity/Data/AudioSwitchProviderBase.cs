using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core;
using Carbon.Core.Entities;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity.Data
{
  public abstract class AudioSwitchProviderBase : AudioParameterProviderBase
  {
    #region Serialized Fields

    private WwiseObjectIDWrapper mSwitch;
    
    #endregion Serialized Fields

    #region Properties

    [PropertyMetadata(requiresReferenceOrValue: true, name: "ParameterOut", "Audio", description: "The parameter this receiver provides for the object")]
	  [AudioAssetType(AudioAssetTypes.Switch)]
    public override WwiseObjectIDWrapper ParameterOut { get => mSwitch; set => mSwitch = value; }

    #endregion Properties

    #region Constructor/Init

    protected AudioSwitchProviderBase() { }

    #endregion Constructor/Init

    #region Processing

    public abstract WwiseShortID ProvideValue(Entity<Pres> presEntity, AudioViewController audioViewController);

    #endregion Processing
  }
}
