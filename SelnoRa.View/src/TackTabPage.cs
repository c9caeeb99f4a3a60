/*
 * Shows a table of tacks for the current track, keeping it in step with the track list. Each row
 * gives distance, time, side, deviation, bearing, VMG, speeds and any custom statistics. List
 * changes, edits and navigation rebuild the table or move its selection. Picking a row or a
 * trackee in the combo box moves the list's current track, leg and tack instead. _inOperation
 * guards both directions so that grid and combo events raised by the page's own updates are
 * ignored. Nothing is done while the page is hidden; TabPageSelected catches up when it is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using SelnoRa.Model;
using SelnoRa.Framework;
using SelnoRa.Framework.Modules;

namespace SelnoRa.View
{
    internal class TackTabPage : TabPageBase
    {
        private TrackDataList _tdList;
        private ComboBox _cbTrackee;
        private DataGridView _tackGrid;

        /// <summary>
        /// True while the page itself is changing the grid or combo; handlers return early so their
        /// own changes don't loop back into the track list.
        /// </summary>
        private bool _inOperation = false;

        public TackTabPage(TabControl tabControl, TabPage tabPage, TrackDataList trackDataList,
                            ComboBox cbTrackee, DataGridView dataGrid)
                                    : base(tabControl, tabPage)
        {
            _tdList = trackDataList;
            // Any change in which tracks exist, are active or are current rebuilds the whole
            // table.
            _tdList.TrackDataChangedEvent += Populate;
            _tdList.ActiveTrackDataChangedEvent += Populate;
            _tdList.CurrentTrackDataChangedEvent += Populate;
            _tdList.TrackDataEditedEvent += HandleTrackDataEdited;
            _tdList.TrackNavigationEvent += HandleTrackNavigation;

            _cbTrackee = cbTrackee;
            _cbTrackee.SelectedIndexChanged += HandleTrackeeSelectionChanged;

            _tackGrid = dataGrid;
            _tackGrid.SortCompare += HandleSortCompare;
            _tackGrid.SelectionChanged += HandleTackSelectionChanged;
        }

        public void Populate()
        {
            // Skipped when hidden, because TabPageSelected repopulates once the tab is shown.
            if (_inOperation || !IsVisible) return;

            _inOperation = true;

            _cbTrackee.Items.Clear();
            _cbTrackee.Items.AddRange(_tdList.ActiveTrackees());
            // Setting SelectedIndex raises SelectedIndexChanged, which
            // HandleTrackeeSelectionChanged ignores while _inOperation is set.
            if (_cbTrackee.Items.Count > 0) _cbTrackee.SelectedIndex = _tdList.ActiveCurrentIndex;

            _tackGrid.Rows.Clear();

            if (_tdList.CurrentTrack != null)
                _tackGrid.Columns[0].HeaderText = _tdList.CurrentTrack.LegName;

            _tackGrid.Columns[1].HeaderText = "Dist (" + Settings.DefaultLengthUnitsName + ")";
            string spu = Settings.DefaultSpeedUnitsName;
            _tackGrid.Columns[7].HeaderText = spu;
            _tackGrid.Columns[8].HeaderText = "Min " + spu;
            _tackGrid.Columns[9].HeaderText = "Max " + spu;

            // Columns 0 to 9 are fixed. Custom stats fill columns from 10 on, reusing existing
            // columns and adding copies of column 9's cell template when the grid runs out.
            int colIndex = 10;
            DataGridViewColumn column = null;
            foreach (StatDictionary.StatDef def in _tdList.CustomStats)
            {
                column = null;
                if (colIndex == _tackGrid.Columns.Count)
                {
                    column = new DataGridViewColumn(_tackGrid.Columns[9].CellTemplate);
                    _tackGrid.Columns.Add(column);
                }
                else column = _tackGrid.Columns[colIndex];

                column.Name = def.Key + "TackCol";
                column.HeaderText = def.LongName;
                column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
                colIndex++;
            }
            int index = _tdList.CurrentIndex;
            // Rows are listed only for yacht events with an active current track.
            if (_tdList.IsActive(index) && _tdList.IsYachtEvent)
            {
                TrackData trackData = _tdList.Current;
                Track track = trackData.CurrentTrack;

                int tackIndex = 0;
                int legEnd = track.LegEnd;
                int currentTack = track.TackEnd;

                // Walks the records from LegStart + 1 to LegEnd inclusive. A record with tack
                // totals gets a row when its totals are complete, and the last record also gives
                // the unfinished tack its row.
                for (int iLeg = track.LegStart + 1; iLeg <= legEnd; iLeg++)
                {
                    LogTotals tackTotals = track[iLeg].GetTotals(LogRecord.Total.Tack);
                    if (tackTotals != null)
                    {
                        if (tackTotals.IsComplete || iLeg == legEnd)
                        {
                            // Tack numbers start at 1 and follow row order; every row carries the
                            // track's current leg.
                            TrackGridTag tag = new TrackGridTag(trackData, track.CurrentLeg, ++tackIndex);
                            // The row whose record is TackEnd is marked current, so it is
                            // selected.
                            AddTableTackRow(tag, tackTotals, iLeg == currentTack);
                        }
                    }
                }
            }

            _inOperation = false;
        }
        public override void TabPageSelected()
        {
            Populate();
        }

        protected override Feature[] Feature()
        {
            Feature[] features = {
                                    SelnoRa.Framework.Modules.Feature.Track,
                                 };
            return features;
        }

        #region Page Update

        private void AddTableTackRow(TrackGridTag tag, LogTotals tackTotals, bool isCurrent)
        {
            // One cell per fixed column plus one per custom stat, matching the columns set in
            // Populate.
            string[] values = new string[10 + _tdList.CustomStats.Count];
            // Column 0 is the two-digit tack number plus side; tack 3 on port reads "03 Port".
            values[0] = tag.Tack.ToString("00");
            values[1] = TtUtils.LocalizedDistance(tackTotals.Distance).ToString("F0");
            values[2] = DateUtils.ShortStringFromInterval(tackTotals.Time, true);
            // Deviation is taken for the side the tack was sailed on.
            if (tackTotals.SailingTack == LogTotals.Tack.Port)
            {
                values[0] += " Port";
                values[3] = tackTotals.PortDeviation.ToString("F0");
            }
            else
            {
                values[0] += " Stbd";
                values[3] = tackTotals.StbdDeviation.ToString("F0");
            }
            values[4] = tackTotals.Bearing.ToString("F0");

            WindData.WindEntry wind = _tdList.CurrentWind;
            // A wind bearing of -1 shows "?" for wind-based VMG. Otherwise VMG comes from the
            // tack's bearing relative to the current wind, taken as an absolute value so it is
            // never negative.
            if (wind.Bearing == -1) values[5] = "?";
            else
            {
                double veer = TtMath.Veer(tackTotals.Bearing, wind.Bearing);
                double vmg1 = Math.Abs(TtMath.Vmg(tackTotals.SpeedKmh, veer));
                values[5] = TtUtils.LocalizedSpeed(vmg1).ToString("F2");
            }
            // Column 6 is the tack's own VMG from its totals, beside the wind-based figure in
            // column 5.
            values[6] = TtUtils.LocalizedSpeed(tackTotals.VmgKmh).ToString("F2");

            // Speeds are held in km/h and converted to the user's units.
            values[7] = TtUtils.LocalizedSpeed(tackTotals.SpeedKmh).ToString("F2");
            values[8] = TtUtils.LocalizedSpeed(tackTotals.MinSpeedKmh).ToString("F2");
            values[9] = TtUtils.LocalizedSpeed(tackTotals.MaxSpeedKmh).ToString("F2");

            int index = 10;
            foreach (StatDictionary.StatDef def in _tdList.CustomStats)
                values[index++] = StatDictionary.FormatValue(def, tackTotals.GetCustomTotal(def.Key));

            int i = _tackGrid.Rows.Add(values);
            DataGridViewRow row = _tackGrid.Rows[i];
            // Port rows are tinted light coral and starboard rows light green, before the tag
            // applies its own row colour.
            Color c = tackTotals.SailingTack == LogTotals.Tack.Port ? Color.LightCoral : Color.LightGreen;
            foreach (DataGridViewCell cell in row.Cells) cell.Style.BackColor = c;
            row.Tag = tag;
            tag.SetRowBackGroundColor(row);
            // Selecting here happens while Populate holds _inOperation, so it doesn't trigger
            // navigation in HandleTackSelectionChanged.
            if (isCurrent) row.Selected = true;
        }

        #region Event Handlers

        private void HandleTrackNavigation(TrackData trackData, int oldIndex, int oldLeg, int oldTack,
                                                                            int newLeg, int newTack)
        {
            // The selection only needs updating when the current track has moved to a different
            // record.
            if (oldIndex != trackData.CurrentTrack.CurrentIndex) SelectCurrentTack();
        }
        private void HandleTrackDataEdited(TrackData trackData)
        {
            // Edits can change tack totals, so the whole table is rebuilt.
            Populate();
        }

        private void SelectCurrentTack()
        {
            if (_inOperation || !IsVisible) return;
            _inOperation = true;

            TrackData td = _tdList.Current;
            int leg = td.CurrentTrack.CurrentLeg;
            int tack = td.CurrentTrack.CurrentTack;
            // Rows are matched to the current track by reference.
            foreach (DataGridViewRow row in _tackGrid.Rows)
            {
                TrackGridTag tag = row.Tag as TrackGridTag;
                if (tag.TrackData == td)
                {
                    // A row from another leg means the table is stale. The guard is dropped first
                    // because Populate returns early while it is set.
                    if (tag.Leg != leg)
                    {
                        _inOperation = false;
                        Populate();
                        return;
                    }
                    else if (tag.Tack == tack)
                    {
                        row.Selected = true;
                        break;
                    }
                }
            }
            _inOperation = false;
        }

        private void HandleTackSelectionChanged(object sender, EventArgs e)
        {
            if (_inOperation || !IsVisible) return;
            _inOperation = true;

            foreach (DataGridViewRow row in _tackGrid.SelectedRows)
            {
                TrackGridTag tag = row.Tag as TrackGridTag;
                Track track = tag.TrackData.CurrentTrack;

                // Setting Current can raise list events; their Populate calls return early under
                // the guard.
                if (tag.TrackData != _tdList.Current)
                    _tdList.Current = tag.TrackData;

                // Moving to another leg makes every row stale, so after going to the leg and tack
                // the table is rebuilt.
                if (tag.Leg != track.CurrentLeg)
                {
                    track.GotoLeg(tag.Leg);
                    track.GotoTack(tag.Tack);
                    _inOperation = false;
                    Populate();
                    return;
                }
                track.GotoTack(tag.Tack);
                break; //can only select one row
            }

            _inOperation = false;
        }
        private void HandleTrackeeSelectionChanged(object sender, EventArgs e)
        {
            // Combo changes made by Populate are ignored; user choices set the list's active
            // current index.
            if (_inOperation) return;
            if (_cbTrackee.SelectedIndex >= 0)
                _tdList.ActiveCurrentIndex = _cbTrackee.SelectedIndex;
        }

        /// <summary>
        /// Sorts cells as numbers when both parse, for example "9.20" before "10.50"; anything else,
        /// such as "03 Port", sorts as text by the current culture.
        /// </summary>
        private void HandleSortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            double i1;
            double i2;
            if (Double.TryParse(e.CellValue1.ToString(), out i1) && Double.TryParse(e.CellValue2.ToString(), out i2))
            {
                e.SortResult = i1.CompareTo(i2);
            }
            else e.SortResult = StringComparer.CurrentCulture.Compare(e.CellValue1.ToString(), e.CellValue2.ToString());
            // Handled stops the grid from applying its default comparison.
            e.Handled = true;
        }
        #endregion
        #endregion
    }
}
