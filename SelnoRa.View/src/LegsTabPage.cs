/*
 * Fills a legs grid with per-leg and whole-course totals for each active track and keeps the grid
 * in step with the track list. Changes to the list, edits and navigation events rebuild the grid
 * or move its selection. A row selected in the grid makes its track current and moves that track
 * to the row's leg. The shared _inOperation flag stops the selection changes and rebuilds that
 * this page causes from feeding back into one another. While the page is hidden it ignores events,
 * and it repopulates when it is selected.
 */
using System;
using System.Windows.Forms;
using SelnoRa.Framework.Modules;
using SelnoRa.Model;
using SelnoRa.Framework;

namespace SelnoRa.View
{
  internal class LegsTabPage : TabPageBase
  {
    private TrackDataList _trackDataList;
    private DataGridView _legsGrid;
    private CheckBox _cbCurrentLeg;
    /// <summary>
    /// Set while the page clears, fills or reselects rows, so that the SelectionChanged and
    /// navigation events this raises are ignored instead of starting GotoLeg or Populate again.
    /// </summary>
    private bool _inOperation;

    public LegsTabPage(TabControl tabControl, TabPage tabPage,
                       TrackDataList tdList, DataGridView dataGrid,
                       CheckBox cbCurrentLeg) : base(tabControl, tabPage) {
      _trackDataList = tdList;
      _trackDataList.TrackDataChangedEvent
          += new TrackDataList.TrackDataChanged(Populate);
      _trackDataList.ActiveTrackDataChangedEvent
          += new TrackDataList.TrackDataChanged(Populate);
      _trackDataList.TrackNavigationEvent
          += new TrackData.TrackNavigation(HandleTrackNavigation);
      _trackDataList.TrackDataEditedEvent
          += new TrackData.TrackDataEdited(HandleTrackDataEdited);
      _legsGrid = dataGrid;
      _legsGrid.SelectionChanged += HandleLegsSelectionChanged;
      _cbCurrentLeg = cbCurrentLeg;
      // The box is checked before its handler is attached, so this initial value does not trigger
      // a Populate.
      _cbCurrentLeg.Checked = true;
      _cbCurrentLeg.CheckedChanged += HandleCbCurrentLegChanged;
      _legsGrid.SortCompare += HandleSortCompare;
    }

    public override void TabPageSelected() {
      Populate();
    }

    protected override Feature[] Feature() {
      return new Feature[1];
    }

    public void Populate() {
      // Updates that arrive while the page is hidden are dropped; TabPageSelected rebuilds the
      // grid when the page is shown again.
      if (_inOperation || !IsVisible) return;
      _inOperation = true;
      _legsGrid.Rows.Clear();
      // The column layout is fixed: 0 name, 1 moniker, 2 distance, 3 time, 4 corrected time, 5 and
      // 6 deviations, 7 VMG, 8 to 10 speeds, and custom statistics from 11 onward.
      _legsGrid.Columns[2].HeaderText =
        "Dist (" + SelnoRa.Framework.Settings.DefaultLengthUnitsName + ")";
      string speedUnitsName = SelnoRa.Framework.Settings.DefaultSpeedUnitsName;
      _legsGrid.Columns[8].HeaderText = speedUnitsName;
      _legsGrid.Columns[9].HeaderText = "Min " + speedUnitsName;
      _legsGrid.Columns[10].HeaderText = "Max " + speedUnitsName;
      int idx = 11;
      DataGridViewColumn col;
      // Custom stat columns reuse existing columns from index 11 and add new ones, copied from
      // column 9's cell template, once the existing ones run out; for example, with two stats and
      // twelve columns, column 11 is renamed and column 12 is added.
      foreach (StatDictionary.StatDef sd in _trackDataList.CustomStats) {
        col = null;
        if (idx == _legsGrid.Columns.Count)
        {
          col = new DataGridViewColumn(_legsGrid.Columns[9].CellTemplate);
          _legsGrid.Columns.Add(col);
        }
        else
        {
          col = _legsGrid.Columns[idx];
        }
        col.Name = sd.Key + "LegsCol";
        col.HeaderText = sd.LongName;
        col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
        col.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
        idx++;
      }
      TrackData[] allTracks = _trackDataList.ActiveTracks();
      // Leg of the current track; every boat shows this same leg number when
      // only the current leg is wanted.
      int cl = 0;
      if (_trackDataList.CurrentTrack != null) {
        cl = _trackDataList.CurrentTrack.CurrentLeg;
      }
      foreach (TrackData td in allTracks) {
        bool isCurrent = (td == _trackDataList.Current);
        Track track = td.CurrentTrack;
        // When checked, each track gets one row for leg cl; otherwise each track gets a row for
        // every leg from 0 up to NextLeg minus one.
        if (_cbCurrentLeg.Checked) {
          TrackGridTag tag = new TrackGridTag(td, cl, 1);
          AddTableLegRow(tag, isCurrent);
        } else {
          for (int i = 0; i < track.Legs.NextLeg; i++) {
            TrackGridTag tag = new TrackGridTag(td, i, 1);
            AddTableLegRow(tag, isCurrent && cl == i);
          }
        }
        // Now we show course only when leg is NextLeg,
        // which is course or one before start
        if (0 == track.Legs.NextLeg) {
          TrackGridTag tag = new TrackGridTag(td, 0, 0);
          AddTableCourseRow(tag);
        } else if (!_cbCurrentLeg.Checked) {
          TrackGridTag tag = new TrackGridTag(td, track.Legs.NextLeg, 1);
          if (track.Legs.NextLeg == track.Legs.Count)
            AddTableLegRow(tag, isCurrent && cl == track.CurrentLeg);
          AddTableCourseRow(tag);
        }
      }
      // The corrected-time column is shown only for events with handicaps.
      _legsGrid.Columns[4].Visible = _trackDataList.HasHandicaps;
      _inOperation = false;
    }

    private void AddTableLegRow(TrackGridTag tag, bool isCurrent) {
      // The row length matches the 11 fixed columns plus one column for each custom stat.
      string[] row = new string[11 + _trackDataList.CustomStats.Count];
      Track track = tag.TrackData.CurrentTrack;
      int next = track.Legs.NextLeg;
      string name = Track.GetLegName(next, tag.Leg);
      row[0] = name;
      // Name unused, but usefull for debugging
      row[1] = tag.TrackData.Trackee.Moniker;
      LogTotals tot = track.GetLegTotals(tag.Leg);
      // When a leg has no totals, only the name and moniker columns are filled.
      if (!(null == tot)) {
        // For yacht events, the aspect string is added to the name only for finished legs other
        // than leg 0.
        if (_trackDataList.IsYachtEvent && 0 != tag.Leg && tag.Leg < next) {
          row[0] = name + " " + tot.AspectString();
        }
        row[2] = TtUtils.LocalizedDistance(tot.Distance).ToString("F0");
        row[3] = DateUtils.ShortStringFromInterval(tot.Time, true);
        if (!_trackDataList.HasHandicaps) {
          // Without handicaps, the corrected-time column repeats the elapsed time.
          row[4] = row[3];
        } else {
          TimeSpan hcDur =
            tag.TrackData.Trackee.CorrectedTime
              (_trackDataList.EventData, tot.Time, tot.DirectDistance);
          row[4] = DateUtils.ShortStringFromInterval(hcDur, true);
        }
        row[5] = tot.PortDeviation.ToString("F0");
        row[6] = tot.StbdDeviation.ToString("F0");
        row[7] = TtUtils.LocalizedSpeed(tot.VmgKmh).ToString("F2");
        row[8] = TtUtils.LocalizedSpeed(tot.SpeedKmh).ToString("F2");
        row[9] = TtUtils.LocalizedSpeed(tot.MinSpeedKmh).ToString("F2");
        row[10] = TtUtils.LocalizedSpeed(tot.MaxSpeedKmh).ToString("F2");
        int i = 11;
        foreach (StatDictionary.StatDef sd in _trackDataList.CustomStats) {
          row[i++] = StatDictionary.FormatValue(sd, tot.GetCustomTotal(sd.Key));
        }
      }
      int rowIdx = _legsGrid.Rows.Add(row);
      DataGridViewRow r = _legsGrid.Rows[rowIdx];
      r.Tag = tag;
      tag.SetRowBackGroundColor(r);
      // Populate still holds _inOperation here, so selecting the current row does not send
      // navigation back to the track.
      if (isCurrent) {
        r.Selected = true;
      }
    }

    private void AddTableCourseRow(TrackGridTag tag) {
      string[] row = new string[11 + _trackDataList.CustomStats.Count];
      row[0] = "Course";
      // Name unused, but usefull for debugging
      row[1] = tag.TrackData.Trackee.Moniker;
      LogTotals tot = null;
      Track track = tag.TrackData.CurrentTrack;
      // The course row takes its totals from the track's last record before the first leg starts,
      // and from the record at Legs.lastLeg afterwards; columns 4 to 7 stay empty.
      if (0 == track.Legs.NextLeg) {
        tot = track[track.LastIndex].GetTotals(LogRecord.Total.Leg);
      } else {
        int lastLeg = track.Legs.lastLeg;
        tot = track[lastLeg].GetTotals(LogRecord.Total.Leg);
      }
      if (!(null == tot)) {
        row[2] = TtUtils.LocalizedDistance(tot.Distance).ToString("F0");
        row[3] = DateUtils.ShortStringFromInterval(tot.Time, true);
        row[8] = TtUtils.LocalizedSpeed(tot.SpeedKmh).ToString("F2");
        row[9] = TtUtils.LocalizedSpeed(tot.MinSpeedKmh).ToString("F2");
        row[10] = TtUtils.LocalizedSpeed(tot.MaxSpeedKmh).ToString("F2");
        int i = 11;
        foreach (StatDictionary.StatDef sd in _trackDataList.CustomStats) {
          row[i++] = StatDictionary.FormatValue(sd, tot.GetCustomTotal(sd.Key));
        }
      }
      int rowIdx = _legsGrid.Rows.Add(row);
      DataGridViewRow r = _legsGrid.Rows[rowIdx];
      r.Tag = tag;
      tag.SetRowBackGroundColor(r);
    }

    private void HandleTrackNavigation(TrackData trackData, int oldIndex,
                                       int oldLeg, int oldTack,
                                       int newLeg, int newTack) {
      if (_inOperation || !IsVisible) return;
      if (newLeg != oldLeg) {
        // In current-leg mode every boat's row shows the old leg number, so the whole grid is
        // rebuilt; in all-legs mode only the selection moves.
        if (_cbCurrentLeg.Checked) {
          // Uhh need to clear grid of other boats rows
          Populate();
          return;
        } else {
          // Should jump to requisite leg row
          _inOperation = true;
          foreach (DataGridViewRow r in _legsGrid.Rows) {
            TrackGridTag tag = r.Tag as TrackGridTag;
            if (tag.TrackData == trackData && tag.Leg == newLeg) {
              r.Selected = true;
              break;
            }
          }
          _inOperation = false;
        }
      }
    }

    private void HandleTrackDataEdited(TrackData trackData) {
      Populate();
    }

    private void HandleLegsSelectionChanged(object sender, EventArgs e) {
      if (_inOperation || !IsVisible) return;
      _inOperation = true;
      // Only the first selected row is used; its track becomes current before it is moved to the
      // row's leg.
      foreach (DataGridViewRow r in _legsGrid.SelectedRows) {
        TrackGridTag tag = r.Tag as TrackGridTag;
        Track track = tag.TrackData.CurrentTrack;
        if (tag.TrackData != _trackDataList.Current)
          _trackDataList.Current = tag.TrackData;
        track.GotoLeg(tag.Leg);
        break;
      }
      _inOperation = false;
    }

    private void HandleCbCurrentLegChanged(object sender, EventArgs e) {
      if (!_inOperation) {
        Populate();
      }
    }

    private void HandleSortCompare(object sender, DataGridViewSortCompareEventArgs e)
    {
      if (e.CellValue1 == null || e.CellValue2 == null)
      {
        // Handled stays false on this path, so the grid falls back to its own comparison when
        // either cell is null.
        e.SortResult = 0;  // Do default comparison
        return;
      }
      int i1, i2;
      // When both cells parse as integers they are compared numerically, so "9" sorts before "10";
      // otherwise they are compared as strings, which puts "10" first.
      if (Int32.TryParse(e.CellValue1.ToString(), out i1) &&
        Int32.TryParse(e.CellValue2.ToString(), out i2))
      {
        e.SortResult = i1.CompareTo(i2);
      }
      else
      {
        e.SortResult = String.Compare(e.CellValue1.ToString(), e.CellValue2.ToString());
      }
      e.Handled = true;
    }
  }
}
