/*
 * Panel listing the raw tracks that pass the loader's filters. The filter state lives on the
 * loader: the controls are filled from it, and every change writes it back and rebuilds the list.
 * When a new batch arrives and auto-save is on, Populate saves that batch into the matching
 * library races once before listing. The buttons delete, upload or open race creation for the
 * listed or selected tracks. Cleanup must be called to unhook this panel from the loader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SelnoRa.Model;
using SelnoRa.View.Cloud;

namespace SelnoRa.View
{
    /// <summary>
    /// Track loader panel listing the loaded raw tracks through the loader's filters. Files dropped
    /// on the list load as on the Load File button.
    /// </summary>
    public class LoadedTracks : UserControl, ITrackLoaderPanel
    {
        private readonly TrackLoader _trackLoader;
        /// <summary>
        /// Number of the last batch this panel auto-saved. It starts at -1, so each batch is saved
        /// at most once per panel instance.
        /// </summary>
        private int _savedBatch = -1;

        public LoadedTracks(TrackLoader trackLoader)
        {
            _trackLoader = trackLoader;
            InitializeComponent();
            // The controls take the loader's values before the handlers below are attached, so
            // filling them neither writes back nor repopulates.
            cbJustLoaded.Checked = _trackLoader.FilterJustLoaded;
            cbByDate.Checked = _trackLoader.FilterByDate;
            dtDate.Value = _trackLoader.DateFilter;
            tbSearch.Text = _trackLoader.Search;
            cbAutoSave.Checked = _trackLoader.AutoSaveOnLoad;
            cbJustLoaded.CheckedChanged += HandleFilterChanged;
            cbByDate.CheckedChanged += HandleFilterChanged;
            dtDate.ValueChanged += HandleFilterChanged;
            tbSearch.TextChanged += HandleFilterChanged;
            cbAutoSave.CheckedChanged += HandleAutoSaveChanged;
            lvTracks.DragEnter += _trackLoader.HandleDragEnter;
            lvTracks.DragDrop += _trackLoader.HandleDragDrop;
            // Passes true so a batch already loaded before the panel existed can still be
            // auto-saved.
            Populate(true);
        }

        public TrackLoader.PanelType Type { get { return TrackLoader.PanelType.LoadedTracks; } }
        public TrackLoader.PanelGroup Group { get { return TrackLoader.PanelGroup.TrackLoader; } }

        public void Cleanup()
        {
            // Removes every handler attached in the constructor, including the loader's drag
            // handlers on the list, and then disposes the panel.
            cbJustLoaded.CheckedChanged -= HandleFilterChanged;
            cbByDate.CheckedChanged -= HandleFilterChanged;
            dtDate.ValueChanged -= HandleFilterChanged;
            tbSearch.TextChanged -= HandleFilterChanged;
            cbAutoSave.CheckedChanged -= HandleAutoSaveChanged;
            lvTracks.DragEnter -= _trackLoader.HandleDragEnter;
            lvTracks.DragDrop -= _trackLoader.HandleDragDrop;
            Dispose();
        }

        public RawTrack SelectedTrack
        {
            // Returns the first selected track, or null with no selection.
            get { return lvTracks.SelectedItems.Count == 0 ? null : (RawTrack)lvTracks.SelectedItems[0].Tag; }
        }

        private IList<RawTrack> SelectedTracks
        {
            get { return lvTracks.SelectedItems.Cast<ListViewItem>().Select(i => (RawTrack)i.Tag).ToList(); }
        }

        /// <summary>
        /// Lists the filtered tracks. With newTracks, a batch not saved yet is saved into the library
        /// races it matches when Auto-save on load is on.
        /// </summary>
        public void Populate(bool newTracks)
        {
            // Resyncs the Just Loaded box from the loader. If the box changes, its handler runs a
            // nested Populate(false) before this call goes on.
            cbJustLoaded.Checked = _trackLoader.FilterJustLoaded;
            // Saving runs only on calls made for new tracks, and only for a batch number not
            // already saved by this panel.
            if (newTracks && _trackLoader.AutoSaveOnLoad && _trackLoader.RawTracks.LastBatch != _savedBatch)
            {
                _savedBatch = _trackLoader.RawTracks.LastBatch;
                IList<RawTrack> loaded = _trackLoader.RawTracks.SelectTracks(true, false, DateTime.Today, String.Empty);
                int saved = 0, races = 0;
                // races counts each matching event, even one that accepts no track. saved counts
                // per event, so a track saved into two events counts twice. Example: with three
                // tracks, race A takes two and race B one, giving "Auto-saved 3 track(s) into 2
                // race(s)".
                foreach (EventData ed in RawTrackLibrarian.ListEventsMatchingRawTracks(loaded, false))
                {
                    races++;
                    foreach (RawTrack rt in loaded.Where(ed.MatchCandidateRawTrack))
                    {
                        RawTrackLibrarian.SaveRawTrackToEvent(rt, ed);
                        saved++;
                    }
                }
                lbStatus.Text = String.Format("Auto-saved {0} track(s) into {1} race(s)", saved, races);
            }
            lvTracks.BeginUpdate();
            lvTracks.Items.Clear();
            foreach (RawTrack rt in _trackLoader.FilteredRawTracks)
            {
                ListViewItem item = new ListViewItem(new string[] { rt.Trackee.Name, rt.Trackee.Details,
                    rt.FirstTime.ToString("ddd dd MMM yyyy HH:mm"), rt.Duration.ToString(@"hh\:mm\:ss"), rt.Uploaded ? "Yes" : "" });
                // The item's Tag holds the track, read back by SelectedTrack and SelectedTracks.
                item.Tag = rt;
                lvTracks.Items.Add(item);
            }
            lvTracks.EndUpdate();
            // Create Races and Send to Cloud need at least one listed track. Delete stays enabled
            // and checks the selection itself.
            btCreateRaces.Enabled = btSendToCloud.Enabled = lvTracks.Items.Count > 0;
        }

        private void HandleFilterChanged(object sender, EventArgs e)
        {
            // Any single control change copies all four filter values to the loader, with the date
            // reduced to its date part.
            _trackLoader.FilterJustLoaded = cbJustLoaded.Checked;
            _trackLoader.FilterByDate = cbByDate.Checked;
            _trackLoader.DateFilter = dtDate.Value.Date;
            _trackLoader.Search = tbSearch.Text;
            dtDate.Enabled = cbByDate.Checked;
            // Passes false, so changing a filter never triggers auto-save.
            Populate(false);
        }

        private void HandleAutoSaveChanged(object sender, EventArgs e)
        {
            _trackLoader.AutoSaveOnLoad = cbAutoSave.Checked;
        }

        private void btDelete_Click(object sender, EventArgs e)
        {
            IList<RawTrack> tracks = SelectedTracks;
            // Nothing happens with no selection or when the confirmation is cancelled.
            if (tracks.Count == 0 || MessageBox.Show(this, "Delete " + tracks.Count + " track(s) from the loaded tracks?", "Delete Tracks",
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;
            foreach (RawTrack rt in tracks)
                _trackLoader.RawTracks.DeleteTrack(rt.FilePath);
            Populate(false);
        }

        private void btSendToCloud_Click(object sender, EventArgs e)
        {
            IList<RawTrack> tracks = SelectedTracks;
            // With nothing selected, every track currently listed is uploaded.
            if (tracks.Count == 0)
                tracks = _trackLoader.FilteredRawTracks;
            using (CloudServiceForm csForm = new CloudServiceForm(new TrackUploadController(tracks, _trackLoader.TrackDataList)))
            {
                // Shown modally over the loader. The list is rebuilt afterwards so the Uploaded
                // column shows the new state.
                csForm.ShowDialog(_trackLoader);
            }
            Populate(false);
        }

        private void btCreateRaces_Click(object sender, EventArgs e)
        {
            _trackLoader.RaceEditor.ShowPanel(TrackLoader.PanelType.CreateRaces);
        }

        private void InitializeComponent()
        {
            this.flpFilters = new System.Windows.Forms.FlowLayoutPanel();
            this.cbJustLoaded = new System.Windows.Forms.CheckBox();
            this.cbByDate = new System.Windows.Forms.CheckBox();
            this.dtDate = new System.Windows.Forms.DateTimePicker();
            this.lbSearch = new System.Windows.Forms.Label();
            this.tbSearch = new System.Windows.Forms.TextBox();
            this.cbAutoSave = new System.Windows.Forms.CheckBox();
            this.lvTracks = new System.Windows.Forms.ListView();
            this.flpButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btCreateRaces = new System.Windows.Forms.Button();
            this.btSendToCloud = new System.Windows.Forms.Button();
            this.btDelete = new System.Windows.Forms.Button();
            this.lbStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.flpFilters.Dock = System.Windows.Forms.DockStyle.Top;
            this.flpFilters.AutoSize = true;
            this.flpFilters.BackColor = System.Drawing.Color.Transparent;
            this.cbJustLoaded.AutoSize = true;
            this.cbJustLoaded.Text = "Just Loaded";
            this.cbByDate.AutoSize = true;
            this.cbByDate.Text = "By Date";
            this.dtDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtDate.Width = 100;
            this.dtDate.Enabled = false;
            this.lbSearch.AutoSize = true;
            this.lbSearch.Text = "Search";
            this.lbSearch.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.tbSearch.Width = 120;
            this.cbAutoSave.AutoSize = true;
            this.cbAutoSave.Text = "Auto-save on load";
            this.flpFilters.Controls.AddRange(new System.Windows.Forms.Control[] { this.cbJustLoaded, this.cbByDate, this.dtDate, this.lbSearch, this.tbSearch, this.cbAutoSave });
            this.lvTracks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvTracks.View = System.Windows.Forms.View.Details;
            this.lvTracks.FullRowSelect = true;
            this.lvTracks.HideSelection = false;
            this.lvTracks.AllowDrop = true;
            this.lvTracks.Columns.Add("Name", 150);
            this.lvTracks.Columns.Add("Details", 150);
            this.lvTracks.Columns.Add("Start", 170);
            this.lvTracks.Columns.Add("Duration", 80);
            this.lvTracks.Columns.Add("Uploaded", 70);
            this.flpButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flpButtons.AutoSize = true;
            this.flpButtons.BackColor = System.Drawing.Color.Transparent;
            this.btCreateRaces.AutoSize = true;
            this.btCreateRaces.Text = "Create Races";
            this.btCreateRaces.Click += new System.EventHandler(this.btCreateRaces_Click);
            this.btSendToCloud.AutoSize = true;
            this.btSendToCloud.Text = "Send to Cloud";
            this.btSendToCloud.Click += new System.EventHandler(this.btSendToCloud_Click);
            this.btDelete.AutoSize = true;
            this.btDelete.Text = "Delete";
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            this.lbStatus.AutoSize = true;
            this.lbStatus.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.flpButtons.Controls.AddRange(new System.Windows.Forms.Control[] { this.btCreateRaces, this.btSendToCloud, this.btDelete, this.lbStatus });
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.lvTracks);
            this.Controls.Add(this.flpFilters);
            this.Controls.Add(this.flpButtons);
            this.Name = "LoadedTracks";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.FlowLayoutPanel flpFilters;
        private System.Windows.Forms.CheckBox cbJustLoaded;
        private System.Windows.Forms.CheckBox cbByDate;
        private System.Windows.Forms.DateTimePicker dtDate;
        private System.Windows.Forms.Label lbSearch;
        private System.Windows.Forms.TextBox tbSearch;
        private System.Windows.Forms.CheckBox cbAutoSave;
        private System.Windows.Forms.ListView lvTracks;
        private System.Windows.Forms.FlowLayoutPanel flpButtons;
        private System.Windows.Forms.Button btCreateRaces;
        private System.Windows.Forms.Button btSendToCloud;
        private System.Windows.Forms.Button btDelete;
        private System.Windows.Forms.Label lbStatus;
    }
}
