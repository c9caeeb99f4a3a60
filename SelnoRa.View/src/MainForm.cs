/*
 * Builds the main window and routes the app's events through it. The constructor restores saved
 * settings and deals with pending error reports. It then builds a controller for each tab page,
 * the navigator and the plot controls around one shared TrackDataList, loads a track file named on
 * the command line if there is one, and runs a full analysis. After that, changes in the track
 * list update the title and the plot/stats layout, and finished cloud requests update the sign-in
 * button. Button clicks and label clicks switch play modes, map modes, panes and panels. Track
 * loading, race creation and race editing share one lazily created TrackLoader window, and
 * settings and metadata are saved when the form closes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.View
{
    public partial class MainForm : TTForm
    {
        public MainForm(string[] args)
        {
            // The sections registered below are read from this file by Restore and written back by
            // Save in OnClosing.
            _saveData = new SaveData("SaveData.xml");
            // This one TrackDataList is shared by every tab page controller, the navigator and the
            // plot controls, and its events drive the title and layout handlers.
            _tdList = new TrackDataList();
            _trackLibrarian = new TrackLibrarian();
            _ttShare = new ToolTip();
            _ttShowNames = new ToolTip();
            _ttLargeIcons = new ToolTip();
            _ttSlower = new ToolTip();
            _ttFaster = new ToolTip();
            _ttSpeed = new ToolTip();
            _ttTrack = new ToolTip();
            _ttAuto = new ToolTip();
            _ttMap = new ToolTip();
            _ttSync = new ToolTip();
            _ttTod = new ToolTip();
            _ttCourseTime = new ToolTip();
            _ttFullscreen = new ToolTip();

            // These are process-wide ServicePointManager settings that apply to later web
            // requests, such as sending error reports and cloud calls. They require TLS 1.2 and
            // make POST requests wait for a 100-Continue reply before sending the body.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // InitializeComponent has to run before any designer control, such as the buttons and
            // tab controls below, is touched.
            InitializeComponent();

            // Pending reports are offered before settings are restored. Yes sends them and No
            // deletes them. Cancel, or closing the dialog, leaves them in place, so the question
            // comes back at the next start.
            if (WebReportError.ListReports().Length != 0)
            {
                DialogResult answer = MessageBox.Show(this,
                    "SelnoRa has found some error reports not yet sent to SelnoRa support.\n\n'Yes': send the reports to SelnoRa\n'No': delete the reports\n'Cancel': ignore the reports",
                    "Send Error Reports", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                switch (answer)
                {
                    case DialogResult.Yes:
                        WebReportError.SendReports();
                        break;
                    case DialogResult.No:
                        WebReportError.DeleteReports();
                        break;
                }
            }

            // Every section, including the LandMarks one below, is added before Restore is called,
            // so Restore can fill all of them from the file.
            _saveData.AddSection(Settings.Core);
            _saveData.AddSection(Settings.Analysis);
            _saveData.AddSection(Settings.Gps);
            _saveData.AddSection(Settings.Rally);
            _saveData.AddSection(Settings.Browser);

            _clientId = WebClientId.Instance();

            LandMarks landMarks = new LandMarks();
            // LandMarks is saved through its own serialise and import callbacks. The same instance
            // is given to the track list, so the landmarks restored from the file are the ones the
            // analysis uses.
            _saveData.AddSection("LandMarks", landMarks.Serialise, landMarks.ImportFromXmlReader);
            _tdList.LandMarks = landMarks;

            _saveData.Restore();

            // After restore, a stored DarkSlateGray background is replaced by a LightBlue
            // background with a MidnightBlue foreground.
            if (Settings.BackGroundColor == "DarkSlateGray")
            {
                Settings.BackGroundColor = "LightBlue";
                Settings.ForeGroundColor = "MidnightBlue";
            }

            // Buttons and tabs stay hidden while the form first appears and the about dialog is
            // open. They are shown again once their controllers exist.
            btSettings.Hide();
            btTrackLoader.Hide();
            btCreateRaces.Hide();
            btRaceEditor.Hide();
            btHelp.Hide();
            btLicense.Hide();
            btLogin.Hide();
            btClear.Hide();
            tabControlTop.Hide();
            tabControlBottom.Hide();
            lbTime.Text = "";
            lbTimeOfDay.Text = "";

            // The form has to be visible before the modal about dialog can be parented to it. A
            // client id of 0 opens that dialog with its close option disabled.
            base.Show();
            showAboutPanel(_clientId.ClientId == 0);
            // The handler is attached only while the upgrade is unacknowledged. It checks the flag
            // again, so the message is shown once even if the event fires more than once.
            if (!_clientId.LicenseUpgradeAcknowledged)
            {
                _clientId.LicenseUpgradedEvent += new EventHandler(ClientId_LicenseUpgradedEvent);
            }

            tabControlTop.Show();
            tabControlBottom.Show();

            // KeyPreview lets the form see key presses before the focused child control does, so
            // the shortcuts in HandleKeyPress work whichever control has focus.
            KeyPreview = true;
            this.KeyPress += new KeyPressEventHandler(HandleKeyPress);

            // Changes to event data and to track data both go to HandleEventChanged, which
            // recomputes the window title.
            _tdList.EventDataChangedEvent += new TrackDataList.TrackDataChanged(HandleEventChanged);
            _tdList.TrackDataChangedEvent += new TrackDataList.TrackDataChanged(HandleEventChanged);
            _tdList.ActiveTrackDataChangedEvent += new TrackDataList.TrackDataChanged(HandleActiveTrackDataChanged);

            // A TrackeeSchedule is created only when AppCode has bit 32 set. Otherwise
            // _trackeeSchedule stays null, and that null is what TrackLoader, SettingsDialog and
            // the Schedule property receive.
            if ((Register.AppCode & 32) != 0)
            {
                _trackeeSchedule = new TrackeeSchedule("");
            }

            // Pages are matched by their Name rather than their index. A page whose name has no
            // case here gets no controller, and the matching field stays null. A copy of the pages
            // is walked, because a page controller may remove its page from the control.
            foreach (TabPage page in tabControlTop.TabPages.Cast<TabPage>().ToArray())
            {
                switch (page.Name)
                {
                    case "RacesTab":
                        _racesTabPage = new RacesTabPage(tabControlTop, page, _tdList, RaceBrowser, lbRefresh);
                        break;
                    case "BrowseTab":
                        _browseTabPage = new BrowseTabPage(tabControlTop, page, _tdList, _trackLibrarian, trackPlot, trackImages, cmbEventFilter, tvLibrary, this);
                        // The Browse, Select, Legs and Tack pages are populated as soon as they
                        // are created. The rally event page is populated later, from
                        // btCreateRaces_Click.
                        _browseTabPage.Populate();
                        break;
                    case "LogRallyEventTab":
                        _logRallyEventTabPage = new RallyEventTabPage(tabControlTop, page, _tdList, _trackLibrarian, _saveData, trackPlot,
                            lbRallyEventName, btRallyRename, dtRallyStart, cmbRallyInterval, btRallyAddTurn, btRallyAddGate, btRallyDeleteLast,
                            lbRallyCourse, cbRallyFinishAtStart, lbRallyTask, lbRallyLat, lbRallyLon, lbRallyDist, lbRallyBearing, lbRallyDistTurn,
                            btRallyApplyLatLong, btRallyApplyDistBrng, btRallyApplyDistTurn, rbTrue, rbMagnetic,
                            tbRallyLat, tbRallyLon, tbRallyDist, tbRallyBearing, tbRallyGateDistFromTurn,
                            btRallyLay, btRallySchedule, btRallyRules, btSimulate, btRallySaveEvent);
                        break;
                }
            }

            foreach (TabPage page in tabControlBottom.TabPages.Cast<TabPage>().ToArray())
            {
                switch (page.Name)
                {
                    case "SelectTab":
                        _selectTabPage = new SelectTabPage(tabControlBottom, page, _tdList, cbSelectAll, cbLeaderBoard, cbCompare, selectGrid);
                        _selectTabPage.Populate();
                        break;
                    case "LegsTab":
                        _legsTabPage = new LegsTabPage(tabControlBottom, page, _tdList, legsDataGrid, cbCurrentLeg);
                        _legsTabPage.Populate();
                        break;
                    case "TackTab":
                        _tackTabPage = new TackTabPage(tabControlBottom, page, _tdList, cbTackTrackee, tackDataGrid);
                        _tackTabPage.Populate();
                        break;
                    case "ChartTab":
                        _chartTabPage = new ChartTabPage(tabControlBottom, page, _tdList, cbChart1Select, cbChart2Select, pnChartY, pnChart);
                        break;
                    case "ReportTab":
                        _reportsTabPage = new ReportsTabPage(tabControlBottom, page, _tdList, listBoxReports, cmbReportType, btCreateReport, lbReportsHeader, btAdjust);
                        break;
                    case "LogRallyResultsTab":
                        _logRallyResultsTabPage = new RallyResultsTabPage(tabControlBottom, page, _tdList, _trackLibrarian, rallyResultsDataGrid, lnkRptCourse, lnkRptResults);
                        break;
                }
            }

            // The navigator has to exist before trackPlot, timeLine and throttle are initialised,
            // because each of them is given it.
            _navStats = new NavStats(_tdList, navStatsDataGrid);
            _navigator = new Navigator(_tdList, trackPlot, _trackLibrarian, btPlotAction, btPtL, btPtR, btTackL, btTackR, btLegL, btLegR, lbTimeOfDay, _ttTod, lbTime);

            trackPlot.Initialise(_tdList, _navigator, throttle, zoomBar);
            timeLine.Initialise(_tdList, _navigator);
            throttle.Initialise(_tdList, _navigator);
            plotModeCombo.Initialize(_tdList, trackPlot);
            plotTextCombo.Initialize(_tdList, trackPlot);

            _ttTrack.SetToolTip(lbTrack, "Track the current boat");
            _ttAuto.SetToolTip(lbAuto, "Automatic pan and zoom for unattended replay");
            _ttSync.SetToolTip(lbSync, "Simulate all boats rounding the prior mark at the same time");
            _ttCourseTime.SetToolTip(lbTime, "Elapsed time since start");
            _ttFullscreen.SetToolTip(btFullscreen, "Switch fullscreen mode");

            // The map starts in OsmMap mode, with the same label colour and tooltip that
            // lbMap_Click sets when it leaves NoMap.
            trackPlot.MapMode = PlayerSettings.eMapMode.OsmMap;
            lbMap.BackColor = Color.OrangeRed;
            _ttMap.SetToolTip(lbMap, "Show Satellite Map (Higher zoom levels not available outside of US.)");

            btSettings.Show();
            btLogin.Show();
            btCreateRaces.Show();
            btRaceEditor.Show();
            // The track loader button appears only when AppCode has bit 16, 64 or 256 set.
            // BuildFileMenu later copies this visibility into the File menu.
            if ((Register.AppCode & 16) != 0 || (Register.AppCode & 64) != 0 || (Register.AppCode & 256) != 0)
            {
                btTrackLoader.Show();
            }
            btHelp.Show();
            btLicense.Show();

            // Every finished cloud request calls HandleWcsComplete, which keeps the sign-in
            // button's text and image in step with the login state.
            WebCloudService.Instance().RequestCompleteEvent += new WebCloudService.RequestComplete(HandleWcsComplete);

            // Only the first argument that is a TTX source and also exists as a file is loaded.
            // Any later arguments are ignored.
            foreach (string arg in args)
            {
                if (ConverterFactory.GetGpsSourceType(arg) == GpsSourceType.Ttx && File.Exists(arg))
                {
                    _browseTabPage.InputGpsData(arg, TrackSplitMode.None);
                    break;
                }
            }

            // The full analysis runs whether or not a file was loaded from the arguments.
            _tdList.AnalyseFull();
        }

        /// <summary>
        /// Shortcuts do nothing while the track list is empty. Space toggles play, + and - zoom the
        /// plot, and comma and period step to the previous and next point. Any other character is
        /// left alone.
        /// </summary>
        private void HandleKeyPress(object sender, KeyPressEventArgs e)
        {
            if (_tdList.Count == 0)
            {
                return;
            }

            switch (e.KeyChar.ToString())
            {
                case " ":
                    _navigator.TogglePlay();
                    break;
                case "+":
                    trackPlot.ZoomIn();
                    break;
                case "-":
                    trackPlot.ZoomOut();
                    break;
                case ",":
                    _tdList.PrevPoint();
                    break;
                case ".":
                    _tdList.NextPoint();
                    break;
            }
        }

        /// <summary>
        /// The event may fire more than once, so the acknowledged flag set here keeps the upgrade
        /// message from appearing again.
        /// </summary>
        private void ClientId_LicenseUpgradedEvent(object sender, EventArgs e)
        {
            if (!_clientId.LicenseUpgradeAcknowledged)
            {
                MessageBox.Show(this, "Your license has been upgraded and will take effect next time you start SelnoRa.", "License Upgraded", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                _clientId.LicenseUpgradeAcknowledged = true;
            }
        }

        /// <summary>
        /// The enum's integer value is used as the image list index, so the TrackImage values must
        /// match the order of the images in trackImages.
        /// </summary>
        public Image GetTrackImage(TrackImage ix)
        {
            return trackImages.Images[(int)ix];
        }

        /// <summary>
        /// A null or empty title resets both the window text and lbTitle to the bare application
        /// name and hides the Clear button. A title such as "Race 1" sets lbTitle to "Race 1" and
        /// the window text to the application name, a colon and "Race 1", and shows Clear.
        /// </summary>
        public string Title
        {
            get { return this.Text; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.Text = lbTitle.Text = "SelnoRa";
                    btClear.Hide();
                    return;
                }
                btClear.Show();
                lbTitle.Text = value;
                this.Text = "SelnoRa: " + value;
            }
        }

        /// <summary>
        /// This is null unless the constructor created a schedule for AppCode bit 32.
        /// </summary>
        public TrackeeSchedule Schedule
        {
            get { return _trackeeSchedule; }
        }

        /// <summary>
        /// A finished profile request that carries a photo puts that photo on the login button.
        /// Every finished request, of any kind, then refreshes the button text.
        /// </summary>
        private void HandleWcsComplete(WebCloudConnection wcc, object context)
        {
            if (wcc.ServiceType == WebServer.ServiceType.Profile && WebServer.Profile.Photo != null)
            {
                btLogin.Image = WebServer.Profile.Photo as Image;
            }
            SetBtLoginText();
        }

        /// <summary>
        /// One button toggles between signing out and opening the modal login form.
        /// </summary>
        private void btLogin_Click(object sender, EventArgs e)
        {
            if (WebServer.LoggedIn)
            {
                // The browser session is cleared before the cloud logout, so the next sign-in does
                // not silently reuse the old session. Without wininet (Mono) there is none to clear.
                try { CloudWebForm.ClearBrowserSession(); } catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException) { }
                WebCloudService.Instance().Logout();
            }
            else
            {
                using (CloudWebForm form = new CloudWebForm(CloudWebForm.Mode.Login))
                {
                    form.ShowDialog(this);
                }
            }
            // The text is refreshed right away. HandleWcsComplete refreshes it again when a cloud
            // request finishes.
            SetBtLoginText();
        }

        /// <summary>
        /// Signing out puts the cloud icon back in place of any profile photo. When signed in, the
        /// image is left as HandleWcsComplete set it.
        /// </summary>
        private void SetBtLoginText()
        {
            if (WebServer.LoggedIn)
            {
                btLogin.Text = "Sign\nout";
                return;
            }
            btLogin.Text = "Sign in";
            btLogin.Image = Properties.Resources.cloud24;
        }

        /// <summary>
        /// TrackLoader calls this when it closes. It keeps the AutoSaveOnLoad choice for the next
        /// window and clears the reference, so the next click creates a new window instead of using
        /// the closed one.
        /// </summary>
        private void OnTrackLoaderClosing()
        {
            _tlAutoSaveOnLoad = _trackLoader.AutoSaveOnLoad;
            _trackLoader = null;
        }

        /// <summary>
        /// RawTracks is created once and kept after the loader window closes. The loader window
        /// itself is reused while it is open and only switched to the TrackLoader panel group.
        /// </summary>
        private void btTrackLoader_Click(object sender, EventArgs e)
        {
            if (_rawTracks == null)
            {
                _rawTracks = new RawTracks();
            }
            if (_trackLoader == null)
            {
                _trackLoader = new TrackLoader(_tdList, _trackLibrarian, _rawTracks, _trackeeSchedule, trackPlot, _saveData, new TrackLoader.OnClosingDelegate(OnTrackLoaderClosing));
                // Only this path restores the saved AutoSaveOnLoad choice. Windows opened from
                // Create Races or Race Editor keep the loader's own initial value.
                _trackLoader.AutoSaveOnLoad = _tlAutoSaveOnLoad;
                _trackLoader.SetGroup(TrackLoader.PanelGroup.TrackLoader);
                _trackLoader.Show(this);
                return;
            }
            _trackLoader.SetGroup(TrackLoader.PanelGroup.TrackLoader);
        }

        /// <summary>
        /// With AppCode bit 64 set, Yes clears the track list and switches to the rally event tab,
        /// and that tab is populated only if the cleared list is not already a LogRally event. No
        /// falls through to the normal race creation panel, and Cancel stops here.
        /// </summary>
        private void btCreateRaces_Click(object sender, EventArgs e)
        {
            if ((Register.AppCode & 64) != 0)
            {
                DialogResult answer = MessageBox.Show(this, "Do you wish to create a new Navigation Rally Event?", "Create Navigation Rally?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (answer == DialogResult.Yes)
                {
                    _tdList.Clear(0, "");
                    tabControlTop.SelectTab(_logRallyEventTabPage.Page);
                    if (_tdList.EventType != EventData.EventType.LogRally)
                    {
                        _logRallyEventTabPage.Populate();
                    }
                    return;
                }
                if (answer == DialogResult.Cancel)
                {
                    return;
                }
            }

            if (_rawTracks == null)
            {
                _rawTracks = new RawTracks();
            }
            if (_trackLoader == null)
            {
                _trackLoader = new TrackLoader(_tdList, _trackLibrarian, _rawTracks, _trackeeSchedule, trackPlot, _saveData, new TrackLoader.OnClosingDelegate(OnTrackLoaderClosing));
                // For a new window, the group is set both before and after Show. Either way the
                // CreateRaces panel is opened afterwards.
                _trackLoader.SetGroup(TrackLoader.PanelGroup.RaceEditor);
                _trackLoader.Show(this);
            }
            _trackLoader.SetGroup(TrackLoader.PanelGroup.RaceEditor);
            _trackLoader.ShowPanel(TrackLoader.PanelType.CreateRaces);
        }

        /// <summary>
        /// A new loader window opens in the RaceEditor group. An existing one also switches to the
        /// panel that RaceEditor picks for the current event data. In both cases the navigator's
        /// play speed mode is set to Free.
        /// </summary>
        private void btRaceEditor_Click(object sender, EventArgs e)
        {
            if (_rawTracks == null)
            {
                _rawTracks = new RawTracks();
            }
            if (_trackLoader == null)
            {
                _trackLoader = new TrackLoader(_tdList, _trackLibrarian, _rawTracks, _trackeeSchedule, trackPlot, _saveData, new TrackLoader.OnClosingDelegate(OnTrackLoaderClosing));
                _trackLoader.SetGroup(TrackLoader.PanelGroup.RaceEditor);
                _trackLoader.Show(this);
            }
            else
            {
                _trackLoader.SetGroup(TrackLoader.PanelGroup.RaceEditor);
                _trackLoader.ShowPanel(RaceEditor.DefaultPanelType(_tdList.EventData));
            }
            _navigator.PlaySpeedMode = Navigator.PlayMode.Free;
        }

        private void btLicense_Click(object sender, EventArgs e)
        {
            showAboutPanel(false);
        }

        /// <summary>
        /// The plot is greyed while the modal about dialog is open, then set to SkyBlue afterwards
        /// rather than back to whatever colour it had before.
        /// </summary>
        private void showAboutPanel(bool disableClose)
        {
            trackPlot.BackColor = Color.LightGray;
            using (AboutTT about = new AboutTT(disableClose))
            {
                about.ShowDialog(this);
            }
            trackPlot.BackColor = Color.SkyBlue;
        }

        private void btHelp_Click(object sender, EventArgs e)
        {
            Process.Start("https://www.selnora.example/pcguide");
        }

        /// <summary>
        /// The title is chosen in priority order. If event data exists, it is used with a prefix: a
        /// VariableLapsRace named "Cup" gives "Laps: Cup". Failing that, a loaded track gives the
        /// current trackee name in quotes. An empty list clears the title, which also hides Clear.
        /// </summary>
        private void HandleEventChanged()
        {
            if (_tdList.EventData != null)
            {
                string name = _tdList.EventData.FullNameContext;
                switch (_tdList.EventType)
                {
                    case EventData.EventType.VariableLapsRace:
                        Title = "Laps: " + name;
                        return;
                    case EventData.EventType.LogRally:
                        Title = "NavRally: " + name;
                        return;
                    default:
                        Title = name;
                        return;
                }
            }
            if (_tdList.Count != 0)
            {
                Title = "Track \"" + _tdList.Current.Trackee.Name + "\"";
                return;
            }
            Title = string.Empty;
        }

        /// <summary>
        /// Outside compare mode the plot spans two rows, with nav stats in column 1, row 2. In
        /// compare mode the plot spans one row, with nav stats starting at row 1 and spanning two.
        /// Each branch runs only when the current span disagrees with the compare state. A span of
        /// 3, as set in fullscreen, matches neither branch and is left unchanged.
        /// </summary>
        private void HandleActiveTrackDataChanged()
        {
            int rowSpan = plotTableLayoutPanel.GetRowSpan(trackPlot);
            if (rowSpan == 1 && !_tdList.IsCompare)
            {
                plotTableLayoutPanel.SetRowSpan(navStatsDataGrid, 1);
                plotTableLayoutPanel.SetCellPosition(navStatsDataGrid, new TableLayoutPanelCellPosition(1, 2));
                plotTableLayoutPanel.SetRowSpan(trackPlot, 2);
                return;
            }
            if (rowSpan == 2 && _tdList.IsCompare)
            {
                plotTableLayoutPanel.SetRowSpan(trackPlot, 1);
                plotTableLayoutPanel.SetCellPosition(navStatsDataGrid, new TableLayoutPanelCellPosition(1, 1));
                plotTableLayoutPanel.SetRowSpan(navStatsDataGrid, 2);
            }
        }

        /// <summary>
        /// Stretch mode on the chart panel follows the checkbox state.
        /// </summary>
        private void cbStretchChart_CheckedChanged(object sender, EventArgs e)
        {
            if (cbStretchChart.Checked)
            {
                pnChart.StretchMode = true;
                return;
            }
            pnChart.StretchMode = false;
        }

        private void btSettings_Click(object sender, EventArgs e)
        {
            SettingsDialog dialog = new SettingsDialog(_tdList, _trackLibrarian, _trackeeSchedule, trackPlot, _saveData);
            dialog.Show(this);
        }

        /// <summary>
        /// Raw track metadata and player settings are saved first. Browser settings are saved
        /// before _saveData.Save, so anything they store in the registered sections reaches the
        /// file.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (_rawTracks != null)
            {
                _rawTracks.SaveMetadata();
            }
            PlayerSettingsExtension.Serialise(_tdList.PlayerSettings);
            if (_browseTabPage != null)
            {
                _browseTabPage.SaveBrowserSettings();
            }
            _saveData.Save();
        }

        /// <summary>
        /// Whether fullscreen is on is read from the button's SteelBlue colour. Entering maximises
        /// the window and sets the splitter to 10, so OnVerticalSplitterMoved collapses the left
        /// pane and adds the Show Pane button. It then hides nav stats and spans the plot over 3
        /// rows.
        /// </summary>
        private void HandleBtFullscreenClick(object sender, EventArgs e)
        {
            Color fullscreenColor = Color.SteelBlue;
            if (btFullscreen.BackColor == fullscreenColor)
            {
                btFullscreen.BackColor = Color.Transparent;
                btFullscreen.BackgroundImage = Properties.Resources.fullscreen;
                // Leaving fullscreen removes the Show Pane button and reopens the left pane. The
                // plot span is set to 2 in compare mode and 1 otherwise, and
                // HandleActiveTrackDataChanged then rearranges the rows. The window stays
                // maximised.
                HandleShowPane(sender, e);
                int rowSpan = _tdList.IsCompare ? 2 : 1;
                plotTableLayoutPanel.SetRowSpan(trackPlot, rowSpan);
                navStatsDataGrid.Show();
                HandleActiveTrackDataChanged();
                return;
            }
            WindowState = FormWindowState.Maximized;
            btFullscreen.BackColor = fullscreenColor;
            btFullscreen.BackgroundImage = Properties.Resources.window;
            verticalSplitter.SplitterDistance = 10;
            OnVerticalSplitterMoved();
            navStatsDataGrid.Hide();
            plotTableLayoutPanel.SetRowSpan(trackPlot, 3);
        }

        /// <summary>
        /// Track mode and Auto mode exclude each other. Clicking the active one returns the plot to
        /// Free mode, and turning either one on greys the other label.
        /// </summary>
        private void lbTrack_Click(object sender, EventArgs e)
        {
            if (trackPlot.AutoPlayMode == TrackPlotter.PlayMode.Track)
            {
                trackPlot.AutoPlayMode = TrackPlotter.PlayMode.Free;
                lbTrack.BackColor = Color.DarkGray;
                return;
            }
            trackPlot.AutoPlayMode = TrackPlotter.PlayMode.Track;
            lbTrack.BackColor = Color.OrangeRed;
            lbAuto.BackColor = Color.DarkGray;
        }

        private void lbAuto_Click(object sender, EventArgs e)
        {
            if (trackPlot.AutoPlayMode == TrackPlotter.PlayMode.Auto)
            {
                trackPlot.AutoPlayMode = TrackPlotter.PlayMode.Free;
                lbAuto.BackColor = Color.DarkGray;
                return;
            }
            trackPlot.AutoPlayMode = TrackPlotter.PlayMode.Auto;
            lbAuto.BackColor = Color.OrangeRed;
            lbTrack.BackColor = Color.DarkGray;
        }

        /// <summary>
        /// Each click cycles the map NoMap to OsmMap to SatMap and back to NoMap. The mode is set
        /// on trackPlot, and the next click reads it back from the track list's PlayerSettings. The
        /// label keeps the text "Sat" through the OsmMap step until SatMap switches it back to
        /// "Map".
        /// </summary>
        private void lbMap_Click(object sender, EventArgs e)
        {
            switch (_tdList.PlayerSettings.MapMode)
            {
                case PlayerSettings.eMapMode.NoMap:
                    trackPlot.MapMode = PlayerSettings.eMapMode.OsmMap;
                    lbMap.BackColor = Color.OrangeRed;
                    trackPlot.Refresh();
                    _ttMap.SetToolTip(lbMap, "Show Satellite Map (Higher zoom levels not available outside of US.)");
                    break;
                case PlayerSettings.eMapMode.OsmMap:
                    trackPlot.MapMode = PlayerSettings.eMapMode.SatMap;
                    lbMap.BackColor = Color.BlueViolet;
                    trackPlot.Refresh();
                    lbMap.Text = "Sat";
                    lbMap.Padding = new Padding(3, 0, 5, 0);
                    _ttMap.SetToolTip(lbMap, "Turn off Satellite Map");
                    break;
                case PlayerSettings.eMapMode.SatMap:
                    trackPlot.MapMode = PlayerSettings.eMapMode.NoMap;
                    lbMap.BackColor = Color.DarkGray;
                    trackPlot.Refresh();
                    lbMap.Padding = new Padding(0, 0, 3, 0);
                    lbMap.Text = "Map";
                    _ttMap.SetToolTip(lbMap, "Show Map");
                    break;
            }
        }

        /// <summary>
        /// The label colour follows the new SynchroniseTracks value: OrangeRed when on, DarkGray
        /// when off.
        /// </summary>
        private void lbSync_Click(object sender, EventArgs e)
        {
            _tdList.SynchroniseTracks = !_tdList.SynchroniseTracks;
            if (_tdList.SynchroniseTracks)
            {
                lbSync.BackColor = Color.OrangeRed;
                return;
            }
            lbSync.BackColor = Color.DarkGray;
        }

        private void btZoomOut_Click(object sender, EventArgs e)
        {
            trackPlot.ZoomOut();
        }

        private void btZoomIn_Click(object sender, EventArgs e)
        {
            trackPlot.ZoomIn();
        }

        /// <summary>
        /// The top tab is checked by index, unlike the name matching used in the constructor.
        /// Selecting index 2 hides the results panel and widens the left pane to at least 350. Any
        /// other tab shows the results panel again.
        /// </summary>
        private void tabControlTop_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControlTop.SelectedIndex == 2)
            {
                sidebarSplitter.Panel2Collapsed = true;
                if (verticalSplitter.SplitterDistance < 350)
                {
                    verticalSplitter.SplitterDistance = 350;
                }
                btGoResults.Text = "Show Results";
                return;
            }
            if (sidebarSplitter.Panel2Collapsed)
            {
                sidebarSplitter.Panel2Collapsed = false;
            }
        }

        /// <summary>
        /// The Show Pane button is pinned to the plot's bottom edge, so it is moved again whenever
        /// the form is resized.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            SetShowPaneButtonLocation();
        }

        private void verticalSplitter_SplitterMoved(object sender, SplitterEventArgs e)
        {
            OnVerticalSplitterMoved();
        }

        /// <summary>
        /// A splitter distance below 200 collapses the left pane. A floating Show Pane button is
        /// then created on the plot, but only once, because the null check stops a second button
        /// while one exists.
        /// </summary>
        private void OnVerticalSplitterMoved()
        {
            if (verticalSplitter.SplitterDistance < 200)
            {
                verticalSplitter.Panel1Collapsed = true;
                if (_showPane == null)
                {
                    _showPane = new Button();
                    _showPane.BackColor = Color.Transparent;
                    _showPane.Parent = trackPlot;
                    _showPane.Text = "Show Pane";
                    SetShowPaneButtonLocation();
                    _showPane.Click += new EventHandler(HandleShowPane);
                }
            }
        }

        /// <summary>
        /// The button sits at the plot's left edge, 20 pixels above the bottom. For a plot 500 high
        /// and a button 23 high, y is 500 - 20 - 23 = 457.
        /// </summary>
        private void SetShowPaneButtonLocation()
        {
            if (_showPane != null)
            {
                _showPane.Location = new Point(0, trackPlot.ClientRectangle.Height - 20 - _showPane.Height);
            }
        }

        /// <summary>
        /// This is also called when leaving fullscreen. It disposes the floating button if there is
        /// one. A distance still below 200 is reset to 300, so the pane does not reopen too narrow
        /// and collapse again on the next move.
        /// </summary>
        private void HandleShowPane(object sender, EventArgs e)
        {
            if (_showPane != null)
            {
                _showPane.Dispose();
                _showPane = null;
            }
            verticalSplitter.Panel1Collapsed = false;
            if (verticalSplitter.SplitterDistance < 200)
            {
                verticalSplitter.SplitterDistance = 300;
            }
        }

        /// <summary>
        /// Showing results selects the rally results tab for LogRally events. Hiding results widens
        /// the left pane to at least 350, matching what tabControlTop_SelectedIndexChanged does.
        /// </summary>
        private void btGoResults_Click(object sender, EventArgs e)
        {
            if (sidebarSplitter.Panel2Collapsed)
            {
                sidebarSplitter.Panel2Collapsed = false;
                if (_tdList.EventType == EventData.EventType.LogRally)
                {
                    tabControlBottom.SelectTab(LogRallyResultsTab);
                }
                btGoResults.Text = "Hide Results";
                return;
            }
            sidebarSplitter.Panel2Collapsed = true;
            if (verticalSplitter.SplitterDistance < 350)
            {
                verticalSplitter.SplitterDistance = 350;
            }
            btGoResults.Text = "Show Results";
        }

        private void btClear_Click(object sender, EventArgs e)
        {
            _tdList.Clear(0, "");
        }

        /// <summary>
        /// The menu is rebuilt on every click, so its entries match the current login state,
        /// library state and button visibility. Save to Library is present only when browsing is
        /// enabled, and it is disabled when there is no event data.
        /// </summary>
        private void BuildFileMenu()
        {
            _menu = new ContextMenuStrip();
            _menu.Items.Add("Open File ...", null, new EventHandler(OnOpenFile));
            if (_browseTabPage.IsEnabled)
            {
                ToolStripItem saveItem = _menu.Items.Add("Save to Library", null, new EventHandler(OnSaveToLibrary));
                if (_tdList.EventData == null)
                {
                    saveItem.Enabled = false;
                }
            }
            _menu.Items.Add("-");
            _menu.Items.Add("Settings ...", null, new EventHandler(btSettings_Click));
            if (btTrackLoader.Visible)
            {
                _menu.Items.Add("Track Loader ...", null, new EventHandler(btTrackLoader_Click));
            }
            if (btCreateRaces.Visible)
            {
                _menu.Items.Add("Create Races ...", null, new EventHandler(btCreateRaces_Click));
            }
            if (btRaceEditor.Visible)
            {
                _menu.Items.Add("Race Editor ...", null, new EventHandler(btRaceEditor_Click));
            }
            _menu.Items.Add("-");
            if (WebServer.LoggedIn)
            {
                _menu.Items.Add("Sign out...", null, new EventHandler(btLogin_Click));
            }
            else
            {
                _menu.Items.Add("Sign in ...", null, new EventHandler(btLogin_Click));
            }
            _menu.Items.Add("About ...", null, new EventHandler(btLicense_Click));
            _menu.Items.Add("User Guide ...", null, new EventHandler(btHelp_Click));
        }

        private void btFile_Click(object sender, EventArgs e)
        {
            BuildFileMenu();
            _menu.Show(btFile, new Point(0, btFile.Height));
        }

        /// <summary>
        /// The dialog starts in the last used folder, or in the user's Personal folder when none is
        /// stored.
        /// </summary>
        private void OnOpenFile(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                string folder = Settings.Browser.FilePath;
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                dialog.InitialDirectory = folder;
                dialog.Filter = "All Supported GPS files|*.csv;*.gpx;*.ttx;*.ttz;*.vcc;*.log;*.nmea;*.nme;*.sbp|QStarz CSV|*.csv|GPX|*.gpx|NMEA|*.log;*.nmea;*.nme;*.nma|SelnoRa TTX and TTZ|*.ttx;*.ttz|Velocitek VCC|*.vcc|GT-31 SBP|*.sbp";
                dialog.Title = "Select a GPS Log File";
                dialog.CheckPathExists = true;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // The folder is remembered and the list is cleared before loading. A file that
                // fails to load still updates the folder and leaves the list empty.
                Settings.Browser.FilePath = Path.GetDirectoryName(dialog.FileName);
                _tdList.Clear(0, "");
                // Only these four exception types are shown to the user, and any other exception
                // propagates. An ApplicationException from loading is reported as a license
                // violation.
                try
                {
                    _trackLibrarian.LoadFile(dialog.FileName, _tdList, TrackSplitMode.None);
                    _tdList.AnalyseFull();
                }
                catch (InvalidDataException ex)
                {
                    MessageBox.Show(this, ex.Message, "Invalid GPS Data - Cannot Load", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                catch (XmlException ex)
                {
                    MessageBox.Show(this, ex.Message, "Invalid GPS XML Data - Cannot Load", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                catch (FileNotFoundException ex)
                {
                    MessageBox.Show(this, ex.Message, "File Not Found", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                catch (ApplicationException ex)
                {
                    MessageBox.Show(this, ex.Message, "License Violation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }
    }
}
