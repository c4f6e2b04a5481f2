/*
 * A pooled object derived from StaticallyPooledObjectBase. It has fields for a SpeechResponse, a
 * StimulusRequest and a StimulusResponseService, the same three types its static Reserve takes,
 * plus a public event count. It overrides OnReturnToPool and offers a static InitializePool.
 */
using System.Runtime.CompilerServices;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core;
using Carbon.Core.Diagnostics;
using Carbon.Core.Pooling;

namespace Carbon.Presentation.Speech
{
	public class SpeechResponseEventGroup : StaticallyPooledObjectBase<SpeechResponseEventGroup>
	{
		/// <summary>
		/// Public pool-size constants: 256 for the default size and 64 for each growth step.
		/// </summary>
		public const int kDefaultPoolSize = 256;

		public const int kDefaultPoolGrowthSize = 64;

		private SpeechResponse mResponse;

		private StimulusRequest mRequest;

		private StimulusResponseService mStimulusResponseService;

		/// <summary>
		/// EventCount reads and writes this field directly with no bounds check, so callers decide
		/// what values it holds.
		/// </summary>
		private int m_EventCount;

		public int EventCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return m_EventCount;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				m_EventCount = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InitializePool()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static SpeechResponseEventGroup Reserve(SpeechResponse response, StimulusRequest request, StimulusResponseService responseService)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnReturnToPool()
		{
		}
	}
}
