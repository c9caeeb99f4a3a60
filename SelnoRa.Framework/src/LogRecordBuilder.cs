/*
 * Collects one record's fields from setters and parse helpers, noting which named fields were
 * assigned, then Build makes a LogRecord from them and remembers it. The date and time helpers
 * both go through the utc setter, so the date and the time can arrive in either order and each
 * marks utc as set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SelnoRa.Framework
{
    // Gathers the fields of one fix while a file is read; Count is the index plus each field set.
    // A value set after Build also reaches the record built last (NMEA stat lines follow their fix).
    public class LogRecordBuilder
    {
        /// <summary>
        /// Names of the fields assigned at least once; because it is a set, assigning a field twice
        /// still counts once toward Count.
        /// </summary>
        private readonly HashSet<string> _set = new HashSet<string>();
        private Dictionary<string, double> _values;
        private LogRecord _built;
        private int _index;
        private DateTime _utc;
        private double _lat, _lon, _distance, _speed, _bearing;
        private int _poi, _millisecond;
        private LogRecord.RCR _rcr = LogRecord.RCR.Absolute;
        private LogRecord.Valid _valid = LogRecord.Valid.Ok;

        public LogRecordBuilder(int index, bool isStart)
        {
            _index = index;
            IsStart = isStart;
        }

        /// <summary>
        /// The index is not tracked in _set, since it is always the 1 in Count.
        /// </summary>
        public int index { get { return _index; } set { _index = value; } }
        public DateTime utc { get { return _utc; } set { _utc = value; _set.Add("utc"); } }
        public double lat { get { return _lat; } set { _lat = value; _set.Add("lat"); } }
        public double lon { get { return _lon; } set { _lon = value; _set.Add("lon"); } }
        public double distance { get { return _distance; } set { _distance = value; _set.Add("distance"); } }
        public double speed { get { return _speed; } set { _speed = value; _set.Add("speed"); } }
        public double Bearing { get { return _bearing; } set { _bearing = value; _set.Add("Bearing"); } }
        public bool IsStart { get; set; }
        public int Poi { get { return _poi; } set { _poi = value; _set.Add("Poi"); } }
        public int Millisecond { get { return _millisecond; } set { _millisecond = value; _set.Add("Millisecond"); } }
        public LogRecord.RCR RcrCode { get { return _rcr; } set { _rcr = value; _set.Add("RcrCode"); } }
        public LogRecord.Valid ValidCode { get { return _valid; } set { _valid = value; _set.Add("ValidCode"); } }
        /// <summary>
        /// Only Invalid and NO_GPS_NO_FIX make a builder invalid; the default Ok, like any other
        /// code, counts as valid.
        /// </summary>
        public bool IsValid { get { return _valid != LogRecord.Valid.Invalid && _valid != LogRecord.Valid.NO_GPS_NO_FIX; } }
        /// <summary>
        /// For example, lat, lon and utc set with two custom values gives 1 + 3 + 2 = 6.
        /// </summary>
        public int Count { get { return 1 + _set.Count + (_values != null ? _values.Count : 0); } }

        // Date "yyyy-MM-dd" (or any invariant date); keeps the time of day already set.
        public void SetDate(string text)
        {
            DateTime date = DateTime.Parse(text.Trim(), TtMath.DateTimeFormat, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            // Rebuilt from midnight of the parsed day, so any time in the parsed text is dropped
            // and the stored time of day is added back.
            utc = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0, DateTimeKind.Utc).Add(_utc.TimeOfDay);
        }

        // Time "HH:mm:ss[.fff]"; keeps the date already set.
        public void SetTime(string text)
        {
            TimeSpan time = TimeSpan.Parse(text.Trim(), TtMath.DateTimeFormat);
            utc = new DateTime(_utc.Year, _utc.Month, _utc.Day, 0, 0, 0, DateTimeKind.Utc).Add(time);
        }

        // ISO-8601 with "Z" or an offset, with or without milliseconds.
        public void SetDateTime(string text)
        {
            utc = DateTime.Parse(text.Trim(), TtMath.DateTimeFormat, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        public void SetValue(string key, double value)
        {
            if (_values == null)
                _values = new Dictionary<string, double>();
            _values[key] = value;
            if (_built != null)
                _built.SetValue(key, value);
        }

        public LogRecord Build()
        {
            // The dictionary is copied, so the record does not share the builder's dictionary;
            // later values reach it only through SetValue's forwarding to _built.
            _built = new LogRecord(this, _values == null ? null : new Dictionary<string, double>(_values), Count);
            return _built;
        }
    }
}
