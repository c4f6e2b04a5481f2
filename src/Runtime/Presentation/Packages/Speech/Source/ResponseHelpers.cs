/*
 * Maps a stimulus to presentation entities for speech responses. Each helper picks the event,
 * channel or stimulus part of the stimulus by a context slot, and returns Entity<Pres>.Invalid
 * when that part is absent.
 */
using Carbon.Audio.Unity.StimulusResponse;
using Carbon.Core.Entities;

namespace Carbon.Presentation.Speech
{
    public class ResponseHelpers
    {
        /// <summary>
        /// The slot is the argument here. Event and Channel are tested explicitly, and any other
        /// slot falls through to the stimulus part.
        /// </summary>
        public static Entity<Pres> GetContextEntity(ContextSlot slot, Stimulus stimulus)
        {
            if(slot == ContextSlot.Event)
            {
                return stimulus.HasEvent ? stimulus.Event.Value.Entity : Entity<Pres>.Invalid;
            }
            else if(slot == ContextSlot.Channel)
            {
                return stimulus.HasChannel ? Entity<Pres>.FromObjectBase(stimulus.Channel.Data) : Entity<Pres>.Invalid;
            }
            else
            {
                return stimulus.HasStimulus ? Entity<Pres>.FromObjectBase(stimulus.Stimulus.Data) : Entity<Pres>.Invalid;
            }
        }

        /// <summary>
        /// The sender is whatever the response's Speaker provider yields for this stimulus.
        /// </summary>
        public static Entity<Pres> GetSender(Stimulus stimulus, SpeechResponse response)
        {
            return response.Speaker.Get(stimulus);
        }

        /// <summary>
        /// The slot comes from response.TagBindings, and the fallback is the reverse of
        /// GetContextEntity: Stimulus and Channel are tested, and any other slot reads the event.
        /// For example, slot Event on a stimulus with no event gives Invalid.
        /// </summary>
        public static Entity<Pres> GetSenderContextEntity(Stimulus stimulus, SpeechResponse response)
        {
            if(response.TagBindings.Slot == ContextSlot.Stimulus)
            {
                return stimulus.HasStimulus ? Entity<Pres>.FromObjectBase(stimulus.Stimulus.Data) : Entity<Pres>.Invalid;
            }
            else if (response.TagBindings.Slot == ContextSlot.Channel)
            {
                return stimulus.HasChannel ? Entity<Pres>.FromObjectBase(stimulus.Channel.Data) : Entity<Pres>.Invalid;
            }
            else
            {
                return stimulus.HasEvent ? stimulus.Event.Value.Entity : Entity<Pres>.Invalid;
            }
        }

        public static Entity<Pres> GetSubject(Stimulus stimulus, SpeechResponse response)
        {
            return Entity<Pres>.Invalid;
        }

        /// <summary>
        /// Uses the same slot mapping as GetSenderContextEntity.
        /// </summary>
        public static Entity<Pres> GetSubjectContextEntity(Stimulus stimulus, SpeechResponse response)
        {
            if (response.TagBindings.Slot == ContextSlot.Stimulus)
            {
                return stimulus.HasStimulus ? Entity<Pres>.FromObjectBase(stimulus.Stimulus.Data) : Entity<Pres>.Invalid;
            }
            else if (response.TagBindings.Slot == ContextSlot.Channel)
            {
                return stimulus.HasChannel ? Entity<Pres>.FromObjectBase(stimulus.Channel.Data) : Entity<Pres>.Invalid;
            }
            else
            {
                return stimulus.HasEvent ? stimulus.Event.Value.Entity : Entity<Pres>.Invalid;
            }
        }
    }

}
