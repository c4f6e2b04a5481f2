// Stand-in for the Carbon audio layer's databases (Carbon.Audio.Unity): a CSV reader turns each row of a file into an
// entry (its columns by field name) and hands it to the concrete reader, which files records under a key; the
// database keeps what a reader produced, after its post-processing.
using System;
using System.Collections.Generic;
using System.IO;
using Carbon.Core.Collections;

namespace Carbon.Audio.Unity
{
    public interface IAudioDatabaseReader<TRecord>
    {
        IReadOnlyDictionary<WwiseShortID, TRecord> Read(string path);
    }

    public sealed class AudioDatabase<TData>
    {
        public AudioDatabase(TData data, Func<TData, TData> processor)
        {
            Data = processor(data);
        }

        public TData Data { get; }
    }

    public abstract class AudioDatabaseCSVReader<TEntry, TRecord> : IAudioDatabaseReader<TRecord> where TEntry : new() where TRecord : class
    {
        public sealed class FieldReaders
        {
            // A field a record starts with, and one of the record.
            public bool TryGetNewRecordMFld<T>(string fieldName, string value, bool required, out T result) { return TryGetNewRecordFld(fieldName, value, required, out result); }

            public bool TryGetNewRecordFld<T>(string fieldName, string value, bool required, out T result)
            {
                result = default;
                if (string.IsNullOrEmpty(value))
                    return !required;
                result = typeof(T) == typeof(WwiseShortID) ? (T)(object)WwiseShortID.HashString(value) : (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
        }

        public sealed class Database
        {
            public struct ParseResult
            {
                public TRecord Records;
            }

            public readonly Dictionary<WwiseShortID, TRecord> Records = new Dictionary<WwiseShortID, TRecord>();

            public ParseResult SetUp(object context, WwiseShortID key, TRecord record, ref AudioTagCollection insertionRecord)
            {
                if (!Records.TryGetValue(key, out var existing))
                    Records.Add(key, existing = record ?? (TRecord)Activator.CreateInstance(typeof(TRecord)));
                return new ParseResult { Records = existing };
            }
        }

        public sealed class ReaderContext
        {
            public FieldReaders Readers { get; } = new FieldReaders();
            public Database CSVDatabase { get; } = new Database();
        }

        public abstract WwiseShortID MasterKey { get; }

        public abstract TRecord ReadRecord(TEntry record, ReaderContext readerContext, ref AudioTagCollection insertionRecord);

        public IReadOnlyDictionary<WwiseShortID, TRecord> Read(string path)
        {
            var context = new ReaderContext();
            var lines = File.ReadAllLines(path);
            var header = lines[0].Split(',');
            for (var row = 1; row < lines.Length; ++row)
            {
                if (string.IsNullOrWhiteSpace(lines[row]))
                    continue;
                var cells = lines[row].Split(',');
                var entry = new TEntry();
                for (var column = 0; column < header.Length && column < cells.Length; ++column)
                {
                    var field = typeof(TEntry).GetField(header[column].Trim());
                    field?.SetValue(entry, Convert.ChangeType(cells[column].Trim(), field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                }
                var tags = new AudioTagCollection();
                ReadRecord(entry, context, ref tags);
            }
            return context.CSVDatabase.Records;
        }
    }
}
