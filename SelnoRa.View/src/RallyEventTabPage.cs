/*
 * Edits the current event only when it is a log rally; otherwise Rally is null and each handler
 * does nothing. Marks are added in course order by passing the whole course string to SetCourse.
 * The mark being placed is the last one, or a separate finish until it is laid. A mark is placed
 * from typed latitude/longitude, by distance and bearing from the previous rounding mark, by gate
 * distance along the leg, or by clicking the plot. ShowEvent copies the model into the controls
 * under _populating and runs again on every event or mark change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Framework.Modules;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Tab page that builds and edits a navigation rally event: turns and gates added in course
    /// order, each placed by lat/lon, by distance and bearing from the previous turn, by distance
    /// along the leg (gates) or on the map; then schedule, rules, simulation and save.
    /// </summary>
    internal class RallyEventTabPage : TabPageBase
    {
        // Half the width of a gate laid across its leg.
        private const double GateHalfWidthMeter = 100.0;

        private TrackDataList _tdList;
        private TrackLibrarian _trackLibrarian;
        private SaveData _saveData;
        private TrackPlotter _trackPlot;
        private Label _lbName, _lbCourse, _lbTask;
        private DateTimePicker _dtStart;
        private ComboBox _cmbInterval;
        private CheckBox _cbFinishAtStart;
        private TextBox _tbLat, _tbLon, _tbDist, _tbBearing, _tbGateDist;
        /// <summary>
        /// True while ShowEvent writes model values into the controls. The start, interval and
        /// finish-at-start handlers return early while it is set, so filling the controls never
        /// writes those values back into the rally.
        /// </summary>
        private bool _populating;

        public RallyEventTabPage(TabControl tabControl, TabPage tabPage, TrackDataList tdList, TrackLibrarian trackLibrarian,
            SaveData saveData, TrackPlotter trackPlot,
            Label lbRallyEventName, Button btRallyRename, DateTimePicker dtRallyStart, ComboBox cmbRallyInterval,
            Button btRallyAddTurn, Button btRallyAddGate, Button btRallyDeleteLast,
            Label lbRallyCourse, CheckBox cbRallyFinishAtStart, Label lbRallyTask, Label lbRallyLat, Label lbRallyLon,
            Label lbRallyDist, Label lbRallyBearing, Label lbRallyDistTurn,
            Button btRallyApplyLatLong, Button btRallyApplyDistBrng, Button btRallyApplyDistTurn, RadioButton rbTrue, RadioButton rbMagnetic,
            TextBox tbRallyLat, TextBox tbRallyLon, TextBox tbRallyDist, TextBox tbRallyBearing, TextBox tbRallyGateDistFromTurn,
            Button btRallyLay, Button btRallySchedule, Button btRallyRules, Button btSimulate, Button btRallySaveEvent)
            : base(tabControl, tabPage)
        {
            _tdList = tdList;
            _trackLibrarian = trackLibrarian;
            _saveData = saveData;
            _trackPlot = trackPlot;
            _lbName = lbRallyEventName;
            _lbCourse = lbRallyCourse;
            _lbTask = lbRallyTask;
            _dtStart = dtRallyStart;
            _cmbInterval = cmbRallyInterval;
            _cbFinishAtStart = cbRallyFinishAtStart;
            _tbLat = tbRallyLat;
            _tbLon = tbRallyLon;
            _tbDist = tbRallyDist;
            _tbBearing = tbRallyBearing;
            _tbGateDist = tbRallyGateDistFromTurn;
            // The distance boxes are in the rally length unit; MeterFromRally converts typed
            // values back to metres.
            lbRallyDist.Text = "Dist (" + Settings.Rally.LengthUnitsName + ")";
            lbRallyDistTurn.Text = "Gate dist from turn (" + Settings.Rally.LengthUnitsName + ")";
            // No declination source is at hand, so bearings are entered true.
            rbTrue.Checked = true;
            rbMagnetic.Enabled = false;
            // ShowEvent selects an item by StartIntervalIndex, so the items stay in the order
            // RallySchedule returns them.
            _cmbInterval.Items.AddRange(RallySchedule.GetStartIntervalChoices());

            btRallyRename.Click += HandleRename;
            btRallyAddTurn.Click += delegate { AddMark(false); };
            btRallyAddGate.Click += delegate { AddMark(true); };
            btRallyDeleteLast.Click += HandleDeleteLast;
            btRallyApplyLatLong.Click += HandleApplyLatLon;
            btRallyApplyDistBrng.Click += HandleApplyDistBrng;
            btRallyApplyDistTurn.Click += HandleApplyDistTurn;
            btRallyLay.Click += HandleLay;
            btRallySchedule.Click += HandleSchedule;
            btRallyRules.Click += HandleRules;
            btSimulate.Click += HandleSimulate;
            btRallySaveEvent.Click += HandleSave;
            _dtStart.ValueChanged += HandleStartChanged;
            _cmbInterval.SelectedIndexChanged += HandleIntervalChanged;
            _cbFinishAtStart.CheckedChanged += HandleFinishAtStart;
            // Changes made elsewhere, such as a mark moved on the plot, refresh the page through
            // these two events.
            _tdList.EventDataChangedEvent += ShowEvent;
            _tdList.CourseMarkMovedEvent += delegate { ShowEvent(); };
        }

        public override void TabPageSelected()
        {
            ShowEvent();
        }

        protected override Feature[] Feature()
        {
            return new Feature[] { SelnoRa.Framework.Modules.Feature.LogEdit };
        }

        private EventData Rally
        {
            // Null for no event or any other event type; every caller treats null as nothing to
            // edit.
            get { return _tdList.EventData != null && _tdList.EventData.Type == EventData.EventType.LogRally ? _tdList.EventData : null; }
        }

        /// <summary>
        /// Starts a new rally at the next whole hour, centred where the plot is, finishing at the start.
        /// </summary>
        public void Populate()
        {
            // Today's date plus the current hour plus one. At 14:25 this gives 15:00 today; at
            // 23:10 it gives 00:00 the next day.
            DateTime start = DateTime.Now.Date.AddHours(DateTime.Now.Hour + 1);
            EventData ed = new EventData(EventData.EventType.LogRally, start, TimeSpan.FromHours(6));
            LatLon centre = _trackPlot.GetCenterLatLon();
            ed.SetDefaultLocation(centre.Lat, centre.Lon);
            // An empty context leaves the rally unnamed. ShowEvent shows it as "(unnamed rally)",
            // and HandleSave asks for a name first.
            ed.SetContext("");
            ed.FinishAtStart = true;
            _tdList.EventData = ed;
            ShowEvent();
        }

        private CourseMark LastMark
        {
            get
            {
                EventData ed = Rally;
                if (ed == null) return null;
                // With no turns or gates yet, the start counts as the last mark, so the first
                // added mark is measured from it.
                return ed.DefaultCourse.Length == 0 ? ed.Start : ed.GetMark(ed.DefaultCourse[ed.DefaultCourse.Length - 1]);
            }
        }

        // The mark being placed: the last one of the course, or a finish apart from the start
        // until it is laid.
        private CourseMark CurrentMark
        {
            get
            {
                EventData ed = Rally;
                // With FinishAtStart off and the finish not laid, the finish is placed first. Once
                // the finish is laid, or when the rally finishes at the start, the last course
                // mark is edited.
                return ed != null && !ed.FinishAtStart && !ed.Finish.IsLaid ? ed.Finish : LastMark;
            }
        }

        private static string MarkName(CourseMark mark)
        {
            // In the course a gate appears as its centre mark, and the user sees the name of its A
            // side instead.
            return mark is GateMark && mark.Type == CourseMark.MarkType.GateMarkCenter ? ((GateMark)mark).GateA.Name : mark.Name;
        }

        private void ShowEvent()
        {
            EventData ed = Rally;
            _populating = true;
            _lbName.Text = ed == null ? "No rally: use Create Races" : (ed.NameContext.Length == 0 ? "(unnamed rally)" : ed.NameContext);
            if (ed != null)
            {
                _dtStart.Value = ed.StartLocalTime;
                _cmbInterval.SelectedIndex = ed.RallySchedule.StartIntervalIndex;
                _cbFinishAtStart.Checked = ed.FinishAtStart;
                // For example, a course of T1 then a gate reads "Start, T1, <gate A name>, Finish
                // at start".
                _lbCourse.Text = string.Join(", ", new[] { "Start" }.Concat(ed.DefaultCourse.Select(n => MarkName(ed.GetMark(n)))).Concat(new[] { ed.FinishAtStart ? "Finish at start" : "Finish" }));
                CourseMark mark = CurrentMark;
                _lbTask.Text = "Position " + MarkName(mark) + (mark.IsLaid ? "" : " (not yet laid)");
                _tbLat.Text = mark.IsLaid ? TtMath.FormatLatitude(mark.Lat) : "";
                _tbLon.Text = mark.IsLaid ? TtMath.FormatLongitude(mark.Lon) : "";
                CourseMark prev = ed.RallyFindPreviousRoundingMark(mark);
                // The previous rounding mark equals the mark itself when nothing precedes it. In
                // that case, or when either mark is unlaid, the distance and bearing boxes keep
                // their old text.
                if (mark.IsLaid && prev != mark && prev.IsLaid)
                {
                    // Distance is computed in metres and shown in rally units to three decimals.
                    // Bearing is shown to one decimal.
                    _tbDist.Text = Settings.Rally.LengthFromMeter(TtMath.ComputeDistance(prev.Lat, prev.Lon, mark.Lat, mark.Lon)).ToString("F3", TtMath.NumberFormat);
                    _tbBearing.Text = TtMath.ComputeAngle(prev.Lat, prev.Lon, mark.Lat, mark.Lon).ToString("F1", TtMath.NumberFormat);
                }
            }
            _populating = false;
            _trackPlot.Invalidate();
        }

        /// <summary>
        /// Rally units are nautical miles unless the rally uses the default length units. Then feet
        /// are converted to metres, and any other default unit is passed through as metres.
        /// </summary>
        private static double MeterFromRally(string text)
        {
            double dist = TtMath.ParseDouble(text);
            if (!Settings.Rally.UseDefaultLengthUnits)
                return TtMath.LengthMeterFromNM(dist);
            return Settings.DefaultLengthUnits == Settings.LengthUnits.Feet ? TtMath.LengthMeter(dist) : dist;
        }

        private void HandleRename(object sender, EventArgs e)
        {
            EventData ed = Rally;
            if (ed == null) return;
            // A named rally already in the library is renamed through the librarian, and the
            // returned name becomes the context. Otherwise only the bare name is asked for, and
            // SetName adds the start day.
            bool saved = ed.NameContext.Length > 0 && TrackLibrarian.HasEventData(ed);
            using (EventRename dlg = saved ? new EventRename(_trackLibrarian, ed.YearContext, ed.MonthContext, ed.NameContext)
                                           : new EventRename(NameOf(ed), "Name of the rally"))
            {
                if (dlg.ShowDialog(_trackPlot.FindForm()) == DialogResult.OK)
                    if (saved) ed.SetContext(dlg.NewName); else SetName(ed, dlg.NewName);
            }
            // Listeners are notified whether or not the dialog was accepted.
            _tdList.NotifyEventDataChanged();
            ShowEvent();
        }

        private void HandleStartChanged(object sender, EventArgs e)
        {
            EventData ed = Rally;
            if (_populating || ed == null) return;
            // The shift in start time, e.g. +30 minutes, goes to AdjustCustomStartOffsets. The
            // name is rebuilt because the folder name holds the start day.
            TimeSpan change = _dtStart.Value - ed.StartLocalTime;
            ed.SetStartLocalTime(0, _dtStart.Value);
            ed.RallySchedule.AdjustCustomStartOffsets(change);
            SetName(ed, NameOf(ed));
        }

        // A rally's library folder is named as Create Races names a race: its start day, then its name.
        private static void SetName(EventData ed, string name)
        {
            ed.SetContext(name.Length == 0 ? "" : TrackLibrary.EventFolderName(ed.StartLocalTime, name));
        }

        private static string NameOf(EventData ed)
        {
            // Drops everything up to and including the first space. A context without a space is
            // returned whole (IndexOf gives -1, so Substring(0)), and an empty context gives "".
            return ed.NameContext.Substring(ed.NameContext.IndexOf(' ') + 1);
        }

        private void HandleIntervalChanged(object sender, EventArgs e)
        {
            if (!_populating && Rally != null)
                Rally.RallySchedule.StartIntervalName = (string)_cmbInterval.SelectedItem;
        }

        private void HandleFinishAtStart(object sender, EventArgs e)
        {
            if (!_populating && Rally != null)
            {
                Rally.FinishAtStart = _cbFinishAtStart.Checked;
                ShowEvent();
            }
        }

        // A new turn or gate follows the last mark, which must have its position first.
        private void AddMark(bool gate)
        {
            EventData ed = Rally;
            if (ed == null) return;
            CourseMark last = LastMark;
            // An empty course has only the start behind it, and the start does not need a position
            // before the first mark is added.
            if (ed.DefaultCourse.Length > 0 && !last.IsLaid)
            {
                MessageBox.Show("Give " + MarkName(last) + " a position before adding another mark.", "Rally Course",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Turns and gates are numbered separately. With T1, G1-G1 and T2 in the course, the
            // next gate is G2-G2 and the next turn T3. A gate goes into the course string as this
            // paired name.
            int n = ed.DefaultCourse.Count(c => GateMark.IsGateMark(c) == gate) + 1;
            string name = gate ? "G" + n + "-G" + n : "T" + n;
            // SetCourse takes the whole course as one space-separated string, so adding a mark
            // means appending its name and passing the full list again.
            ed.SetCourse("", string.Join(" ", ed.DefaultCourse.Concat(new[] { name })), _tdList.LandMarks);
            // A gate is placed at once if a gate distance is already typed in.
            if (gate && _tbGateDist.Text.Trim().Length > 0)
                LayGate((GateMark)ed.GetMark(name));
            ShowEvent();
        }

        private void HandleDeleteLast(object sender, EventArgs e)
        {
            EventData ed = Rally;
            if (ed == null || ed.DefaultCourse.Length == 0) return;
            // The last name is dropped and the course rebuilt, so only the most recent mark can be
            // removed.
            ed.SetCourse("", string.Join(" ", ed.DefaultCourse.Take(ed.DefaultCourse.Length - 1)), _tdList.LandMarks);
            ShowEvent();
        }

        private void HandleApplyLatLon(object sender, EventArgs e)
        {
            // Typing a position cancels any click-to-lay still waiting on the plot.
            _trackPlot.CancelLayMark();
            CourseMark mark = CurrentMark;
            double lat = TtMath.ParseLat(_tbLat.Text), lon = TtMath.ParseLon(_tbLon.Text);
            // If either box does not parse (NaN), the mark stays where it was, and ShowEvent then
            // refills the boxes from the model.
            if (mark != null && !double.IsNaN(lat) && !double.IsNaN(lon))
                mark.Lay(lat, lon);
            ShowEvent();
        }

        private void HandleApplyDistBrng(object sender, EventArgs e)
        {
            _trackPlot.CancelLayMark();
            CourseMark mark = CurrentMark;
            if (mark == null) return;
            CourseMark prev = Rally.RallyFindPreviousRoundingMark(mark);
            // The start has no previous mark, and an unlaid previous mark gives no origin to
            // measure from.
            if (prev == mark || !prev.IsLaid)
            {
                MessageBox.Show("Distance and bearing are taken from " + MarkName(prev) + ", which has no position yet.", "Rally Course",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The bearing is taken as true degrees, since the magnetic option is disabled in the
            // constructor.
            mark.Lay(prev.Lat, prev.Lon, MeterFromRally(_tbDist.Text), TtMath.ParseDouble(_tbBearing.Text));
            ShowEvent();
        }

        private void HandleApplyDistTurn(object sender, EventArgs e)
        {
            _trackPlot.CancelLayMark();
            GateMark gate = CurrentMark as GateMark;
            // Only a gate's centre mark can be laid this way. For a turn, the button only
            // refreshes the page.
            if (gate != null && gate.Type == CourseMark.MarkType.GateMarkCenter)
                LayGate(gate);
            ShowEvent();
        }

        // The gate sits across the leg from the previous turn along the bearing box, at the gate
        // distance from that turn.
        private void LayGate(GateMark gate)
        {
            // If the previous turn is unlaid, nothing is placed.
            CourseMark prev = Rally.RallyFindPreviousRoundingMark(gate);
            if (!prev.IsLaid) return;
            double bearing = TtMath.ParseDouble(_tbBearing.Text), lat, lon;
            // Example: gate distance 2 at bearing 45. The centre lies 2 rally units from the
            // previous turn along 45, and each gate end is 100 m from it, at -45 and 135. The gate
            // line is therefore square to the leg. The centre mark itself is not laid here.
            TtMath.ComputeLatLon(prev.Lat, prev.Lon, MeterFromRally(_tbGateDist.Text), bearing, out lat, out lon);
            gate.GateA.Lay(lat, lon, GateHalfWidthMeter, bearing - 90);
            gate.GateB.Lay(lat, lon, GateHalfWidthMeter, bearing + 90);
        }

        private void HandleLay(object sender, EventArgs e)
        {
            // The plot places the mark on a later click; nothing changes if no mark is current.
            CourseMark mark = CurrentMark;
            if (mark != null)
                _trackPlot.LayMark(mark);
        }

        /// <summary>
        /// The schedule is edited as CSV: boat, GPS name, skipper, speed in knots and start offset.
        /// </summary>
        private void HandleSchedule(object sender, EventArgs e)
        {
            EventData ed = Rally;
            if (ed == null) return;
            RallySchedule schedule = ed.RallySchedule;
            // The file has a fixed name in the temp folder and is rewritten on each edit.
            string path = Path.Combine(Path.GetTempPath(), "RallySchedule.csv");
            List<string> lines = new List<string> { "BOAT,GPS,SKIPPER,KNOTS,OFFSET" };
            lines.AddRange(schedule.Boats.Select(b => string.Join(",", b.BoatName, b.GpsName, b.SkipperName,
                b.SpeedKnots.ToString("F1", TtMath.NumberFormat), b.StartOffset)));
            File.WriteAllLines(path, lines);
            using (CsvEditor editor = new CsvEditor(path, "Rally Schedule", "Boats of the rally in start order, with their speed (knots) and start offset (seconds).",
                "BOAT", new[] { "BOAT", "GPS", "SKIPPER", "KNOTS", "OFFSET" }))
            {
                // New rows get a start offset of 0 seconds.
                editor.SetRowValueGenerator("OFFSET", () => "0");
                // Cancel returns before the file is read back, leaving the schedule unchanged.
                if (editor.ShowDialog(_trackPlot.FindForm()) != DialogResult.OK) return;
            }
            ReadSchedule(schedule, File.ReadAllLines(path));
            ShowEvent();
        }

        private static void ReadSchedule(RallySchedule schedule, string[] csv)
        {
            // Cells are looked up by header name, so reordered columns still read correctly. A
            // missing header or a short row gives an empty cell. Blank lines and lines starting
            // with # are skipped.
            string[] headers = csv[0].Split(',');
            List<string[]> rows = csv.Skip(1).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split(',')).ToList();
            // The boat count is set first so that every index from 0 to rows.Count - 1 can be
            // assigned.
            schedule.Count = rows.Count;
            for (int i = 0; i < rows.Count; i++)
            {
                Func<string, string> cell = h => Array.IndexOf(headers, h) < rows[i].Length && Array.IndexOf(headers, h) >= 0 ? rows[i][Array.IndexOf(headers, h)] : "";
                // OFFSET is parsed as a number and truncated, so 12.9 becomes 12 seconds.
                schedule[i] = new RallySchedule.BoatData
                {
                    BoatName = cell("BOAT"), GpsName = cell("GPS"), SkipperName = cell("SKIPPER"),
                    SpeedKnots = TtMath.ParseDouble(cell("KNOTS")), StartOffset = (int)TtMath.ParseDouble(cell("OFFSET"))
                };
            }
        }

        /// <summary>
        /// Sets or clears the max speed rule of the leg into the current mark; a speed of 0 clears it.
        /// </summary>
        private void HandleRules(object sender, EventArgs e)
        {
            CourseMark mark = CurrentMark;
            if (mark == null) return;
            // Only the first rule is shown. It is stored in km/h and shown in the user's default
            // speed unit.
            string current = mark.RallyRules.Length == 0 ? "" : TtUtils.LocalizedSpeed(mark.RallyRules[0].MaxSpeedKmh).ToString("F1", TtMath.NumberFormat);
            using (EventRename dlg = new EventRename(current, "Max speed (" + Settings.DefaultSpeedUnitsName + ") on the leg to " + MarkName(mark) + "; 0 for none"))
            {
                dlg.Text = "Rally Rules";
                if (dlg.ShowDialog(_trackPlot.FindForm()) != DialogResult.OK) return;
                double speed = TtMath.ParseDouble(dlg.NewName);
                // An entry in knots is converted to km/h before it is stored; other units are
                // stored as typed. A speed above 0 replaces all of the mark's rules with this one
                // rule, and anything else clears them.
                mark.RallyRules = speed > 0 ? new[] { RallyRule.MaxLegSpeedRule(Settings.DefaultSpeedUnits == Settings.SpeedUnits.Knot ? TtMath.SpeedKmh(speed) : speed) } : null;
            }
            ShowEvent();
        }

        private void HandleSimulate(object sender, EventArgs e)
        {
            // The simulator's summary text is shown, then the plot is redrawn.
            MessageBox.Show(new RallySimulator(_tdList).Simulate(), "Rally Simulation", MessageBoxButtons.OK, MessageBoxIcon.Information);
            _trackPlot.Invalidate();
        }

        /// <summary>
        /// Saves the rally's event data (simulated tracks are not saved); it needs a name and every
        /// mark laid.
        /// </summary>
        private void HandleSave(object sender, EventArgs e)
        {
            EventData ed = Rally;
            if (ed == null) return;
            // An unnamed rally first opens the rename dialog. If that is cancelled, CheckRally
            // reports the missing name.
            if (ed.NameContext.Length == 0)
                HandleRename(sender, e);
            string error = CheckRally(ed);
            if (error != null)
            {
                MessageBox.Show(error, "Rally Not Saved", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The event goes to the library first, then the application's save data is written.
            TrackLibrarian.SaveEventData(ed);
            _saveData.Save();
            MessageBox.Show("Rally " + ed.FullNameContext + " has been saved", "Rally Saved", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private static string CheckRally(EventData ed)
        {
            if (ed.NameContext.Length == 0)
                return "The rally has no name.";
            // Marks are checked in order: start, each course mark, then finish. Only the first
            // unlaid one is reported.
            foreach (CourseMark mark in new[] { ed.Start }.Concat(ed.DefaultCourse.Select(ed.GetMark)).Concat(new[] { ed.Finish }))
                if (!mark.IsLaid)
                    return MarkName(mark) + " has no position yet.";
            return null;
        }
    }
}
