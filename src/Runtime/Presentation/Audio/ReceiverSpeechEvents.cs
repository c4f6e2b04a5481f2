/*
 * Two synchronous events with the same shape: one for a listener that reacts to speech, and one
 * for a listener that speech interrupts. Each carries the receiving entity and its request token,
 * which can be set only through GetEvent because the setters are private. Releasing the event
 * resets both values, so the instance keeps no receiver or token afterward.
 */
using System.Runtime.CompilerServices;
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Entities;
using Carbon.Core.Events;

namespace Carbon.Presentation.Unity
{
    /// <summary>
    /// A listener heard speech and reacts to it, with its stimulus-response request token if it had one.
    /// </summary>
    public sealed class ReceiverReactEvent : SynchronousEvent<ReceiverReactEvent>
    {
        public Entity<Pres> Receiver { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public StimulusResponseRequestTokenAttachment RequestToken { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ReceiverReactEvent GetEvent(Entity<Pres> receiver, StimulusResponseRequestTokenAttachment requestToken)
        {
            var ev = GetEvent();
            ev.Receiver = receiver;
            // Stored as given, including null when the listener had no token.
            ev.RequestToken = requestToken;
            return ev;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            // Cleared so the released event no longer refers to this receiver or holds its token.
            Receiver = Entity<Pres>.Null;
            RequestToken = null;
        }
    }

    /// <summary>
    /// A listener of a victim faction heard speech that interrupts it, with its stimulus-response request token if it
    /// had one.
    /// </summary>
    public sealed class ReceiverInterruptEvent : SynchronousEvent<ReceiverInterruptEvent>
    {
        public Entity<Pres> Receiver { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public StimulusResponseRequestTokenAttachment RequestToken { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ReceiverInterruptEvent GetEvent(Entity<Pres> receiver, StimulusResponseRequestTokenAttachment requestToken)
        {
            var ev = GetEvent();
            ev.Receiver = receiver;
            // As in ReceiverReactEvent, the token is stored as given, null included.
            ev.RequestToken = requestToken;
            return ev;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnEventReleased()
        {
            // The same reset as in ReceiverReactEvent's release, for the same reason.
            Receiver = Entity<Pres>.Null;
            RequestToken = null;
        }
    }
}
