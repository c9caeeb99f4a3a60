/*
 * Keeps a stats grid in step with a track data list, rebuilding columns and refilling rows on the
 * list's change and navigation events. CreateHeaders picks a content object by event type, and
 * Populate fills one row through it, or two in compare mode. CreateHeaders must run first, since
 * Populate writes through that object.
 */
using System.Windows.Forms;
using SelnoRa.Model;
using static SelnoRa.Model.EventData;
using SelnoRa.Framework;

namespace SelnoRa.View
{
    class NavStats
    {
        private TrackDataList _tdList;
        private DataGridView _grid;
        /// <summary>
        /// Event type the columns were built for, compared with the list's to decide when to
        /// rebuild.
        /// </summary>
        private EventType _eventType;

        private NavStatsContent _content;

        public NavStats(TrackDataList trackDataList, DataGridView navStatsDataGrid)
        {
            _tdList = trackDataList;
            _tdList.CurrentTrackDataChangedEvent += HandleTrackDataChanged;
            _tdList.TrackDataChangedEvent += HandleTrackDataChanged;
            _tdList.ActiveTrackDataChangedEvent += HandleTrackDataChanged;
            _tdList.TrackNavigationEvent += HandleTrackNavigation;
            _grid = navStatsDataGrid;
            Settings.SettingsUnitsChangedEvent += UpdateHeaders;

            CreateHeaders();
            Populate();

        }

        private void CreateHeaders()
        {
            _grid.Rows.Clear();

            // Counts down and stops above index 0, so the first column survives and its cell
            // template is reused below.
            for (int i = _grid.Columns.Count - 1; i > 0; i--)
                _grid.Columns.RemoveAt(i);

            _eventType = _tdList.EventType;

            switch (_eventType)
            {
                case EventType.YachtRace:
                case EventType.VariableLapsRace:
                    _content = new NavStatsYachtRaceContent(_tdList, _grid);
                    break;
                case EventType.GeneralRace:
                    _content = new NavStatsGeneralRaceContent(_tdList, _grid);
                    break;
                case EventType.LogRally:
                    _content = new NavStatsLogRallyContent(_tdList, _grid);
                    break;
                default:
                    break;
            }

            DataGridViewCell cell = _grid.Columns[0].CellTemplate;

            _content.AddColumn(_grid, cell, "", "");  // dummy column will expand to fill grid

            // The column just added is the empty one, so it takes up spare width.
            _grid.Columns[_grid.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        private void UpdateHeaders()
        {
            _content.UpdateHeaders();
        }

        private void Populate()
        {
            TrackData trackData = _tdList.Current;

            // With no current track, the grid is reset to bare headers and no rows.
            if (trackData == null || trackData.CurrentTrack == null) {
                CreateHeaders();
                return;
            }

            if (_tdList.IsCompare)
            {
                // The compare track goes in row 0 and the current one in row 1, so CompareRows can
                // set them against each other.
                while (_grid.RowCount < 2)
                    _grid.Rows.Add();

                TrackData compareTd = _tdList.GetCompareTrackData();
                if (compareTd != null)
                {
                    _content.PopulateRow(0, compareTd);
                    _content.PopulateRow(1, trackData);
                    _content.CompareRows();
                }
                else
                {
                    // The loop above guarantees two rows, so index 1 exists.
                    _grid.Rows.RemoveAt(1);
                    _content.PopulateRow(0, trackData);
                }
            }
            else
            {
                // On leaving compare mode, two rows become zero and then one.
                if (_grid.RowCount == 2)
                    _grid.Rows.Clear();

                if (_grid.RowCount == 0)
                    _grid.Rows.Add();

                _content.PopulateRow(0, trackData);
            }
        }

        private void HandleTrackDataChanged()
        {
            // Any custom stat forces a rebuild on every change.
            if (_tdList.EventType != _eventType || _tdList.CustomStats.Count != 0)
                CreateHeaders();                                // Changes to layout caused by an event type change or a custom stat change

            Populate();
        }

        private void HandleTrackNavigation(TrackData trackData, int oldIndex, int oldLeg, int oldTack, int newLeg, int newTack)
        {
            // Only a moved point index refills the grid; leg or tack changes alone do not.
            if (oldIndex != trackData.CurrentTrack.CurrentIndex)
                Populate();

        }
    }
}
