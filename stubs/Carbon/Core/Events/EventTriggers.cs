// Stand-in for the Carbon engine's event triggers (Carbon.Core.Events): data that names the event it responds to
// (a stateful trigger, the events that start and stop it, mapped by either), and the collection of a blueprint's
// triggers.
using System;
using System.Collections.Generic;

namespace Carbon.Core.Events
{
    public interface IEventTrigger<TEventID> where TEventID : struct
    {
        TEventID EventID { get; }
    }

    public class EventTriggerCollection<TEventID, TTrigger> : List<TTrigger>
        where TEventID : struct
        where TTrigger : IEventTrigger<TEventID>
    {
    }

    public abstract class StatefulEventTriggerBase<TEventID> where TEventID : struct, IConvertible, IComparable, IFormattable
    {
        public virtual TEventID StartEventID { get; set; }
        public virtual TEventID StopEventID { get; set; }

        // Once its data is loaded (the stand-in has nothing to prepare).
        public virtual void OnPostLoad()
        {
        }
    }

    // Stateful triggers by the event that starts them (or stops them).
    public sealed class StatefulEventTriggerMap<TEventID, TTrigger> : Dictionary<TEventID, List<TTrigger>>
        where TEventID : struct, IConvertible, IComparable, IFormattable
        where TTrigger : StatefulEventTriggerBase<TEventID>
    {
        public StatefulEventTriggerMap(IEnumerable<TTrigger> triggers, bool byStartEvent = true)
        {
            foreach (var trigger in triggers)
            {
                var eventID = byStartEvent ? trigger.StartEventID : trigger.StopEventID;
                if (!TryGetValue(eventID, out var list))
                    Add(eventID, list = new List<TTrigger>());
                list.Add(trigger);
            }
        }
    }
}
