using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core;
using Carbon.Core.Numerics.Q64;
using LitJson;
using System;
using System.Runtime.CompilerServices;
using Carbon.Core.Utility;

namespace Carbon.Presentation.Unity.Data
{
  [AttributeType]
  public sealed class AudioViewAttributes: Carbon.Simulation.EntityBlueprintElement, IPostProcessed
  {
    #region Serialized Fields

    private bool mFollowListener;
    private bool mUseMusicAudioObject;

    private Reference<AudioParameterAttributes>[] mParameters;
    private AudioParameterAttributes mUniqueParameters;
    private AudioViewRuntimeAttributes mRuntimeAttributes;

    #endregion Serialized Fields

    #region Properties

    [PropertyMetadata(true, "Follow Listener", "Audio", "If true, the object will track the currently active Listener position")]
    public bool FollowListener { get => mFollowListener; set => mFollowListener = value; }

    [PropertyMetadata(true, "Use Music Object", "Audio", "If true, AudioService AudioObjectMusic will be used instead of creating a new AudioObject")]
    public bool UseMusicAudioObject { get => mUseMusicAudioObject; set => mUseMusicAudioObject = value; }

    [PropertyMetadata(true, "Shared Parameters", "Audio", "Parameter blocks shared with other AudioViewAttributes")]
    public Reference<AudioParameterAttributes>[] Parameters { get => mParameters; set => mParameters = value; }

    [PropertyMetadata(true, "Unique Parameters", "Audio", "Parameters unique to this AudioViewAttributes object")]
    public AudioParameterAttributes UniqueParameters { get => mUniqueParameters; set => mUniqueParameters = value; }

    [PropertyMetadata(false)]
    [JsonIgnore(JsonIgnore.Behavior.Serialization)]
    [DirectCopyOnMigration]
    public AudioViewRuntimeAttributes RuntimeAttributes { get => mRuntimeAttributes; private set => mRuntimeAttributes = value; }

    #endregion Properties
    
    #region IPostProcessed Members

    [MethodImpl(MethodImplOptions.NoInlining)]
    void IPostProcessed.OnLoad(IAttributeDatabase attributeDB)
    {
      RuntimeAttributes = new AudioViewRuntimeAttributes(this);
    }

    #endregion IPostProcessed Members
  }
}
