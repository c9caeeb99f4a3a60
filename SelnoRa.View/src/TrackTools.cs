/*
 * Provides a dialog of track operations on the race editor's track-data list: smoothing, thinning
 * and stripping POI marks from the current entry or from all entries, copying tracks to the Track
 * Loader, and deleting the current entry. The constructor sets tooltips, hides the copy buttons
 * unless AppCode has any of bits 16, 32, 64 or 256 set, and shows the current entry's name and
 * point count. Smooth and thin handlers refresh the point count afterwards. Copy handlers close
 * the dialog and switch the editor to its loaded-tracks panel. Deleted tells the caller whether
 * the delete succeeded.
 */
using System;
using System.Windows.Forms;

namespace SelnoRa.View
{
    /// <summary>
    /// Tools for track editing.
    /// </summary>
    public partial class TrackTools : Form
    {
        #region public members

        public TrackTools(RaceEditor raceEditor)
        {
            InitializeComponent();
            _raceEditor = raceEditor;

            // tooltips
            _ttSmooth.SetToolTip(btSmoothTrack, "Smoothing will average changes across each track point and will also thin excessive points. Use for poor quality tracks.");
            _ttThin.SetToolTip(btThinTrack, "Thinning will remove every second point from the track - use for very large tracks.");
            _ttCopyTl.SetToolTip(btCopyTl, "Copy tracks from the race back into the Track Loader.  Use to re-define races, eg after a live race session.");
            // For example, AppCode 48 sets bits 16 and 32 and shows the copy buttons, while
            // AppCode 8 sets none of the four and hides them.
            bool canEdit = (Framework.Register.AppCode & 32) != 0 ||
                (Framework.Register.AppCode & 16) != 0 ||
                (Framework.Register.AppCode & 256) != 0 ||
                (Framework.Register.AppCode & 64) != 0;
            if (!canEdit) { btCopyTl.Hide(); btCopyTlAll.Hide(); }

            Model.TrackData td = _raceEditor.TrackDataList.Current;
            // Without a current entry Close is called and the constructor stops, so the group
            // title and point count keep their designer text.
            if (td == null) { Close(); return; }

            gbTools.Text = "Track: " + td.Trackee.Moniker;
            ShowPointCount(td.CurrentTrack);
        }

        /// <summary>
        /// Set only by the delete handler, and only when the list reports a successful delete.
        /// </summary>
        public Boolean Deleted { get; set; }
        #endregion

        // The point count keeps its last (at first the designer's placeholder) text when the
        // current entry has no track.
        private void ShowPointCount(Model.Track track)
        {
            if (track != null) lbTrackPoints.Text = track.Count.ToString();
        }

        private void btSmoothTrack_Click(object sender, EventArgs e)
        {
            _raceEditor.TrackDataList.Current.Smooth();
            // The count is re-read because smoothing also thins points and changes it.
            ShowPointCount(_raceEditor.TrackDataList.CurrentTrack);
        }

        private void btSmoothAll_Click(object sender, EventArgs e)
        {
            // Every entry is processed, but the label shows only the current entry's new count.
            for (int i = 0; i < _raceEditor.TrackDataList.Count; i++)
                _raceEditor.TrackDataList[i].Smooth();
            ShowPointCount(_raceEditor.TrackDataList.CurrentTrack);
        }

        private void btThinTrack_Click(object sender, EventArgs e)
        {
            _raceEditor.TrackDataList.Current.Thin();
            ShowPointCount(_raceEditor.TrackDataList.CurrentTrack);
        }

        private void btThinAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < _raceEditor.TrackDataList.Count; i++)
                _raceEditor.TrackDataList[i].Thin();
            ShowPointCount(_raceEditor.TrackDataList.CurrentTrack);
        }

        private void btCopyTl_Click(object sender, EventArgs e)
        {
            // Only the current entry is copied; FilterJustLoaded makes the loader list just the
            // added tracks.
            _raceEditor.TrackLoader.RawTracks.AddTracksFromTrackData(
                _raceEditor.TrackDataList.Current, Model.TrackSplitMode.Default);
            _raceEditor.TrackLoader.FilterJustLoaded = true; // show only what was added
            Close();
            _raceEditor.ShowPanel(TrackLoader.PanelType.LoadedTracks);
        }

        private void btCopyTlAll_Click(object sender, EventArgs e)
        {
            _raceEditor.TrackLoader.RawTracks.AddTracksFromTrackDataList(
                _raceEditor.TrackDataList, Model.TrackSplitMode.Default);
            _raceEditor.TrackLoader.FilterJustLoaded = true; // show only what was added
            Close();
            _raceEditor.ShowPanel(TrackLoader.PanelType.LoadedTracks);
        }

        /// <summary>
        /// The point count is not refreshed after stripping.
        /// </summary>
        private void btStripPOI_Click(object sender, EventArgs e)
        {
            _raceEditor.TrackDataList.Current.StripPOI();
        }

        private void btStripAllPOI_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < _raceEditor.TrackDataList.Count; i++)
                _raceEditor.TrackDataList[i].StripPOI();
        }

        /// <summary>
        /// Closing comes from the button's DialogResult, so the handler has nothing to do.
        /// </summary>
        private void btClose_Click(object sender, EventArgs e)
        {
        }

        private void btDeleteTrack_Click(object sender, EventArgs e)
        {
            // Delete reports success as a bool; only on success is Deleted set and Close called.
            if (this._raceEditor.TrackDataList.Delete(this._raceEditor.TrackDataList.CurrentIndex))
            {
                Deleted = true;
                Close();
            }
        }
    }
}
