/*
 * Blueprint data for how an entity looks and sounds when damaged. It holds a single damage tier,
 * which pairs a health-percentage threshold with the one-shot FX and SFX to play on entering that
 * tier and a looping FX tied to it.
 */
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core;
using Carbon.Simulation;
using System.Runtime.CompilerServices;
using Carbon.Simulation.Data;
using Carbon.Core.Numerics.Q64;

namespace Carbon.Presentation.Unity.Data
{
  [AttributeType]
  public sealed class DamageViewAttributes : EntityBlueprintElement
  {
    #region Serialized Fields

    /// <summary>
    /// The one damage tier configured for this entity.
    /// </summary>
    private DamageTierData mDamageData;

    #endregion Serialized Fields

    #region Properties

    [PropertyMetadata(true, "Damaged state", "Damage", "The SFX, FX and model sawp to use for this damage state")]
    public DamageTierData DamageData { get => mDamageData; set => mDamageData = value; }

    #endregion Properties

    #region Sub-structures

    /// <summary>
    /// A class, so every holder of a DamageTierData shares the same instance.
    /// </summary>
    public class DamageTierData
    {
      #region Serialized Fields

      /// <summary>
      /// A streamable asset from the "fx" sub-path of the asset bundles.
      /// </summary>
      private StreamableAssetDescriptor mPlayOnEnter;
      /// <summary>
      /// A Wwise event ID.
      /// </summary>
      private WwiseObjectIDWrapper mSFXOnEnter;
      /// <summary>
      /// A reference to a bound FX attribute, not the attribute itself.
      /// </summary>
      private Reference<BoundFXAttribute> mTriggerOnEnterRef;
      /// <summary>
      /// The 0 to 100 range is declared only as metadata. The setter stores any value unchanged, so
      /// a threshold of 150 is kept as 150.
      /// </summary>
      private float mDamagePercentageThreshold;

      #endregion Serialized Fields

      #region Properties

      [PropertyMetadata(requiresReferenceOrValue: true, name: "On Enter FX", category: "Damage", "The one-shot FX to spawn when this damage tier is entered")]
      [StreamableAssetTypeProperty(AssetBundleSubPath = "fx")]
      public StreamableAssetDescriptor PlayOnEnter { get => mPlayOnEnter; set => mPlayOnEnter = value; }

	    [PropertyMetadata(requiresReferenceOrValue: true, name: "On Enter SFX", category: "Damage", "The one-shot SFX to spawn when this damage tier is entered")]
	    [AudioAssetType(AudioAssetTypes.Event)]
      public WwiseObjectIDWrapper SFXOnEnter { get => mSFXOnEnter; set => mSFXOnEnter = value; }

      [PropertyMetadata(requiresReferenceOrValue: true, name: "Looping FX", category: "Damage", "The looping FX to spawn when this damage tier is active. Detaches when the health is above this tier.")]
      public Reference<BoundFXAttribute> TriggerOnEnterRef { get => mTriggerOnEnterRef; set => mTriggerOnEnterRef = value; }

      [PropertyMetadata(requiresReferenceOrValue: true, name: "Health % threhsold", category: "Damage", "The health threshold which triggers this damage tier. In the range [0,100]")]
      [ValueRange(MinValue = 0, MaxValue = 100)]
      public float DamagePercentageThreshold { get => mDamagePercentageThreshold; set => mDamagePercentageThreshold = value; }

      #endregion Properties
    }


    #endregion Sub-structures
  }
}
