/*
 * Hosts two groups of swappable panels in one split window: track-loading panels on the left and
 * race-editor panels on the right, with only one side visible at a time. ShowPanel turns a
 * requested PanelType, plus the panel to go to afterwards, into a new or reused panel. SetPanel
 * places that panel in its group's table, and SetGroup resizes and retitles the window for that
 * group. Tracks come in through the file dialog, drag and drop, or the cloud form; LoadFile parses
 * each file into the shared TrackDataList and, when exactly one track results, makes sure it has a
 * trackee before adding it to RawTracks. A lazily created GPSDriver is shared by the GPS panels,
 * and its port and interval are written to settings when the window closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;
using SelnoRa.Framework;
using SelnoRa.Model;
using SelnoRa.Device;
using System.Xml;
using SelnoRa.View.Cloud;


namespace SelnoRa.View
{
    public partial class TrackLoader : TTForm
    {
        private RaceEditor _raceEditor;
        private SelnoRa.Model.TrackDataList _tdList;
        private SelnoRa.Model.TrackLibrarian _trackLibrarian;
        private SelnoRa.Model.TrackeeSchedule _trackeeSchedule;
        private TrackPlotter _trackPlotter;
        private SelnoRa.Framework.SaveData _saveData;
        private OnClosingDelegate _closingDelegate;

        /// <summary>
        /// The current panel of each group, or null until a panel of that group has been shown;
        /// SetGroup uses null to decide whether to show a default panel.
        /// </summary>
        private ITrackLoaderPanel _tlPanel;
        private ITrackLoaderPanel _rePanel;
        /// <summary>
        /// A panel parked by SavePanel; SetPanel skips Cleanup on it when it is replaced, so it can
        /// be put back later by RestoreSavedPanel.
        /// </summary>
        private ITrackLoaderPanel _savedPanel;
        /// <summary>
        /// While true, OnClosing cancels every close; it is set through Resetting, which also
        /// disables the buttons.
        /// </summary>
        private bool _resetting;

        /// <summary>
        /// The filter values are passed straight to RawTracks.SelectTracks each time
        /// FilteredRawTracks is read; LoadFile sets _filterJustLoaded after adding a track.
        /// </summary>
        private bool _filterJustLoaded = false;
        private bool _filterByDate = false;
        private DateTime _dateFilter = DateTime.Today;
        private string _search = String.Empty;

        private bool _autoSaveOnLoad;

        /// <summary>
        /// Created on first use by Driver, then disposed and reset to null in OnClosing after its
        /// settings are saved.
        /// </summary>
        private GPSDriver _gpsDriver;

        #region Constructors and Destructors

        internal TrackLoader(TrackDataList tdList, TrackLibrarian trackLibrarian, SelnoRa.Model.RawTracks rawTracks, SelnoRa.Model.TrackeeSchedule trackeeSchedule,
            TrackPlotter trackPlotter, SaveData saveData, OnClosingDelegate closingDelegate)
        {
            // The designer controls must exist before anything else here, since panels shown later
            // are added to tlpTrackLoader and tlpRaceEditor.
            InitializeComponent();
            this.GradientBackground = true;
            _raceEditor = new RaceEditor(this);
            _tdList = tdList;
            _trackLibrarian = trackLibrarian;
            RawTracks = rawTracks;
            _trackeeSchedule = trackeeSchedule;
            _trackPlotter = trackPlotter;
            _saveData = saveData;
            _closingDelegate = closingDelegate;
        }

        #endregion // Constructors and Destructors

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code managing the panel types and switching between them
        public void SetGroup(PanelGroup group)
        {
            if (group == PanelGroup.TrackLoader)
            {
                this.splitterMain.Hide();
                // MinimumSize is set before Size so the new size is not clamped by the old
                // minimum: starting from the designer minimum of 1035x545, setting Size to 460x700
                // first would leave the width at 1035.
                Size reqSize = new Size(780, 480);
                MinimumSize = reqSize;
                Size = reqSize;
                this.Text = "Track Loader";
                this.splitterMain.Panel1Collapsed = false;
                this.splitterMain.Panel2Collapsed = true;
                this.splitterMain.Show();

                // With no panel in this group yet, a default is shown; ShowPanel reaches SetPanel,
                // which calls SetGroup again, but by then _tlPanel is set, so the call does not
                // repeat.
                if (_tlPanel == null)
                {
                    ShowPanel(PanelType.LoadedTracks);
                }
            }
            else
            {
                this.splitterMain.Hide();
                Size reqSize = new Size(460, 700);
                MinimumSize = reqSize;
                Size = reqSize;
                this.Text = "Race Editor";
                this.splitterMain.Panel2Collapsed = false;
                this.splitterMain.Panel1Collapsed = true;
                this.splitterMain.Show();

                if (_rePanel == null)
                {
                    // The race editor picks its own starting panel from the current event data.
                    ShowPanel(RaceEditor.DefaultPanelType(_tdList.EventData));
                }
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The base handlers run first; while a reset is in progress the close is cancelled
            // before any GPS or panel state is torn down.
            base.OnClosing(e);
            if (_resetting)
            {
                e.Cancel = true;
                return;
            }
            if (_gpsDriver != null)
            {
                // The driver's current port and time interval become the stored GPS settings, so
                // the next Driver instance is built with them.
                SelnoRa.Framework.Settings.Gps.ComPort = _gpsDriver.Location;
                SelnoRa.Framework.Settings.Gps.TimeInterval = ((int)_gpsDriver.TimeInterval);
                _saveData.Save();
                _gpsDriver.Dispose();
                _gpsDriver = null;
            }
            // Each remaining panel gets Cleanup, and the owner is notified last, after all panels
            // are released.
            if (this._tlPanel != null)
            {
                this._tlPanel.Cleanup();
                this._tlPanel = null;
            }
            if (this._rePanel != null)
            {
                this._rePanel.Cleanup();
                this._rePanel = null;
            }
            if (this._savedPanel != null)
            {
                this._savedPanel.Cleanup();
                this._savedPanel = null;
            }
           _closingDelegate();
        }

        #endregion

        #region Properties

        public RaceEditor RaceEditor { get { return _raceEditor; } }

        public SelnoRa.Model.TrackDataList TrackDataList { get { return _tdList; } }
        public SelnoRa.Model.TrackLibrarian TrackLibrarian { get { return _trackLibrarian; } }
        public SelnoRa.Model.RawTracks RawTracks { get; private set; }
        public SelnoRa.Model.TrackeeSchedule TrackeeSchedule { get { return _trackeeSchedule; } }
        internal TrackPlotter TrackPlotter { get { return _trackPlotter; } }

        public bool FilterJustLoaded { get { return _filterJustLoaded; } set { _filterJustLoaded = value; } }
        public bool FilterByDate { get { return _filterByDate; } set { _filterByDate = value; } }
        public DateTime DateFilter { get { return _dateFilter; } set { _dateFilter = value; } }
        public string Search { get { return _search; } set { _search = value; } }

        public bool AutoSaveOnLoad { get { return _autoSaveOnLoad; } set { _autoSaveOnLoad = value; } }

        public IList<RawTrack> FilteredRawTracks
        {
            get
            {
                // Re-evaluated on every read, so changes to the filter properties show up on the
                // next read with no refresh step.
                return RawTracks.SelectTracks(FilterJustLoaded, FilterByDate, DateFilter, Search);
            }
        }

        #endregion // Properties

        #region Panel management

        /// <summary>
        /// Chooses the follow-up panel for the two-argument overload: GpsReset is its own
        /// follow-up, both race creation steps lead to Close, and every other type returns to
        /// LoadedTracks.
        /// </summary>
        public void ShowPanel(PanelType panel)
        {
            switch (panel)
            {
                case PanelType.GpsReset:
                    ShowPanel(PanelType.GpsReset, PanelType.GpsReset);
                    break;
                case PanelType.CreateRaces:
                case PanelType.CreateRaces2:
                    ShowPanel(panel, PanelType.Close);
                    break;
                case PanelType.ConnectGps:
                case PanelType.LoadedTracks:
                case PanelType.ManageGps:
                case PanelType.EditRace:
                case PanelType.NoRace:
                default:
                    ShowPanel(panel, PanelType.LoadedTracks);
                    break;
            }
        }

        public void ShowPanel(PanelType panel, PanelType nextPanel)
        {
            // An existing LoadedTracks panel is reused and repopulated, and a race-editor panel
            // already of the requested type is only revealed; every other request builds a new
            // panel.
            if (_tlPanel != null && _tlPanel.Type == panel && panel == PanelType.LoadedTracks)
            {
                SetGroup(PanelGroup.TrackLoader);
                (this._tlPanel as LoadedTracks).Populate(true);
            }
            else if (_rePanel != null && _rePanel.Type == panel)
            {
                SetGroup(PanelGroup.RaceEditor);
            }
            else if (panel == PanelType.LoadedTracks)
            {
                // Going back to the track list disconnects the GPS (Driver creates the driver
                // first if needed) and turns the GPS button back into its connect form.
                Driver.Disconnect();
                SetPanel(new LoadedTracks(this));
                SetGpsButtonConnect();
            }
            else if (panel == PanelType.ConnectGps)
            {
                SetPanel(new ManageGPSConnect(this, nextPanel));
                SetGpsButtonDisconnect();
            }
            else if (panel == PanelType.ManageGps)
            {
                DeviceManager deviceManager = Driver.DeviceManager;
                // Managing the GPS needs a valid, selected device; if there is none, the connect
                // panel is shown with ManageGps as its next panel, so a click on the GPS button
                // with nothing attached opens ManageGPSConnect(this, ManageGps).
                if ((deviceManager == null) || (!deviceManager.ValidDevice) || (!Driver.Selected))
                {
                    ShowPanel(PanelType.ConnectGps, panel);
                }
                else
                {
                    SetPanel(new ManageGPS(this));
                    SetGpsButtonDisconnect();
                }
            }
            else if (panel == PanelType.GpsReset)
            {
                DeviceManager deviceManager = Driver.DeviceManager;
                // A reset needs only a valid device, not a selected one, and after connecting it
                // returns to GpsReset.
                if ((deviceManager == null) || (!deviceManager.ValidDevice))
                {
                    ShowPanel(PanelType.ConnectGps, panel);
                }
                else
                {
                    SetPanel(new ManageGPSReset(this, nextPanel));
                    SetGpsButtonConnect();
                }
            }
            else if (panel == PanelType.NoRace)
            {
                SetPanel(new NoRace(_raceEditor));
            }
            else if (panel == PanelType.CreateRaces)
            {
                SetPanel(new CreateRaces(_raceEditor, nextPanel));
            }
            else if (panel == PanelType.CreateRaces2)
            {
                SetPanel(new CreateRaces2(_raceEditor, nextPanel));
            }
            else if (panel == PanelType.EditRace)
            {
                SetPanel(new EditRace(_raceEditor));
            }
            else if (panel == PanelType.Close)
            {
                // Goes through OnClosing, so a close requested during a reset is cancelled there.
                Close();
            }
        }

        /// <summary>
        /// At most one panel is parked: saving a different panel cleans up the earlier one, while
        /// saving the same panel again changes nothing.
        /// </summary>
        internal void SavePanel(ITrackLoaderPanel panel)
        {
            if (this._savedPanel != null && this._savedPanel != panel)
            {
                this._savedPanel.Cleanup();
            }
            this._savedPanel = panel;
        }

        internal void RestoreSavedPanel()
        {
            if (this._savedPanel != null)
            {
                // The field is cleared after restoring, so once the restored panel is replaced
                // again, it gets its normal Cleanup.
                this.SetPanel(this._savedPanel);
                this._savedPanel = null;
            }
        }

        internal bool HasSavedPanel(PanelGroup group)
        {
            // True only when a panel is parked and it belongs to the given group.
            return (this._savedPanel != null && this._savedPanel.Group == group);
        }

        private void SetPanel(ITrackLoaderPanel panel)
        {
            // The outgoing panel of the same group is removed from its table and cleaned up,
            // unless it is the parked panel, which must stay usable; every panel must be a
            // Control, or the casts throw.
            if (panel.Group == PanelGroup.TrackLoader)
            {
                if (_tlPanel != null)
                {
                    if (this._tlPanel != this._savedPanel)
                    {
                        this._tlPanel.Cleanup();
                    }
                    tlpTrackLoader.Controls.Remove((Control)_tlPanel);
                    _tlPanel = null;
                }
                // Loader panels go in column 0, row 1 of tlpTrackLoader, below the button row;
                // race editor panels fill cell 0,0 of tlpRaceEditor.
                Control c = (Control)panel;
                tlpTrackLoader.Controls.Add(c);
                tlpTrackLoader.SetCellPosition(c, new TableLayoutPanelCellPosition(0, 1));
                c.Dock = DockStyle.Fill;
                _tlPanel = panel;
            }
            else if (panel.Group == PanelGroup.RaceEditor)
            {
                if (_rePanel != null)
                {
                    if (this._rePanel != this._savedPanel)
                    {
                        this._rePanel.Cleanup();
                    }
                    tlpRaceEditor.Controls.Remove((Control)_rePanel);
                    _rePanel = null;
                }
                Control c = (Control)panel;
                tlpRaceEditor.Controls.Add(c);
                tlpRaceEditor.SetCellPosition(c, new TableLayoutPanelCellPosition(0, 0));
                c.Dock = DockStyle.Fill;
                _rePanel = panel;
            }
            // Switches the window to the group of the panel just placed; since that group now has
            // a current panel, SetGroup shows no default.
            SetGroup(panel.Group);
        }

        #endregion // Panel management

        #region GPS management

        public GPSDriver Driver
        {
            get
            {
                if (_gpsDriver == null)
                {
                    // Built from the stored port and time interval, then reused until OnClosing
                    // disposes it.
                    _gpsDriver = new GPSDriver(SelnoRa.Framework.Settings.Gps.ComPort, SelnoRa.Framework.Settings.Gps.TimeInterval);
                }
                return _gpsDriver;
            }
        }

        /// <summary>
        /// The panel btGps opens on its next click, switched between ManageGps and LoadedTracks by
        /// the two SetGpsButton methods.
        /// </summary>
        private PanelType _buttonAction = PanelType.ManageGps;

        public bool Resetting
        {
            get
            {
                return this._resetting;
            }
            set
            {
                this._resetting = value;
                // Disables the GPS and file buttons while a reset is in progress and enables them
                // again afterwards.
                this.btGps.Enabled = !value;
                this.btLoadFile.Enabled = !value;
            }
        }

        private void SetGpsButtonConnect()
        {
            btGps.Image = SelnoRa.View.Properties.Resources.xt32;
            btGps.Text = "Load Tracks\nfrom GPS";
            // In this state a click opens GPS management, which first asks for a connection when
            // no valid selected device exists.
            _buttonAction = PanelType.ManageGps;
        }

        private void SetGpsButtonDisconnect()
        {
            btGps.Image = SelnoRa.View.Properties.Resources.xt32Disconnect;
            btGps.Text = "Disconnect\nGPS";
            // In this state a click returns to the track list, which disconnects the GPS.
            _buttonAction = PanelType.LoadedTracks;
        }

        private void btGps_Click(object sender, EventArgs e)
        {
            ShowPanel(_buttonAction);
        }
        #endregion // GPS management

        #region Code that adds tracks into the system

        private void btLoadFile_Click(object sender, EventArgs e)
        {
            // The track list is shown before the dialog opens, so loaded tracks appear in it
            // afterwards.
            ShowPanel(PanelType.LoadedTracks);

            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                string loadDir = Settings.Browser.FilePath;
                if (String.IsNullOrEmpty(loadDir))
                {
                    // Falls back to the user's documents folder when no earlier folder was stored.
                    loadDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                ofd.InitialDirectory = loadDir;
                ofd.Filter = "All Supported GPS files|*.csv;*.gpx;*.ttx;*.ttz;*.vcc;*.log;*.nmea;*.nme;*.sbp" +
                            "|QStarz CSV|*.csv" +
                            "|GPX|*.gpx" +
                            "|NMEA|*.log;*.nmea;*.nme;*.nma" +
                            "|SelnoRa TTX and TTZ|*.ttx;*.ttz" +
                            "|Velocitek VCC|*.vcc" +
                            "|GT-31 SBP|*.sbp";
                ofd.Title = "Select GPS Log Files";
                ofd.CheckPathExists = true;
                ofd.Multiselect = true;
                if (ofd.ShowDialog(this) == DialogResult.OK)
                {
                    bool any = false;
                    // All files are loaded in one batch on RawTracks; the folder of each file is
                    // stored in turn, so the last file's folder is used next time.
                    RawTracks.StartBatch();
                    foreach (String file in ofd.FileNames)
                    {
                        Settings.Browser.FilePath = Path.GetDirectoryName(file);
                        GpsSourceType type = LoadFile(file);
                        // LoadFile also returns NONE on errors or when the trackee dialog is
                        // cancelled, so any stays false only when every chosen file loaded as TTX
                        // or TTZ.
                        if (type != GpsSourceType.TTX && type != GpsSourceType.TTZ)
                        {
                            any = true;
                        }
                    }
                    RawTracks.CompleteBatch();
                    if (any)
                    {
                        // The list panel already exists at this point, so this repopulates it.
                        ShowPanel(PanelType.LoadedTracks);
                    }
                }
            }
        }

        private void btLoadCloud_Click(object sender, EventArgs e)
        {
            RawTrack selected = null;
            // A track selected in the list is used when the list panel is current; otherwise the
            // controller gets a start time two hours before now and a two-hour TimeSpan.
            if (_tlPanel != null && _tlPanel.Type == PanelType.LoadedTracks)
            {
                LoadedTracks lt = (this._tlPanel as LoadedTracks);
                selected = lt.SelectedTrack ;
            }

            GetTracksController gTController;
            if (selected != null)
            {
                gTController = new GetTracksController(this._tdList, selected);
            }
            else
            {
                gTController = new GetTracksController(this._tdList, DateTime.Now - TimeSpan.FromHours(2), TimeSpan.FromHours(2));
            }

            using (CloudServiceForm csForm = new CloudServiceForm(gTController)) 
            {
                // The form is only shown when the web server reports a login; otherwise it is
                // created and disposed without being shown.
                if (WebServer.LoggedIn)
                {
                    csForm.ShowDialog();
                }
            }
        }
        private SelnoRa.Model.GpsSourceType LoadFile(String fileName)
        {
            GpsSourceType type = GpsSourceType.NONE;
            // The shared list is emptied first, so the count check below sees only the tracks from
            // this file.
            _tdList.Clear(0, "");
            try
            {
                // The file is split into separate tracks at each new boat and then fully analysed;
                // the exceptions below are shown as messages, and any other exception reaches the
                // caller.
                type = _trackLibrarian.LoadFile(fileName, _tdList, TrackSplitMode.AtNewBoat);
                _tdList.AnalyseFull();
            }
            catch (System.IO.InvalidDataException e)
            {
                MessageBox.Show(this, e.Message, "Invalid GPS Data - Cannot Load", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (XmlException e)
            {
                MessageBox.Show(this, e.Message, "Invalid GPS XML Data - Cannot Load", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (System.IO.FileNotFoundException e)
            {
                MessageBox.Show(this, e.Message, "File Not Found", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (ApplicationException e)
            {
                MessageBox.Show(this, e.Message, "License Violation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            // The trackee check and the add to RawTracks run only when exactly one track results,
            // so files that yield no track or several tracks add nothing here.
            if (_tdList.Count == 1)
            {
                SelnoRa.Model.TrackData td = _tdList[0];
                Trackee trackee = td.Trackee;
                if (trackee == null || trackee.Name == Trackee.UnknownTrackee)
                {
                    // The file name is taken as the trackee name and accepted directly when its
                    // first dash is at index 2 or later: "AB-race" is accepted, while "A-x" or a
                    // name without a dash opens the NewTrackee dialog.
                    string trackeeName = Path.GetFileNameWithoutExtension(fileName);
                    int indexDash = trackeeName.IndexOf("-");
                    trackee = new Trackee(trackeeName);
                    if (indexDash >= 2 && trackee.Name.Length >= 3)
                    {
                        td.Trackee = trackee;
                    }
                    else
                    {
                        using (NewTrackee nt = new NewTrackee(trackee))
                        {
                            nt.ShowDialog(this);
                            if (nt.Result != DialogResult.OK)
                            {
                                // Cancelling the dialog returns NONE, and the track is not added.
                                return SelnoRa.Model.GpsSourceType.NONE;
                            }
                            td.Trackee = nt.Trackee;
                        }
                    }
                }
                if (_trackeeSchedule != null)
                {
                    // The schedule is told about the track's trackee before the track is added.
                    _trackeeSchedule.UpdateTrackee(td.Trackee);
                }
                // Added without further splitting, since the load already split by boat; the
                // just-loaded filter is then turned on for FilteredRawTracks.
                RawTracks.AddTracksFromTrackData(td, TrackSplitMode.None);
                _filterJustLoaded = true;
            }
            return type;
        }

        #endregion // Code that adds tracks into the system

        #region Drag and Drop support

        private void btOpen_DragDrop(object sender, DragEventArgs e)
        {
            HandleDragDrop(sender, e);
        }

        internal void HandleDragDrop(object sender, DragEventArgs e)
        {
            // Only drops that HandleDragEnter accepted as Copy are loaded; these are not wrapped
            // in a RawTracks batch, and the track list is shown afterwards whatever the file types
            // were.
            if (e.Effect == DragDropEffects.Copy
                && e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // note that we have only asked for copy, so even if we are dragging from SelnoRa LoadedTracks,
                // doing this is just a copy.
                String[] data = (String[])e.Data.GetData(DataFormats.FileDrop);
                foreach (string fileName in data)
                {
                    LoadFile(fileName);
                }
                ShowPanel(PanelType.LoadedTracks);
            }
        }

        private void btOpen_DragEnter(object sender, DragEventArgs e)
        {
            HandleDragEnter(sender, e);
        }

        internal void HandleDragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                String[] data = (String[])e.Data.GetData(DataFormats.FileDrop);
                // Only a single dropped file of a recognised type is accepted.
                // In every other case the effect stays unset, so the drop is refused.
                if (data.Length != 1)
                {
                    return;
                }
                string fileName = data[0];
                // A file whose type ConverterFactory cannot identify is refused, so only loadable
                // files get this far.
                SelnoRa.Model.GpsSourceType type = SelnoRa.Model.ConverterFactory.GetGpsSourceType(fileName);
                if (type == SelnoRa.Model.GpsSourceType.NONE)
                {
                    return;
                }
                e.Effect = DragDropEffects.Copy;
            }
        }

        #endregion // Drag and Drop support

        #region Panel types

        /// <summary>
        /// Called at the end of OnClosing, after the GPS settings are saved and all panels are
        /// cleaned up.
        /// </summary>
        public delegate void OnClosingDelegate();

        /// <summary>
        /// ShowPanel has a branch for every value except GpsUploaded.
        /// </summary>
        public enum PanelType
        {
            ConnectGps,
            ManageGps,
            GpsUploaded,
            GpsReset,
            LoadedTracks,
            NoRace,
            CreateRaces,
            CreateRaces2,
            EditRace,
            Close
        }

        /// <summary>
        /// Decides which table a panel goes into and which side of the splitter is visible.
        /// </summary>
        public enum PanelGroup
        {
            TrackLoader,
            RaceEditor,
        }

        #endregion // Panel types

        private void btRaceEditor_Click(object sender, EventArgs e)
        {
            // Switches sides without replacing the panel; a default panel is shown only if this
            // side has none yet.
            SetGroup(PanelGroup.RaceEditor);
        }

        private void btTrackLoader_Click(object sender, EventArgs e)
        {
            SetGroup(PanelGroup.TrackLoader);
        }
    }
}
