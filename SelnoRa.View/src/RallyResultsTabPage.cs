/*
 * Fills the rally results grid from the current log rally when track or event data change, or when
 * the tab is shown. The refresh is skipped while the tab is hidden. ResultRows and CourseRows
 * build plain string rows. The same rows serve the grid and the HTML reports, which
 * DesktopReportFormatter writes and Process.Start opens. A failure in either step is shown in a
 * message box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Framework.Modules;
using SelnoRa.Model;
using SelnoRa.Reports;

namespace SelnoRa.View
{
    /// <summary>
    /// Tab page with the rally results grid, best score first, and its two report links: the
    /// course (marks with leg distance, bearing and rules) and the results.
    /// </summary>
    internal class RallyResultsTabPage : TabPageBase
    {
        /// <summary>
        /// Column order shared by the grid and the results report; every row from ResultRows
        /// follows it.
        /// </summary>
        private static readonly string[] ResultHeaders = { "Place", "Boat", "Skipper", "Start Offset", "Speed (Knots)", "Finish Time", "Penalty" };
        private TrackDataList _tdList;
        private DataGridView _grid;
        private bool _populating;

        public RallyResultsTabPage(TabControl tabControl, TabPage tabPage, TrackDataList tdList, TrackLibrarian trackLibrarian,
            DataGridView rallyResultsDataGrid, LinkLabel lnkRptCourse, LinkLabel lnkRptResults)
            : base(tabControl, tabPage)
        {
            _tdList = tdList;
            _grid = rallyResultsDataGrid;
            _grid.ReadOnly = true;
            _grid.AllowUserToAddRows = false;
            _grid.RowHeadersVisible = false;
            foreach (string h in ResultHeaders)
                _grid.Columns.Add(h, h);
            _tdList.TrackDataChangedEvent += Populate;
            _tdList.EventDataChangedEvent += Populate;
            lnkRptCourse.LinkClicked += delegate { ShowReport("Rally Course", CourseHeaders, CourseRows(_tdList.EventData)); };
            lnkRptResults.LinkClicked += delegate { ShowReport("Rally Results", ResultHeaders, ResultRows(_tdList)); };
        }

        public override void TabPageSelected()
        {
            Populate();
        }

        protected override Feature[] Feature()
        {
            return new Feature[] { SelnoRa.Framework.Modules.Feature.LogReview };
        }

        public void Populate()
        {
            // A hidden tab is filled later by TabPageSelected. The flag stops a change event
            // raised during the rebuild from starting a second rebuild.
            if (!IsVisible || _populating)
                return;
            _populating = true;
            _grid.Rows.Clear();
            foreach (string[] row in ResultRows(_tdList))
                _grid.Rows.Add(row);
            _populating = false;
        }

        /// <summary>
        /// One row per boat with a rally result, lowest penalty first; ties share a place.
        /// </summary>
        private static List<string[]> ResultRows(TrackDataList tdList)
        {
            List<string[]> rows = new List<string[]>();
            EventData ed = tdList.EventData;
            if (ed == null || ed.Type != EventData.EventType.LogRally)
                return rows;
            // ScoreAtPoint(int.MaxValue) gives each boat's score at the end of its track, and
            // boats without a rally result are left out. OrderBy is stable, so equal scores keep
            // track-list order.
            var scored = tdList.Select(td => new { td, rr = ed.RallyResults.GetResult(td) }).Where(s => s.rr != null)
                .Select(s => new { s.td, score = s.rr.ScoreAtPoint(int.MaxValue) }).OrderBy(s => s.score).ToList();
            for (int i = 0; i < scored.Count; i++)
            {
                Trackee t = scored[i].td.Trackee;
                // The place is the first index holding the same score, plus one. Scores 0, 0 and
                // 30 give places 1, 1 and 3.
                int place = scored.FindIndex(s => s.score == scored[i].score) + 1;
                rows.Add(new[] { place.ToString(), t.Name, t.Details, TimeSpan.FromSeconds(t.StartOffsetSeconds).ToString(),
                    TtMath.SpeedKnots(t.SpeedKmh).ToString("F1"), scored[i].td.FinishTime.ToString(@"hh\:mm\:ss"), scored[i].score.ToString("F0") });
            }
            return rows;
        }

        /// <summary>
        /// Built on each call, so the leg header follows the rally length unit in force at that
        /// moment.
        /// </summary>
        private static string[] CourseHeaders { get { return new[] { "Mark", "Latitude", "Longitude", "Leg (" + Settings.Rally.LengthUnitsName + ")", "Bearing", "Rules" }; } }

        private static List<string[]> CourseRows(EventData ed)
        {
            List<string[]> rows = new List<string[]>();
            if (ed == null)
                return rows;
            CourseMark prev = null;
            foreach (CourseMark mark in new[] { ed.Start }.Concat(ed.DefaultCourse.Select(ed.GetMark)).Concat(new[] { ed.Finish }))
            {
                // A gate centre is listed under the name of its A side, matching the rally editor.
                string name = mark is GateMark && mark.Type == CourseMark.MarkType.GateMarkCenter ? ((GateMark)mark).GateA.Name : mark.Name;
                // The start row has no previous mark, so its leg and bearing cells stay empty.
                rows.Add(new[] { name, TtMath.FormatLatitude(mark.Lat), TtMath.FormatLongitude(mark.Lon),
                    prev == null ? "" : Settings.Rally.LengthFromMeter(TtMath.ComputeDistance(prev.Lat, prev.Lon, mark.Lat, mark.Lon)).ToString("F3"),
                    prev == null ? "" : TtMath.ComputeAngle(prev.Lat, prev.Lon, mark.Lat, mark.Lon).ToString("F1"),
                    string.Join("; ", mark.RallyRules.Select(r => r.Desc)) });
                // A gate centre is not used as a leg origin. The mark after a gate therefore gets
                // its leg and bearing from the turn before the gate.
                if (mark.Type != CourseMark.MarkType.GateMarkCenter)
                    prev = mark;
            }
            return rows;
        }

        private static void ShowReport(string name, string[] headers, List<string[]> rows)
        {
            try
            {
                // The formatter returns the written file's path, which Process.Start opens with
                // its default program.
                Process.Start(DesktopReportFormatter.Write(name, headers, rows, ReportOutputFormat.Html));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Unable to Create Report " + name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
