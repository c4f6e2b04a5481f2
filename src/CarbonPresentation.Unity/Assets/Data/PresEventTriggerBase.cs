/*
 * A generic base for data-driven triggers that link an enum-like event id to presentation data.
 * The id is edited and serialised as TEventID, and OnPostLoad then caches it as an int in
 * EventIDInt.
 */
using LitJson;
using Carbon.Core;
using Carbon.Core.Events;
using Carbon.Core.Utility;

namespace Carbon.Presentation.Unity.Data
{
    public abstract class PresEventTriggerBase<TEventID> : IEventTrigger<TEventID>
        where TEventID : struct, System.IConvertible, System.IFormattable, System.IComparable
    {
        [PropertyMetadata( true, "Event ID", "Event", "The event to trigger off of" )]
        public virtual TEventID EventID { get; set; }

        /// <summary>
        /// Excluded from all JSON serialisation and hidden from the editor. It stays 0 until
        /// OnPostLoad runs.
        /// </summary>
        [JsonIgnore( JsonIgnore.Type.All )]
        [PropertyMetadata( false )]
        [DirectCopyOnMigration]
        public int EventIDInt { get; set; }

        [PropertyMetadata( true, "Presentation Data", "Presentation", "Presentation data to be triggered for the specified event ID" )]
        public PresDataContainer PresData { get; set; }

        /// <summary>
        /// Once the data is loaded: the event's id as a number.
        /// </summary>
        public void OnPostLoad()
        {
            // Converts through IConvertible with a null format provider. For an enum, a member
            // declared as 3 gives 3.
            EventIDInt = EventID.ToInt32(null);
        }
    }
}
