/*
 * Reads rows of an audio CSV database into parameter control-source definitions, keyed by Wwise
 * event. For each row, the event name is resolved into the master key. The parameter name,
 * duration and distances become an AudioParameterControlSourceDefinition, which is appended to the
 * collection the CSV database returns for that event. SetUp builds the Wwise name table for events
 * and parameters through the bound WwiseNameService, so Bind must run before SetUp. The definition
 * struct exposes its parameter as a channel ID and its maximum distance as a fixed-point control
 * radius.
 */
using System.Runtime.CompilerServices;
using Carbon.Audio;
using Carbon.Audio.Unity;
using Carbon.Core;
using Carbon.Core.Collections;
using Carbon.Core.Services;
using UnityEngine;

namespace Carbon.Presentation.Unity
{
    public class AudioParameterControlSourceReader : AudioDatabaseCSVReader<
        AudioParameterControlSourceReader.CSVEntry,
        Collection<AudioParameterControlSourceDefinition>>, ISetUp, IUse<WwiseNameService>
    {
        public class CSVEntry
        {
            public string WwiseEvent;
            public string Parameter;

            public float Duration;
            public float MinDistance;
            public float MaxDistance;
        }

        /// <summary>
        /// Holds the event ID of the row read most recently; MasterKey reports it.
        /// </summary>
        WwiseShortID           mWwiseEventID;

        WwiseNameService mNameService;

        public override WwiseShortID MasterKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => mWwiseEventID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Collection<AudioParameterControlSourceDefinition> ReadRecord( AudioParameterControlSourceReader.CSVEntry          record,
                                                                                       AudioParameterControlSourceReader.ReaderContext readerContext,
                                                                                       ref AudioTagCollection                                     insertionRecord )
        {
            // The event is resolved first and stored in mWwiseEventID, so MasterKey reflects this
            // row.
            DebugAssert.NonError(readerContext.Readers.TryGetNewRecordMFld<WwiseShortID>(nameof(CSVEntry.WwiseEvent), record.WwiseEvent, true, out var wwiseEventID));

            mWwiseEventID = wwiseEventID;

            // The event lookup passes true as the boolean argument, and this parameter lookup
            // passes false.
            DebugAssert.NonError(readerContext.Readers.TryGetNewRecordFld<WwiseShortID>(nameof(CSVEntry.Parameter), record.Parameter, false, out var parameter));

            var newEntry = new AudioParameterControlSourceDefinition(parameter, record.Duration, record.MinDistance, record.MaxDistance);

            // Record to CSVParseResult
            var parseResult = readerContext.CSVDatabase.SetUp(null, wwiseEventID, (Collection<AudioParameterControlSourceDefinition>)null, ref insertionRecord);

            // The new definition is appended to the collection the database returned for this
            // event, and that same collection is the result.
            parseResult.Records.Append(newEntry);

            return parseResult.Records;
        }

        /// <summary>
        /// The two HashFolderType flags are combined, so one table covers both event names and
        /// parameter names. This needs mNameService to be bound first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISetUp.SetUp() => mNameService.BuildWwiseNameTable(HashFolderType.Events | HashFolderType.Parameters);
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ISetUp.TearDown() { /* Intentionally left Blank */ }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<WwiseNameService>.Bind(WwiseNameService service) => mNameService = service;
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IUse<WwiseNameService>.Unbind(WwiseNameService service) => mNameService = null;
    }

    /// <summary>
    /// An immutable value built from one CSV row or from attribute data.
    /// </summary>
    public struct AudioParameterControlSourceDefinition
    {
        //-- Parameters

        public readonly WwiseShortID Parameter;

        //-- Control Curve Definition

        public readonly float Duration;

        public readonly float MinDistance;
        public readonly float MaxDistance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AudioParameterControlSourceDefinition( WwiseShortID            parameter,
                                                       float duration,
                                                       float minDistance,
                                                       float maxDistance )
        {
            Parameter        = parameter;

            Duration        = duration;
            MinDistance     = minDistance;
            MaxDistance     = maxDistance;
        }

        // A control source controls the channel of its parameter, as far as its maximum distance.
        public WwiseShortID ChannelAudioID => Parameter;
        /// <summary>
        /// MaxDistance is converted through UnsafeFromFloat on every access. For example,
        /// MaxDistance 25f gives a radius of 25.
        /// </summary>
        public Carbon.Core.Numerics.Q64.Real ControlRadius => Carbon.Core.Numerics.Q64.Real.UnsafeFromFloat(MaxDistance);

        // The value it controls its parameter with: its range.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float NextControlValue()
        {
            // For example, MinDistance 5 and MaxDistance 30 give 25. Duration plays no part in
            // this value.
            return MaxDistance - MinDistance;
        }

        // A loaded definition has nothing to resolve.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnLoad()
        {
        }

        /// <summary>
        /// Copies the four attribute fields in constructor order: parameter, duration, minimum
        /// distance, maximum distance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator AudioParameterControlSourceDefinition(Carbon.Presentation.Unity.Data.AudioParameterControlSourceAttributes attributes)
        {
            return new AudioParameterControlSourceDefinition( attributes.Parameter,
                attributes.Duration, attributes.MinDistance, attributes.MaxDistance );
        }
    }
}
