/*
 * Maps a file's extension to a GPS data format and converts between CSV files and track data.
 * ConverterFactory strips the dot from the extension, lowercases it and tests it against each
 * converter's SuffixList in a fixed order. ConvertCsv builds on CsvReader: ReadCsvStream calls
 * back NewComment for comment lines and NewLine for data rows, passing the record list through as
 * userData. Comment lines fill the shared _metaData field and rows become LogRecords through
 * header-driven parsing, so _metaData must be set before ReadCsvStream runs. Serialise writes the
 * reverse layout: "#Key: value" header lines, "#Custom:" stat definitions, a column row, then one
 * row per record.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Picks a converter or source type from the file extension alone; the file contents are never
    /// inspected.
    /// </summary>
    public static class ConverterFactory
    {
        /// <summary>
        /// Returns null when there is no extension or it matches none of the five lists checked
        /// here. KML and TTX are recognised by GetGpsSourceType but get no converter from this
        /// method, and the first list containing the suffix wins.
        /// </summary>
        public static IGpsDataConverter CreateConverter(string file)
        {
            string suffix = Path.GetExtension(file);
            // Path.GetExtension keeps the leading dot, e.g. ".csv", and gives an empty string when
            // the name has none.
            if (!String.IsNullOrEmpty(suffix))
            {
                if (HasSuffix(suffix, ConvertCsv.SuffixList))
                    return new ConvertCsv(file);
                if (HasSuffix(suffix, ConvertGpx.SuffixList))
                    return new ConvertGpx(file);
                if (HasSuffix(suffix, ConvertVcc.SuffixList))
                    return new ConvertVcc(file);
                if (HasSuffix(suffix, ConvertNmea.SuffixList))
                    return new ConvertNmea(file);
                if (HasSuffix(suffix, ConvertSbp.SuffixList))
                    return new ConvertSbp(file);
            }
            return null;
        }

        /// <summary>
        /// Same checks as CreateConverter plus KML and TTX, returning Invalid instead of null when
        /// nothing matches.
        /// </summary>
        public static GpsSourceType GetGpsSourceType(string file)
        {
            string suffix = Path.GetExtension(file).ToLower();
            if (!String.IsNullOrEmpty(suffix))
            {
                if (HasSuffix(suffix, ConvertCsv.SuffixList))
                    return GpsSourceType.CSV;
                if (HasSuffix(suffix, ConvertGpx.SuffixList))
                    return GpsSourceType.GPX;
                if (HasSuffix(suffix, ConvertVcc.SuffixList))
                    return GpsSourceType.VCC;
                if (HasSuffix(suffix, ConvertNmea.SuffixList))
                    return GpsSourceType.NMEA;
                if (HasSuffix(suffix, ConvertSbp.SuffixList))
                    return GpsSourceType.SBP;
                if (HasSuffix(suffix, ConvertKml.SuffixList))
                    return GpsSourceType.KML;
                if (HasSuffix(suffix, ConvertTtx.SuffixList))
                    return GpsSourceType.TTX;
            }
            return GpsSourceType.Invalid;
        }

        /// <summary>
        /// Extensions shorter than three characters including the dot, such as "." or ".c", are
        /// rejected outright. Otherwise the dot is dropped and the rest lowercased, so ".CSV"
        /// becomes "csv" and must equal a list entry exactly.
        /// </summary>
        private static bool HasSuffix(string suffixArg, string[] suffixList)
        {
            if (suffixArg.Length < 3)
                return false;
            suffixArg = suffixArg.Substring(1).ToLower();
            foreach (string name in suffixList)
                if (name == suffixArg)
                    return true;
            return false;
        }
    }

    public class ConvertCsv : CsvReader, IGpsDataConverter
    {
        private string _csvFile;
        /// <summary>
        /// Shared between the public read methods and the NewComment callback; each read replaces
        /// or resets it before parsing so comments land in the right object.
        /// </summary>
        private TrackMetaData _metaData;

        // one-time static initialization
        private static readonly string[] _suffixes = new string[] { "csv" };
        /// <summary>
        /// Separates the nine fields of a "#Custom:" line; EncodeStatDef joins with it and
        /// ParseCommentForMetaData splits on it, so both sides must agree.
        /// </summary>
        private static readonly string _customSep = "::";

        public static string[] SuffixList { get { return _suffixes; } }

        public GpsSourceType SourceType { get { return GpsSourceType.CSV; } }

        /// <summary>
        /// Only stores the path; every read or write method opens the file anew.
        /// </summary>
        public ConvertCsv(string csvFile) : base(true)
        {
            _csvFile = csvFile;
        }

        /// <summary>
        /// Passing null as userData makes NewLine build no records and return false, so only
        /// metadata taken from comment lines ends up in the returned object.
        /// </summary>
        public TrackMetaData GetTrackMetaData()
        {
            _metaData = new TrackMetaData();
            // Bounds are reset before parsing, so any #MinLat, #MaxLat, #MinLon or #MaxLon comment
            // missing from the file leaves the reset value in place.
            _metaData.Bounds.Initialize();

            using (FileStream fs = new FileStream(_csvFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (StreamReader strIn = new StreamReader(fs))
                {
                    ReadCsvStream(strIn, null);
                }
            }

            return _metaData;
        }

        /// <summary>
        /// Opens the file shared for reading and delegates to the stream overload, tagging the
        /// result as coming from a file.
        /// </summary>
        public TrackData ConvertToTrackData(TrackSplitMode splitMode)
        {
            using (FileStream fs = new FileStream(_csvFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (StreamReader strIn = new StreamReader(fs))
                {
                    return ConvertToTrackData(strIn, TrackData.GpsSource.File, _csvFile, splitMode);
                }
            }
        }

        public void ReadGpsData(TrackMetaData metaData, List<LogRecord> records)
        {
            using (FileStream fs = new FileStream(_csvFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (StreamReader strIn = new StreamReader(fs))
                {
                    ReadGpsData(strIn, metaData, records);
                }
            }
        }

        /// <summary>
        /// Fills a fresh metadata object and record list, then wraps the records in TrackData. Only
        /// the Trackee string is carried over from the metadata; everything else read from the
        /// comments is dropped.
        /// </summary>
        public TrackData ConvertToTrackData(StreamReader strIn, TrackData.GpsSource gpsSource, string sourceFile, TrackSplitMode splitMode)
        {
            TrackMetaData metaData = new TrackMetaData();
            List<LogRecord> logData = new List<LogRecord>();

            ReadGpsData(strIn, metaData, logData);

            TrackData trackData = new TrackData(gpsSource, sourceFile, logData, splitMode);
            Trackee trackee = new Trackee(metaData.Trackee);
            trackData.Trackee = trackee;
            return trackData;
        }

        public void ReadGpsData(StreamReader strIn, TrackMetaData metaData, List<LogRecord> records)
        {
            // Must precede ReadCsvStream because NewComment writes through _metaData; the caller's
            // object is filled in place and its bounds reset first.
            _metaData = metaData;
            _metaData.Bounds.Initialize();

            ReadCsvStream(strIn, records);
        }

        protected override bool NewComment(string line, object userData)
        {
            // Every line CsvReader reports as a comment is checked for a known "#Key:" prefix;
            // unknown keys change nothing.
            ParseCommentForMetaData(line);						// input is more optional
            return true;										// keep parsing for unforseen meta data
        }

        protected override bool NewLine(int index, List<string> data, object userData)
        {
            // Null userData is the GetTrackMetaData case: no record is built and false is handed
            // back to CsvReader.
            if (userData == null)
                return false;

            List<LogRecord> records = userData as List<LogRecord>;
            CreateLogRecord(records, data, index);
            return true;
        }

        public bool CanConvertFromTrackData()
        {
            return true;
        }

        public void ConvertFromTrackData(TrackData trackData)
        {
            // StreamWriter on a path creates the file or truncates an existing one before
            // Serialise writes.
            using (StreamWriter sw = new StreamWriter(_csvFile))
            {
                ConvertCsv.Serialise(trackData, sw);
            }
        }

        /// <summary>
        /// Writes only CurrentTrack. The metadata lines use the key names and time pattern that
        /// ParseCommentForMetaData expects, so these header fields can be read back by this class.
        /// </summary>
        public static void Serialise(TrackData trackData, StreamWriter sw)
        {
            Track trackMain = trackData.CurrentTrack;

            if (trackData.Trackee != null)
                sw.WriteLine("#Trackee: " + trackData.Trackee.ToString());

            // Times use the pattern "yyyy-MM-ddTHH:mm:ssZ", the same one TryParseExact matches
            // when reading.
            sw.WriteLine("#FirstTime: " + trackMain[trackMain.FirstIndex].utc.ToString("yyyy-MM-ddTHH:mm:ssZ", TtMath.DateTimeFormat));
            sw.WriteLine("#LastTime: " + trackMain[trackMain.LastIndex].utc.ToString("yyyy-MM-ddTHH:mm:ssZ", TtMath.DateTimeFormat));
            sw.WriteLine("#StartTime: " + trackMain.StartTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssZ", TtMath.DateTimeFormat));
            sw.WriteLine("#Count: " + trackMain.Count);

            TrackBounds bounds = trackMain.GetTrackBounds();
            sw.WriteLine("#MinLat: " + bounds.MinLat.ToString("F8", TtMath.NumberFormat));
            sw.WriteLine("#MaxLat: " + bounds.MaxLat.ToString("F8", TtMath.NumberFormat));
            sw.WriteLine("#MinLon: " + bounds.MinLon.ToString("F8", TtMath.NumberFormat));
            sw.WriteLine("#MaxLon: " + bounds.MaxLon.ToString("F8", TtMath.NumberFormat));

            // Each definition becomes a "#Custom:" line, and the same list later supplies the
            // extra column names.
            IEnumerable<StatDictionary.StatDef> customList = StatDictionary.ListCustomStats(true);
            foreach (StatDictionary.StatDef def in customList)
                sw.WriteLine(EncodeStatDef(def));

            // Column choice rests on the first record alone: when it holds -1 for latitude or
            // longitude, that column is left out for every row.
            LogRecord record = trackMain[trackMain.FirstIndex];
            List<string> fields = new List<string>();
            fields.Add("INDEX");
            fields.Add("DATE");
            fields.Add("TIME");
            fields.Add("MILLISECOND");
            if (record.lat != -1) fields.Add("LATITUDE");
            if (record.lon != -1) fields.Add("LONGITUDE");
            fields.Add("RCR");
            // A custom key already in the list, such as one named "RCR", is not added a second
            // time.
            foreach (StatDictionary.StatDef def in customList)
                if (!fields.Contains(def.Key))
                    fields.Add(def.Key);
            // Every header and value is followed by a comma, so each row ends with a trailing
            // comma, e.g. "INDEX,DATE,TIME,MILLISECOND,LATITUDE,LONGITUDE,RCR,".
            foreach (string key in fields)
                sw.Write(key + ",");
            sw.Write(sw.NewLine);

            // Walks Count records starting at FirstIndex; record[key] fetches each value by the
            // same header name used for the column.
            for (int index = trackMain.FirstIndex; index < (trackMain.FirstIndex + trackMain.Count); ++index)
            {
                record = trackMain[index];
                foreach (string key in fields)
                    sw.Write(record[key] + ",");
                sw.Write(sw.NewLine);
            }
            sw.Flush();
        }

        /// <summary>
        /// Writes a one-row template: a #Trackee line, the custom definitions, a header row and a
        /// sample data row with one value per custom stat.
        /// </summary>
        public void CreateSampleFile()
        {
            using (StreamWriter sw = new StreamWriter(_csvFile))
            {
                sw.WriteLine("#Trackee: John Smith-Intrepid Adventurer-Purple");
                IEnumerable<StatDictionary.StatDef> customList = StatDictionary.ListCustomStats(false);
                foreach (StatDictionary.StatDef def in customList)
                    sw.WriteLine(EncodeStatDef(def));

                string line1 = "INDEX, DATE, TIME, MILLISECOND, LATITUDE, LONGITUDE";
                foreach (StatDictionary.StatDef def in customList)
                    line1 += ", " + def.Key;
                sw.WriteLine(line1);

                string line2 = "0,2010-03-12,03:28:00,020,-37.839322,144.969623";
                // Custom sample values step by 111.1111 from 1234.5678, giving "1234.56780000",
                // then "1345.67890000", and so on with eight decimals.
                double value = 1234.5678;
                foreach (StatDictionary.StatDef def in customList)
                {
                    line2 += ", " + value.ToString("F8", TtMath.NumberFormat);
                    value += 111.1111;
                }
                sw.WriteLine(line2);
            }
        }

        private void CreateLogRecord(List<LogRecord> records, List<string> data, int index)
        {
            LogRecordBuilder builder = new LogRecordBuilder(index, index == 0);	// doesn't need array for csv

            // Latitude and longitude stay as text until the whole row is read, because the N/S and
            // E/W columns may come before or after them; the sign is applied once at the end.
            bool isSouth = false;
            bool isWest = false;
            string szLat = null;
            string szLng = null;

            // assume one line in one record
            try
            {
                for (int index2 = 0; index2 < data.Count; ++index2)
                {
                    // Headers are matched case-insensitively by position, so "Lat", "lat" and
                    // "LAT" all work as long as the header and data indices line up.
                    switch (base.Headers[index2].ToUpperInvariant())
                    {
                        case "N/S":
                            // Only an exact "S" flips the sign; "s" or " S" leave latitude
                            // positive, and likewise only "W" for longitude.
                            if (data[index2] == "S")
                                isSouth = true;
                            continue;

                        case "LAT":
                        case "LATITUDE":
                            szLat = data[index2];
                            continue;

                        case "E/W":
                            if (data[index2] == "W")
                                isWest = true;
                            continue;

                        case "LNG":
                        case "LONG":
                        case "LONGITUDE":
                            szLng = data[index2];
                            continue;

                        case "UTC DATE":
                        case "DATE":
                            builder.SetDate(data[index2]);
                            continue;

                        case "UTC TIME":
                        case "TIME":
                            builder.SetTime(data[index2]);
                            continue;

                        case "TIMESTAMP":
                        case "DATETIME":
                            builder.SetDateTime(data[index2]);
                            continue;

                        case "RCR":
                            try
                            {
                                // Text naming no RCR member makes Enum.Parse throw
                                // ArgumentException, and the record falls back to Absolute instead
                                // of being dropped.
                                builder.RcrCode = (LogRecord.RCR)Enum.Parse(typeof(LogRecord.RCR), data[index2]);
                            }
                            catch (ArgumentException)
                            {
                                builder.RcrCode = LogRecord.RCR.Absolute;
                            }
                            continue;

                        case "VALID":
                            try
                            {
                                // Unknown validity text falls back to Ok the same way.
                                builder.ValidCode = (LogRecord.Valid)Enum.Parse(typeof(LogRecord.Valid), data[index2]);
                            }
                            catch (ArgumentException)
                            {
                                builder.ValidCode = LogRecord.Valid.Ok;
                            }
                            continue;

                        case "DISTANCE":
                            // Anything after the first space is cut, so "12.5 km" gives 12.5. A
                            // value without a space is parsed whole, and a Double.Parse failure
                            // reaches the outer catch and drops the row.
                            int iPos = data[index2].IndexOf(' ');
                            string values = data[index2];
                            if (iPos != -1)
                                values = data[index2].Substring(0, iPos);
                            builder.distance = Double.Parse(values, TtMath.NumberFormat);
                            continue;

                        case "SPEED":
                            // Unlike DISTANCE, a value with no space is skipped entirely: "42.0
                            // km/h" sets speed to 42.0, while a bare "42.0" leaves it unset.
                            iPos = data[index2].IndexOf(' ');
                            if (iPos == -1)
                                continue;
                            string szSpeed = data[index2].Substring(0, iPos);
                            builder.speed = TtMath.ParseDouble(szSpeed);
                            continue;

                        case "MILLISECOND":
                            int msec;
                            // An unparseable millisecond field is ignored, keeping whatever the
                            // builder already holds.
                            if (!Int32.TryParse(data[index2], System.Globalization.NumberStyles.Integer, TtMath.NumberFormat, out msec))
                                continue;
                            builder.Millisecond = msec;
                            continue;
                    }

                    // Headers that no case above matched are read as numbers when StatDictionary
                    // knows them, such as stats defined by a "#Custom:" comment, again cut at the
                    // first space.
                    if (StatDictionary.Defined(base.Headers[index2]))
                    {
                        double value = 0;
                        string values = data[index2];
                        int iPos = values.IndexOf(' ');
                        if (iPos != -1)
                            values = values.Substring(0, iPos);
                        value = TtMath.ParseDouble(values);
                        builder.SetValue(base.Headers[index2], value);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception drops only this row; the caller keeps going with the next line.
                Trace.WriteLine("Bad record caused exception: " + ex.Message);
                return;
            }

            // Rows lacking either coordinate are discarded. For example, "37.839322" with N/S "S"
            // becomes "-37.839322" before parsing.
            if (szLat != null && szLng != null)
            {
                if (isSouth)
                    szLat = "-" + szLat;

                if (isWest)
                    szLng = "-" + szLng;

                builder.lat = TtMath.ParseDouble(szLat);
                builder.lon = TtMath.ParseDouble(szLng);

                // Out-of-range coordinates drop the row: longitude 144.97 passes, while 200 fails
                // the 180 limit.
                if (Math.Abs(builder.lat) <= 90 && Math.Abs(builder.lon) <= 180)
                    records.Add(builder.Build());
            }
        }

        private void ParseCommentForMetaData(string line)
        {
            // Splits at the first space, so "#Count: 120" gives key "#Count:" and value "120";
            // lines without a space are ignored. Keys match case-sensitively, including the '#'
            // and ':'.
            int index = line.IndexOf(' ');
            if (index == -1)
                return;

            string key = line.Substring(0, index);
            line = line.Substring(index + 1).Trim();
            // Any exception in a branch is swallowed by the empty catch below, so a bad value only
            // loses that one field.
            try
            {
                switch (key)
                {
                    case "#Event:":
                        _metaData.Event = line;
                        break;
                    case "#Trackee:":
                        _metaData.Trackee = line;
                        break;
                    case "#FirstTime:":
                        // On failure TryParseExact still assigns its out argument, leaving
                        // DateTime.MinValue in the field.
                        DateTime.TryParseExact(line, "yyyy-MM-ddTHH:mm:ssZ", TtMath.DateTimeFormat, System.Globalization.DateTimeStyles.AdjustToUniversal, out _metaData.FirstTimeUtc);
                        break;
                    case "#LastTime:":
                        DateTime.TryParseExact(line, "yyyy-MM-ddTHH:mm:ssZ", TtMath.DateTimeFormat, System.Globalization.DateTimeStyles.AdjustToUniversal, out _metaData.LastTimeUtc);
                        break;
                    case "#StartTime:":
                        DateTime.TryParseExact(line, "yyyy-MM-ddTHH:mm:ssZ", TtMath.DateTimeFormat, System.Globalization.DateTimeStyles.AdjustToUniversal, out _metaData.StartTimeUtc);
                        break;
                    case "#Count:":
                        // A failed parse sets Count to 0, since TryParse always writes its out
                        // argument.
                        Int32.TryParse(line, out _metaData.Count);
                        break;
                    case "#MinLat:":
                        _metaData.Bounds.MinLat = TtMath.ParseDouble(line);
                        break;
                    case "#MaxLat:":
                        _metaData.Bounds.MaxLat = TtMath.ParseDouble(line);
                        break;
                    case "#MinLon:":
                        _metaData.Bounds.MinLon = TtMath.ParseDouble(line);
                        break;
                    case "#MaxLon:":
                        _metaData.Bounds.MaxLon = TtMath.ParseDouble(line);
                        break;
                    case "#Custom:":
                        // #Custom: key::name::shortname::rowselector::dindex::tindex::units::format::value
                        string[] items = line.Split(new string[] { _customSep }, StringSplitOptions.None);
                        // At least nine fields and a non-empty key are required, and extra fields
                        // are ignored. Index fields that fail to parse become 0, not -1, because
                        // TryParse overwrites the preset value.
                        if (items.Length > 8 && !String.IsNullOrEmpty(items[0]))
                        {
                            int dIndex = -1;
                            Int32.TryParse(items[3], out dIndex);
                            int tIndex = -1;
                            Int32.TryParse(items[4], out tIndex);
                            int iIndex = -1;
                            Int32.TryParse(items[5], out iIndex);
                            double value = TtMath.ParseDouble(items[8]);
                            StatDictionary.DefineCustomStat(items[0], items[1], items[2], dIndex, tIndex, iIndex, items[6], items[7], value);
                        }
                        break;
                }
            }
            catch (Exception) { }
        }

        private static string EncodeStatDef(StatDictionary.StatDef def)
        {
            // Joins nine fields with _customSep and writes the default value with eight decimals,
            // e.g. 0 becomes "0.00000000"; ParseCommentForMetaData reads them back by position.
            return "#Custom: " + def.Key + _customSep + def.Name + _customSep + def.TagName + _customSep + def.TagIndex + _customSep + def.DateIndex + _customSep + def.TimeIndex + _customSep + def.Units + _customSep + def.Format + _customSep + def.DefaultValue.ToString("F8", TtMath.NumberFormat);
        }
    }
}
