/*
 * Converts between NMEA text files and track data. Reading streams the file line by line into
 * NmeaReader, which fills the current LogRecordBuilder and raises NewLogRecordEvent as records
 * complete; the handler builds each one into _records and starts a fresh builder, so _records,
 * _index and _currentRecord are state shared between the read methods and that handler. Time span,
 * bounds and trackee name are then derived from the collected records and from what the reader
 * parsed. Writing emits a metadata line, the custom stat definitions, then a GPRMC line per record
 * followed by its custom stat lines.
 */
using System.Collections.Generic;
using System.IO;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    public class ConvertNmea : IGpsDataConverter
    {
        public static string[] SuffixList { get { return _suffixes; } }
        public GpsSourceType SourceType { get { return GpsSourceType.NMEA; } }

        private string _nmeaFile;
        /// <summary>
        /// Index for each new builder; because it is post-incremented, the first builder gets 0 and
        /// the counter then stands at 1.
        /// </summary>
        private int _index = 0;
        private NmeaReader _reader = new NmeaReader();
        private List<LogRecord> _records = new List<LogRecord>();
        /// <summary>
        /// Builder the reader is filling now. HandleNewLogRecord replaces it each time a record
        /// completes, so every loop iteration passes the latest one to Read.
        /// </summary>
        private LogRecordBuilder _currentRecord;

        /// <summary>
        /// Extensions are listed without a leading dot.
        /// </summary>
        private static readonly string[] _suffixes = new[] {"log", "nma", "nme", "nmea"};

        public ConvertNmea(string nmeaFile)
        {
            _nmeaFile = nmeaFile;
            // Subscribed once per instance, so every record this reader reports lands in this
            // object's current _records list.
            _reader.NewLogRecordEvent += HandleNewLogRecord;
        }

        // Function to just read the metadata (i.e. first timestamp). Used to fill opening dialog quickly.
        public TrackMetaData GetTrackMetaData()
        {
            var metaData = new TrackMetaData();
            var records = new List<LogRecord>();
            // ReadGpsData points _records at this local list, so the records are collected only to
            // compute the metadata and are then dropped.
            ReadGpsData(metaData, records);
            return metaData;
        }

        private void HandleNewLogRecord(LogRecordBuilder record)
        {
            // The finished builder is built into a record, and a new builder takes its place
            // because the reader fills whichever builder is passed on the next line.
            _records.Add(record.Build());
            _currentRecord = new LogRecordBuilder(_index++, false);
            _currentRecord.ValidCode = LogRecord.Valid.Invalid;
        }

        public TrackData ConvertToTrackData(TrackSplitMode splitMode)
        {
            // Resets the shared state, so a second conversion on the same instance starts again at
            // index 0 with an empty list.
            _index = 0;
            _records.Clear();
            _currentRecord = new LogRecordBuilder(_index++, true);
            _currentRecord.ValidCode = LogRecord.Valid.Invalid;

            // Passed by ref and reused for every line, so anything the reader stores in it carries
            // over to the lines after.
            var timeReference = System.DateTime.Now;

            using (var fs = new FileStream(_nmeaFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var sr = new StreamReader(fs))
            {
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    _reader.Read(line, ref timeReference, _currentRecord);
                }
            }

            // The builder still open at end of file was never handed to the handler, since the
            // handler would have replaced it, so it is added here when valid.
            if (_currentRecord.IsValid)
                _records.Add(_currentRecord.Build());

            // Create the meta data
            var metaData = new TrackMetaData();
            metaData.Bounds = new TrackBounds();
            // With no records, Count and the times keep their defaults and the bounds stay empty.
            // Otherwise first and start time both come from record 0, last time from the final
            // record, and every point widens the bounds.
            if (_records.Count > 0)
            {
                metaData.Count = _records.Count;
                metaData.FirstTimeUtc = _records[0].utc;
                metaData.StartTimeUtc = _records[0].utc;
                metaData.LastTimeUtc = _records[_records.Count - 1].utc;

                foreach (var record in _records)
                    metaData.Bounds.AddLatLon(record.lat, record.lon);
            }
            // A name parsed from the file overrides whatever trackee the metadata held.
            if (!string.IsNullOrEmpty(_reader.Name))
                metaData.Trackee = _reader.Name;    // Got name from $PTTAC message

            // Create our TrackData from our metadata and records.
            var trackData = new TrackData(TrackData.GpsSource.File, _nmeaFile, _records, splitMode);
            var trackee = new Trackee(metaData.Trackee);
            // Details and colour are set only when the file supplied them; otherwise the Trackee
            // keeps its own values.
            if (!string.IsNullOrEmpty(_reader.Details))
                trackee.Details = _reader.Details;
            if (!string.IsNullOrEmpty(_reader.Color))
                trackee.LineColor = _reader.Color;
            trackData.Trackee = trackee;
            return trackData;
        }

        public void ReadGpsData(TrackMetaData metaData, List<LogRecord> records)
        {
            metaData.Bounds.Initialize();
            // From here _records is the caller's list, so the handler fills it directly, and a
            // later ConvertToTrackData on this instance clears and refills that same list.
            _records = records;
            _index = 0;

            _records.Clear();
            _currentRecord = new LogRecordBuilder(_index++, true);
            _currentRecord.ValidCode = LogRecord.Valid.Invalid;
            var timeReference = System.DateTime.Now;
            using (var fs = new FileStream(_nmeaFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var sr = new StreamReader(_nmeaFile))
            {
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    _reader.Read(line, ref timeReference, _currentRecord);
                }
            }

            // Same derivation as ConvertToTrackData: record 0 gives first and start time, the last
            // record gives the end time, and every point feeds the bounds.
            if (_records.Count > 0)
            {
                metaData.Count = _records.Count;
                metaData.FirstTimeUtc = _records[0].utc;
                metaData.StartTimeUtc = _records[0].utc;
                metaData.LastTimeUtc = _records[_records.Count - 1].utc;

                foreach (var record in _records)
                    metaData.Bounds.AddLatLon(record.lat, record.lon);
            }
            if (!string.IsNullOrEmpty(_reader.Name))
                metaData.Trackee = _reader.Name;    // Got name from $PTTAC message
        }

        public bool CanConvertFromTrackData()
        {
            return true;
        }

        public void ConvertFromTrackData(TrackData trackData)
        {
            // Opening a StreamWriter on a path replaces any existing file content.
            using (var sw = new StreamWriter(_nmeaFile))
                Serialise(trackData, sw);
        }

        public static void Serialise(TrackData trackData, StreamWriter sw)
        {
            // Write the metadata
            string metaData = NmeaWriter.EncodeMetaData(trackData.Trackee.Name, trackData.Trackee.Details, trackData.Trackee.LineColor);
            sw.WriteLine(metaData);

            // Write the custom stat definitions
            //   (use unused stats - means all new definitions get written even if no track uses them)
            var unusedCustom = StatDictionary.ListCustomStats(true);
            // Definitions go out before any record line; the returned map groups them by tag for
            // the per-record loop below.
            var unusedCustomMap = WriteCustomStats(sw, unusedCustom);

            // Iterate over the records, and write each one
            Track track = trackData.CurrentTrack;
            // With no current track, the file holds only the metadata and definition lines.
            if (track == null)
                return;

            // LastIndex is inclusive, so FirstIndex 3 and LastIndex 5 write three records.
            for (int i = track.FirstIndex; i <= track.LastIndex; ++i)
            {
                LogRecord record = track[i];

                // Write the GPRMC for this record
                string encRecord = NmeaWriter.EncodeGPRMC(record);
                sw.WriteLine(encRecord);

                // Write custom stats for any sentences that have custom stats
                if (record.HasCustomStats)
                {
                    // One EncodeCustomStats call per tag, so a tag with several definitions yields
                    // at most one line per record; empty encodings are skipped.
                    foreach (var statsList in unusedCustomMap.Values)
                    {
                        var custom = NmeaWriter.EncodeCustomStats(statsList, record);
                        if (custom.Length > 0)
                            sw.WriteLine(custom);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a one-record sample whose custom stat lines cover every definition that
        /// ListCustomStats(false) returns.
        /// </summary>
        public void CreateSampleFile()
        {
            using (var sw = new StreamWriter(_nmeaFile))
            {
                // Write the metadata
                string metaData = NmeaWriter.EncodeMetaData("John Smith", "The Intrepid Adventurer", "Purple");
                sw.WriteLine(metaData);

                // Write the custom stat definitions (all)
                var customList = StatDictionary.ListCustomStats(false);
                var customMap = WriteCustomStats(sw, customList);

                // Create some fake data
                var fakeRecord = new LogRecordBuilder(0, true);

                fakeRecord.lat = -37.1234;
                fakeRecord.lon = 144.5678;
                fakeRecord.utc = System.DateTime.Now.ToUniversalTime();
                fakeRecord.ValidCode = LogRecord.Valid.Invalid;

                // Gives each definition a distinct value: the first gets 1234.5678, the second
                // 1345.6789, the third 1456.79, and so on.
                double nextValue = 0;
                foreach (var def in customList)
                {
                    fakeRecord.SetValue(def.Key, 1234.5678 + nextValue);
                    nextValue += 111.1111;
                }

                // Write the record
                {
                    var record = fakeRecord.Build();

                    // Write the GPRMC for this record
                    string encRecord = NmeaWriter.EncodeGPRMC(record);
                    sw.WriteLine(encRecord);

                    // Write custom stats for any sentences that have custom stats
                    if (record.HasCustomStats)
                    {
                        foreach (var statsList in customMap.Values)
                        {
                            var custom = NmeaWriter.EncodeCustomStats(statsList, record);
                            if (custom.Length > 0)
                                sw.WriteLine(custom);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one line per definition, then groups the same definitions by TagName, keeping
        /// their order within each tag; for tags X, Y, X the map holds X with the first and third
        /// and Y with the second. The sequence is enumerated twice.
        /// </summary>
        private static Dictionary<string, List<StatDictionary.StatDef>> WriteCustomStats(StreamWriter sw, IEnumerable<StatDictionary.StatDef> customStats)
        {
            // Write actual definitions
            foreach (var def in customStats)
            {
                string custom = NmeaWriter.EncodeStatDef(def);
                sw.WriteLine(custom);
            }

            // Build up a multimap of tagName -> multiple definitions (for write time efficiency)
            var customTagMap = new Dictionary<string, List<StatDictionary.StatDef>>();
            foreach (var def in customStats)
            {
                if (customTagMap.ContainsKey(def.TagName))
                    customTagMap[def.TagName].Add(def);
                else
                {
                    var multi = new List<StatDictionary.StatDef>();
                    multi.Add(def);
                    customTagMap.Add(def.TagName, multi);
                }
            }
            return customTagMap;
        }
    }
}
