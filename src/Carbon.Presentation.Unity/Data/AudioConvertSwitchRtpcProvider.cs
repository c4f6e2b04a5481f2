/*
 * Turns the current state of a chosen audio switch into an RTPC value, using a designer-authored
 * table of switch-to-number pairs. The table is copied into a dictionary on the first ProvideValue
 * call. SetupComponent and the post-load hook clear that dictionary, so the next call rebuilds it
 * from the current RtpcMap.
 */
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core;
using Carbon.Core.Entities;
using Carbon.Core.Collections;
using LitJson;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity.Data
{
  [AttributeType]
  public class AudioConvertSwitchRtpcProvider : AudioRtpcProviderBase, IPostProcessed
  {
    #region Serialized Fields

    /// <summary>
    /// The switch whose current state is looked up on each ProvideValue call.
    /// </summary>
    private WwiseObjectIDWrapper mSwitch;
    /// <summary>
    /// The authored pairs, keyed by each pair's switch ID.
    /// </summary>
    private SwitchRtpcKeyedCollection mRtpcMap;

    #endregion Serialized Fields

    #region Non-serialized Fields

    /// <summary>
    /// A lookup cache built from mRtpcMap. Null means it still has to be rebuilt, and it is not
    /// written out when serializing.
    /// </summary>
    [JsonIgnore(JsonIgnore.Behavior.Serialization)]
    [PropertyMetadata(false, "", "", "")]
    Dictionary<WwiseShortID, float> mSwitchToValues;

    #endregion Non-serialized Fields

    #region Properties

    [PropertyMetadata(true, "Switch", "Audio", "The switch to convert to an Rptc")]
	  [AudioAssetType(AudioAssetTypes.Switch)]
    public WwiseObjectIDWrapper Switch { get => mSwitch; set => mSwitch = value; }

    [PropertyMetadata(true, "", "", "")]
    public SwitchRtpcKeyedCollection RtpcMap { get => mRtpcMap; set => mRtpcMap = value; }  

    #endregion Properties

    #region Constructor/Init

    public AudioConvertSwitchRtpcProvider() { }

    public override void SetupComponent(Entity<Pres> entityPres)
    {
      // Drops the cache so this component's first ProvideValue call builds it again from RtpcMap.
      mSwitchToValues = null;
    }

    #endregion Constructor/Init

    #region Processing

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override float ProvideValue(Entity<Pres> entityPres, AudioViewController audioViewController)
    {
      // The dictionary is built lazily, so edits to RtpcMap made before the first query are still
      // picked up.
      if (mSwitchToValues == null)
      {
        mSwitchToValues = new Dictionary<WwiseShortID, float>();
        for (int i = 0; i < RtpcMap.Count; ++i)
        {
          SwitchRtpcPair pair = RtpcMap[i];
          // Dictionary.Add throws if two pairs share the same switch ID.
          mSwitchToValues.Add(pair.Switch, pair.Rtpc);
        }
      }

      float rtpcVal = 0f;
      AudioDatabaseAdapter audioDBAdapter = audioViewController.AudioService.CurrentDatabaseAdapter;
      // With no current database adapter, the result stays 0.
      if (audioDBAdapter != null)
      {
        var currSwitchID = audioDBAdapter.GetAudioSwitchState(Switch);
        // Example: with the map {A→0.5, B→1.0}, state B returns 1.0, and an unmapped state C falls
        // back to 0.
        if(!mSwitchToValues.TryGetValue(currSwitchID, out rtpcVal))
        {
          rtpcVal = 0f;
        }
      }

      return rtpcVal;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void IPostProcessed.OnLoad(IAttributeDatabase attributeDB)
    {
      // Clears the cache after the attribute data loads, so values loaded from data replace any
      // earlier table.
      mSwitchToValues = null;
    }

    #endregion Processing

    #region Sub-structures
    
    public struct SwitchRtpcPair
    {
      private WwiseObjectIDWrapper mSwitch;
      private float mRtpc;

      [AudioAssetType(AudioAssetTypes.Switch)]
      public WwiseObjectIDWrapper Switch { get => mSwitch; set => mSwitch = value; }

      public float Rtpc { get => mRtpc; set => mRtpc = value; }
    }

    /// <summary>
    /// Keys each pair by its Switch, which converts to a WwiseShortID here.
    /// </summary>
    public class SwitchRtpcKeyedCollection : KeyedCollection<WwiseShortID, SwitchRtpcPair>
    {
      protected override WwiseShortID GetKeyForItem(SwitchRtpcPair item)
      {
        return item.Switch;
      }
    }

    #endregion Sub-structures
  }
}
