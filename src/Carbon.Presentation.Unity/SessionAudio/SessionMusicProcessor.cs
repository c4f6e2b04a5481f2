/*
 * Keeps a repeating music-update stimulus window alive, once per presentation frame. Process
 * advances the current window by the frame's delta time through StimulusWindowHelper.Update, using
 * the bound StimulusResponseService. If the window then carries no request, Process opens a new
 * one for the music-update stimulus at the configured rate. Both services must be bound before
 * Process runs. TearDown releases whatever request the window holds.
 */
using Carbon.Attributes;
using Carbon.Audio;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Entities;
using Carbon.Core.Numerics;
using Carbon.Core.Services;
using Carbon.Presentation.Speech;
using Q64 = Carbon.Core.Numerics.Q64;

namespace Carbon.Presentation.Unity
{
    public class SessionMusicProcessor : PresentationProcessor, IUse<GlobalAudioAttributes>, IUse<StimulusResponseService>
    {
        /// <summary>
        /// Floor for the update rate. A configured MusicStimulusUpdateRate of 0.5 becomes 1, while
        /// 3 stays 3.
        /// </summary>
        private readonly Q64.Real kMinUpdateRate = Q64.Real.One;

        private GlobalAudioAttributes mGlobalAudioAttributes;
        /// <summary>
        /// The window starts with no request, so an update that leaves it empty makes the first
        /// Process call open a real window.
        /// </summary>
        private StimulusWindow mMusicStimulusWindow = new StimulusWindow(StimulusRequest.None, Q64.Real.Zero);
        private StimulusResponseService mStimulusResponseService;

        /// <summary>
        /// Hashed once and shared; every window opened by this processor asks for this stimulus.
        /// </summary>
        public static readonly WwiseShortID sMusicUpdateStimulus = WwiseShortID.HashString(@"stimulus_music_update");

        public override void Process(EntitySystem<Pres> entitySystem, float subframeInterpolant, float deltaTime)
        {
            var rate = Q64.Math.Max(mGlobalAudioAttributes.MusicStimulusUpdateRate, kMinUpdateRate);

            mMusicStimulusWindow = StimulusWindowHelper.Update(
                mMusicStimulusWindow,
                Q64.Real.UnsafeFromFloat(deltaTime),
                mStimulusResponseService);

            // A new window is made only when the updated one has no request, so an open window is
            // never replaced early.
            if (mMusicStimulusWindow.Request == StimulusRequest.None)
            {
                mMusicStimulusWindow = new StimulusWindow(new StimulusRequest(sMusicUpdateStimulus), rate);
            }
        }

        public override void SetUp()
        {
            // Do nothing.
        }

        public override void TearDown()
        {
            // Releases the request held by the last window, which is the one opened here or
            // returned by the helper.
            mMusicStimulusWindow.Request.Release();
        }

        void IUse<GlobalAudioAttributes>.Bind(GlobalAudioAttributes service) { mGlobalAudioAttributes = service; }
        void IUse<GlobalAudioAttributes>.Unbind(GlobalAudioAttributes service) { mGlobalAudioAttributes = null; }

        void IUse<StimulusResponseService>.Bind(StimulusResponseService service) { mStimulusResponseService = service; }
        void IUse<StimulusResponseService>.Unbind(StimulusResponseService service) { mStimulusResponseService = null; }
    }
}
