/*
 * Common base for providers that supply a switch state for a presentation entity. The switch
 * stored as ParameterOut is the one being driven, subclasses return the state's short ID from
 * ProvideValue, and the static Initialize binds a provider's attributes to a component.
 */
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

    /// <summary>
    /// The switch ID exposed through the ParameterOut override.
    /// </summary>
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

    /// <summary>
    /// Returns the short ID of the state to set on ParameterOut for this entity.
    /// </summary>
    public abstract WwiseShortID ProvideValue(Entity<Pres> presEntity, AudioViewController audioViewController);

    // Gives the component its provider from the attributes, and files the attributes' parameter block.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Initialize(IAudioSwitchProviderComponent component, IAudioParameterProviderAttributes attributes, Entity<Pres> entity, Carbon.Core.Collections.Collection<AudioParameterAttributes> parameterAttributes)
    {
      ((IAttributesComponent)component).SetAttributes(attributes);
      // Only AudioParameterAttributes blocks are collected. Other provider attributes are just set
      // on the component.
      if (attributes is AudioParameterAttributes parameterBlock)
      {
        parameterAttributes.Add(parameterBlock);
      }
    }

    #endregion Processing
  }
}
