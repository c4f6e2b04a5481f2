/*
 * Blueprint data for how an entity dies: a default death, plus custom deaths selected by the
 * damage tag of the killing weapon. OnLoad runs once the data is loaded. It turns each death's
 * animation trigger name into an Animator hash, resolves damage-tag references that are still
 * unresolved, and makes a custom death share the default's data object when both use the same
 * trigger name.
 */
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core;
using Carbon.Simulation;
using System.Runtime.CompilerServices;
using Carbon.Simulation.Data;
using Carbon.Core.Numerics.Q64;
using UnityEngine;

namespace Carbon.Presentation.Unity.Data
{
  [AttributeType]
  public sealed class DeathViewAttributes : EntityBlueprintElement, IPostProcessed
  {
    #region Serialized Fields
    
    /// <summary>
    /// Defaults to 1, so the FX are unscaled unless data overrides it.
    /// </summary>
    private Real mMasterFXScale = 1;
    private DeathDataContainer mDefaultDeath;
    /// <summary>
    /// Custom deaths, in authored order.
    /// </summary>
    private CustomDeathDataContainer[] mCustomDeaths;

    #endregion Serialized Fields
    
    #region Properties

    [ValueRange(MinValue = 0)]
    [PropertyMetadata(requiresReferenceOrValue: true, "FX Scale", "Death View", "The amount to scale all death FX by. Depending on scale tunings per FX system!")]
    public Real MasterFXScale { get => mMasterFXScale; set => mMasterFXScale = value; }

    [PropertyMetadata(requiresReferenceOrValue: true, "Default", "Death", "Default death for the entity")]
    public DeathDataContainer DefaultDeath { get => mDefaultDeath; set => mDefaultDeath = value; }

    [PropertyMetadata(requiresReferenceOrValue: true, "Death Types", "Death", "Custom deaths defined by weapon damage tags")]
    public CustomDeathDataContainer[] CustomDeaths { get => mCustomDeaths; set => mCustomDeaths = value; }

    #endregion Properties

    #region IPostProcessed Members

    [MethodImpl(MethodImplOptions.NoInlining)]
    void IPostProcessed.OnLoad(IAttributeDatabase attributeDB)
    {
      // The default is hashed before the loop, so any custom death that takes over the default
      // object below already has a hash.
      mDefaultDeath.DeathTriggerHashID = Animator.StringToHash(mDefaultDeath.DeathTriggerParameter);

      int nLength = mCustomDeaths.Length;
      for (int i = 0; i < nLength; i++)
      {
        Reference<Tag> r = mCustomDeaths[i].CausedByDamageFrom;
        // Only references that name a target but are not yet resolved are looked up. Empty
        // references are left as they are.
        if (!r.IsValid && !r.IsEmpty)
        {
          r = attributeDB.Resolve(r.Locator);
          // r is a local copy, so the resolved reference has to be written back into the array
          // element.
          mCustomDeaths[i].CausedByDamageFrom = r;
        }
        // When the trigger name matches the default's, the whole DeathData is replaced by the
        // default instance. That includes its FX, linger time, facing and audio event, not just
        // the hash.
        if (mCustomDeaths[i].DeathData.DeathTriggerParameter == mDefaultDeath.DeathTriggerParameter)
        {
          mCustomDeaths[i].DeathData = mDefaultDeath;
          // Skips rehashing, since the shared default object was already hashed.
          continue;
        }
        // Any custom death with its own trigger name gets its own hash.
        mCustomDeaths[i].DeathData.DeathTriggerHashID = Animator.StringToHash(mCustomDeaths[i].DeathData.DeathTriggerParameter);
      }
    }

    #endregion IPostProcessed Members

    #region Sub-structures
    
    public class CustomDeathDataContainer {
      #region Serialized Fields

      private Reference<Tag> mCausedByDamageFrom;
      private DeathDataContainer mDeathData;

      #endregion Serialized Fields

      #region Properties

      [PropertyMetadata(requiresReferenceOrValue: true, name: "Damage tag", "Death", "The damage tag from the weapon which triggered this entity's death in order to trigger this death type")]
      [RequiredReference]
      public Reference<Tag> CausedByDamageFrom { get => mCausedByDamageFrom; set => mCausedByDamageFrom = value; }

      [PropertyMetadata(requiresReferenceOrValue: true, name: "Data", "Death", "Death for the entity given the damage type triggering its demise" )]
      public DeathDataContainer DeathData { get => mDeathData; set => mDeathData = value; }

      #endregion Properties
    }

    /// <summary>
    /// A class, so the sharing done in OnLoad makes a custom entry and DefaultDeath the same
    /// object, and editing one changes both.
    /// </summary>
    public class DeathDataContainer
    {
      #region Serialized Fields

      private Reference<BoundFXAttribute> mSpawnedFXRef;
      private string mDeathTriggerParameter;
      /// <summary>
      /// Not edited by designers. OnLoad fills it from mDeathTriggerParameter via
      /// Animator.StringToHash.
      /// </summary>
      private int mTriggerHashID;
      private float mLingerTime;
      private bool mFaceKiller;
      private WwiseObjectIDWrapper mDeathAudioEvent;

      #endregion Serialized Fields

      #region Properties

      [PropertyMetadata(requiresReferenceOrValue: true, name: "FX", "Death", "The bound FX to play for this death type")]
      public Reference<BoundFXAttribute> SpawnedFXRef { get => mSpawnedFXRef; set => mSpawnedFXRef = value; }

      [PropertyMetadata(requiresReferenceOrValue: true, name: "Animation trigger", "Death", "The animation trigger to play for this death type")]
      public string DeathTriggerParameter { get => mDeathTriggerParameter; set => mDeathTriggerParameter = value; }

      [PropertyMetadata(requiresReferenceOrValue: false)]
      public int DeathTriggerHashID { get => mTriggerHashID; set => mTriggerHashID = value; }

      [PropertyMetadata(requiresReferenceOrValue: true, name: "Linger time", "Death", "The time to keep the model around for after death")]
      public float LingerTime { get => mLingerTime; set => mLingerTime = value; }

      [PropertyMetadata(requiresReferenceOrValue: true, name: "Face Killer", "Death", "Should the model be rotated to face its killer on death.")]
      public bool FaceKiller { get => mFaceKiller; set => mFaceKiller = value; }

      [PropertyMetadata(requiresReferenceOrValue: true, name: "On Death Audio Event", "Audio FX", "Audio FX when the entity is destroyed")]
      [AudioAssetType(AudioAssetTypes.Event)]
      public WwiseObjectIDWrapper DeathAudioEvent { get => mDeathAudioEvent; set => mDeathAudioEvent = value; }

      #endregion Properties
    }

    #endregion Sub-structures
          
  }
}
