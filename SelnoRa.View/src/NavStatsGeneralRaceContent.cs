/*
 * Fills a two-row stats grid, one row per track, and marks the better of two tracks. The
 * constructor appends five columns after the grid's existing first column using its cell template,
 * which fixes the indices used later: 1 leg distance, 2 leg time, 3 bearing, 4 VMG course, 5
 * speed, 6 onward custom stats. PopulateRow stores each row's VMG and speed in two-slot arrays
 * indexed by row, so rowArg must be 0 or 1. CompareRows reads both slots, so it belongs after both
 * rows are populated.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// NavStats content for general (multi-purpose) races: leg figures, no tack or wind columns.
    /// </summary>
    internal class NavStatsGeneralRaceContent : NavStatsContent
    {
        public NavStatsGeneralRaceContent(TrackDataList tdList, DataGridView grid)
            : base(tdList)
        {
            _grid = grid;
            DataGridViewCell template = _grid.Columns[0].CellTemplate;
            AddColumn(_grid, template, "legDistCol", "Leg (" + Settings.DefaultLengthUnitsName + ")");
            AddColumn(_grid, template, "legTimeCol", "Leg (m:s)");
            AddColumn(_grid, template, "bearCol", "Bearing");
            AddColumn(_grid, template, "vmgCourseCol", "VMG Course");
            AddColumn(_grid, template, "speedCol", Settings.DefaultSpeedUnitsName);
            AddCustomHeaders(_grid, template);
        }

        private DataGridView _grid;
        private double[] _vmgCourse = new double[2];
        private double[] _speed = new double[2];

        public override void UpdateHeaders()
        {
            // Only columns 1 and 5 carry unit names, so these two are all that change when the
            // units setting does.
            _grid.Columns[1].HeaderText = "Leg (" + Settings.DefaultLengthUnitsName + ")";
            _grid.Columns[5].HeaderText = Settings.DefaultSpeedUnitsName;
        }

        public override void PopulateRow(int rowArg, TrackData trackData)
        {
            DataGridViewRow row = _grid.Rows[rowArg];
            // Every cell is reset to AliceBlue here, and Highlight only ever paints yellow, so
            // this reset is what clears a previous comparison.
            foreach (DataGridViewCell cell in row.Cells)
            {
                cell.Style.BackColor = Color.AliceBlue;
                cell.Style.SelectionBackColor = Color.AliceBlue;
                cell.Style.SelectionForeColor = Color.Black;
            }
            Model.Track track = trackData.CurrentTrack;
            LogTotals legTotals = track.CurrentRecord.GetTotals(LogRecord.Total.Leg);
            string rowName = track.CurrentLeg == 0 ? "Start" : track.LegName;
            // In compare mode both tracks share the grid, so each row names its trackee and the
            // header stays generic.
            if (TdList.IsCompare)
            {
                _grid.Columns[0].HeaderText = "Compare Mode";
                row.Cells[0].Value = trackData.Trackee.Moniker + " " + rowName;
            }
            else
            {
                _grid.Columns[0].HeaderText = trackData.Trackee.Moniker;
                row.Cells[0].Value = rowName;
            }
            row.Cells[0].Style.BackColor = Color.LightSteelBlue;
            row.Cells[0].Style.SelectionBackColor = Color.LightSteelBlue;

            // With no leg totals, cells 1 and 2 keep whatever they held before.
            if (legTotals != null)
            {
                row.Cells[1].Value = TtUtils.LocalizedDistance(legTotals.Distance).ToString("F1");
                row.Cells[2].Value = legTotals.Time.ToString();
            }
            // Unconverted values are kept for comparison; unit conversion happens only for
            // display.
            _vmgCourse[rowArg] = track.CurrentRecord.VmgKmh;
            _speed[rowArg] = track.CurrentRecord.speed;
            row.Cells[3].Value = track.CurrentRecord.Bearing.ToString("F0");
            row.Cells[4].Value = TtUtils.LocalizedSpeed(_vmgCourse[rowArg]).ToString("F2");
            row.Cells[5].Value = TtUtils.LocalizedSpeed(_speed[rowArg]).ToString("F2");
            PopulateCustomStatsRow(row, 6, track.CurrentRecord);
        }

        public override void CompareRows()
        {
            Highlight(4, _vmgCourse[0].CompareTo(_vmgCourse[1]));
            Highlight(5, _speed[0].CompareTo(_speed[1]));
        }

        /// <summary>
        /// The larger value's cell turns light yellow; equal values mark neither row.
        /// </summary>
        private void Highlight(int col, int compare)
        {
            if (compare == 0)
                return;
            // A negative compare means row 0 is smaller: VMG 5.2 against 6.1 gives -1, so row 1's
            // cell is marked.
            DataGridViewCell cell = _grid.Rows[compare < 0 ? 1 : 0].Cells[col];
            cell.Style.BackColor = Color.LightYellow;
            cell.Style.SelectionBackColor = Color.LightYellow;
        }
    }
}
