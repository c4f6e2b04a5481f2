/*
 * Bundles what a triggered presentation event plays: a streamed visual effect, a referenced bound
 * effect, a sound entry and a speech entry.
 */
using LitJson;
using Carbon.Attributes;
using Carbon.Core;
using Carbon.Simulation.Data;

namespace Carbon.Presentation.Unity.Data
{
public sealed class PresDataContainer
{
    /// <summary>
    /// Loaded from the "fx" sub-path. None of the four members is marked as required.
    /// </summary>
    [PropertyMetadata(  true, "Triggered VFX", "Triggered Behaviour", "Visual FX to trigger" )]
    [StreamableAssetTypeProperty( AssetBundleSubPath = "fx" )]
	public StreamableAssetDescriptor TriggeredVFX { get; set; }

    /// <summary>
    /// Points to a shared bound-FX attribute through a Reference instead of holding an inline copy.
    /// </summary>
    [PropertyMetadata( true, "Triggered Bound VFX", "Triggered Behaviour", "Bound visual FX to trigger" )]
	public Reference<BoundFXAttribute> TriggeredBoundVFXRef { get; set; }

    [PropertyMetadata( true, "Triggered SFX", "Triggered Behaviour", "SFX to trigger" )]
	public TriggeredSFXAttribute TriggeredSFX { get; set; }

    [PropertyMetadata( true, "Triggered Speech", "Triggered Behaviour", "Speech To Trigger" )]
    public TriggeredSpeechAttribute TriggeredSpeech { get; set; }
}
}
