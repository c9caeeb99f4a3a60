/*
 * Holds one race event's options, course, marks, hazards, fleets, wind and result overrides, and
 * reads and writes them as XML. When loading, the object registers as an XmlDelegate, so the
 * reader calls ReadXmlStartElement and ReadXmlEndElement for each element. The closing EventData
 * element then creates any line and course marks still missing. Every mark enters through AddMark,
 * which forwards its drag event as CourseMarkMovedEvent. The start time is the shared reference:
 * marks, wind and an unset finish time on station follow it, and fleet starts are offsets from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Everything about one race event except its tracks; stored as Event.xml in the library and as
    /// the EventData element of a TTX file.
    /// </summary>
    public class EventData : XmlDelegate
    {
        public enum EventType { YachtRace, GeneralRace, VariableLapsRace, LogRally }
        public enum CourseType { Inshore, Offshore }
        public enum StartMode { NormalStart, OpenStart }

        private EventType _type = EventType.YachtRace;
        private DateTime _startTime = DateTime.UtcNow;
        /// <summary>
        /// Equal to _startTime means "not set", as IsSetFinishTimeOnStation and the StartLocalTime
        /// setter rely on.
        /// </summary>
        private DateTime _finishTimeOnStation;
        /// <summary>
        /// Mark names in course order; every fleet whose Course is null sails this course.
        /// </summary>
        private string[] _defaultCourse = new string[0];
        private List<FleetData> _fleets = new List<FleetData>();
        private List<CourseMark> _marks = new List<CourseMark>();
        private List<CourseMark> _hazards = new List<CourseMark>();
        /// <summary>
        /// Manual results keyed by trackee name, merged with the detected code in GetResult.
        /// </summary>
        private Dictionary<string, Result> _overrides = new Dictionary<string, Result>();
        private WindData _wind;
        /// <summary>
        /// True between the Hazards start and end elements while reading, so Mark elements go into
        /// the hazard list instead of the course marks.
        /// </summary>
        private bool _inHazards;

        /// <summary>
        /// Raised when any mark added through AddMark is dragged, with the mark's old position.
        /// </summary>
        public event CourseMark.CourseMarkMoved CourseMarkMovedEvent;

        public EventData(string eventDataPath)
        {
            // Init runs first, so the wind and rally objects exist before the reader hands them
            // Wind or Schedule elements.
            Init();
            using (StreamingXmlReader xr = new StreamingXmlReader(eventDataPath))
            {
                xr.RegisterDelegate(this, "EventData");
                xr.Parse();
            }
        }

        public EventData(StreamingXmlReader reader)
        {
            Init();
            // Unlike the path constructor, this one neither creates nor disposes the reader.
            reader.RegisterAndUseDelegate(this, "EventData");
        }

        /// <summary>
        /// A new event with its start and finish line and no course.
        /// </summary>
        public EventData(EventType type, DateTime startLocalTime, TimeSpan span)
        {
            // _startTime must be set before Init, which copies it into the finish time on station
            // and the wind.
            _startTime = startLocalTime.ToUniversalTime();
            Init();
            _type = type;
            Span = span;
            // Runs after _type is set, so the right line marks are made: boat and pin for a yacht
            // race, Start and Finish gates otherwise.
            CreateLineMarks();
        }

        /// <summary>
        /// Copies the course, marks, hazards, fleets and options to a new start and span; tracks,
        /// results and publish parameters are not copied.
        /// </summary>
        public EventData(EventData src, DateTime startLocalTime, TimeSpan span)
        {
            _startTime = startLocalTime.ToUniversalTime();
            Init();
            _type = src._type;
            Span = span;
            _finishTimeOnStation = _startTime;
            TrimMinutesPriorStart = src.TrimMinutesPriorStart;
            TrimMinutesAfterFinish = src.TrimMinutesAfterFinish;
            StartAnalysisMode = src.StartAnalysisMode;
            UseFleets = src.UseFleets;
            FinishAtStart = src.FinishAtStart;
            RotateAutoReplay = src.RotateAutoReplay;
            YachtClass = src.YachtClass;
            HandicapMode = src.HandicapMode;
            HandicapCourseType = src.HandicapCourseType;
            TimeZone = src.TimeZone;
            UtcOffsetMin = src.UtcOffsetMin;
            DefaultLat = src.DefaultLat;
            DefaultLon = src.DefaultLon;
            // The default course array is the source's own instance; within this class, SetCourse
            // and loading assign a new array rather than changing its items.
            _defaultCourse = src._defaultCourse;
            // Fleets are rebuilt as new objects, so a changed offset here leaves the source's
            // fleet as it was.
            _fleets = src._fleets.Select(f => new FleetData(f.Name, f.StartOffset, f.Course)).ToList();
            foreach (CourseMark m in src._marks)
                AddMark(_marks, m is GateMark ? new GateMark((GateMark)m, _startTime) : new CourseMark(m, _startTime));
            foreach (CourseMark h in src._hazards)
                AddMark(_hazards, new CourseMark(h, _startTime));
            // Only wind speed and nominated bearing carry over; Init already made a fresh wind at
            // the new start.
            _wind.SpeedKmh = src._wind.SpeedKmh;
            _wind.NominatedBearing = src._wind.NominatedBearing;
        }

        /// <summary>
        /// The folder name that follows the latest one of a day: a trailing number goes up by one
        /// ("Sat6 Heat 2" gives "Sat6 Heat 3"), otherwise " 2" is added.
        /// </summary>
        public static string NextEventName(string latestFolder)
        {
            // Example where the rule does not apply: "Heat2" trims to "Heat", which does not end
            // in a space, so the result is "Heat2 2". A name of digits only trims to "" and also
            // gets " 2" added.
            string name = latestFolder.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            int number;
            // TryParse also fails when the digits overflow an int, and that case also falls back
            // to adding " 2".
            if (name.Length < latestFolder.Length && name.EndsWith(" ") && int.TryParse(latestFolder.Substring(name.Length), out number))
                return name + (number + 1);
            return latestFolder + " 2";
        }

        private void Init()
        {
            // Runs from every constructor and builds the parts that depend on _startTime, so that
            // field must already hold the event start.
            _finishTimeOnStation = _startTime;
            _wind = new WindData(_startTime);
            RallySchedule = new RallySchedule(this);
            RallyResults = new RallyResults(this);
            RallyPenalties = new RallyPenalties();
            YachtClass = string.Empty;
            TimeZone = string.Empty;
            NameContext = YearContext = MonthContext = string.Empty;
        }

        #region Identity and options
        public EventType Type { get { return _type; } }

        /// <summary>
        /// Yacht races use start and finish boat and pin; the other kinds use Start and Finish gates.
        /// Marks of the other kind are dropped, and the new ones are laid where the old line was.
        /// </summary>
        public void ChangeEventType(EventType eventType)
        {
            // _type is set first because CreateLineMarks reads it to decide which marks to make.
            _type = eventType;
            // The old line ends are captured before the RemoveAll below: the boat and pin if
            // present, else ends A and B of the gates. These are the positions to keep.
            CourseMark sb = StartBoat ?? (GetMark("Start") as GateMark)?.GateA, sp = StartPin ?? (GetMark("Start") as GateMark)?.GateB;
            CourseMark fb = FinishBoat ?? (GetMark("Finish") as GateMark)?.GateA, fp = FinishPin ?? (GetMark("Finish") as GateMark)?.GateB;
            string[] names = eventType == EventType.YachtRace ? new[] { "Start", "Finish" } : new[] { "StartBoat", "StartPin", "FinishBoat", "FinishPin" };
            // Drops the line marks of the other kind. Between two non-yacht types the list holds
            // only boat and pin names, so the existing gates stay.
            _marks.RemoveAll(m => names.Contains(m.Name));
            CreateLineMarks();
            if (eventType == EventType.YachtRace)
            {
                LayLike(StartBoat, sb); LayLike(StartPin, sp); LayLike(FinishBoat, fb); LayLike(FinishPin, fp);
            }
            else
            {
                // These casts rely on CreateLineMarks having just ensured that Start and Finish
                // gates exist.
                GateMark s = (GateMark)GetMark("Start"), f = (GateMark)GetMark("Finish");
                LayLike(s.GateA, sb); LayLike(s.GateB, sp); LayLike(f.GateA, fb); LayLike(f.GateB, fp);
            }
        }

        private static void LayLike(CourseMark mark, CourseMark from)
        {
            // Copies only a laid position, and never moves a mark that is already laid, so a gate
            // that was kept stays where it was.
            if (from != null && from.IsLaid && !mark.IsLaid)
                mark.Lay(from.Lat, from.Lon);
        }

        private void CreateLineMarks()
        {
            // Only names not yet present are added, so calling this again, as loading does, makes
            // no duplicates.
            if (_type == EventType.YachtRace)
            {
                foreach (string n in new[] { "StartBoat", "StartPin", "FinishBoat", "FinishPin" })
                    if (GetMark(n) == null)
                        AddMark(_marks, new CourseMark(_startTime, n, DefaultLat, DefaultLon, "DimGray"));
            }
            else
            {
                foreach (string n in new[] { "Start", "Finish" })
                    if (GetMark(n) == null)
                        AddMark(_marks, new GateMark(_startTime, n, DefaultLat, DefaultLon, "Yellow"));
            }
        }

        /// <summary>
        /// The context comes from the library folders: the year and month of the local start and
        /// the event folder name.
        /// </summary>
        public void SetContext(string eventFolderName)
        {
            NameContext = eventFolderName ?? string.Empty;
            YearContext = StartLocalTime.Year.ToString();
            // Year and month come from the local start; "MMM" without a format provider uses the
            // current culture, so the month abbreviation follows the user's language.
            MonthContext = StartLocalTime.ToString("MMM");
        }

        public string NameContext { get; private set; }
        public string YearContext { get; private set; }
        public string MonthContext { get; private set; }
        /// <summary>
        /// Year, month and name joined by single spaces; each part is "" until SetContext runs.
        /// </summary>
        public string FullNameContext { get { return YearContext + " " + MonthContext + " " + NameContext; } }

        public string YachtClass { get; set; }
        public bool RotateAutoReplay { get; set; }
        public string TimeZone { get; private set; }
        /// <summary>
        /// TimeZone and its offset are written to file only when this is true.
        /// </summary>
        public bool HasTimeZone { get { return !string.IsNullOrEmpty(TimeZone); } }
        public int UtcOffsetMin { get; private set; }
        public double DefaultLat { get; private set; }
        public double DefaultLon { get; private set; }

        public void SetDefaultLocation(double lat, double lon)
        {
            DefaultLat = lat;
            DefaultLon = lon;
        }

        public UploadRaceParms UploadParms { get; set; }
        public WindData Wind { get { return _wind; } }
        public Settings.Handicap HandicapMode { get; set; }
        public CourseType HandicapCourseType { get; set; }
        public AnalysisSettings AnalysisSettings { get { return Settings.Analysis; } }
        public RallySchedule RallySchedule { get; private set; }
        public RallyResults RallyResults { get; private set; }
        public RallyPenalties RallyPenalties { get; private set; }
        #endregion

        #region Start times and time window
        public DateTime StartTime { get { return _startTime; } }

        /// <summary>
        /// Moving the start moves the reference time of the marks and the wind with it.
        /// </summary>
        public DateTime StartLocalTime
        {
            get { return _startTime.ToLocalTime(); }
            set
            {
                DateTime utc = value.ToUniversalTime();
                // The finish time on station follows the start only while it is unset, that is,
                // still equal to the old start. The test must run before _startTime changes.
                if (_finishTimeOnStation == _startTime)
                    _finishTimeOnStation = utc;
                _startTime = utc;
                foreach (CourseMark m in _marks.Concat(_hazards))
                    m.UpdateReferenceTime(utc);
                _wind.UpdateReferenceTime(utc);
            }
        }

        /// <summary>
        /// Sets one start; the earliest start becomes the event start and the fleet offsets are
        /// measured from it again.
        /// </summary>
        public void SetStartLocalTime(int startIndex, DateTime local)
        {
            // With one fleet or an open start there is a single start time, so the event start is
            // simply moved.
            if (_fleets.Count <= 1 || StartAnalysisMode == StartMode.OpenStart)
            {
                StartLocalTime = local;
                return;
            }
            DateTime old = StartLocalTime;
            // Rebuilds the absolute starts from the old event start, changes one, then measures
            // every offset again from the earliest. Example: offsets 0 and 10 min at a start of
            // 10:00 are starts 10:00 and 10:10. Moving index 1 to 9:55 makes 9:55 the event start,
            // with offsets of 5 min and 0.
            List<DateTime> starts = _fleets.Select(f => old + f.StartOffset).ToList();
            // startIndex counts fleets in their current list order, before the Sort below.
            starts[startIndex] = local;
            DateTime first = starts.Min();
            for (int i = 0; i < _fleets.Count; i++)
                _fleets[i].StartOffset = starts[i] - first;
            StartLocalTime = first;
            // Fleets are re-sorted by FleetData's own ordering, so after this call an index may
            // refer to a different fleet.
            _fleets.Sort();
        }

        public DateTime GetStartTime(string fleet)
        {
            FleetData fd = FindFleet(fleet);
            // An unknown fleet, or no fleet name, starts with the event.
            return fd == null ? _startTime : DateUtils.AddTimeSpan(_startTime, fd.StartOffset);
        }

        public TimeSpan Span { get; set; }
        public int TrimMinutesPriorStart { get; set; } = 1;
        public int TrimMinutesAfterFinish { get; private set; }

        public DateTime FinishTimeOnStation
        {
            get { return _finishTimeOnStation; }
            set { _finishTimeOnStation = value; }
        }

        public bool IsSetFinishTimeOnStation { get { return _finishTimeOnStation != _startTime; } }
        public StartMode StartAnalysisMode { get; set; }
        /// <summary>
        /// At least one start even when no fleets are defined.
        /// </summary>
        public int NumStarts { get { return Math.Max(1, _fleets.Count); } }

        public void GotoTime(DateTime utc)
        {
            foreach (CourseMark m in _marks)
                m.GotoTime(utc);
        }

        /// <summary>
        /// A raw track matches when its time overlaps the event window, trim minutes included.
        /// </summary>
        public bool MatchCandidateRawTrack(RawTrack rawTrack)
        {
            // Raw tracks keep their times in local time.
            DateTime from = DateUtils.SubtractTimeSpan(StartLocalTime, TimeSpan.FromMinutes(TrimMinutesPriorStart));
            DateTime to = DateUtils.AddTimeSpan(StartLocalTime, Span + TimeSpan.FromMinutes(TrimMinutesAfterFinish));
            // Overlap test: the track starts no later than the window ends and ends no earlier
            // than it starts. Example: trim 1 min, span 60 min and 0 after the finish give a
            // window from one minute before the start to 60 minutes after it. A track ending 30
            // seconds before the start still matches.
            return rawTrack.FirstTime <= to && DateUtils.AddTimeSpan(rawTrack.FirstTime, rawTrack.Duration) >= from;
        }
        #endregion

        #region Fleets
        public bool UseFleets { get; set; }

        public List<FleetData> FleetData
        {
            get { return _fleets; }
            set { _fleets = value; }
        }

        public string[] GetFleets()
        {
            // Fleets with an empty name are left out.
            return _fleets.Where(f => f.Name.Length > 0).Select(f => f.Name).ToArray();
        }

        public string[] GetFleetsIfInUse()
        {
            return UseFleets ? GetFleets() : new string[0];
        }

        /// <summary>
        /// The event fleet a boat sails in: its own fleet when the event has it (fleet names are
        /// compared without case); "" when fleets are off or the fleet is unknown.
        /// </summary>
        public string MatchFleet(string trackeeFleet)
        {
            FleetData fd = UseFleets ? FindFleet(trackeeFleet) : null;
            return fd == null ? "" : fd.Name;
        }

        private FleetData FindFleet(string fleet)
        {
            // First name match ignoring case. A null or "" name finds nothing, which callers treat
            // as the default course and the event start.
            return string.IsNullOrEmpty(fleet) ? null : _fleets.Find(f => string.Equals(f.Name, fleet, StringComparison.OrdinalIgnoreCase));
        }

        public void RemoveFleetAt(int index)
        {
            _fleets.RemoveAt(index);
        }
        #endregion

        #region Course and marks
        public string[] DefaultCourse { get { return _defaultCourse; } }

        /// <summary>
        /// A fleet without a course of its own sails the default course.
        /// </summary>
        public string[] GetCourse(string fleet)
        {
            FleetData fd = FindFleet(fleet);
            // An unknown fleet name also gets the default course.
            return fd == null || fd.Course == null ? _defaultCourse : fd.Course;
        }

        public string GetCourseString(string fleet)
        {
            // Joined with single spaces, the same format Serialise writes.
            return string.Join(" ", GetCourse(fleet));
        }

        /// <summary>
        /// Sets the course of a fleet ("" for the default course), creates the marks it names and
        /// lays new ones on same-named landmarks (gate ends on landmarks named like the ends). Marks
        /// that no course uses any more are dropped.
        /// </summary>
        public void SetCourse(string fleet, string course, LandMarks landMarks)
        {
            // Names may be separated by spaces, tabs or commas, so "A, B C" gives A, B, C. An
            // empty string gives an empty course.
            string[] names = course.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
            // An unknown fleet name, such as "", sets the default course rather than adding a
            // fleet.
            FleetData fd = FindFleet(fleet);
            if (fd == null)
                _defaultCourse = names;
            else
                fd.Course = names;
            // Marks are created before pruning, so the new course's marks count as used.
            CreateCourseMarks(names, landMarks);
            HashSet<string> used = new HashSet<string>(_defaultCourse.Concat(_fleets.Where(f => f.Course != null).SelectMany(f => f.Course)));
            // Start and finish line marks are always kept. Any other mark not named by the default
            // course or by any fleet course is dropped.
            _marks.RemoveAll(m => !IsLineMark(m) && !used.Contains(m.Name));
        }

        private void CreateCourseMarks(string[] names, LandMarks landMarks)
        {
            foreach (string name in names)
            {
                // An existing mark of that name is kept where it is and not re-laid on the
                // landmark.
                if (GetMark(name) != null)
                    continue;
                // GateMark.IsGateMark decides from the name alone whether a gate is created.
                if (GateMark.IsGateMark(name))
                {
                    GateMark gm = new GateMark(_startTime, name, DefaultLat, DefaultLon, "Yellow");
                    LayOnLandMark(gm.GateA, landMarks);
                    LayOnLandMark(gm.GateB, landMarks);
                    AddMark(_marks, gm);
                }
                else
                {
                    CourseMark cm = new CourseMark(_startTime, name, DefaultLat, DefaultLon, "Blue");
                    LayOnLandMark(cm, landMarks);
                    AddMark(_marks, cm);
                }
            }
        }

        private static void LayOnLandMark(CourseMark mark, LandMarks landMarks)
        {
            // Names must match exactly, case included. A null landmark list, as when loading, lays
            // nothing, and the mark stays at the default location.
            ILandMark lm = landMarks == null ? null : landMarks.Content.Find(l => l.Name == mark.Name);
            if (lm != null)
                mark.Lay(lm.Lat, lm.Lon);
        }

        private static bool IsLineMark(CourseMark m)
        {
            // IsStart or IsFinish on the mark decides this; such marks survive course changes.
            return m.IsStart || m.IsFinish;
        }

        public bool FinishAtStart { get; set; }

        public CourseMark Start { get { return _type == EventType.YachtRace ? StartBoat : GetMark("Start"); } }
        public CourseMark Finish
        {
            get
            {
                // With FinishAtStart the finish is the start line or gate itself.
                if (FinishAtStart)
                    return Start;
                return _type == EventType.YachtRace ? FinishBoat : GetMark("Finish");
            }
        }
        public CourseMark StartBoat { get { return GetMark("StartBoat"); } }
        public CourseMark StartPin { get { return GetMark("StartPin"); } }
        public CourseMark FinishBoat { get { return FinishAtStart ? StartBoat : GetMark("FinishBoat"); } }
        public CourseMark FinishPin { get { return FinishAtStart ? StartPin : GetMark("FinishPin"); } }

        public LatLon StartLocation { get { return LineCentre(StartBoat, StartPin, Start); } }
        public LatLon FinishLocation { get { return LineCentre(FinishBoat, FinishPin, Finish); } }

        private LatLon LineCentre(CourseMark boat, CourseMark pin, CourseMark gate)
        {
            // Yacht race: the plain mean of the boat and pin latitudes and longitudes. Otherwise:
            // the gate's own position.
            if (_type == EventType.YachtRace)
                return new LatLon((boat.Lat + pin.Lat) / 2.0, (boat.Lon + pin.Lon) / 2.0);
            return new LatLon(gate.Lat, gate.Lon);
        }

        public CourseMark GetMark(string name)
        {
            return _marks.Find(m => m.Name == name);
        }

        public CourseMark GetMarkByIndex(IList<string> course, int index)
        {
            return GetMark(course[index]);
        }

        /// <summary>
        /// The mark at the end of a leg: course mark i, or the finish just after the course.
        /// </summary>
        public CourseMark GetMarkByLeg(string fleet, Track track, int leg)
        {
            string[] course = GetCourse(fleet);
            // Leg i ends at course mark i, and leg == course length ends at the finish. Anything
            // outside 0..length gives null, which GetMarkLocation turns into the finish location.
            if (leg < 0 || leg > course.Length)
                return null;
            return leg == course.Length ? Finish : GetMark(course[leg]);
        }

        public LatLon GetMarkLocation(string fleet, Track track, int leg, DateTime utc)
        {
            CourseMark mark = GetMarkByLeg(fleet, track, leg);
            // A course mark's position is taken at the given time, so a moving mark is followed;
            // the finish location uses current positions.
            return mark == null ? FinishLocation : mark.GetPositionAtTime(utc);
        }

        public IEnumerable<CourseMark> ListMarks()
        {
            return _marks;
        }

        public IList<TrackData> ListMarkTracks()
        {
            List<TrackData> tracks = new List<TrackData>();
            foreach (CourseMark m in _marks.Concat(_hazards))
            {
                GateMark gm = m as GateMark;
                // A gate contributes the tracks of its two ends, not a track of its own; plain
                // marks and hazards contribute their own.
                foreach (CourseMark cm in gm == null ? new[] { m } : new[] { gm.GateA, gm.GateB })
                    if (cm.TrackData != null)
                        tracks.Add(cm.TrackData);
            }
            return tracks;
        }

        /// <summary>
        /// A track of a course-mark boat named like a mark (or a gate end) positions that mark;
        /// an update appends its records to the mark's track.
        /// </summary>
        public bool MatchTrackToCourseMark(TrackData td, bool isUpdate)
        {
            // Only trackees whose craft type is course mark qualify.
            if (td.Trackee == null || td.Trackee.CraftType != Trackee.Craft.CourseMark)
                return false;
            string name = td.Trackee.Name;
            CourseMark mark = null;
            // Marks are searched before hazards, and the first match wins. A gate matches on its
            // end names, never on its own name.
            foreach (CourseMark m in _marks.Concat(_hazards))
            {
                GateMark gm = m as GateMark;
                if (gm == null && m.Name == name)
                    mark = m;
                else if (gm != null)
                    mark = gm.GateA.Name == name ? gm.GateA : gm.GateB.Name == name ? gm.GateB : mark;
                if (mark != null)
                    break;
            }
            if (mark == null)
                return false;
            // An update merges the new records into the existing track; otherwise the given track
            // replaces whatever the mark had.
            if (isUpdate && mark.TrackData != null)
                mark.TrackData.UpdateRecords(td, this);
            else
                mark.TrackData = td;
            return true;
        }

        public TrackBounds CourseBounds
        {
            get
            {
                TrackBounds tb = new TrackBounds();
                // Only laid marks and hazards widen the bounds; with none laid, the bounds stay as
                // Initialize left them.
                tb.Initialize();
                foreach (CourseMark m in _marks.Concat(_hazards))
                    if (m.IsLaid)
                        tb.AddLatLon(m.Lat, m.Lon);
                return tb;
            }
        }

        /// <summary>
        /// Metres from the end of a leg to the finish along the course: leg 0 ends at the start,
        /// leg i at course mark i-1.
        /// </summary>
        public double ComputeDistanceToFinishFromEndOfLeg(string fleet, int leg, Track track)
        {
            // The route is: start, each course mark of the fleet, finish. Example: course A B
            // gives S, A, B, F. Leg 0 sums S-A, A-B and B-F; leg 2 sums only B-F; leg 3 and beyond
            // give 0; a negative leg counts as 0. Every course name must have a mark.
            List<LatLon> route = new List<LatLon> { StartLocation };
            route.AddRange(GetCourse(fleet).Select(n => new LatLon(GetMark(n).Lat, GetMark(n).Lon)));
            route.Add(FinishLocation);
            double dist = 0.0;
            for (int i = Math.Max(0, leg); i < route.Count - 1; i++)
                dist += TtMath.ComputeDistance(route[i].Lat, route[i].Lon, route[i + 1].Lat, route[i + 1].Lon);
            return dist;
        }

        public double DistanceToFinishFromEndOfLeg(int leg, Track track)
        {
            // Uses the default course, since "" never matches a fleet.
            return ComputeDistanceToFinishFromEndOfLeg("", leg, track);
        }

        public double ComputeDistanceToLegFromEndOfLeg(string fleet, int fromLeg, int toLeg, Track track)
        {
            // The difference of two distances to the finish: for course A B, fromLeg 0 and toLeg 2
            // give S-A plus A-B. Swapped legs give a negative value.
            return ComputeDistanceToFinishFromEndOfLeg(fleet, fromLeg, track) - ComputeDistanceToFinishFromEndOfLeg(fleet, toLeg, track);
        }

        /// <summary>
        /// One lap round the course marks, back to the first.
        /// </summary>
        public double CalculateVariableLapsLapLength(string fleet)
        {
            string[] course = GetCourse(fleet);
            double dist = 0.0;
            for (int i = 0; i < course.Length; i++)
            {
                // The modulo wraps the last mark back to the first, so course A B C sums A-B, B-C
                // and C-A. An empty course gives 0, and a one-mark course gives A-A, also 0.
                CourseMark a = GetMark(course[i]), b = GetMark(course[(i + 1) % course.Length]);
                dist += TtMath.ComputeDistance(a.Lat, a.Lon, b.Lat, b.Lon);
            }
            return dist;
        }

        /// <summary>
        /// The next turn (a mark that is not a gate) after the given mark in the rally course;
        /// null past the last turn.
        /// </summary>
        public CourseMark RallyNextMark(CourseMark mark)
        {
            // Rally navigation uses the default course only. A mark not in it gives -1, so the
            // search starts at the first entry and returns the first turn.
            int ix = Array.IndexOf(_defaultCourse, mark.Name);
            for (int i = ix + 1; i < _defaultCourse.Length; i++)
                if (!GateMark.IsGateMark(_defaultCourse[i]))
                    return GetMark(_defaultCourse[i]);
            return null;
        }

        /// <summary>
        /// The turn before the given mark in the rally course, or the start.
        /// </summary>
        public CourseMark RallyFindPreviousRoundingMark(CourseMark mark)
        {
            int ix = Array.IndexOf(_defaultCourse, mark.Name);
            // A mark not in the course searches from the end, giving the last turn. When there is
            // no earlier turn, the start is returned.
            for (int i = (ix < 0 ? _defaultCourse.Length : ix) - 1; i >= 0; i--)
                if (!GateMark.IsGateMark(_defaultCourse[i]))
                    return GetMark(_defaultCourse[i]);
            return Start;
        }

        #endregion

        #region Hazards
        public List<CourseMark> ListHazards()
        {
            return _hazards;
        }

        public CourseMark GetHazard(string name)
        {
            return _hazards.Find(h => h.Name == name);
        }

        public CourseMark SetHazard(string name, double lat, double lon, string color)
        {
            CourseMark hazard = GetHazard(name);
            // A new hazard is created as a fixed mark and added through AddMark; an existing one
            // of the same name is moved and recoloured in place.
            if (hazard == null)
                AddMark(_hazards, hazard = new CourseMark(_startTime, name, lat, lon, color, CourseMark.MarkType.Fixed));
            hazard.Set(lat, lon, color);
            // Set on every call, so even a hazard that was read unlaid counts as laid afterwards.
            hazard.IsLaid = true;
            return hazard;
        }

        public void DeleteHazard(CourseMark hazard)
        {
            _hazards.Remove(hazard);
        }

        public void DeleteHazards()
        {
            _hazards.Clear();
        }
        #endregion

        #region Results
        public Result GetResult(TrackData td)
        {
            Result result;
            // The override keeps its own values but takes the code now detected on the track, so a
            // re-analysis shows through.
            if (_overrides.TryGetValue(td.Trackee.Name, out result))
                return result.WithDetectedCode(td.ResultCode);
            // Without an override, the result comes from the detected code alone.
            return new Result(td.ResultCode);
        }

        public void OverrideResult(TrackData td, Result result)
        {
            // Keyed by trackee name, so tracks with the same trackee name share one override, and
            // renaming needs RenameResult.
            _overrides[td.Trackee.Name] = result;
        }

        public void ResetResult(TrackData td)
        {
            _overrides.Remove(td.Trackee.Name);
        }

        /// <summary>
        /// Gets a copy, so the caller can keep it to undo changes.
        /// </summary>
        public Dictionary<string, Result> ResultOverrides
        {
            get { return new Dictionary<string, Result>(_overrides); }
            // The setter copies as well, so the caller's dictionary can change later without
            // touching the event.
            set { _overrides = new Dictionary<string, Result>(value); }
        }

        public void PruneOverrides(TrackDataList tdl)
        {
            HashSet<string> names = new HashSet<string>();
            for (int i = 0; i < tdl.Count; i++)
                names.Add(tdl[i].Trackee.Name);
            // ToList collects the names first, because removing entries while enumerating Keys
            // would throw.
            foreach (string name in _overrides.Keys.Where(n => !names.Contains(n)).ToList())
                _overrides.Remove(name);
        }

        public void RenameResult(string oldName, string newName)
        {
            Result result;
            // Moves the override to the new name, replacing any already there. Nothing happens if
            // the old name had none.
            if (_overrides.TryGetValue(oldName, out result))
            {
                _overrides.Remove(oldName);
                _overrides[newName] = result;
            }
        }
        #endregion

        #region Serialisation
        private void AddMark(List<CourseMark> list, CourseMark mark)
        {
            // Every list entry passes through here, so its drag reaches CourseMarkMovedEvent
            // subscribers.
            mark.CourseMarkDraggedEvent += HandleMarkMoved;
            list.Add(mark);
        }

        private void HandleMarkMoved(CourseMark mark, double oldLat, double oldLon)
        {
            // Does nothing when no one has subscribed.
            if (CourseMarkMovedEvent != null)
                CourseMarkMovedEvent(mark, oldLat, oldLon);
        }

        private static string[] SplitCourse(string course)
        {
            // Reading splits on spaces only, matching the single spaces Serialise joins with.
            return course.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Writes the content of the EventData element; Type comes first, so it can be read without
        /// a full load, and StartTime before the marks and wind that refer to it.
        /// </summary>
        public void Serialise(StreamingXmlWriter xw)
        {
            xw.WriteElementString("Type", _type.ToString());
            xw.WriteElementString("StartTime", DateUtils.UtcToStringNoMs(_startTime));
            // Span is stored as seconds with invariant formatting and read back through
            // TtMath.ParseDouble.
            xw.WriteElementString("Span", Span.TotalSeconds.ToString(TtMath.NumberFormat));
            xw.WriteElementString("TrimMinutes", TrimMinutesPriorStart.ToString());
            xw.WriteElementString("TrimMinutesAfterFinish", TrimMinutesAfterFinish.ToString());
            xw.WriteElementString("FinishTimeOnStation", DateUtils.UtcToStringNoMs(_finishTimeOnStation));
            xw.WriteElementString("StartMode", StartAnalysisMode.ToString());
            // Booleans are stored as "1" or "0"; the reader treats anything other than "1" as
            // false.
            xw.WriteElementString("UseFleets", UseFleets ? "1" : "0");
            xw.WriteElementString("FinishAtStart", FinishAtStart ? "1" : "0");
            xw.WriteElementString("RotateAutoReplay", RotateAutoReplay ? "1" : "0");
            xw.WriteElementString("YachtClass", YachtClass);
            // The offset goes in an attribute and the zone name in the text. They are read at the
            // start and at the end of the element respectively.
            if (HasTimeZone)
            {
                xw.WriteStartElement("TimeZone");
                xw.WriteAttributeString("offset", UtcOffsetMin.ToString());
                xw.WriteString(TimeZone);
                xw.WriteEndElement();
            }
            xw.WriteStartElement("DefaultLocation");
            xw.WriteAttributeString("lat", DefaultLat.ToString("F8", TtMath.NumberFormat));
            xw.WriteAttributeString("lon", DefaultLon.ToString("F8", TtMath.NumberFormat));
            xw.WriteEndElement();
            xw.WriteStartElement("Handicap");
            // Handicap mode is stored as its number and course type as its name; the reader parses
            // them the same way.
            xw.WriteAttributeString("mode", ((int)HandicapMode).ToString());
            xw.WriteAttributeString("course", HandicapCourseType.ToString());
            xw.WriteEndElement();
            xw.WriteElementString("Course", string.Join(" ", _defaultCourse));
            foreach (FleetData fd in _fleets)
            {
                xw.WriteStartElement("Fleet");
                xw.WriteAttributeString("name", fd.Name);
                xw.WriteAttributeString("offset", fd.StartOffset.TotalSeconds.ToString(TtMath.NumberFormat));
                // A course attribute is written only for fleets with their own course. When it is
                // absent the reader gives null, so the fleet goes on sailing the default course.
                if (fd.Course != null)
                    xw.WriteAttributeString("course", string.Join(" ", fd.Course));
                xw.WriteEndElement();
            }
            // Only laid marks are written; all hazards are written. Unlaid line and course marks
            // are recreated when the closing EventData element is read.
            foreach (CourseMark m in _marks.Where(m => m.IsLaid))
                m.Serialise(xw);
            if (_hazards.Count > 0)
            {
                xw.WriteStartElement("Hazards");
                foreach (CourseMark h in _hazards)
                    h.Serialise(xw);
                xw.WriteEndElement();
            }
            _wind.Save(xw);
            // The rally schedule is written only for LogRally events.
            if (_type == EventType.LogRally)
                RallySchedule.Serialise(xw);
            if (UploadParms != null)
                UploadParms.Save(xw);
            foreach (KeyValuePair<string, Result> kv in _overrides)
            {
                xw.WriteStartElement("Result");
                xw.WriteAttributeString("name", kv.Key);
                xw.WriteAttributeString("code", kv.Value.Code.ToString());
                xw.WriteAttributeString("detected", kv.Value.DetectedCode.ToString());
                // Finish time is stored in seconds. The detected code is stored too, so the
                // override's base result can be rebuilt on loading.
                xw.WriteAttributeString("finish", kv.Value.FinishTime.TotalSeconds.ToString(TtMath.NumberFormat));
                xw.WriteAttributeString("place", kv.Value.PlaceAdjustment.ToString());
                xw.WriteEndElement();
            }
        }

        public void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader)
        {
            switch (elementName)
            {
                case "Mark":
                    // Which list a Mark joins depends on _inHazards. _startTime is already known
                    // here, because StartTime is written before the marks.
                    AddMark(_inHazards ? _hazards : _marks, new CourseMark("", _startTime, reader));
                    break;
                case "GateMark":
                    // The gate reads its own Mark and the two end Marks inside this element.
                    AddMark(_marks, new GateMark("", _startTime, reader));
                    break;
                case "Hazards":
                    _inHazards = true;
                    break;
                case "Wind":
                    _wind.Restore(reader);
                    break;
                case "Schedule":
                    RallySchedule.Restore(reader);
                    break;
                case "UploadParms":
                    UploadParms = new UploadRaceParms(reader);
                    break;
                case "Fleet":
                    // A missing course attribute gives null, meaning the default course. The name
                    // and offset attributes must be present, or the lookup throws.
                    _fleets.Add(new FleetData(attributes["name"], TimeSpan.FromSeconds(TtMath.ParseDouble(attributes["offset"])),
                        attributes.ContainsKey("course") ? SplitCourse(attributes["course"]) : null));
                    break;
                case "TimeZone":
                    // The offset comes from the attribute here; the zone name arrives as text in
                    // ReadXmlEndElement.
                    UtcOffsetMin = int.Parse(attributes["offset"]);
                    break;
                case "DefaultLocation":
                    SetDefaultLocation(TtMath.ParseDouble(attributes["lat"]), TtMath.ParseDouble(attributes["lon"]));
                    break;
                case "Handicap":
                    // int.Parse and EnumParse throw on unreadable values, which stops the load.
                    HandicapMode = (Settings.Handicap)int.Parse(attributes["mode"]);
                    HandicapCourseType = (CourseType)TtUtils.EnumParse(typeof(CourseType), attributes["course"]);
                    break;
                case "Result":
                    // The result is built from the detected code; then the stored code, finish
                    // time and place adjustment are applied in turn.
                    _overrides[attributes["name"]] = new Result(ResultCodeExtensions.FromString(attributes["detected"]))
                        .WithCode(ResultCodeExtensions.FromString(attributes["code"]))
                        .WithFinishTime(TimeSpan.FromSeconds(TtMath.ParseDouble(attributes["finish"])))
                        .WithPlaceAdjustment(int.Parse(attributes["place"]));
                    break;
            }
        }

        public void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
        {
            switch (elementName)
            {
                case "Type":
                    _type = (EventType)TtUtils.EnumParse(typeof(EventType), content);
                    break;
                case "StartTime":
                    // Also resets the finish time on station to "unset". The FinishTimeOnStation
                    // element, written after StartTime, then sets it again.
                    _startTime = _finishTimeOnStation = DateUtils.DateFromDateTimeString(content);
                    // The wind was made in Init with the construction time and now takes the start
                    // that was read.
                    _wind.UpdateReferenceTime(_startTime);
                    break;
                case "Span":
                    Span = TimeSpan.FromSeconds(TtMath.ParseDouble(content));
                    break;
                case "TrimMinutes":
                    TrimMinutesPriorStart = int.Parse(content);
                    break;
                case "TrimMinutesAfterFinish":
                    TrimMinutesAfterFinish = int.Parse(content);
                    break;
                case "FinishTimeOnStation":
                    _finishTimeOnStation = DateUtils.DateFromDateTimeString(content);
                    break;
                case "StartMode":
                    StartAnalysisMode = (StartMode)TtUtils.EnumParse(typeof(StartMode), content);
                    break;
                case "UseFleets":
                    // Anything other than "1" reads as false.
                    UseFleets = content == "1";
                    break;
                case "FinishAtStart":
                    FinishAtStart = content == "1";
                    break;
                case "RotateAutoReplay":
                    RotateAutoReplay = content == "1";
                    break;
                case "YachtClass":
                    YachtClass = content;
                    break;
                case "TimeZone":
                    TimeZone = content;
                    break;
                case "Course":
                    _defaultCourse = SplitCourse(content);
                    break;
                case "Hazards":
                    _inHazards = false;
                    break;
                case "EventData":
                    // At the end of the element, line marks are made for the type that was read,
                    // then marks for every name in any course, so unlaid marks skipped when saving
                    // exist again. No landmarks are passed, so these stay at the default location.
                    CreateLineMarks();
                    CreateCourseMarks(_defaultCourse.Concat(_fleets.Where(f => f.Course != null).SelectMany(f => f.Course)).ToArray(), null);
                    break;
            }
        }
        #endregion
    }
}
