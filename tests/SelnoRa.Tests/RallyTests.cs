/*
 * Drives the main form's log rally pages through their own buttons and text boxes, found by field
 * name, to lay, schedule, simulate, score and save a rally. StartRally lays a fixed course of
 * three turns and two gates, and Schedule fills the schedule dialog. CourseGpx writes a track that
 * sails the laid course, so rallies can also be scored from loaded tracks. Dialogs are answered by
 * handlers queued with JobUi.Answer before the click that opens them, and their titles are then
 * looked up in JobUi.Dialogs.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;
using SelnoRa.View;
using Xunit;

namespace SelnoRa.Tests
{
    // The nav rally pages, behind their licence check: the rally is built as Create Races' rally
    // branch starts it (RallyEventTabPage.Populate), then through the page's own controls.
    [Collection("Cloud")]
    public class RallyTests
    {
        /// <summary>
        /// Short accessors for controls held in the form's private fields, looked up by field name.
        /// </summary>
        static Button B(MainForm f, string n) { return JobUi.Field<Button>(f, n); }
        static TextBox T(MainForm f, string n) { return JobUi.Field<TextBox>(f, n); }

        // Start, T1 and T2 by distance and bearing, two gates across the leg from T2 to T3, then T3.
        static MainForm StartRally(Action<MainForm> atLastGate = null)
        {
            MainForm form = JobUi.Start();
            JobUi.ShowBehindLicence(form, "tabControlTop", "_logRallyEventTabPage");
            JobUi.Call(JobUi.Field<object>(form, "_logRallyEventTabPage"), "Populate");
            T(form, "tbRallyLat").Text = "36 50S";
            T(form, "tbRallyLon").Text = "174 48E";
            B(form, "btRallyApplyLatLong").PerformClick();
            // Legs are in nautical miles and degrees: T1 lies 1.2 nm at 045 from the start, and T2
            // lies 1.0 nm at 135 from T1.
            Turn(form, "1.2", "45");
            Turn(form, "1.0", "135");
            // The next leg's bearing is set before the gates are added, so both gates lie across
            // the 250° leg from T2, 0.3 and 0.8 nm along it.
            T(form, "tbRallyBearing").Text = "250";
            foreach (string d in new[] { "0.3", "0.8" })
            {
                T(form, "tbRallyGateDistFromTurn").Text = d;
                B(form, "btRallyAddGate").PerformClick();
            }
            // The hook runs after both gates are added and before T3, so anything it sets is
            // applied with the gates as the last marks laid.
            if (atLastGate != null) atLastGate(form);
            Turn(form, "1.1", "250");
            JobUi.Field<CheckBox>(form, "cbRallyFinishAtStart").Checked = true;
            return form;
        }

        static void Turn(MainForm form, string dist, string bearing)
        {
            B(form, "btRallyAddTurn").PerformClick();
            T(form, "tbRallyDist").Text = dist;
            T(form, "tbRallyBearing").Text = bearing;
            B(form, "btRallyApplyDistBrng").PerformClick();
        }

        static void Schedule(MainForm form, params string[] rows)
        {
            // Queued before the click so it is waiting when the dialog opens; each row string is
            // split on commas into one grid row, and then the dialog is confirmed.
            JobUi.Answer(f => { DataGridView g = JobUi.Field<DataGridView>(f, "grid"); foreach (string r in rows) g.Rows.Add(r.Split(',')); JobUi.Ok(f); });
            B(form, "btRallySchedule").PerformClick();
        }

        [Fact]
        public void RallyWithThreeTurnsIsLaidSimulatedScoredAndSaved()
        {
            using (MainForm form = StartRally())
            {
                TrackDataList tdl = JobUi.Field<TrackDataList>(form, "_tdList");
                EventData ed = tdl.EventData;
                Assert.Equal(EventData.EventType.LogRally, ed.Type);
                Assert.Equal(new[] { "T1", "T2", "G1-G1", "G2-G2", "T3" }, ed.DefaultCourse);
                // ComputeDistance gives metres, at 1852 per nautical mile, compared to the nearest
                // metre: 1.2 nm is 2222.4 m.
                Assert.Equal(1.2 * 1852, TtMathDistance(ed.Start, ed.GetMark("T1")), 0);
                Assert.Equal(1.1 * 1852, TtMathDistance(ed.GetMark("T2"), ed.GetMark("T3")), 0);
                // The second gate is a GateMark with its two ends 200 m apart, and its own
                // position lies 0.8 nm from T2.
                GateMark gate = (GateMark)ed.GetMark("G2-G2");
                Assert.Equal(0.8 * 1852, TtMathDistance(ed.GetMark("T2"), gate), 0);
                Assert.Equal(200, TtMathDistance(gate.GateA, gate.GateB), 0);

                // The fourth field of each row is the boat's speed in knots, as the next assert
                // shows.
                Schedule(form, "Aroha,aroha,Ann,6,0", "Moana,moana,Mike,5,60", "Kahu,kahu,Kim,8,120");
                Assert.Equal(new[] { 6.0, 5.0, 8.0 }, ed.RallySchedule.Boats.Select(b => b.SpeedKnots));
                B(form, "btSimulate").PerformClick();
                Assert.Contains("MessageBoxForm:Rally Simulation", JobUi.Dialogs);
                // One simulated track for each scheduled boat.
                Assert.Equal(3, tdl.Count);
                // Each simulated track starts once, and its records are numbered in turn.
                Assert.Equal(1, tdl[0].Records.Count(r => r.IsStart));
                Assert.Equal(Enumerable.Range(0, tdl[0].Records.Count), tdl[0].Records.Select(r => r.index));

                JobUi.ShowBehindLicence(form, "tabControlBottom", "_logRallyResultsTabPage");
                DataGridView grid = JobUi.Field<DataGridView>(form, "rallyResultsDataGrid");
                Assert.Equal(3, grid.Rows.Count);
                // Column 6 holds each boat's score as text; the rows must already be in ascending
                // score order, and the first row is placed 1.
                double[] scores = grid.Rows.Cast<DataGridViewRow>().Select(r => double.Parse((string)r.Cells[6].Value)).ToArray();
                Assert.Equal(scores.OrderBy(s => s), scores);
                Assert.Equal("1", grid.Rows[0].Cells[0].Value);

                bool refusedEmpty = false;
                // The first OK is pressed with an empty name. The BeginInvoke runs after that, and
                // if the dialog is still visible the empty name was refused; it then enters a real
                // name and confirms.
                JobUi.Answer(f => { TextBox tb = JobUi.Field<TextBox>(f, "tbName"); tb.Text = ""; JobUi.Ok(f); f.BeginInvoke((Action)(() => { refusedEmpty = f.Visible; tb.Text = "Gulf Rally"; JobUi.Ok(f); })); });
                B(form, "btRallySaveEvent").PerformClick();
                Assert.True(refusedEmpty);
                // The rally is read back from its file in the library, so the checks cover what
                // was saved rather than what is in memory.
                EventData saved = new EventData(TrackLibrary.GetEventDataPath(TrackLibrarian.GetEventPath(ed, false)));
                Assert.Equal(EventData.EventType.LogRally, saved.Type);
                Assert.Equal(ed.DefaultCourse, saved.DefaultCourse);
                Assert.Equal(3, saved.RallySchedule.Count);
            }
        }

        static double TtMathDistance(CourseMark a, CourseMark b)
        {
            return SelnoRa.Framework.TtMath.ComputeDistance(a.Lat, a.Lon, b.Lat, b.Lon);
        }

        [Fact]
        public void MarkWithoutPositionIsRefused()
        {
            using (MainForm form = JobUi.Start())
            {
                JobUi.ShowBehindLicence(form, "tabControlTop", "_logRallyEventTabPage");
                JobUi.Call(JobUi.Field<object>(form, "_logRallyEventTabPage"), "Populate");
                EventData ed = JobUi.Field<TrackDataList>(form, "_tdList").EventData;
                // The second add is refused because T1 has no position yet, so the course holds
                // only T1 and a Rally Course message has been shown.
                B(form, "btRallyAddTurn").PerformClick();
                B(form, "btRallyAddTurn").PerformClick();
                Assert.Equal(new[] { "T1" }, ed.DefaultCourse);
                Assert.Contains("MessageBoxForm:Rally Course", JobUi.Dialogs);

                // Saving a named rally with a turn that has no position is refused.
                ed.SetContext("Unlaid");
                B(form, "btRallySaveEvent").PerformClick();
                Assert.Contains("MessageBoxForm:Rally Not Saved", JobUi.Dialogs);
                Assert.False(TrackLibrarian.HasEventData(ed));
            }
        }

        // A GPX track of a boat sailing the rally's course at the given speed from the start time.
        static string CourseGpx(EventData ed, string boat, double knots)
        {
            // The marks run start, each course mark in order, then finish. At 6 knots, mps is 6 ×
            // 1852 / 3600 ≈ 3.087 m/s.
            CourseMark[] marks = new[] { ed.Start }.Concat(ed.DefaultCourse.Select(ed.GetMark)).Concat(new[] { ed.Finish }).ToArray();
            double mps = knots * 1852 / 3600, t = 0;
            var gpx = new System.Text.StringBuilder("<?xml version=\"1.0\"?><gpx version=\"1.1\" xmlns=\"http://www.topografix.com/GPX/1/1\"><trk><trkseg>");
            for (int i = 0; i + 1 < marks.Length; i++)
            {
                double d = TtMathDistance(marks[i], marks[i + 1]), b = SelnoRa.Framework.TtMath.ComputeAngle(marks[i].Lat, marks[i].Lon, marks[i + 1].Lat, marks[i + 1].Lon);
                // s starts at the gap to the next whole 10 s of elapsed time t, so points stay 10
                // s apart across leg boundaries: with t = 123.4 the leg's first point is 6.6 s in.
                // The last leg runs 60 s past its end mark.
                for (double s = Math.Ceiling(t / 10) * 10 - t; s < d / mps + (i + 2 == marks.Length ? 60 : 0); s += 10)
                {
                    double lat, lon;
                    // Each point lies s × mps metres from the leg's first mark, along bearing b.
                    SelnoRa.Framework.TtMath.ComputeLatLon(marks[i].Lat, marks[i].Lon, s * mps, b, out lat, out lon);
                    // Invariant culture keeps a decimal point in the coordinates whatever the
                    // machine's locale.
                    gpx.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "<trkpt lat=\"{0:F7}\" lon=\"{1:F7}\"><time>{2:yyyy-MM-ddTHH:mm:ssZ}</time></trkpt>", lat, lon, ed.StartTime.AddSeconds(t + s));
                }
                // t now holds the elapsed seconds at the end of this leg, the base for the next
                // leg's times.
                t += d / mps;
            }
            string path = Path.Combine(JobUi.Dir, boat + "-rally.gpx");
            File.WriteAllText(path, gpx.Append("</trkseg></trk></gpx>").ToString());
            return path;
        }

        // Saved as its day and name, the rally takes the tracks of the day that the Track Loader
        // auto-saves; opened from the library, it scores them, Tui over the gate's max speed.
        [Fact]
        public void SavedRallyTakesAutoSavedTracksAndScoresTheMaxSpeedRule()
        {
            Action<MainForm> rule = f0 =>
            {
                // The value 7 is entered in the rules dialog while the gates are the last marks
                // laid; Kea at 6 knots and Tui at 8 sit on either side of it.
                JobUi.Answer(f => { JobUi.Field<TextBox>(f, "tbName").Text = "7"; JobUi.Ok(f); });
                B(f0, "btRallyRules").PerformClick();
            };
            using (MainForm form = StartRally(rule))
            {
                TrackDataList tdl = JobUi.Field<TrackDataList>(form, "_tdList");
                EventData ed = tdl.EventData;
                // The start's day name and day number prefix the saved event's name, as the
                // NameContext assert shows.
                JobUi.Field<DateTimePicker>(form, "dtRallyStart").Value = new DateTime(2025, 6, 14, 10, 0, 0);
                Schedule(form, "Kea,kea,Ann,6,0", "Tui,tui,Tom,8,0");
                JobUi.Answer(f => { JobUi.Field<TextBox>(f, "tbName").Text = "Gulf Rally"; JobUi.Ok(f); });
                B(form, "btRallySaveEvent").PerformClick();
                Assert.Equal("Sat14 Gulf Rally", ed.NameContext);

                // The private click handler is called directly, with no sender, to open the Track
                // Loader.
                JobUi.Call(form, "btTrackLoader_Click", null, EventArgs.Empty);
                TrackLoader loader = JobUi.Field<TrackLoader>(form, "_trackLoader");
                loader.AutoSaveOnLoad = true;
                foreach (string boat in new[] { "Kea:6", "Tui:8" })
                {
                    string gpx = CourseGpx(ed, boat.Split(':')[0], double.Parse(boat.Split(':')[1]));
                    // A drop of one file path with auto-save on, so the loader saves the track
                    // into the rally's race, as its status line then reports.
                    loader.HandleDragDrop(null, new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { gpx }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                    Assert.Equal("Auto-saved 1 track(s) into 1 race(s)", JobUi.Field<Label>(JobUi.Field<object>(loader, "_tlPanel"), "lbStatus").Text);
                }
                loader.Close();

                JobUi.ShowBehindLicence(form, "tabControlTop", "_browseTabPage");
                // The saved rally is opened from the browse tree by year, month and event folder.
                JobUi.Menu(JobUi.Node(form, "2025", "Jun", "Sat14 Gulf Rally"), "Open");
                JobUi.ShowBehindLicence(form, "tabControlBottom", "_logRallyResultsTabPage");
                DataGridView grid = JobUi.Field<DataGridView>(form, "rallyResultsDataGrid");
                Assert.Equal(new[] { "Kea", "Tui" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value));
                Assert.Equal("0", grid.Rows[0].Cells[6].Value);
                // Kea, under the limit, scores 0, while Tui scores the gate miss points from the
                // open rally's penalties.
                Assert.Equal(tdl.EventData.RallyPenalties.GateMissPoints, double.Parse((string)grid.Rows[1].Cells[6].Value), 0);
            }
        }
    }
}
