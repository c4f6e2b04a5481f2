using Carbon.Audio.Unity;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Pooling;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Pooled synchronous event raised when an audio view's on-screen state changes. Instances come
    /// from GetInstance and are reset on release.
    /// </summary>
    public class AudioViewOnScreenChangedEvent : SynchronousEvent<AudioViewOnScreenChangedEvent>
    {
        /// <summary>
        /// The entity that has its view's on screen state changing.
        /// </summary>
        public Entity<Pres> Entity { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        /// <summary>
        /// Whether the View is on screen.
        /// </summary>
        public bool IsOnScreen { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        /// <summary>
        /// Gets an event for when a View's IsOnScreen flag changes.
        /// </summary>
        /// <param name="entity">The AudioView's Entity whose onscreen state is changing.</param>
        /// <param name="isOnScreen">Whether the entity is on screen.</param>
        /// <returns>Prepared event.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AudioViewOnScreenChangedEvent GetEvent(Entity<Pres> entity, bool isOnScreen)
        {
            // GetInstance can return a recycled instance, so both properties are set here and no
            // earlier values carry over.
            AudioViewOnScreenChangedEvent newEvent = GetInstance();
            newEvent.Entity = entity;
            newEvent.IsOnScreen = isOnScreen;

            return newEvent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            // Resets to the null entity and off-screen, so a released instance holds no entity
            // reference.
            Entity = Entity<Pres>.Null;
            IsOnScreen = false;
        }
    }
}
