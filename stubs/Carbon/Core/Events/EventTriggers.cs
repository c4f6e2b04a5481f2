// Stand-in for the Carbon engine's event triggers (Carbon.Core.Events): data that names the event it responds to
// (a stateful trigger, the events that start and stop it), and the collection of a blueprint's triggers.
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
    }
}
