using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SelnoRa.Framework.Modules;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Tab page listing one row per track: column 0 ticks the track active, a row click makes it
    /// current. The leaderboard orders the rows by placing, compare narrows the active tracks.
    /// </summary>
    internal class SelectTabPage : TabPageBase
    {
        private TrackDataList _tdList;
        private CheckBox _cbSelectAll;
        private CheckBox _cbLeaderBoard;
        private CheckBox _cbCompare;
        private SelectGrid _grid;
        /// <summary>
        /// Re-entrancy guard: rebuilding the grid and setting the list raise events that come back
        /// here.
        /// </summary>
        private bool _inOperation;

        public SelectTabPage(TabControl tabControl, TabPage tabPage, TrackDataList trackDataList,
                             CheckBox cbSelectAll, CheckBox cbLeaderBoard, CheckBox cbCompare, SelectGrid selectGrid)
            : base(tabControl, tabPage)
        {
            _tdList = trackDataList;
            _tdList.TrackDataChangedEvent += Populate;
            _tdList.ActiveTrackDataChangedEvent += Populate;
            _tdList.EventDataChangedEvent += Populate;
            // A current-track change only moves the selection and does not rebuild the rows.
            _tdList.CurrentTrackDataChangedEvent += SelectCurrent;
            _tdList.TrackNavigationEvent += HandleTrackNavigation;

            _cbSelectAll = cbSelectAll;
            _cbSelectAll.CheckedChanged += HandleSelectAll;
            _cbLeaderBoard = cbLeaderBoard;
            _cbLeaderBoard.CheckedChanged += (s, e) => Populate();
            _cbCompare = cbCompare;
            _cbCompare.CheckedChanged += HandleCompare;

            _grid = selectGrid;
            _grid.SelectionChanged += HandleSelectionChanged;
            _grid.CurrentCellDirtyStateChanged += HandleCellDirty;
            _grid.CellValueChanged += HandleCellValueChanged;
        }

        public override void TabPageSelected()
        {
            Populate();
        }

        protected override Feature[] Feature()
        {
            return new Feature[1];
        }

        public void Populate()
        {
            if (_inOperation || !IsVisible) return;
            _inOperation = true;

            _grid.Rows.Clear();
            bool hasFleets, hasCountryCodes;
            _tdList.HasTrackeeExtras(out hasFleets, out hasCountryCodes);
            // Place columns need event data, so without it the leaderboard box is ignored.
            bool leaderBoard = _cbLeaderBoard.Checked && _tdList.EventData != null;
            // Column indexes follow AddRow's cell order: 0 active, 1 moniker, 2 details, 3 fleet,
            // 4 place, 5 corrected place, 6 country.
            _grid.Columns[3].Visible = hasFleets;
            _grid.Columns[4].Visible = leaderBoard;
            _grid.Columns[5].Visible = leaderBoard && _tdList.HasHandicaps;
            _grid.Columns[6].Visible = hasCountryCodes;

            List<int> added = new List<int>();
            if (leaderBoard)
            {
                // One block per fleet, each in placing order; boats with no placing follow.
                List<string> fleets = hasFleets ? _tdList.GetTrackFleets() : new List<string> { "" };
                foreach (string fleet in fleets)
                {
                    Placings placings = _tdList.GetPlacings(fleet);
                    foreach (PlaceRank rank in placings.Rankings)
                    {
                        // A track already placed in an earlier fleet block is not added twice.
                        if (added.Contains(rank.Index)) continue;
                        PlaceRank corrected = Placings.FindPlace(rank.Index, placings.CorrectedRankings);
                        // A boat with no corrected ranking gets a blank corrected place.
                        AddRow(rank.Index, rank.Place.ToString(), corrected == null ? "" : corrected.Place.ToString());
                        added.Add(rank.Index);
                    }
                }
            }
            // Tracks not placed, or every track when the leaderboard is off, follow in list order.
            for (int ix = 0; ix < _tdList.Count; ix++)
            {
                if (!added.Contains(ix))
                    AddRow(ix, "", "");
            }
            // Runs while the guard is set, so HandleCompare returns and syncing the box neither
            // starts nor ends compare mode.
            _cbCompare.Checked = _tdList.IsCompare;
            // Cleared first because SelectCurrent returns at once while the guard is set.
            _inOperation = false;
            SelectCurrent();
        }

        private void AddRow(int index, string place, string correctedPlace)
        {
            Trackee trackee = _tdList[index].Trackee;
            int i = _grid.Rows.Add(_tdList.IsActive(index), trackee.Moniker, trackee.Details, trackee.Fleet,
                                   place, correctedPlace, trackee.Country);
            // Row order differs from list order on the leaderboard, so the Tag carries the list
            // index used by every handler.
            _grid.Rows[i].Tag = index;
        }

        private void SelectCurrent()
        {
            if (_inOperation || !IsVisible) return;
            _inOperation = true;
            foreach (DataGridViewRow row in _grid.Rows)
            {
                // If no row matches CurrentIndex, the selection is left unchanged.
                if ((int)row.Tag == _tdList.CurrentIndex)
                {
                    // This raises SelectionChanged, which returns on the guard, so the index is
                    // not written back to the list.
                    _grid.SelectedRow = row.Index;
                    break;
                }
            }
            _inOperation = false;
        }

        private void HandleTrackNavigation(TrackData trackData, int oldIndex, int oldLeg, int oldTack, int newLeg, int newTack)
        {
            // Placings only change order as boats round marks.
            if (_cbLeaderBoard.Checked && newLeg != oldLeg)
                Populate();
        }

        private void HandleSelectionChanged(object sender, EventArgs e)
        {
            // SelectedRow is negative when no row is selected.
            if (_inOperation || _grid.SelectedRow < 0) return;
            _inOperation = true;
            // The list's change event comes back to SelectCurrent, which the guard stops.
            _tdList.CurrentIndex = (int)_grid.Rows[_grid.SelectedRow].Tag;
            _inOperation = false;
        }

        /// <summary>
        /// A tick is committed at once, so the active state follows the click, not the cell leave.
        /// </summary>
        private void HandleCellDirty(object sender, EventArgs e)
        {
            if (_grid.IsCurrentCellDirty && _grid.CurrentCell.ColumnIndex == 0)
                _grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void HandleCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Ignores values set while the grid is rebuilt, other columns, and the header row
            // (index -1).
            if (_inOperation || e.ColumnIndex != 0 || e.RowIndex < 0) return;
            DataGridViewRow row = _grid.Rows[e.RowIndex];
            _tdList.SetActive((int)row.Tag, (bool)row.Cells[0].Value);
        }

        private void HandleSelectAll(object sender, EventArgs e)
        {
            _tdList.SetAllActive(_cbSelectAll.Checked);
        }

        private void HandleCompare(object sender, EventArgs e)
        {
            if (_inOperation) return;
            if (_cbCompare.Checked)
            {
                _tdList.StartCompare();
                // With no leg to compare on, compare mode does not start and the box unticks.
                if (!_tdList.IsCompare)
                    _cbCompare.Checked = false;
            }
            else if (_tdList.IsCompare)
            {
                _tdList.EndCompare();
            }
        }
    }
}
