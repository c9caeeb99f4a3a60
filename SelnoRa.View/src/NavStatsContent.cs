/*
 * Fills the race editor's nav-stats grid with one row per tracked competitor, using columns that
 * depend on the race style. The abstract base appends columns and up to three custom-stat columns
 * after each subclass's fixed columns. Each subclass builds its headers in its constructor, and
 * PopulateRow writes one grid row from a TrackData's current track record. The yacht variant
 * caches each row's numbers in a two-slot array, so CompareRows can highlight the better value
 * between rows 0 and 1 once both are populated. UpdateHeaders and PopulateRow address cells by
 * fixed column index, so they depend on the column order set in CreateHeaders.
 */
using System;
using System.Linq;

using System.Windows.Forms;
using System.Drawing;
using SelnoRa;
using SelnoRa.Framework;
using SelnoRa.Model;


namespace SelnoRa.View
{
    /// <summary>
    /// Populate Nav Stats datagrid (left panel in race-editing form).
    /// Controlled by settings, displays different fields for different race-styles.
    /// </summary>
    internal abstract class NavStatsContent
    {
        #region public members

        /// <summary>
        /// Rewrites only the headers whose text embeds unit names from Settings, using the column
        /// indices fixed when the subclass created its headers.
        /// </summary>
        public abstract void UpdateHeaders();
        public abstract void PopulateRow(int row, TrackData trackData);
        /// <summary>
        /// Compares the values cached by the last PopulateRow calls for rows 0 and 1 and highlights
        /// the better cell in each compared column.
        /// </summary>
        public abstract void CompareRows();

        #endregion

        protected NavStatsContent(TrackDataList tdList) { _tdList = tdList; }

        /// <summary>
        /// The column copies its cell type from the template, cannot be sorted, is right-aligned
        /// and sizes to its content; it is appended last, so its index equals the number of columns
        /// added before it.
        /// </summary>
        public void AddColumn(DataGridView grid, DataGridViewCell template, string name, string text)
        {
            DataGridViewColumn col = new DataGridViewColumn(template);
            col.Name = name;
            col.HeaderText = text;
            col.SortMode = DataGridViewColumnSortMode.NotSortable;
            col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            col.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            grid.Columns.Add(col);
        }

        protected void AddCustomHeaders(DataGridView grid, DataGridViewCell template)
        {
            int count = 0;
            // Custom stats are taken in list order and stop after _maxCustomHeaders columns; with
            // five custom stats, only the first three get columns.
            foreach (Framework.StatDictionary.StatDef statDef in _tdList.CustomStats)
            {
                AddColumn(grid, template, "CustCol" + statDef.Key, statDef.LongName);
                if (++count >= _maxCustomHeaders)
                    break;
            }
        }
        /// <summary>
        /// Walks the custom stats in the same order and with the same cap as AddCustomHeaders, so
        /// the k-th value lands under the k-th custom header; with firstCustomIndex 10 and three
        /// stats, cells 10, 11 and 12 are filled.
        /// </summary>
        protected void PopulateCustomStatsRow(DataGridViewRow row, int firstCustomIndex, LogRecord rcd)
        {
            int k = firstCustomIndex;
            int count = 0;
            foreach (Framework.StatDictionary.StatDef statDef in _tdList.CustomStats)
            {
                if (k >= row.Cells.Count)
                    break; // show as much as we have room for
                // The value is looked up in the record by the stat's key and formatted by its
                // definition.
                row.Cells[k++].Value = Framework.StatDictionary.FormatValue(statDef, rcd.value(statDef.Key));
                if (++count >= _maxCustomHeaders)
                    break;
            }
        }

        public TrackDataList TdList { get { return _tdList; } }

        private TrackDataList _tdList;
        /// <summary>
        /// Shared by header creation and row filling so that the value count matches the column
        /// count.
        /// </summary>
        private const int _maxCustomHeaders = 3; // three is a nice number!
    }

    /// <summary>
    /// NavStats content for yacht-racing - the default.
    /// </summary>
    internal class NavStatsYachtRaceContent : NavStatsContent
    {
        /// <summary>
        /// The grid must already hold its name column at index 0, whose cell template is reused for
        /// every added column.
        /// </summary>
        public NavStatsYachtRaceContent(TrackDataList tdList, DataGridView grid)
            : base(tdList)
        {
            _grid = grid;
            CreateHeaders();
        }

        private DataGridView _grid;

        private void CreateHeaders()
        {
            DataGridViewCell template = _grid.Columns[0].CellTemplate;
            // This order fixes the indices used elsewhere: 1 tack distance, 2 tack time, 3 leg
            // distance, 4 leg time, 5 deviation, 6 bearing, 7 VMG wind, 8 VMG course, 9 speed,
            // with custom stats from 10.
            AddColumn(_grid, template, "tackDistCol", "Tack (" + Settings.DefaultLengthUnitsName + ")");
            AddColumn(_grid, template, "tackTimeCol", "Tack(m:s)");
            AddColumn(_grid, template, "legDistCol", "Leg (" + Settings.DefaultLengthUnitsName + ")");
            AddColumn(_grid, template, "legTimeCol", "Leg (m:s)");
            AddColumn(_grid, template, "devCol", "Deviation");
            AddColumn(_grid, template, "bearCol", "Bearing");
            AddColumn(_grid, template, "vmgWindCol", "VMG Wind");
            AddColumn(_grid, template, "vmgCourseCol", "VMG Course");
            AddColumn(_grid, template, "speedCol", Settings.DefaultSpeedUnitsName);
            AddCustomHeaders(_grid, template);
        }

        public override void UpdateHeaders()
        {
            _grid.Columns[1].HeaderText = "Tack (" + Settings.DefaultLengthUnitsName + ")";
            _grid.Columns[3].HeaderText = "Leg (" + Settings.DefaultLengthUnitsName + ")";
            _grid.Columns[9].HeaderText = Settings.DefaultSpeedUnitsName;
        }

        // values we need to remember between calls to compare performance
        private struct RowData
        {
            public double TackDist;
            public TimeSpan TackTime;
            public double LegDist;
            public TimeSpan LegTime;
            public double Deviation;
            public double Bearing;
            public double VmgWind;
            public double VmgCourse;
            public double Speed;
        }
        /// <summary>
        /// There is one slot per grid row, so rowArg must be 0 or 1; slots keep their values
        /// between calls for CompareRows.
        /// </summary>
        private RowData[] _rowData = new RowData[2];


        /// <summary>
        /// Resets the row's colours, names the row, colours the name cell by sailing tack, caches
        /// the raw numbers in _rowData, then writes the formatted cells.
        /// </summary>
        public override void PopulateRow(int rowArg, TrackData trackData)
        {
            DataGridViewRow row = _grid.Rows[rowArg];
            DataGridViewColumn nameCol = _grid.Columns[0];

            // seed with background color
            foreach (DataGridViewCell cell in row.Cells)
            {
                cell.Style.BackColor = Color.AliceBlue;
                cell.Style.SelectionBackColor = Color.AliceBlue;
                cell.Style.SelectionForeColor = Color.Black;
            }
            Model.Track track = trackData.CurrentTrack;
            LogTotals tackTotals = track.CurrentRecord.GetTotals(LogRecord.Total.Tack);
            LogTotals legTotals = track.CurrentRecord.GetTotals(LogRecord.Total.Leg);
            int leg = track.CurrentLeg;
            string rowName;
            // Leg 0 gives a name such as "Tack 3"; any other leg gives "<leg name>, Tack 3".
            if (leg == 0)
                rowName = "Tack " + track.CurrentTack.ToString();
            else
                rowName = track.LegName + ", Tack " + track.CurrentTack.ToString();

            // In compare mode two competitors share the grid, so the moniker goes into the row's
            // own name cell instead of the column header.
            if (TdList.IsCompare)
            {
                nameCol.HeaderText = "Compare Mode";
                // put the name in the first row
                row.Cells[0].Value = trackData.Trackee.Moniker + " " + rowName;
            }
            else
            {
                nameCol.HeaderText = trackData.Trackee.Moniker;
                row.Cells[0].Value = rowName;
            }

            // Port tack gives LightCoral; starboard and missing tack totals both give LightGreen.
            Color rowColor = tackTotals != null && tackTotals.SailingTack == LogTotals.Tack.Port ? Color.LightCoral : Color.LightGreen;
            row.Cells[0].Style.BackColor = rowColor;
            row.Cells[0].Style.SelectionBackColor = rowColor;

            // A distance of -1 records missing totals; the time keeps its earlier value, and cells
            // 1 and 2 are not rewritten below.
            if (tackTotals == null)
                _rowData[rowArg].TackDist = -1;
            else
            {
                _rowData[rowArg].TackDist = tackTotals.Distance;
                _rowData[rowArg].TackTime = tackTotals.Time;
            }

            if (legTotals == null)
                _rowData[rowArg].LegDist = -1;
            else
            {
                _rowData[rowArg].LegDist = legTotals.Distance;
                _rowData[rowArg].LegTime = legTotals.Time;
            }

            _rowData[rowArg].Deviation = track.CurrentRecord.Deviation;
            _rowData[rowArg].Bearing = track.CurrentRecord.Bearing;
            _rowData[rowArg].Speed = track.CurrentRecord.speed;
            _rowData[rowArg].VmgWind = 0.0;
            // A bearing of -1 means no wind is reported; VmgWind then stays 0 and cell 7 shows
            // "?".
            int reportWindBearing = TdList.CurrentWind.Bearing;
            if (reportWindBearing != -1)
            {
                double vmgVeer = TtMath.Veer(track.CurrentRecord.Bearing, reportWindBearing);
                // The absolute value is stored, so only the size of the wind VMG is compared.
                _rowData[rowArg].VmgWind = Math.Abs(TtMath.Vmg(_rowData[rowArg].Speed, vmgVeer));
            }
            _rowData[rowArg].VmgCourse = track.CurrentRecord.VmgKmh;

            // set the cell values
            if (tackTotals != null)
            {
                // Distances are shown in localized units to one decimal, and times use TimeSpan's
                // default text.
                row.Cells[1].Value = TtUtils.LocalizedDistance(_rowData[rowArg].TackDist).ToString("F1");
                row.Cells[2].Value = _rowData[rowArg].TackTime.ToString();
            }
            if (legTotals != null)
            {
                row.Cells[3].Value = TtUtils.LocalizedDistance(_rowData[rowArg].LegDist).ToString("F1");
                row.Cells[4].Value = _rowData[rowArg].LegTime.ToString();
            }
            row.Cells[5].Value = _rowData[rowArg].Deviation.ToString("F0");
            row.Cells[6].Value = _rowData[rowArg].Bearing.ToString("F0");
            row.Cells[7].Value = reportWindBearing == -1 ? "?" : TtUtils.LocalizedSpeed(_rowData[rowArg].VmgWind).ToString("F2");
            row.Cells[8].Value = TtUtils.LocalizedSpeed(_rowData[rowArg].VmgCourse).ToString("F2");
            row.Cells[9].Value = TtUtils.LocalizedSpeed(_rowData[rowArg].Speed).ToString("F2");
            // Custom stats start at 10, right after the nine fixed stat columns and the name
            // column.
            PopulateCustomStatsRow(row, 10, track.CurrentRecord);
        }

        public override void CompareRows()
        {
            // Arguments are swapped for deviation so the smaller absolute deviation wins: row 0 at
            // 12 and row 1 at 5 highlights row 1. The bearing column is highlighted by this same
            // deviation result.
            double v0 = Math.Abs(_rowData[0].Deviation);
            double v1 = Math.Abs(_rowData[1].Deviation);
            CompareAndHighlight(5, v1, v0);
            CompareAndHighlight(6, v1, v0);

            // For VMG and speed the larger value wins; equal values highlight neither row.
            CompareAndHighlight(7, _rowData[0].VmgWind, _rowData[1].VmgWind);
            CompareAndHighlight(8, _rowData[0].VmgCourse, _rowData[1].VmgCourse);
            CompareAndHighlight(9, _rowData[0].Speed, _rowData[1].Speed);
        }

        /// <summary>
        /// If v0 &lt; v1 the cell in row 1 is highlighted, if v0 &gt; v1 the cell in row 0; both
        /// rows must exist.
        /// </summary>
        private void CompareAndHighlight<T>(int col, T v0, T v1) where T:IComparable<T>
        {
            int compare = v0.CompareTo(v1);
            if (compare < 0)
            {
                DataGridViewCell rowCell = _grid.Rows[1].Cells[col];
                rowCell.Style.BackColor = Color.LightYellow;
                rowCell.Style.SelectionBackColor = Color.LightYellow;
            }
            else if (compare > 0)
            {
                DataGridViewCell rowCell = _grid.Rows[0].Cells[col];
                rowCell.Style.BackColor = Color.LightYellow;
                rowCell.Style.SelectionBackColor = Color.LightYellow;
            }
        }
    }

    /// <summary>
    /// NavStats content for log-rally (but not horizon-rally).
    /// </summary>
    internal class NavStatsLogRallyContent:NavStatsContent
    {
        public NavStatsLogRallyContent(TrackDataList tdList, DataGridView grid)
            : base(tdList)
        {
            _grid = grid;
            CreateHeaders();
        }

        private DataGridView _grid;

        /// <summary>
        /// The fixed columns are 1 expected speed, 2 actual speed and 3 course distance, with
        /// custom stats from 4.
        /// </summary>
        private void CreateHeaders()
        {
            DataGridViewCell template = _grid.Columns[0].CellTemplate;
            AddColumn(_grid, template, "expSpeedCol", "Exp. " + Settings.DefaultSpeedUnitsName);
            AddColumn(_grid, template, "actSpeedCol", "Actual " + Settings.DefaultSpeedUnitsName);
            AddColumn(_grid, template, "courseDistCol", "Course (" + Settings.Rally.LengthUnitsName + ")");
            AddCustomHeaders(_grid, template);
        }

        public override void UpdateHeaders()
        {
            _grid.Columns[1].HeaderText = "Exp. " + Settings.DefaultSpeedUnitsName;
            _grid.Columns[2].HeaderText = "Actual " + Settings.DefaultSpeedUnitsName; ;
            _grid.Columns[3].HeaderText = "Distance (" + Settings.Rally.LengthUnitsName + ")";
        }

        public override void PopulateRow(int rowArg, TrackData trackData)
        {
            DataGridViewRow row = _grid.Rows[rowArg];
            DataGridViewColumn nameCol = _grid.Columns[0];

            // seed with background color
            foreach (DataGridViewCell cell in row.Cells)
            {
                cell.Style.BackColor = Color.AliceBlue;
                cell.Style.SelectionBackColor = Color.AliceBlue;
                cell.Style.SelectionForeColor = Color.Black;
            }
            // With no data or no current track, the row keeps its old values and gets only the
            // reset colours.
            if (trackData == null || trackData.CurrentTrack == null)
                return;
            Model.Track track = trackData.CurrentTrack;
            LogTotals raceTotals = track.CurrentRecord.GetTotals(LogRecord.Total.Race);
            LogTotals legTotals = track.CurrentRecord.GetTotals(LogRecord.Total.Leg);
            string rowName;
            // The name carries only the leg number, for example "Leg 2".
            rowName = "Leg " + track.CurrentLeg.ToString();

            if (TdList.IsCompare)
            {
                nameCol.HeaderText = "Compare Mode";
                // put the name in the first row
                row.Cells[0].Value = trackData.Trackee.Moniker + " " + rowName;
            }
            else
            {
                nameCol.HeaderText = trackData.Trackee.Moniker;
                row.Cells[0].Value = rowName;
            }

            Color rowColor = Color.LightSteelBlue;
            row.Cells[0].Style.BackColor = rowColor;
            row.Cells[0].Style.SelectionBackColor = rowColor;

            double expSpeed = trackData.Trackee.SpeedKmh;
            // Expected speed comes from the trackee, is shown in localized units and has one
            // decimal; the actual speed below has two.
            row.Cells[1].Value = TtUtils.LocalizedSpeed(expSpeed).ToString("F1");

            double actSpeed = track.CurrentRecord.speed;
            row.Cells[2].Value = TtUtils.LocalizedSpeed(actSpeed).ToString("F2");

            // Distance is converted from metres into rally units, with three decimals unless rally
            // uses the default length units; "0" is shown when there are no race totals.
            string frmt = Settings.Rally.UseDefaultLengthUnits ? "F1" : "F3";
            if (raceTotals != null)
                row.Cells[3].Value = Settings.Rally.LengthFromMeter(raceTotals.Distance).ToString(frmt);
            else
                row.Cells[3].Value = "0";
            // The custom stats start at index 4, right after this grid's fixed columns.
            PopulateCustomStatsRow(row, 4, track.CurrentRecord);
        }

        /// <summary>
        /// Log-rally rows are never compared, so compare mode shows no highlights.
        /// </summary>
        public override void CompareRows()
        {
        }
    }
}
