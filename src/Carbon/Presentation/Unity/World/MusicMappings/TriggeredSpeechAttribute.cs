/*
 * Holds a collection of audio tags for a trigger, exposed as a single Tags property with
 * PropertyMetadata in the Audio category.
 */
using Carbon.Audio;
using Carbon.Core;
using Carbon.Core.Unity;

using System.Runtime.CompilerServices;
using UnityEngine;

public sealed class TriggeredSpeechAttribute
{
	private AudioTagCollection tags;

	[PropertyMetadata(true, "Tags", "Audio", "Tags associated with the trigger")]
	public AudioTagCollection Tags
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return tags;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			tags = value;
		}
	}
}
