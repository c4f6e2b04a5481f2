/*
 * Common base for providers that supply a numeric RTPC value for a presentation entity. It stores
 * the target RTPC as ParameterOut and a blend mode that says how the value combines with the
 * existing one. Subclasses implement ProvideValue. The static Initialize binds a provider's
 * attributes to a component.
 */
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core;
using Carbon.Core.Entities;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity.Data
{
  public abstract class AudioRtpcProviderBase : AudioParameterProviderBase
  {
    #region Serialized Fields

    /// <summary>
    /// The RTPC ID exposed through the ParameterOut override.
    /// </summary>
    private WwiseObjectIDWrapper mRtpc;
    private BlendType mBlendType;
    
    #endregion Serialized Fields

    #region Properties

    [PropertyMetadata(requiresReferenceOrValue: true, name: "ParameterOut", "Audio", description: "The parameter this receiver provides for the object")]
	  [AudioAssetType(AudioAssetTypes.RTPC)]
    public override WwiseObjectIDWrapper ParameterOut { get => mRtpc; set => mRtpc = value; }

    [PropertyMetadata(requiresReferenceOrValue: true, name: "BlendType", "Audio", "How the provided parameter is combined with the existing parameter value")]
    public BlendType ParameterBlendType { get => mBlendType; set => mBlendType = value; }

    #endregion Properties

    #region Constructor/Init

    protected AudioRtpcProviderBase() { }

    #endregion Constructor/Init
    
    #region Processing

    /// <summary>
    /// Called with the entity and audio controller. It returns the raw value for ParameterOut,
    /// which is then combined according to ParameterBlendType.
    /// </summary>
    public abstract float ProvideValue(Entity<Pres> presEntity, AudioViewController audioViewController);

    // Gives the component its provider from the attributes, and files the attributes' parameter block.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Initialize(IAudioRtpcProviderComponent component, IAudioParameterProviderAttributes attributes, Entity<Pres> entity, Carbon.Core.Collections.Collection<AudioParameterAttributes> parameterAttributes)
    {
      ((IAttributesComponent)component).SetAttributes(attributes);
      // Attributes that are not an AudioParameterAttributes block are still set on the component,
      // but they are not added to the list.
      if (attributes is AudioParameterAttributes parameterBlock)
      {
        parameterAttributes.Add(parameterBlock);
      }
    }

    /// <summary>
    /// The members take the values 0 through 5 in declaration order, so Overwrite is the value of a
    /// field that was never set.
    /// </summary>
    public enum BlendType
    {
      Overwrite,
      Multiply,
      Add,
      Max,
      Min,
      BuiltIn
    }

    #endregion Processing
  }
}
