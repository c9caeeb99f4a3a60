/*
 * Holds the rally start schedule, made of one BoatData row per boat plus a start-interval mode,
 * and uses it to give tracks their start offsets and boat details. Rows are edited through the
 * indexer, Count, Insert and RemoveAt, each of which sets the changed flag. Serialise writes the
 * schedule as XML, and Restore reads it back through the ReadXml callbacks, which rebuild rows in
 * document order. MatchGps finds the row for a track name, first by GPS name and then by boat
 * name. UpdateTrackee copies that row onto the trackee or records an error in Errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelnoRa.Framework;

using Settings = SelnoRa.Framework.Settings;



namespace SelnoRa.Model {
    public class RallySchedule : SelnoRa.Framework.XmlDelegate {

        /// <summary>
        /// One schedule row. The name setters trim their input and store null as an empty string,
        /// so MatchGps can call ToLower on the names without null checks.
        /// </summary>
        public class BoatData {
            private string _gpsName = string.Empty;
            private string _boatName = string.Empty;
            private string _skipperName = string.Empty;
            private List<RallyJudgedResult> _judgedResults = new List<RallyJudgedResult>();
            private string _customVal1 = string.Empty;
            private string _customVal2 = string.Empty;

            /// <summary>
            /// Seconds after the event start; MatchGps overwrites it with a computed offset unless
            /// the interval is custom.
            /// </summary>
            public int StartOffset { get; set; }
            public double LengthMeter;
            public double SpeedKnots;
            
            public string GpsName {
                get { return _gpsName; }
                set { _gpsName = String.IsNullOrEmpty(value) ? String.Empty : value.Trim(); }
            }

            public string BoatName {
                get { return _boatName; }
                set { _boatName = String.IsNullOrEmpty(value) ? String.Empty : value.Trim(); }
            }

            public string SkipperName {
                get { return _skipperName; }
                set { _skipperName = String.IsNullOrEmpty(value) ? String.Empty : value.Trim(); }
            }

            public double JudgedPenalty {
                // Sum of the Score of every judged result, or 0 when there are none.
                get {
                    double penalty = 0;
                    foreach(RallyJudgedResult judgedResult in _judgedResults)
                        penalty += judgedResult.Score;
                    return penalty;
                }
            }

            public string CustomVal1 {
                get { return _customVal1; }
                // The value is trimmed directly, so it must not be null, unlike the name
                // properties, which turn null into an empty string.
                set { _customVal1 = value.Trim(); }
            }

            public string CustomVal2 {
                get { return _customVal2; }
                set { _customVal2 = value.Trim(); }
            }

            /// <summary>
            /// Returns the live list, not a copy; ReadXmlStartElement and callers add results to it
            /// directly.
            /// </summary>
            public List<RallyJudgedResult> JudgedResults {
                get {
                    return _judgedResults;
                }

            }
        }

        /// <summary>
        /// Messages gathered by UpdateTrackee; this starts as an empty array and grows through
        /// AppendError.
        /// </summary>
        public string[] Errors { get; private set; }

        private EventData _eventData;
        /// <summary>
        /// Interval mode in seconds: -1 means custom, where each row keeps its own offset; 0 means
        /// free; any other value is the gap between consecutive starts.
        /// </summary>
        private int _startInterval;
        private bool _changed;
        private bool _gpsNameIsBoatName;

        /// <summary>
        /// Null when the column is disabled in the settings; IsCustomCol1 and IsCustomCol2 treat
        /// null and empty alike as no column.
        /// </summary>
        private string _customCol1 = Settings.Rally.ScheduleCustomCol1Enabled ? Settings.Rally.ScheduleCustomCol1 : null;
        private string _customCol2 = Settings.Rally.ScheduleCustomCol2Enabled ? Settings.Rally.ScheduleCustomCol2 : null;

        private List<BoatData> _boats = new List<BoatData>();

        /// <summary>
        /// The order matters, because StartIntervalIndex returns positions in this array.
        /// </summary>
        public static String[] GetStartIntervalChoices() {
            return new String[] { "Custom", "Free", "1 min", "2 min", "5 min" };
        }

        public RallySchedule(EventData eventData) {
            _eventData = eventData;
            Errors = new string[0];
        }

        public IEnumerable<BoatData> Boats {
            get { return _boats; }
        }

        /// <summary>
        /// Copies the settings but shares the same boat list instance, so row edits made through
        /// either schedule show in both. The copy starts as unchanged.
        /// </summary>
        public RallySchedule(RallySchedule source) {
            _eventData = source._eventData;
            _startInterval = source._startInterval;
            _changed = false;
            _gpsNameIsBoatName = source._gpsNameIsBoatName;
            _customCol1 = source._customCol1;
            _customCol2 = source._customCol2;
            _boats = source._boats;
            Errors = source.Errors;
        }

        /// <summary>
        /// Clears rows first so loaded rows are not appended to old ones; the reader then calls the
        /// ReadXml methods for the Schedule element. _changed is reset afterwards so a freshly
        /// loaded schedule reports unchanged.
        /// </summary>
        public void Restore(StreamingXmlReader xr) {
            _boats.Clear();
            xr.RegisterAndUseDelegate(this, "Schedule");
            _changed = false;
        }

        /// <summary>
        /// Element names written here must match those handled in ReadXmlStartElement and
        /// ReadXmlEndElement, or the values are lost on Restore.
        /// </summary>
        public void Serialise(StreamingXmlWriter xw) {
            xw.WriteStartElement("Schedule");
            xw.WriteElementString("Interval", _startInterval.ToString());
            xw.WriteElementString("GpsNameIsBoatName", _gpsNameIsBoatName ? "1" : "0");
            if(!String.IsNullOrEmpty(_customCol1))
                xw.WriteElementString("CustomCol1", _customCol1);
            if(!String.IsNullOrEmpty(_customCol2))
                xw.WriteElementString("CustomCol2", _customCol2);
            xw.WriteStartElement("BoatData");

            foreach(BoatData data in _boats) {
                xw.WriteStartElement("Boat");
                xw.WriteElementString("Offset", data.StartOffset.ToString());
                // A row with neither a boat name nor a GPS name writes only its Offset, so it
                // reads back as an empty row.
                if (!String.IsNullOrEmpty(data.BoatName) || !String.IsNullOrEmpty(data.GpsName)) {
                    xw.WriteElementString("GpsName", data.GpsName);
                    xw.WriteElementString("BoatName", data.BoatName);
                    xw.WriteElementString("Skipper", data.SkipperName);
                    // Written with three decimals using TtMath.NumberFormat and parsed back by
                    // TtMath.ParseDouble in ReadXmlEndElement.
                    xw.WriteElementString("Len", data.LengthMeter.ToString("F3", TtMath.NumberFormat));
                    xw.WriteElementString("Speed", data.SpeedKnots.ToString("F3", TtMath.NumberFormat));
                    if(!String.IsNullOrEmpty(data.CustomVal1))
                        xw.WriteElementString("CustomVal1", data.CustomVal1);
                    if(!String.IsNullOrEmpty(data.CustomVal2))
                        xw.WriteElementString("CustomVal2", data.CustomVal2);
                    foreach(RallyJudgedResult judgedResult in data.JudgedResults)
                        judgedResult.Serialize(xw);
                }
                xw.WriteEndElement();
            }
            // Closes BoatData, then Schedule.
            xw.WriteEndElement();
            xw.WriteEndElement();
        }

        public bool GpsNameIsBoatName {
            get {
                return _gpsNameIsBoatName;
            }
            set {
                if(value != _gpsNameIsBoatName) {
                    _gpsNameIsBoatName = value;
                    _changed = true;
                }
            }
        }

        public bool IsChanged { get { return _changed; } }

        /// <summary>
        /// Setting a positive interval writes that same value into every row's StartOffset; custom
        /// (-1) and free (0) leave the offsets as they are. MatchGps later replaces the offsets
        /// with per-row multiples for non-custom intervals.
        /// </summary>
        public int StartIntervalSeconds {
            get {
                return _startInterval;
            }
            set {
                _changed = true;
                _startInterval = value;
                if(_startInterval > 0) {
                    for(int i=0; i<_boats.Count; i++) {
                        BoatData data = _boats[i];
                        data.StartOffset = value;
                        _boats[i] = data;
                    }
                }
            }
        }

        /// <summary>
        /// Only custom schedules are adjusted. Each row's offset is reduced by the start-time
        /// change taken modulo one day (86400 s). For example, a change of +25 h (90000 s)
        /// subtracts 3600 s, and a change of -1 h adds 3600 s because C# % keeps the sign.
        /// </summary>
        public void AdjustCustomStartOffsets(TimeSpan startTimeChange) {
            if(_startInterval == -1) {
                int changeAdjustment = ((int) startTimeChange.TotalSeconds) % (1440 * 60);
                for(int i=0; i<_boats.Count; i++) {
                    BoatData data = _boats[i];
                    data.StartOffset -= changeAdjustment;
                    _boats[i] = data;
                }
            }
        }

        public string StartIntervalName {
            get {
                switch(_startInterval) {
                case -1:
                    return "Custom";
                case 0:
                    return "Free";
                default:
                    // Integer division, so a 90-second interval shows as "1 min".
                    return (_startInterval / 60) + " min";
                }
            }
            set {
                // "custom" and "free" match without regard to case. "2 min" takes the number
                // before the first space times 60, giving 120. A bare "90" is read as seconds.
                // Text that fails to parse leaves val at 0, which means free.
                int val = 0;
                _changed = true;
                if(value.ToLower() == "custom") {
                    val = -1;
                } else if(value.ToLower() == "free") {
                    val = 0;
                } else {
                    int i = value.IndexOf(' ');
                    if(i == -1) {
                        Int32.TryParse(value, out val);
                    } else {
                        if(Int32.TryParse(value.Substring(0, i), out val))
                            val *= 60;
                    }
                }
                // Goes through the property, so a positive interval is also pushed into every row.
                StartIntervalSeconds = val;
            }
        }

        /// <summary>
        /// An index into GetStartIntervalChoices; intervals not in that list, such as 90 s, map to
        /// 0, the Custom entry.
        /// </summary>
        public int StartIntervalIndex {
            get {
                switch(_startInterval) {
                case -1:
                    return 0;
                case 0:
                    return 1;
                case 60:
                    return 2;
                case 120:
                    return 3;
                case 300:
                    return 4;
                default:
                    return 0;
                }
            }
        }

        public int Count {
            get {
                return _boats.Count;
            }
            set {
                // Grows with empty rows or truncates from the end; the schedule is marked changed
                // in every case, including when the count stays the same.
                _changed = (value != _boats.Count);
                for(int i=_boats.Count; i<value; ++i) {
                    _boats.Add(new BoatData());
                }
                if(_boats.Count > value) {
                    _boats.RemoveRange(value, _boats.Count - value);
                }
                _changed = true;
            }
        }

        public bool IsCustomCol1 {
            get { return !String.IsNullOrEmpty(_customCol1); }
        }

        public string CustomCol1 {
            get {
                return _customCol1;
            }
            set {
                _customCol1 = value == null ? null : value.Trim();
            }
        }

        public bool IsCustomCol2 {
            get { return !String.IsNullOrEmpty(_customCol2); }
        }

        public string CustomCol2 {
            get {
                return _customCol2;
            }
            set {
                _customCol2 = value == null ? null : value.Trim();
            }
        }

        public BoatData this[int index] {
            get {
                return _boats[index];
            }
            // Replaces the row, then blanks any other row whose boat name or GPS name equals the
            // new row's, ignoring case and skipping empty names. This keeps the new row's names
            // from remaining on another row.
            set {
                _changed = true;
                _boats[index] = value;

                // Remove other rows with identical GPS and/or boat names
                for(int i=0; i<_boats.Count; ++i) {
                    if(i != index) {
                        if(!String.IsNullOrEmpty(_boats[i].BoatName) && !String.IsNullOrEmpty(value.BoatName) && _boats[i].BoatName.ToLower() == value.BoatName.ToLower())
                            _boats[i] = new BoatData();
                        if(!String.IsNullOrEmpty(_boats[i].GpsName) && !String.IsNullOrEmpty(value.GpsName) && _boats[i].GpsName.ToLower() == value.GpsName.ToLower())
                            _boats[i] = new BoatData();
                    }
                }
            }
        }

        /// <summary>
        /// Inserts an empty row, shifting the later rows down.
        /// </summary>
        public void Insert(int row) {
            _boats.Insert(row, new BoatData());
            _changed = true;
        }

        public void RemoveAt(int row) {
            _boats.RemoveAt(row);
            _changed = true;
        }

        public List<RallyJudgedResult> GetJudgedResultsForTrackee(string trackeeName) {
            // Returns the matched row's live list, or a new empty list when nothing matches, so
            // anything added to that empty list is not kept.
            BoatData boat = MatchGps(trackeeName);
            return (boat == null) ? new List<RallyJudgedResult>() : boat.JudgedResults;
        }

        /// <summary>
        /// When no row matches, an error is recorded only if the schedule has rows; an empty
        /// schedule leaves the trackee untouched. A matched row renames the trackee only when
        /// permitRename is set. A zero length or speed counts as unset and is not copied, and speed
        /// is converted from knots to km/h.
        /// </summary>
        public void UpdateTrackee(Trackee trackee, bool permitRename) {
            BoatData boat = MatchGps(trackee.Name);
            if(boat == null) {
                if(_boats.Count != 0) {                 // schedule non-empty
                    trackee.Details = "ERROR: No match in Rally Schedule";
                    AppendError(String.Format("Track \"{0}\" failed to match any row in the Rally Schedule.  Please Check your spelling and correct the schedule or track name.", trackee.Name));
                }
            } else {
                if(permitRename || String.IsNullOrEmpty(trackee.Name))
                    trackee.Name = boat.BoatName;
                trackee.StartOffsetSeconds = boat.StartOffset;
                if(!String.IsNullOrEmpty(boat.SkipperName))
                    trackee.Details = boat.SkipperName;
                if(boat.LengthMeter != 0d)
                    trackee.LengthMeter = boat.LengthMeter;
                if(boat.SpeedKnots != 0d)
                    trackee.SpeedKmh = TtMath.SpeedKmh(boat.SpeedKnots);
            }
        }

        private void AppendError(string error) {
            // Builds an array one entry longer and copies the old entries into it, treating a null
            // Errors as empty.
            int oldLength = (Errors == null) ? 0 : Errors.Length;
            string[] newErrors = new string[oldLength + 1];
            if(oldLength > 0)
                TtUtils.ArrayCopy(Errors, newErrors, oldLength);
            newErrors[oldLength] = error;
            Errors = newErrors;
        }

        /// <summary>
        /// Returns null for a null or empty name. Unless GPS names are boat names, rows are
        /// searched by GPS name first and then by boat name, ignoring case, and the first hit wins.
        /// The matched row's StartOffset is rewritten as (row position + 1) × interval unless the
        /// interval is custom; for example, interval 120 on the third row gives 360, and a free
        /// interval gives 0.
        /// </summary>
        public BoatData MatchGps(string gpsName) {
            int startOffset = 0;
            BoatData boat = null;

            if(String.IsNullOrEmpty(gpsName))
                return null;

            string gpsNameLower = gpsName.ToLower();


            if(!_gpsNameIsBoatName) {
                for(int i=0; i<_boats.Count; ++i) {
                    // The offset grows before the comparison, so the first row already gets one
                    // full interval.
                    startOffset += _startInterval;
                    if(_boats[i].GpsName.ToLower() == gpsNameLower) {
                        boat = _boats[i];
                        boat.StartOffset = (_startInterval < 0) ? _boats[i].StartOffset : startOffset;
                        return boat;
                    }
                }
            }

            startOffset = 0;
            for(int i=0; i<_boats.Count; ++i) {
                startOffset += _startInterval;
                string boatNameLower = _boats[i].BoatName.ToLower();
                // For example, a 20-character boat name is compared by its first 16 characters
                // only when the track name is exactly 16 characters long.
                if(boatNameLower.Length > 16 && gpsNameLower.Length == 16)    // Boat name in schedule could be longer than IMEI
                    boatNameLower = boatNameLower.Substring(0, 16);
                if(boatNameLower == gpsNameLower) {
                    boat = _boats[i];
                    boat.StartOffset = (_startInterval < 0) ? _boats[i].StartOffset : startOffset;
                    return boat;
                }
            }

            return null;
        }

        /// <summary>
        /// A Boat element starts a new row, and a later JudgedResult is read from the reader into
        /// the last row. Elements that appear before the first Boat are ignored here.
        /// </summary>
        public void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader) {
            if(elementName == "Boat") {
                _boats.Add(new BoatData());
            } else if(_boats.Count > 0) {
                BoatData current = _boats[_boats.Count - 1];
                if(elementName == "JudgedResult") {
                    current.JudgedResults.Add(new RallyJudgedResult(reader));
                }
            }
        }

        public void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader) {
            if(elementName == "Interval") {
                // int.Parse throws on non-numeric content.
                _startInterval = int.Parse(content);
            } else if(elementName == "GpsNameIsBoatName") {
                _gpsNameIsBoatName = content == "1";
            } else if(elementName == "CustomCol1") {
                // Set through the property, so the column name is trimmed.
                CustomCol1 = content;
            } else if(elementName == "CustomCol2") {
                CustomCol2 = content;
            } else if(_boats.Count > 0) {
                // Row values always go to the most recently started Boat; the BoatData setters
                // trim the names.
                BoatData current = _boats[_boats.Count - 1];
                if(elementName == "Offset") {
                    current.StartOffset = int.Parse(content);
                } else if(elementName == "GpsName") {
                    current.GpsName = content;
                } else if(elementName == "BoatName") {
                    current.BoatName = content;
                } else if(elementName == "Skipper") {
                    current.SkipperName = content;
                } else if(elementName == "Len") {
                    current.LengthMeter = TtMath.ParseDouble(content);
                } else if(elementName == "Speed") {
                    current.SpeedKnots = TtMath.ParseDouble(content);
                } else if(elementName == "CustomVal1") {
                    current.CustomVal1 = content;
                } else if(elementName == "CustomVal2") {
                    current.CustomVal2 = content;
                }
            }
        }
    }
}
