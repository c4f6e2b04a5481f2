using Carbon.Audio;
using Carbon.Core;

using System.Runtime.CompilerServices;

public sealed class TriggeredSFXAttribute
{
	public enum TargetType
	{
		Self,
		Global,
		Music
	}

	/// <summary>
	/// Backs both Event and Begin. There is no separate begin field, so setting Event also changes
	/// Begin.
	/// </summary>
	private WwiseObjectIDWrapper eventID;

	private TargetType target;

	// The event played when the trigger begins (its event), the one played when it ends, and whether the sound outlives
	// its entity's kill.
	public WwiseObjectIDWrapper Begin => eventID;
	public WwiseObjectIDWrapper End { get; set; }
	public bool ShouldPersistAfterKill { get; set; }

	[PropertyMetadata(true, "Triggered Audio", "Triggered Behaviour", "Audio Event to trigger")]
	[AudioAssetType(AudioAssetTypes.EVENTS)]
	public WwiseObjectIDWrapper Event
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return eventID;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			eventID = value;
		}
	}

	[PropertyMetadata(true, "Target", "Triggered Behaviour", "Audio Event target")]
	public TargetType Target
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return target;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			target = value;
		}
	}
}
