using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Core.Entities;
using Carbon.Core.Events;
using Carbon.Core.Pooling;
using System.Runtime.CompilerServices;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// Pooled event requesting the speech file for a dialog event. TryRequestOneShotSFX posts it
    /// with a null speaker and a fresh, empty tag collection.
    /// </summary>
    public class SpeechFileIDRequestEvent : SynchronousEvent<SpeechFileIDRequestEvent>
    {
        /// <summary>
        /// The Entity to speak
        /// </summary>
        public Entity<Pres> Speaker { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        /// <summary>
        /// Audio event tags that determine how the dialog should play
        /// </summary>
        public AudioTagCollection EventTags { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        /// <summary>
        /// WwiseShortID of the SFX event that drives the dialog
        /// </summary>
        public WwiseShortID FileID { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        /// <summary>
        /// Gets an event requesting the speech file for a dialog event
        /// </summary>
        /// <param name="speaker"></param>
        /// <param name="eventTags"></param>
        /// <param name="fileID"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SpeechFileIDRequestEvent GetEvent(Entity<Pres> speaker, AudioTagCollection eventTags, WwiseShortID fileID)
        {
            // GetInstance can return a recycled instance, so all three properties are set here.
            SpeechFileIDRequestEvent newEvent = GetInstance();
            newEvent.Speaker = speaker;
            // The caller's tag collection is stored as passed in.
            newEvent.EventTags = eventTags;
            newEvent.FileID = fileID;

            return newEvent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            // Cleared on release so the pooled instance keeps no reference to the speaker or the
            // tag collection.
            Speaker = Entity<Pres>.Null;
            EventTags = null;
            FileID = WwiseShortID.Null;
        }
    }
}
