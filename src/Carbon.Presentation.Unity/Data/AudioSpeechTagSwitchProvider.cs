/*
 * Routes a speech tag to a switch state. It looks up the entity's SpeechViewComponent, asks it for
 * the tag matching the configured Tag's handle ID, and returns that tag's handle ID as the switch
 * value.
 */
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core;
using Carbon.Core.Entities;
using System;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity.Data
{
  [AttributeType]
  public class AudioSpeechTagSwitchProvider : AudioSwitchProviderBase
  {
    #region Serialized Fields

    private AudioTag mTag;
        
    #endregion Serialized Fields

    #region Properties

    [PropertyMetadata(true, "Tag", "Audio", "The Tag value to route to a Switch")]
    public AudioTag Tag { get => mTag; set => mTag = value; }

    #endregion Properties

    #region Processing

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override WwiseShortID ProvideValue(Entity<Pres> entityPres, AudioViewController audioViewController)
    {
      // Only Tag's HandleID is used as the lookup key.
      AudioTag speechTag = GetSpeechTag(entityPres, Tag.HandleID);
      return speechTag.HandleID;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private AudioTag GetSpeechTag(Entity<Pres> entity, WwiseShortID tagKey)
    {
      if (!entity.TryGetComponent(out SpeechViewComponent speechViewController))
      {
        // A missing SpeechViewComponent is treated as a hard error rather than a default value, so
        // every entity using this provider must carry one.
        throw new Exception(entity.Name.ToString() + " SpeechViewController not found.");
      }

      return speechViewController.GetSpeechTag(tagKey);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void SetupComponent(Entity<Pres> entityPres)
    {
    }

    #endregion Processing
  }
}
