/*
 * Blueprint data for an entity's audio view. It holds listener and music-object flags, a list of
 * shared parameter blocks, and one block unique to this entity. After loading, OnLoad wraps the
 * data in an AudioViewRuntimeAttributes object. The computed properties gather every non-null
 * parameter block and every control source across those blocks. The settable collections start
 * empty, ready to be filled with the provider attributes the audio view adds components for.
 */
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Core;
using Carbon.Core.Numerics.Q64;
using LitJson;
using System;
using System.Runtime.CompilerServices;
using Carbon.Core.Utility;
using Carbon.Core.Collections;
using Carbon.Core.Entities;
using System.Linq;

namespace Carbon.Presentation.Unity.Data
{
  [AttributeType]
  public sealed class AudioViewAttributes: Carbon.Simulation.EntityBlueprintElement, IPostProcessed
  {
    #region Serialized Fields

    private bool mFollowListener;
    private bool mUseMusicAudioObject;

    /// <summary>
    /// References to parameter blocks that other entities' audio views can share.
    /// </summary>
    private Reference<AudioParameterAttributes>[] mParameters;
    private AudioParameterAttributes mUniqueParameters;
    /// <summary>
    /// Built only by OnLoad and not written when serializing.
    /// </summary>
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

    // The members of the audio view component's version: the entity's id and view, set by the initializer, its
    // parameter blocks, the control sources of its blocks, and the provider attributes it adds components for.
    public string EntityId { get; set; }
    public Entity<Pres> View { get; set; }
    /// <summary>
    /// Builds a new collection on each read: the shared blocks in order, then the unique block,
    /// with null entries dropped. Example: shared A and B plus unique U gives [A, B, U]; with both
    /// Parameters and UniqueParameters null, the result is empty.
    /// </summary>
    public Collection<AudioParameterAttributes> AudioParameters => new Collection<AudioParameterAttributes>((Parameters ?? new Reference<AudioParameterAttributes>[0]).Select(parameters => parameters.Value).Append(UniqueParameters).Where(parameters => parameters != null));
    /// <summary>
    /// Flattens the control sources of every block from AudioParameters in block order. A block
    /// whose ControlSources is null contributes nothing.
    /// </summary>
    public Collection<AudioParameterControlSourceAttributes> AudioParameterControlSourceAttributes => new Collection<AudioParameterControlSourceAttributes>(AudioParameters.SelectMany(parameters => parameters.ControlSources ?? new Reference<AudioParameterControlSourceAttributes>[0]).Select(controlSource => controlSource.Value));
    public Collection<IAudioParameterProviderAttributes> AudioStateModifierAttributes { get; set; } = new Collection<IAudioParameterProviderAttributes>();
    /// <summary>
    /// Defaults to a fresh AudioParameterAttributes, which implements this provider type.
    /// </summary>
    public AudioRtpcPlayerProviderAttributes AudioRtpcPlayerAttributes { get; set; } = new AudioParameterAttributes();
    /// <summary>
    /// Same default as AudioRtpcPlayerAttributes, but a separate instance.
    /// </summary>
    public AudioRtpcAbilityProviderAttributes AudioRtpcAbilityProviderAttributes { get; set; } = new AudioParameterAttributes();
    public Collection<AudioRtpcEntityProviderAttributes> AudioRtpcEntityProviderAttributes { get; set; } = new Collection<AudioRtpcEntityProviderAttributes>();
    public Collection<AudioRtpcWorldProviderAttributes> AudioRtpcWorldProviderAttributes { get; set; } = new Collection<AudioRtpcWorldProviderAttributes>();
    /// <summary>
    /// Unlike its neighbours this has no initializer, so it stays null until it is set.
    /// </summary>
    public AudioSwitchPlayerProviderAttributes AudioSwitchPlayerProviderAttributes { get; set; }
    public Collection<AudioSwitchEntityProviderAttributes> AudioSwitchEntityProviderAttributes { get; set; } = new Collection<AudioSwitchEntityProviderAttributes>();

    #endregion Properties
    
    #region IPostProcessed Members

    [MethodImpl(MethodImplOptions.NoInlining)]
    void IPostProcessed.OnLoad(IAttributeDatabase attributeDB)
    {
      // Runs after the attribute data loads and builds the runtime view from this object, which is
      // why the setter is private.
      RuntimeAttributes = new AudioViewRuntimeAttributes(this);
    }

    #endregion IPostProcessed Members
  }
}
