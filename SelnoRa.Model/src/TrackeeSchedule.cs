/*
 * Keeps a schedule of tracked competitors keyed by track name, each with an optional nickname, and
 * moves it between a CSV file, JSON output and event track files. Reading goes row by row through
 * NewLine. NewLine also sets the _save flags, which later decide which optional columns Header and
 * TrackeeCSV write, so a file is saved back with the columns it was read with. Header and
 * TrackeeCSV must keep the same column order, and both consult IsTccOnly to drop the extra rating
 * columns together. TrackeeSchedule ties one file under TrackLibrary.TrackRoot to this store and
 * reloads it before each update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Globalization;

using SelnoRa.Framework;

namespace SelnoRa.Model
{
    //...Csv text file management
    public class TrackeeScheduleBase : CsvReader
    {
        /// <summary>
        /// Pairs a trackee with the nickname it was listed under. NickName starts as an empty
        /// string rather than null because FindTrackeeByNickName calls Equals on it directly.
        /// </summary>
        protected class TrackeeData
        {
            public Trackee Trackee;
            public string NickName = string.Empty;
            public TrackeeData() { }
            public TrackeeData(string trkee)
            {
                this.Trackee = new Trackee(trkee);
            }
            public TrackeeData(string nickName, Trackee trkee)
            {
                this.NickName = nickName;
                this.Trackee = trkee;
            }
        }

        /// <summary>
        /// Output-column switches are set only while NewLine reads rows and are read by Header and
        /// TrackeeCSV; Clear leaves them unchanged. FEET/METERS and KMH/KNOTS are each kept
        /// mutually exclusive, so a length or speed is saved in one unit only.
        /// </summary>
        bool _saveCountry = false;
        bool _saveColor = false;
        bool _saveMeters = false;
        bool _saveFeet = false;
        bool _saveKmh = false;
        bool _saveKnots = false;

        /// <summary>
        /// Keyed by trackee name, so TrackNames, Names and every saved file list trackees in sorted
        /// key order.
        /// </summary>
        SortedDictionary<string, TrackeeData> _trackees = new SortedDictionary<string, TrackeeData>();
        List<String> _comments = new List<String>();
        public TrackeeScheduleBase() : base(true) { }

        public void SetTrackee(Trackee trkee, string nickName = "")
        {
            // Replaces any existing entry under the same name, including its nickname. With the
            // default argument, the new entry has an empty nickname.
            _trackees[trkee.Name] = new TrackeeData(nickName, trkee);
        }
        public string[] TrackNames
        {
            get { return _trackees.Keys.ToArray(); }
        }
        /// <summary>
        /// Returns null for an unknown name, and otherwise the nickname paired with its trackee.
        /// </summary>
        public Tuple<string, Trackee> GetByTrackName(string trackName)
        {
            if (!_trackees.ContainsKey(trackName))
            {
                return null;
            }
            var td = _trackees[trackName];
            return new Tuple<string, Trackee>(td.NickName, td.Trackee);
        }
        public Trackee FindTrackee(string name)
        {
            TrackeeData td = null;
            if (_trackees.TryGetValue(name, out td))
            {
                return td.Trackee;
            }
            return null;
        }
        public Trackee FindTrackeeByNickName(string nickName)
        {
            // Only the searched nickname is trimmed, not the stored ones, and the comparison
            // ignores case under the current culture. When nicknames repeat, the first match in
            // name order wins.
            var td = _trackees.Values.FirstOrDefault(TD => TD.NickName.Equals(nickName.Trim(), StringComparison.CurrentCultureIgnoreCase));
            return td != null ? td.Trackee : null;
        }
        public void Clear()
        {
            _trackees.Clear();
            _comments.Clear();
        }
        public static string[] ReferenceHeaders
        {
            get { return new string[] { "COLOR", "COUNTRY", "CRAFT", "DETAILS", "FEET", "FLEET", "KMH", "KNOTS", "METERS", "NAME", "NICKNAME", "PLD", "PLT", "TTCLOW", 
                "TTCMED", "TTCHIGH", "TCC", "TOD", "OTCC", "OTOD", "OTCCLOW", "OTCCMED", "OTCCHIGH", "OPLD", "OPLT" }; }
        }
        public string[] Comments
        {
            get
            {
                // Stored comment lines take precedence. Otherwise a built-in block of '#' lines
                // describing each column is returned, with the COLOR line built from
                // Trackee.Colors.
                return _comments.Count > 0 ? _comments.ToArray() : new string[] { 
                    "# NICKNAME: Live tracker Nickname", 
                    "# COUNTRY: 3 char country code, e.g. AUS, FRA, GBR", 
                    "# FLEET:   Fleet name", 
                    "# NAME: Track name", 
                    "# DETAILS: Track details", 
                    "# CRAFT:   SmallMono, LargeMono, SailBoard, Catamaran, MotorBoat, Vehicle, Bike, Marker, Spectator", 
                    "# COLOR: " + String.Join(", ", Trackee.Colors),
                    "# TCC: Time on Time Handicap, TOD: Time on Distance Handicap (BSF)",
                    "# PLT, PLD: ORC Performance Line Handicap coefficients",
                    "# TCCLOW, TCCMED, TCCHIGH: ORC Triple Number Handicap coefficients",
                    "# OTCC, OTOD, etc. are Offshore (long course) variants of above"
                };
            }
        }
        public string Header
        {
            get
            {
                // The six fixed columns always come first, then the optional ones in the same
                // order that TrackeeCSV appends them; changing one without the other misaligns
                // every row. For example, with only _saveColor set and some trackee not TCC-only,
                // the header reads NICKNAME, FLEET, NAME, DETAILS, CRAFT, TCC, COLOR, TOD, and so
                // on through ORCREFNO.
                string str = "NICKNAME, FLEET, NAME, DETAILS, CRAFT, TCC";
                if (_saveCountry) { str += ", COUNTRY"; }
                if (_saveColor) { str += ", COLOR"; }
                if (_saveFeet) { str += ", FEET"; }
                if (_saveMeters) { str += ", METERS"; }
                if (_saveKmh) { str += ", KMH"; }
                if (_saveKnots) { str += ", KNOTS"; }
                var isTccOnly = IsTccOnly();
                str += isTccOnly ? ", OTCC" : ", TOD, PLT, PLD, TCCLOW, TCCMED, TCCHIGH, OTCC, OTOD, OPLT, OPLD, OTCCLOW, OTCCMED, OTCCHIGH, ORCREFNO";
                return str;
            }
        }
        public string[] Names
        {
            get { return _trackees.Keys.ToArray(); }
        }
        /// <summary>
        /// Builds one CSV row for the named trackee, or an empty string when the name is unknown.
        /// Numbers use TtMath.NumberFormat: four decimals for TCC-style factors and PLT, one for
        /// TOD and PLD, and two for lengths and speeds.
        /// </summary>
        public string TrackeeCSV(string name)
        {
            TrackeeData td;
            if (!_trackees.TryGetValue(name, out td))
            {
                return "";
            }
            var sb = new StringBuilder();

            sb.Append(CsvField(td.NickName));
            sb.Append(",");
            sb.Append(CsvField(td.Trackee.Fleet));
            sb.Append(",");
            sb.Append(CsvField(td.Trackee.Name));
            sb.Append(", ");
            sb.Append(CsvField(td.Trackee.Details));
            sb.Append(", ");
            sb.Append(td.Trackee.CraftType);
            sb.Append(", ");
            // Only the inshore TCC is written here. The remaining ratings follow after the
            // optional columns so that the row lines up with Header.
            sb.Append(td.Trackee.GetTcc(EventData.CourseType.Inshore).ToString("F4", TtMath.NumberFormat));
            if (_saveCountry)
            {
                sb.Append(",");
                sb.Append(td.Trackee.Country);
            }
            if (_saveColor)
            {
                sb.Append(", ");
                sb.Append(td.Trackee.LineColor);
            }
            if (_saveFeet)
            {
                sb.Append(", ");
            sb.Append(td.Trackee.LengthFeet.ToString("F2", TtMath.NumberFormat));
            }
            if (_saveMeters)
            {
                sb.Append(", ");
                sb.Append(td.Trackee.LengthMeter.ToString("F2", TtMath.NumberFormat));
            }
            if (_saveKmh)
            {
                sb.Append(", ");
                sb.Append(td.Trackee.SpeedKmh.ToString("F2", TtMath.NumberFormat));
            }
            if (_saveKnots)
            {
                sb.Append(", ");
                // Speed is stored in km/h, so knots are converted back on output. A file read with
                // a KNOTS column therefore keeps writing knots.
                sb.Append(TtMath.SpeedKnots(td.Trackee.SpeedKmh).ToString("F2", TtMath.NumberFormat));
            }

            // IsTccOnly is computed over the whole schedule, not this trackee, so every row has
            // the same column count as the header.
            var isTccOnly = IsTccOnly();
            if (!isTccOnly)
            {
                sb.Append(", ");
                sb.Append(td.Trackee.GetTod(EventData.CourseType.Inshore).ToString("F1", TtMath.NumberFormat));
                sb.Append(", ");
                sb.Append(td.Trackee.GetPlt(EventData.CourseType.Inshore).ToString("F4", TtMath.NumberFormat));
                sb.Append(", ");
                sb.Append(td.Trackee.GetPld(EventData.CourseType.Inshore).ToString("F1", TtMath.NumberFormat));
                sb.Append(", ");
                sb.Append(td.Trackee.GetTccLow(EventData.CourseType.Inshore).ToString("F4", TtMath.NumberFormat));
                sb.Append(", ");
                sb.Append(td.Trackee.GetTccMed(EventData.CourseType.Inshore).ToString("F4", TtMath.NumberFormat));
                sb.Append(", ");
                sb.Append(td.Trackee.GetTccHigh(EventData.CourseType.Inshore).ToString("F4", TtMath.NumberFormat));
            }
            sb.Append(", ");
            sb.Append(td.Trackee.GetTcc(EventData.CourseType.Offshore).ToString("F4", TtMath.NumberFormat));
            if (!isTccOnly)
            {
                sb.Append(", ");
                sb.Append(td.Trackee.GetTod(EventData.CourseType.Offshore).ToString("F1", TtMath.NumberFormat));
                sb.Append(", ");
                sb.Append(td.Trackee.GetPlt(EventData.CourseType.Offshore).ToString("F4", TtMath.NumberFormat));
                sb.Append(", ");
                sb.Append(td.Trackee.GetPld(EventData.CourseType.Offshore).ToString("F1", TtMath.NumberFormat));
                sb.Append(", ");
                sb.Append(td.Trackee.GetTccLow(EventData.CourseType.Offshore).ToString("F4", TtMath.NumberFormat));
                sb.Append(", ");
                sb.Append(td.Trackee.GetTccMed(EventData.CourseType.Offshore).ToString("F4", TtMath.NumberFormat));
                sb.Append(", ");
                sb.Append(td.Trackee.GetTccHigh(EventData.CourseType.Offshore).ToString("F4", TtMath.NumberFormat));
                sb.Append(",");
                sb.Append(td.Trackee.OrcReference);
            }
            return sb.ToString();
        }

        // A text with a comma or quote is quoted, so it stays one field when read back.
        private static string CsvField(string text)
        {
            // Null, and text with no comma or quote, pass through unchanged. Otherwise quotes are
            // doubled and the whole text is wrapped, so Boat, "One" becomes "Boat, ""One""".
            return text == null || text.IndexOfAny(new[] { ',', '"' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Writes the comment lines first, then Header, then one row per trackee in key order.
        /// </summary>
        public void SaveAsCSV(StreamWriter sw)
        {
            foreach (string comment in Comments)
            {
                sw.WriteLine(comment);
            }
            sw.WriteLine(Header);
            foreach (string name in _trackees.Keys)
            {
                sw.WriteLine(TrackeeCSV(name));
            }
        }
        /// <summary>
        /// Handles one parsed row, taking data[ix] as the value under Headers[ix]; header matching
        /// ignores case. Each row starts from a new Trackee with a randomly picked line color,
        /// which a COLOR value replaces. Empty fields and numbers that fail to parse are skipped,
        /// leaving the trackee's defaults in place. True is returned whether or not the row is
        /// stored.
        /// </summary>
        protected override bool NewLine(int index, List<string> data, object userData)
        {
            TrackeeData td = new TrackeeData();
            Trackee trkee = new Trackee("");
            Random rnd = new Random();
            trkee.LineColor = Trackee.Colors[rnd.Next(Trackee.Colors.Length - 1)];
            td.Trackee = trkee;
            // locals to deal with no TryParse on different types
            double val;
            bool foundName = false;

            for (int ix = 0; ix < Headers.Count; ix++)
            {
                if (String.IsNullOrEmpty(data[ix]))
                {
                    continue;
                }
                switch (Headers[ix].ToUpper())
                {
                    case "NICKNAME":    td.NickName = data[ix]; break;
                    case "FLEET":   trkee.Fleet = data[ix]; break;
                    case "COUNTRY": trkee.Country = data[ix]; _saveCountry = true; break;
                    case "NAME":    trkee.Name = data[ix]; foundName = true; break;
                    case "DETAILS": trkee.Details = data[ix]; break;
                    case "COLOR":   trkee.LineColor = data[ix];  _saveColor = true; /*especially for schedule updates*/; break;
                    // FEET and METERS each switch the other off. When a row has both, whichever
                    // column comes later in the header decides the unit written on save. Across
                    // rows, the last row with either value decides.
                    case "FEET":    
                        // Here continue moves on to the next column, which inside this loop has
                        // the same effect as break.
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        _saveFeet = true;
                        _saveMeters = false;
                        trkee.LengthFeet = val;
                        break;
                    case "METERS":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        _saveMeters = true;
                        _saveFeet = false;
                        trkee.LengthMeter = val;
                        break;
                    case "KMH":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        _saveKmh = true;
                        _saveKnots = false;
                        trkee.SpeedKmh = val;
                        break;
                    case "KNOTS":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        _saveKnots = true;
                        _saveKmh = false;
                        trkee.SpeedKmh = TtMath.SpeedKmh(val);
                        break;
                    case "CRAFT":
                        // Craft names match the Trackee.Craft enum ignoring case. An unknown name
                        // throws inside Enum.Parse, the exception is swallowed, and the craft
                        // keeps its default.
                        try { trkee.CraftType = (Trackee.Craft)Enum.Parse(typeof(Trackee.Craft), data[ix], true); }
                        catch (Exception) { }
                        break;
                    // TOT and BSF are read as other spellings of TCC and TOD; the O-prefixed cases
                    // do the same for the offshore course.
                    case "TCC":
                    case "TOT":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        trkee.SetTcc(EventData.CourseType.Inshore, val);
                        break;
                    case "BSF":
                    case "TOD":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        trkee.SetTod(EventData.CourseType.Inshore, val);
                        break;
                    case "PLT":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        trkee.SetPlt(EventData.CourseType.Inshore, val);
                        break;
                    case "PLD":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        trkee.SetPld(EventData.CourseType.Inshore, val);
                        break;
                    case "TCCLOW":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        trkee.SetTccLow(EventData.CourseType.Inshore, val);
                        break;
                    case "TCCMED":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        trkee.SetTccMed(EventData.CourseType.Inshore, val);
                        break;
                    case "TCCHIGH":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        trkee.SetTccHigh(EventData.CourseType.Inshore, val);
                        break;
                    case "OTCC":
                    case "OTOT":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        trkee.SetTcc(EventData.CourseType.Offshore, val);
                        break;
                    case "OBSF":
                    case "OTOD":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        trkee.SetTod(EventData.CourseType.Offshore, val);
                        break;
                    case "OPLT":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        trkee.SetPlt(EventData.CourseType.Offshore, val);
                        break;
                    case "OPLD":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        trkee.SetPld(EventData.CourseType.Offshore, val);
                        break;
                    case "OTCCLOW":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        trkee.SetTccLow(EventData.CourseType.Offshore, val);
                        break;
                    case "OTCCMED":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        trkee.SetTccMed(EventData.CourseType.Offshore, val);
                        break;
                    case "OTCCHIGH":
                        if (!Double.TryParse(data[ix], NumberStyles.Float, TtMath.NumberFormat, out val)) { continue; }
                        trkee.SetTccHigh(EventData.CourseType.Offshore, val);
                        break;
                    case "ORCREFNO": 
                        trkee.OrcReference = data[ix];
                        break;
                }
            }
            // Rows without a NAME are dropped. A later row repeating a stored name does not
            // replace the first.
            if (foundName && !_trackees.ContainsKey(trkee.Name))
            {
                _trackees[trkee.Name] = td;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when every trackee reports IsTccOnly. An empty schedule therefore
        /// counts as TCC-only and gets the short header ending in OTCC.
        /// </summary>
        protected bool IsTccOnly()
        {
            foreach(var td in _trackees.Values)
            {
                if (!td.Trackee.IsTccOnly)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes a JSON array with one object per trackee that has a nickname, in key order;
        /// trackees without one are left out. The first flag puts a comma before every object but
        /// the first, so separators stay right when entries are skipped. Length is always written
        /// in meters, regardless of the CSV unit switches.
        /// </summary>
        public void SaveAsJSON(StreamWriter sw)
        {
            sw.Write("[");
            bool first = true;
            var isTccOnly = IsTccOnly();

            foreach (TrackeeData td in _trackees.Values)
            {
                if (!String.IsNullOrEmpty(td.NickName))
                {
                    var tk = td.Trackee;
                    if (first)
                    {
                        sw.Write("{"); first = false;
                    }
                    else
                    {
                        sw.Write(",{");
                    }
                    sw.Write("\"nickname\":\"" + td.NickName + "\"");
                    sw.Write(",\"fleet\":\"" + tk.Fleet + "\"");
                    sw.Write(",\"country\":\"" + tk.Country + "\"");
                    sw.Write(",\"trkname\":\"" + tk.Name + "\"");
                    sw.Write(",\"trkdetails\":\"" + tk.Details + "\"");
                    sw.Write(",\"trkcolor\":\"" + tk.LineColor + "\"");
                    sw.Write(",\"trklength\":" + tk.LengthMeter.ToString("F2", TtMath.NumberFormat));
                    sw.Write(",\"trkcraft\":\"" + tk.CraftType + "\"");
                    sw.Write(",\"trktcc\":" + tk.GetTcc(EventData.CourseType.Inshore).ToString("F4", TtMath.NumberFormat));
                    // The extra rating keys are dropped from all objects together, using the
                    // schedule-wide result taken before the loop.
                    if (!isTccOnly)
                    {
                        sw.Write(",\"trktod\":" + tk.GetTod(EventData.CourseType.Inshore).ToString("F1", TtMath.NumberFormat));
                        sw.Write(",\"trkplt\":" + tk.GetPlt(EventData.CourseType.Inshore).ToString("F4", TtMath.NumberFormat));
                        sw.Write(",\"trkpld\":" + tk.GetPld(EventData.CourseType.Inshore).ToString("F1", TtMath.NumberFormat));
                        sw.Write(",\"trktcclow\":" + tk.GetTccLow(EventData.CourseType.Inshore).ToString("F4", TtMath.NumberFormat));
                        sw.Write(",\"trktccmed\":" + tk.GetTccMed(EventData.CourseType.Inshore).ToString("F4", TtMath.NumberFormat));
                        sw.Write(",\"trktcchigh\":" + tk.GetTccHigh(EventData.CourseType.Inshore).ToString("F4", TtMath.NumberFormat));
                    }
                    sw.Write(",\"trkotcc\":" + tk.GetTcc(EventData.CourseType.Offshore).ToString("F4", TtMath.NumberFormat));
                    if (!isTccOnly)
                    {
                        sw.Write(",\"trkotod\":" + tk.GetTod(EventData.CourseType.Offshore).ToString("F1", TtMath.NumberFormat));
                        sw.Write(",\"trkoplt\":" + tk.GetPlt(EventData.CourseType.Offshore).ToString("F4", TtMath.NumberFormat));
                        sw.Write(",\"trkopld\":" + tk.GetPld(EventData.CourseType.Offshore).ToString("F1", TtMath.NumberFormat));
                        sw.Write(",\"trkotcclow\":" + tk.GetTccLow(EventData.CourseType.Offshore).ToString("F4", TtMath.NumberFormat));
                        sw.Write(",\"trkotccmed\":" + tk.GetTccMed(EventData.CourseType.Offshore).ToString("F4", TtMath.NumberFormat));
                        sw.Write(",\"trkotcchigh\":" + tk.GetTccHigh(EventData.CourseType.Offshore).ToString("F4", TtMath.NumberFormat));
                    }
                    sw.Write("}");
                }
            }
            sw.Write("]");
        }

    }

    public class TrackeeSchedule : TrackeeScheduleBase
    {
        /// <summary>
        /// File names are built as the prefix, an optional '_name' and the extension; the primary
        /// schedule is the bare prefix plus the extension.
        /// </summary>
        static readonly string _prefix = "CompetitorSchedule";
        static readonly string _extension = ".csv";
        static readonly string _primarySchedule = _prefix + _extension;

        string _name;
        /// <summary>
        /// An empty name selects PrimarySchedule; any other name is used as the file name exactly
        /// as given, such as one from ScheduleFileName or ListSchedules. Loading happens at once,
        /// so a missing file is written straight away.
        /// </summary>
        public TrackeeSchedule(string name = "")
        {
            _name = String.IsNullOrEmpty(name) ? _primarySchedule : name;
            Load();
        }
        public static string PrimarySchedule { get { return _primarySchedule; } }
        public static string SchedulePath { get { return TrackLibrary.TrackRoot; } }
        /// <summary>
        /// Reverses ScheduleFileName by stripping the prefix and the extension, then trimming
        /// underscores and spaces. For example, CompetitorSchedule_Spring.csv becomes _Spring.csv,
        /// then _Spring, then Spring; the primary file gives an empty string.
        /// </summary>
        public static string ScheduleName(string scheduleFilename)
        {
            if (scheduleFilename.StartsWith(_prefix))
            { scheduleFilename = scheduleFilename.Substring(_prefix.Length); }
            if (scheduleFilename.EndsWith(_extension))
            { scheduleFilename = scheduleFilename.Substring(0, scheduleFilename.Length - _extension.Length); }
            return scheduleFilename.Trim('_', ' ');
        }
        /// <summary>
        /// Trims the same characters as ScheduleName so that the two round-trip: Spring becomes
        /// CompetitorSchedule_Spring.csv.
        /// </summary>
        public static string ScheduleFileName(string scheduleName)
        {
            return _prefix + "_" + scheduleName.Trim('_', ' ') + _extension;
        }

        public void UpdateTrackee(Trackee trackee)
        {
            // The given trackee's Name is matched first against schedule names, then against
            // nicknames. With no match, nothing is done.
            Trackee found = FindTrackee(trackee.Name);
            if (found == null)
            {
                found = FindTrackeeByNickName(trackee.Name);
            }
            if (found != null)
            {
                trackee.UpdateFromTrackee(found);
            }

        }
        /// <summary>
        /// Add the trackees named in the eventpath track files to the schedule
        /// </summary>
        public bool UpdateSchedule(string eventPath)
        {
            // Reloading first means additions are made on top of the file's current contents, not
            // on whatever was held in memory.
            Load();
            bool needToUpdate = false;
            foreach (var path in TrackLibrarian.GetTrackPaths(eventPath))
            {
                var converter = ConverterFactory.CreateConverter(path);
                var trackMd = converter.GetTrackMetaData();
                if (!String.IsNullOrEmpty(trackMd.Trackee))
                {
                    var trkee = new Trackee(trackMd.Trackee);
                    // Replaces any existing entry of that name with this fresh trackee and an
                    // empty nickname.
                    SetTrackee(trkee);
                    needToUpdate = true;
                }
            }
            // The file is rewritten only when at least one track named a trackee, and the return
            // value reports that.
            if (needToUpdate)
            {
                Save();
            }
            return needToUpdate;
        }
        
        /// <summary>
        /// Update the eventpath track files with schedule data
        /// </summary>
        public bool UpdateEventFromSchedule(string eventPath)
        {
            Load();
            bool result = false;
            foreach (var path in TrackLibrarian.GetTrackPaths(eventPath))
            {
                var converter = ConverterFactory.CreateConverter(path);
                // Track files whose converter cannot write back are skipped.
                if(converter.CanConvertFromTrackData())
                {
                // Each track is converted whole, without splitting, so its single Trackee can be
                // swapped for the schedule entry and written back through the same converter.
                var trackData = converter.ConvertToTrackData(TrackSplitMode.NoSplit);
                var trkee = trackData.Trackee;
                // The lookup falls back from track name to nickname, in the same order as
                // UpdateTrackee.
                var found = FindTrackee(trkee.Name);
                if (found == null)
                {
                    found = FindTrackeeByNickName(trkee.Name);
                }
                if (found != null)
                {
                    trackData.Trackee = found;
                    converter.ConvertFromTrackData(trackData);
                    result = true;
                }
                }
            }
            // True when at least one track file was rewritten.
            return result;
        }
        
        public static IList<string> ListSchedules()
        {
            var scheduleList = new List<String>();
            // The directory is scanned only when the 32 flag of Register.AppCode is set; otherwise
            // the list is empty. Entries are bare file names, the primary schedule included, ready
            // to pass to the constructor.
            if ((Register.AppCode & 32) != 0)
            {
                foreach (var path in Directory.GetFiles(TrackLibrary.TrackRoot))
                {
                    var file = Path.GetFileName(path);
                    if (file.StartsWith(_prefix) && file.EndsWith(_extension))
                    {
                        scheduleList.Add(file);
                    }
                }
            }
            return scheduleList;
        }
        public void Load()
        {
            string path = Path.Combine(TrackLibrary.TrackRoot, _name);
            // A missing file is first created by Save with the comment lines, the header and any
            // entries already in memory, so the read below has a file to open.
            if (!File.Exists(path)) { Save(); }
            if (File.Exists(path))
            {
                // Clearing before the read makes Load replace the in-memory entries rather than
                // merge into them. The _save column flags are not reset.
                Clear();

                using (var sr = new StreamReader(path))
                {
                    ReadCsvStream(sr, null);
                }
            }
        }
        public void Save()
        {
            string path = Path.Combine(TrackLibrary.TrackRoot, _name);
            // Overwrites the file rather than appending, writing UTF-8 through a 4096-byte buffer.
            using (var sw = new StreamWriter(path, false, Encoding.UTF8, 4096))
            {
                SaveAsCSV(sw);
            }
        }
    }
}
