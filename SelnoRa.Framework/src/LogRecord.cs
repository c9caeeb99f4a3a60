/*
 * Holds one fix built from a LogRecordBuilder: the constructor copies the builder's fields,
 * ToBuilder turns a record back into a builder, and the indexer and MakeStringData give the fields
 * as text. Custom stats live in a dictionary that stays null until one is set, and a missing stat
 * falls back to its StatDictionary default. Totals per kind and the leg bearing are set
 * afterwards; the leg bearing feeds Deviation and VmgKmh.
 */
using System;
using System.Collections.Generic;

namespace SelnoRa.Framework
{
    // One GPS fix. Position and time are fixed once built (change them through ToBuilder); the
    // analysis fields are set by the track analyser.
    public class LogRecord
    {
        /// <summary>
        /// The aliases share the three underlying values 0 to 2, which index _totals; e.g. Race and
        /// Course both use slot 2.
        /// </summary>
        public enum Total { Tack, Leg, Cumulative, TackTotal = Tack, LegTotal = Leg, Race = Cumulative, Course = Cumulative, Speed = Tack }

        // The device codes are the MTK VALID field; Ok and Valid are given by files that hold no such code.
        public enum Valid { Invalid = 0, NO_GPS_NO_FIX = 1, SPS = 2, DGPS = 4, PPS = 8, RTK = 16, PPSS = 32, Ok = 1024, Valid = 2048 }

        // The MTK RCR (reason of recording) field; other device values are kept as numbers.
        public enum RCR { Absolute = 1 }

        /// <summary>
        /// Null while the record has no custom stats; every reader of it checks for that.
        /// </summary>
        private Dictionary<string, double> _values;
        private readonly LogTotals[] _totals = new LogTotals[3];
        private readonly Valid _validCode;
        private readonly int _count;
        private int _legBearing;
        private bool _hasLegBearing;

        internal LogRecord(LogRecordBuilder b, Dictionary<string, double> values, int count)
        {
            index = b.index;
            // The builder's Millisecond is added only when its time has none, e.g. 12:00:01.000
            // with 250 gives 12:00:01.250; a time that already has milliseconds keeps them.
            utc = (b.Millisecond != 0 && b.utc.Millisecond == 0) ? b.utc.AddMilliseconds(b.Millisecond) : b.utc;
            lat = b.lat;
            lon = b.lon;
            distance = b.distance;
            speed = b.speed;
            Bearing = b.Bearing;
            IsStart = b.IsStart;
            Poi = b.Poi;
            RcrCode = b.RcrCode;
            _validCode = b.ValidCode;
            _values = values;
            _count = count;
        }

        public int index { get; private set; }
        public DateTime utc { get; private set; }
        public double lat { get; private set; }
        public double lon { get; private set; }
        public double distance { get; set; }
        public double speed { get; set; }
        public double Bearing { get; set; }
        public int Veer { get; set; }
        public double DistanceToMark { get; set; }
        public double DistanceToFinish { get; set; }
        public bool IsStart { get; set; }
        public int Poi { get; set; }
        public RCR RcrCode { get; private set; }
        public int Millisecond { get { return utc.Millisecond; } }
        public int Count { get { return _count; } }
        /// <summary>
        /// Codes are compared by equality, so any other value, including Ok, Valid and combined
        /// device bits, counts as valid.
        /// </summary>
        public bool IsValid { get { return _validCode != Valid.Invalid && _validCode != Valid.NO_GPS_NO_FIX; } }
        public bool HasCustomStats { get { return _values != null && _values.Count > 0; } }

        public int LegBearing
        {
            get { return _legBearing; }
            // Setting marks the bearing present; ClearLegBearing leaves the value but makes
            // Deviation and VmgKmh return 0.
            set { _legBearing = value; _hasLegBearing = true; }
        }

        public void ClearLegBearing()
        {
            _hasLegBearing = false;
        }

        // Heading off the leg bearing, degrees; 0 outside legs.
        public double Deviation { get { return _hasLegBearing ? TtMath.Veer(_legBearing, Bearing) : 0.0; } }

        public double VmgKmh { get { return _hasLegBearing ? TtMath.Vmg(speed, Deviation) : 0.0; } }

        internal void SetValue(string key, double value)
        {
            if (_values == null)
                _values = new Dictionary<string, double>();
            // Creates the dictionary on first use; setting a key twice keeps the last value.
            _values[key] = value;
        }

        internal Dictionary<string, double> Values { get { return _values; } }

        internal bool HasValue(string key)
        {
            return _values != null && _values.ContainsKey(key);
        }

        /// <summary>
        /// A stored value wins; otherwise the stat's default, or 0 for a key StatDictionary does
        /// not know.
        /// </summary>
        public double value(string key)
        {
            double v;
            if (_values != null && _values.TryGetValue(key, out v))
                return v;
            StatDictionary.StatDef def = StatDictionary.Find(key);
            return def != null ? def.DefaultValue : 0.0;
        }

        public string this[string key]
        {
            get
            {
                // Fixed keys are checked first, so a custom stat with the same name is never
                // reached here; e.g. a speed of 12.3 gives "12.30 km/h".
                switch (key)
                {
                    case "INDEX": return index.ToString(TtMath.NumberFormat);
                    case "DATE": return utc.ToString("yyyy-MM-dd", TtMath.DateTimeFormat);
                    case "TIME": return utc.ToString("HH:mm:ss", TtMath.DateTimeFormat);
                    case "MILLISECOND": return Millisecond.ToString(TtMath.NumberFormat);
                    case "LATITUDE": return lat.ToString("F8", TtMath.NumberFormat);
                    case "LONGITUDE": return lon.ToString("F8", TtMath.NumberFormat);
                    case "RCR": return RcrCode.ToString();
                    case "SPEED": return speed.ToString("F2", TtMath.NumberFormat) + " km/h";
                    case "DISTANCE": return distance.ToString("F2", TtMath.NumberFormat) + " m";
                }
                double v;
                if (_values != null && _values.TryGetValue(key, out v))
                {
                    StatDictionary.StatDef def = StatDictionary.Find(key);
                    return v.ToString(def != null ? def.Format : "F8", TtMath.NumberFormat);
                }
                // ELEVATION with no stored value gives empty text rather than a printed default.
                return key == "ELEVATION" ? "" : value(key).ToString("F8", TtMath.NumberFormat);
            }
        }

        public LogTotals GetTotals(Total kind)
        {
            // Null until SetTotals has stored that kind.
            return _totals[(int)kind];
        }

        public void SetTotals(Total kind, LogTotals totals)
        {
            _totals[(int)kind] = totals;
        }

        public LogRecordBuilder ToBuilder()
        {
            // Copies time, position, motion, POI, RCR, the valid code and the custom stats; Veer,
            // the distances to mark and finish, the leg bearing and the totals are not carried
            // over.
            LogRecordBuilder b = new LogRecordBuilder(index, IsStart);
            b.utc = utc;
            b.lat = lat;
            b.lon = lon;
            b.distance = distance;
            b.speed = speed;
            b.Bearing = Bearing;
            b.Poi = Poi;
            b.RcrCode = RcrCode;
            b.ValidCode = _validCode;
            if (_values != null)
                foreach (KeyValuePair<string, double> pair in _values)
                    b.SetValue(pair.Key, pair.Value);
            return b;
        }

        public Dictionary<string, string> MakeStringData()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            foreach (string key in new[] { "INDEX", "DATE", "TIME", "MILLISECOND", "LATITUDE", "LONGITUDE", "RCR", "SPEED", "DISTANCE" })
                data[key] = this[key];
            data["BEARING"] = Bearing.ToString("F0", TtMath.NumberFormat);
            data["VALID"] = _validCode.ToString();
            if (_values != null)
                foreach (string key in _values.Keys)
                    data[key] = this[key];
            return data;
        }
    }
}
