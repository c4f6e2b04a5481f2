using Carbon.Core.Pooling;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// The pools of the current presentation session.
    /// </summary>
    public sealed class PresPool
    {
        public PresPool()
        {
            // The audio view component pool is set up on construction, so a new session's pool is
            // ready before first use.
            AudioViewComponents.SetUp();
        }

        /// <summary>
        /// One session's pools at a time; replaced by assignment.
        /// </summary>
        public static PresPool Current { get; set; }

        public ObjectPool<AudioViewComponent> AudioViewComponents { get; } = new ObjectPool<AudioViewComponent>();
    }
}
