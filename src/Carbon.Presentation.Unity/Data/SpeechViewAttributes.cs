/*
 * Blueprint data listing the audio tags that an entity's speech view works with. It holds a single
 * tag collection.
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
  public sealed class SpeechViewAttributes : EntityBlueprintElement
  {
    private const int kInitialCollectionSize = 1;

    #region Serialized Fields

    /// <summary>
    /// The entity's speech audio tags.
    /// </summary>
    private AudioTagCollection mTags;

    #endregion Serialized Fields

    #region Properties

    [PropertyMetadata(true, "", "", "")]
    public AudioTagCollection Tags { get => mTags; set => mTags = value; }

    #endregion Properties
  }
}
