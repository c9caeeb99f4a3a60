using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.View
{
    partial class MainForm
    {
        private SaveData _saveData;
        private TrackDataList _tdList;
        private TrackLibrarian _trackLibrarian;
        private ToolTip _ttShare, _ttShowNames, _ttLargeIcons, _ttSlower, _ttFaster, _ttSpeed;
        private ToolTip _ttTrack, _ttAuto, _ttMap, _ttSync, _ttTod, _ttCourseTime, _ttFullscreen;
        private WebClientId _clientId;
        private TrackeeSchedule _trackeeSchedule;
        private RacesTabPage _racesTabPage;
        private BrowseTabPage _browseTabPage;
        private RallyEventTabPage _logRallyEventTabPage;
        private SelectTabPage _selectTabPage;
        private LegsTabPage _legsTabPage;
        private TackTabPage _tackTabPage;
        private ChartTabPage _chartTabPage;
        private ReportsTabPage _reportsTabPage;
        private RallyResultsTabPage _logRallyResultsTabPage;
        private NavStats _navStats;
        private Navigator _navigator;
        private RawTracks _rawTracks;
        private TrackLoader _trackLoader;
        private bool _tlAutoSaveOnLoad;
        private Button _showPane;
        private ContextMenuStrip _menu;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.verticalSplitter = new SplitContainer();
            this.sidebarSplitter = new SplitContainer();
            this.tabControlTop = new TabControl();
            this.RacesTab = new TabPage();
            this.RaceBrowser = new WebBrowser();
            this.lbRefresh = new LinkLabel();
            this.BrowseTab = new TabPage();
            this.tvLibrary = new TreeView();
            this.cmbEventFilter = new ComboBox();
            this.LogRallyEventTab = new TabPage();
            this.lbRallyEventName = new Label();
            this.btRallyRename = new Button();
            this.dtRallyStart = new DateTimePicker();
            this.cmbRallyInterval = new ComboBox();
            this.btRallyAddTurn = new Button();
            this.btRallyAddGate = new Button();
            this.btRallyDeleteLast = new Button();
            this.lbRallyCourse = new Label();
            this.cbRallyFinishAtStart = new CheckBox();
            this.lbRallyTask = new Label();
            this.lbRallyLat = new Label();
            this.tbRallyLat = new TextBox();
            this.lbRallyLon = new Label();
            this.tbRallyLon = new TextBox();
            this.btRallyApplyLatLong = new Button();
            this.lbRallyDist = new Label();
            this.tbRallyDist = new TextBox();
            this.lbRallyBearing = new Label();
            this.tbRallyBearing = new TextBox();
            this.btRallyApplyDistBrng = new Button();
            this.rbTrue = new RadioButton();
            this.rbMagnetic = new RadioButton();
            this.lbRallyDistTurn = new Label();
            this.tbRallyGateDistFromTurn = new TextBox();
            this.btRallyApplyDistTurn = new Button();
            this.btRallyLay = new Button();
            this.btRallySchedule = new Button();
            this.btRallyRules = new Button();
            this.btSimulate = new Button();
            this.btRallySaveEvent = new Button();
            this.tabControlBottom = new TabControl();
            this.SelectTab = new TabPage();
            this.selectGrid = new SelectGrid();
            this.pnSelect = new FlowLayoutPanel();
            this.cbSelectAll = new CheckBox();
            this.cbLeaderBoard = new CheckBox();
            this.cbCompare = new CheckBox();
            this.LegsTab = new TabPage();
            this.legsDataGrid = new DataGridView();
            this.cbCurrentLeg = new CheckBox();
            this.TackTab = new TabPage();
            this.tackDataGrid = new DataGridView();
            this.cbTackTrackee = new ComboBox();
            this.ChartTab = new TabPage();
            this.pnChart = new ChartPanel();
            this.pnChartY = new ChartAxisPanel();
            this.pnChartSelect = new FlowLayoutPanel();
            this.cbChart1Select = new ComboBox();
            this.cbChart2Select = new ComboBox();
            this.cbStretchChart = new CheckBox();
            this.ReportTab = new TabPage();
            this.listBoxReports = new ListBox();
            this.lbReportsHeader = new Label();
            this.pnReports = new FlowLayoutPanel();
            this.cmbReportType = new ComboBox();
            this.btCreateReport = new Button();
            this.btAdjust = new Button();
            this.LogRallyResultsTab = new TabPage();
            this.rallyResultsDataGrid = new DataGridView();
            this.pnRallyReports = new FlowLayoutPanel();
            this.lnkRptCourse = new LinkLabel();
            this.lnkRptResults = new LinkLabel();
            this.plotTableLayoutPanel = new TableLayoutPanel();
            this.pnPlotTools = new FlowLayoutPanel();
            this.btZoomIn = new Button();
            this.btZoomOut = new Button();
            this.zoomBar = new ZoomBar();
            this.lbTrack = new Label();
            this.lbAuto = new Label();
            this.lbMap = new Label();
            this.lbSync = new Label();
            this.btFullscreen = new Button();
            this.trackPlot = new TrackPlotter();
            this.navStatsDataGrid = new DataGridView();
            this.pnNavigation = new Panel();
            this.pnNavButtons = new FlowLayoutPanel();
            this.btLegL = new Button();
            this.btTackL = new Button();
            this.btPtL = new Button();
            this.btPlotAction = new Button();
            this.btPtR = new Button();
            this.btTackR = new Button();
            this.btLegR = new Button();
            this.throttle = new Throttle();
            this.plotModeCombo = new PlotModeCombo();
            this.plotTextCombo = new PlotTextCombo();
            this.lbTime = new Label();
            this.lbTimeOfDay = new Label();
            this.timeLine = new TimeLine();
            this.pnToolbar = new FlowLayoutPanel();
            this.btFile = new Button();
            this.btSettings = new Button();
            this.btTrackLoader = new Button();
            this.btCreateRaces = new Button();
            this.btRaceEditor = new Button();
            this.btLogin = new Button();
            this.btLicense = new Button();
            this.btHelp = new Button();
            this.btGoResults = new Button();
            this.btClear = new Button();
            this.lbTitle = new Label();
            this.trackImages = new ImageList(this.components);
            ((ISupportInitialize)(this.verticalSplitter)).BeginInit();
            this.verticalSplitter.Panel1.SuspendLayout();
            this.verticalSplitter.Panel2.SuspendLayout();
            this.verticalSplitter.SuspendLayout();
            ((ISupportInitialize)(this.sidebarSplitter)).BeginInit();
            this.sidebarSplitter.Panel1.SuspendLayout();
            this.sidebarSplitter.Panel2.SuspendLayout();
            this.sidebarSplitter.SuspendLayout();
            this.tabControlTop.SuspendLayout();
            this.tabControlBottom.SuspendLayout();
            ((ISupportInitialize)(this.selectGrid)).BeginInit();
            ((ISupportInitialize)(this.legsDataGrid)).BeginInit();
            ((ISupportInitialize)(this.tackDataGrid)).BeginInit();
            ((ISupportInitialize)(this.rallyResultsDataGrid)).BeginInit();
            ((ISupportInitialize)(this.navStatsDataGrid)).BeginInit();
            this.plotTableLayoutPanel.SuspendLayout();
            this.pnNavigation.SuspendLayout();
            this.pnToolbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // verticalSplitter: the left pane holds the tabs, the right one the plot
            // 
            this.verticalSplitter.Dock = DockStyle.Fill;
            this.verticalSplitter.Name = "verticalSplitter";
            this.verticalSplitter.Panel1.Controls.Add(this.sidebarSplitter);
            this.verticalSplitter.Panel2.Controls.Add(this.plotTableLayoutPanel);
            this.verticalSplitter.Panel2.Controls.Add(this.pnNavigation);
            this.verticalSplitter.Panel2.Controls.Add(this.pnToolbar);
            this.verticalSplitter.Size = new Size(1264, 761);
            this.verticalSplitter.SplitterDistance = 400;
            this.verticalSplitter.SplitterMoved += new SplitterEventHandler(this.verticalSplitter_SplitterMoved);
            // 
            // sidebarSplitter: top tabs above, results tabs below
            // 
            this.sidebarSplitter.Dock = DockStyle.Fill;
            this.sidebarSplitter.Name = "sidebarSplitter";
            this.sidebarSplitter.Orientation = Orientation.Horizontal;
            this.sidebarSplitter.Panel1.Controls.Add(this.tabControlTop);
            this.sidebarSplitter.Panel2.Controls.Add(this.tabControlBottom);
            this.sidebarSplitter.Size = new Size(400, 761);
            this.sidebarSplitter.SplitterDistance = 400;
            // 
            // tabControlTop
            // 
            this.tabControlTop.Controls.Add(this.RacesTab);
            this.tabControlTop.Controls.Add(this.BrowseTab);
            this.tabControlTop.Controls.Add(this.LogRallyEventTab);
            this.tabControlTop.Dock = DockStyle.Fill;
            this.tabControlTop.Name = "tabControlTop";
            this.tabControlTop.SelectedIndex = 0;
            this.tabControlTop.SelectedIndexChanged += new System.EventHandler(this.tabControlTop_SelectedIndexChanged);
            // 
            // RacesTab
            // 
            this.RacesTab.Controls.Add(this.RaceBrowser);
            this.RacesTab.Controls.Add(this.lbRefresh);
            this.RacesTab.Name = "RacesTab";
            this.RacesTab.Text = "Races";
            this.RaceBrowser.Dock = DockStyle.Fill;
            this.RaceBrowser.Name = "RaceBrowser";
            this.lbRefresh.Dock = DockStyle.Top;
            this.lbRefresh.Name = "lbRefresh";
            this.lbRefresh.Text = "Refresh";
            this.lbRefresh.TextAlign = ContentAlignment.MiddleRight;
            // 
            // BrowseTab
            // 
            this.BrowseTab.Controls.Add(this.tvLibrary);
            this.BrowseTab.Controls.Add(this.cmbEventFilter);
            this.BrowseTab.Name = "BrowseTab";
            this.BrowseTab.Text = "Library";
            this.tvLibrary.Dock = DockStyle.Fill;
            this.tvLibrary.Name = "tvLibrary";
            this.cmbEventFilter.Dock = DockStyle.Top;
            this.cmbEventFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbEventFilter.Name = "cmbEventFilter";
            // 
            // LogRallyEventTab
            // 
            this.LogRallyEventTab.Controls.AddRange(new Control[] {
                this.lbRallyEventName, this.btRallyRename, this.dtRallyStart, this.cmbRallyInterval,
                this.btRallyAddTurn, this.btRallyAddGate, this.btRallyDeleteLast, this.lbRallyCourse,
                this.cbRallyFinishAtStart, this.lbRallyTask, this.lbRallyLat, this.tbRallyLat, this.lbRallyLon,
                this.tbRallyLon, this.btRallyApplyLatLong, this.lbRallyDist, this.tbRallyDist, this.lbRallyBearing,
                this.tbRallyBearing, this.btRallyApplyDistBrng, this.rbTrue, this.rbMagnetic, this.lbRallyDistTurn,
                this.tbRallyGateDistFromTurn, this.btRallyApplyDistTurn, this.btRallyLay, this.btRallySchedule,
                this.btRallyRules, this.btSimulate, this.btRallySaveEvent});
            this.LogRallyEventTab.AutoScroll = true;
            this.LogRallyEventTab.Name = "LogRallyEventTab";
            this.LogRallyEventTab.Text = "Nav Rally";
            this.lbRallyEventName.Bounds = new Rectangle(8, 10, 250, 20);
            this.lbRallyEventName.Name = "lbRallyEventName";
            this.btRallyRename.Bounds = new Rectangle(264, 6, 80, 26);
            this.btRallyRename.Name = "btRallyRename";
            this.btRallyRename.Text = "Rename";
            this.dtRallyStart.Bounds = new Rectangle(8, 38, 170, 23);
            this.dtRallyStart.CustomFormat = "ddd d MMM yyyy HH:mm";
            this.dtRallyStart.Format = DateTimePickerFormat.Custom;
            this.dtRallyStart.Name = "dtRallyStart";
            this.cmbRallyInterval.Bounds = new Rectangle(184, 38, 80, 23);
            this.cmbRallyInterval.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbRallyInterval.Name = "cmbRallyInterval";
            this.btRallyAddTurn.Bounds = new Rectangle(8, 68, 80, 26);
            this.btRallyAddTurn.Name = "btRallyAddTurn";
            this.btRallyAddTurn.Text = "Add Turn";
            this.btRallyAddGate.Bounds = new Rectangle(94, 68, 80, 26);
            this.btRallyAddGate.Name = "btRallyAddGate";
            this.btRallyAddGate.Text = "Add Gate";
            this.btRallyDeleteLast.Bounds = new Rectangle(180, 68, 84, 26);
            this.btRallyDeleteLast.Name = "btRallyDeleteLast";
            this.btRallyDeleteLast.Text = "Delete Last";
            this.lbRallyCourse.BorderStyle = BorderStyle.FixedSingle;
            this.lbRallyCourse.Bounds = new Rectangle(8, 100, 336, 60);
            this.lbRallyCourse.Name = "lbRallyCourse";
            this.cbRallyFinishAtStart.Bounds = new Rectangle(8, 166, 160, 22);
            this.cbRallyFinishAtStart.Name = "cbRallyFinishAtStart";
            this.cbRallyFinishAtStart.Text = "Finish at start";
            this.lbRallyTask.Bounds = new Rectangle(8, 192, 336, 20);
            this.lbRallyTask.Name = "lbRallyTask";
            this.lbRallyLat.Bounds = new Rectangle(8, 219, 50, 20);
            this.lbRallyLat.Name = "lbRallyLat";
            this.lbRallyLat.Text = "Lat";
            this.tbRallyLat.Bounds = new Rectangle(60, 216, 100, 23);
            this.tbRallyLat.Name = "tbRallyLat";
            this.lbRallyLon.Bounds = new Rectangle(166, 219, 40, 20);
            this.lbRallyLon.Name = "lbRallyLon";
            this.lbRallyLon.Text = "Lon";
            this.tbRallyLon.Bounds = new Rectangle(208, 216, 100, 23);
            this.tbRallyLon.Name = "tbRallyLon";
            this.btRallyApplyLatLong.Bounds = new Rectangle(312, 215, 56, 26);
            this.btRallyApplyLatLong.Name = "btRallyApplyLatLong";
            this.btRallyApplyLatLong.Text = "Apply";
            this.lbRallyDist.Bounds = new Rectangle(8, 249, 50, 20);
            this.lbRallyDist.Name = "lbRallyDist";
            this.lbRallyDist.Text = "Dist";
            this.tbRallyDist.Bounds = new Rectangle(60, 246, 100, 23);
            this.tbRallyDist.Name = "tbRallyDist";
            this.lbRallyBearing.Bounds = new Rectangle(166, 249, 40, 20);
            this.lbRallyBearing.Name = "lbRallyBearing";
            this.lbRallyBearing.Text = "Brg";
            this.tbRallyBearing.Bounds = new Rectangle(208, 246, 100, 23);
            this.tbRallyBearing.Name = "tbRallyBearing";
            this.btRallyApplyDistBrng.Bounds = new Rectangle(312, 245, 56, 26);
            this.btRallyApplyDistBrng.Name = "btRallyApplyDistBrng";
            this.btRallyApplyDistBrng.Text = "Apply";
            this.rbTrue.Bounds = new Rectangle(60, 274, 60, 22);
            this.rbTrue.Checked = true;
            this.rbTrue.Name = "rbTrue";
            this.rbTrue.Text = "True";
            this.rbMagnetic.Bounds = new Rectangle(124, 274, 90, 22);
            this.rbMagnetic.Name = "rbMagnetic";
            this.rbMagnetic.Text = "Magnetic";
            this.lbRallyDistTurn.Bounds = new Rectangle(8, 305, 150, 20);
            this.lbRallyDistTurn.Name = "lbRallyDistTurn";
            this.lbRallyDistTurn.Text = "Gate dist from turn";
            this.tbRallyGateDistFromTurn.Bounds = new Rectangle(160, 302, 100, 23);
            this.tbRallyGateDistFromTurn.Name = "tbRallyGateDistFromTurn";
            this.btRallyApplyDistTurn.Bounds = new Rectangle(312, 301, 56, 26);
            this.btRallyApplyDistTurn.Name = "btRallyApplyDistTurn";
            this.btRallyApplyDistTurn.Text = "Apply";
            this.btRallyLay.Bounds = new Rectangle(8, 336, 84, 26);
            this.btRallyLay.Name = "btRallyLay";
            this.btRallyLay.Text = "Lay on Map";
            this.btRallySchedule.Bounds = new Rectangle(96, 336, 84, 26);
            this.btRallySchedule.Name = "btRallySchedule";
            this.btRallySchedule.Text = "Schedule";
            this.btRallyRules.Bounds = new Rectangle(184, 336, 84, 26);
            this.btRallyRules.Name = "btRallyRules";
            this.btRallyRules.Text = "Rules";
            this.btSimulate.Bounds = new Rectangle(272, 336, 84, 26);
            this.btSimulate.Name = "btSimulate";
            this.btSimulate.Text = "Simulate";
            this.btRallySaveEvent.Bounds = new Rectangle(8, 368, 84, 26);
            this.btRallySaveEvent.Name = "btRallySaveEvent";
            this.btRallySaveEvent.Text = "Save Event";
            // 
            // tabControlBottom
            // 
            this.tabControlBottom.Controls.Add(this.SelectTab);
            this.tabControlBottom.Controls.Add(this.LegsTab);
            this.tabControlBottom.Controls.Add(this.TackTab);
            this.tabControlBottom.Controls.Add(this.ChartTab);
            this.tabControlBottom.Controls.Add(this.ReportTab);
            this.tabControlBottom.Controls.Add(this.LogRallyResultsTab);
            this.tabControlBottom.Dock = DockStyle.Fill;
            this.tabControlBottom.Name = "tabControlBottom";
            this.tabControlBottom.SelectedIndex = 0;
            // 
            // SelectTab
            // 
            this.SelectTab.Controls.Add(this.selectGrid);
            this.SelectTab.Controls.Add(this.pnSelect);
            this.SelectTab.Name = "SelectTab";
            this.SelectTab.Text = "Select";
            this.pnSelect.Controls.Add(this.cbSelectAll);
            this.pnSelect.Controls.Add(this.cbLeaderBoard);
            this.pnSelect.Controls.Add(this.cbCompare);
            this.pnSelect.Dock = DockStyle.Top;
            this.pnSelect.Height = 28;
            this.pnSelect.Name = "pnSelect";
            this.cbSelectAll.AutoSize = true;
            this.cbSelectAll.Checked = true;
            this.cbSelectAll.Name = "cbSelectAll";
            this.cbSelectAll.Text = "Select All";
            this.cbLeaderBoard.AutoSize = true;
            this.cbLeaderBoard.Name = "cbLeaderBoard";
            this.cbLeaderBoard.Text = "Leaderboard";
            this.cbCompare.AutoSize = true;
            this.cbCompare.Name = "cbCompare";
            this.cbCompare.Text = "Compare";
            this.selectGrid.AllowUserToAddRows = false;
            this.selectGrid.AllowUserToDeleteRows = false;
            this.selectGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.selectGrid.Columns.AddRange(new DataGridViewColumn[] {
                new DataGridViewCheckBoxColumn { Name = "selActiveCol", HeaderText = "Show" },
                new DataGridViewTextBoxColumn { Name = "selNameCol", HeaderText = "Name", ReadOnly = true },
                new DataGridViewTextBoxColumn { Name = "selDetailsCol", HeaderText = "Details", ReadOnly = true },
                new DataGridViewTextBoxColumn { Name = "selFleetCol", HeaderText = "Fleet", ReadOnly = true },
                new DataGridViewTextBoxColumn { Name = "selPlaceCol", HeaderText = "Place", ReadOnly = true },
                new DataGridViewTextBoxColumn { Name = "selCorrectedCol", HeaderText = "Corrected", ReadOnly = true },
                new DataGridViewTextBoxColumn { Name = "selCountryCol", HeaderText = "Country", ReadOnly = true }});
            this.selectGrid.Dock = DockStyle.Fill;
            this.selectGrid.Name = "selectGrid";
            this.selectGrid.RowHeadersVisible = false;
            // 
            // LegsTab
            // 
            this.LegsTab.Controls.Add(this.legsDataGrid);
            this.LegsTab.Controls.Add(this.cbCurrentLeg);
            this.LegsTab.Name = "LegsTab";
            this.LegsTab.Text = "Legs";
            this.cbCurrentLeg.Dock = DockStyle.Top;
            this.cbCurrentLeg.Name = "cbCurrentLeg";
            this.cbCurrentLeg.Text = "Current leg only";
            this.legsDataGrid.AllowUserToAddRows = false;
            this.legsDataGrid.AllowUserToDeleteRows = false;
            this.legsDataGrid.Columns.AddRange(new DataGridViewColumn[] {
                StatColumn("legNameCol", "Leg", DataGridViewContentAlignment.MiddleLeft),
                StatColumn("legMonikerCol", "Name", DataGridViewContentAlignment.MiddleLeft),
                StatColumn("legDistCol", "Dist"), StatColumn("legTimeCol", "Time"),
                StatColumn("legCorrectedCol", "Corrected"), StatColumn("legPortDevCol", "Port Dev"),
                StatColumn("legStbdDevCol", "Stbd Dev"), StatColumn("legVmgCol", "VMG"),
                StatColumn("legSpeedCol", "Speed"), StatColumn("legMinCol", "Min"), StatColumn("legMaxCol", "Max")});
            this.legsDataGrid.Columns[1].Visible = false;
            this.legsDataGrid.Dock = DockStyle.Fill;
            this.legsDataGrid.MultiSelect = false;
            this.legsDataGrid.Name = "legsDataGrid";
            this.legsDataGrid.ReadOnly = true;
            this.legsDataGrid.RowHeadersVisible = false;
            this.legsDataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // TackTab
            // 
            this.TackTab.Controls.Add(this.tackDataGrid);
            this.TackTab.Controls.Add(this.cbTackTrackee);
            this.TackTab.Name = "TackTab";
            this.TackTab.Text = "Tacks";
            this.cbTackTrackee.Dock = DockStyle.Top;
            this.cbTackTrackee.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbTackTrackee.Name = "cbTackTrackee";
            this.tackDataGrid.AllowUserToAddRows = false;
            this.tackDataGrid.AllowUserToDeleteRows = false;
            this.tackDataGrid.Columns.AddRange(new DataGridViewColumn[] {
                StatColumn("tackCol", "Tack", DataGridViewContentAlignment.MiddleLeft),
                StatColumn("tackDistCol", "Dist"), StatColumn("tackTimeCol", "Time"),
                StatColumn("tackDevCol", "Deviation"), StatColumn("tackBearCol", "Bearing"),
                StatColumn("tackVmgWindCol", "VMG Wind"), StatColumn("tackVmgCourseCol", "VMG Course"),
                StatColumn("tackSpeedCol", "Speed"), StatColumn("tackMinCol", "Min"), StatColumn("tackMaxCol", "Max")});
            this.tackDataGrid.Dock = DockStyle.Fill;
            this.tackDataGrid.MultiSelect = false;
            this.tackDataGrid.Name = "tackDataGrid";
            this.tackDataGrid.ReadOnly = true;
            this.tackDataGrid.RowHeadersVisible = false;
            this.tackDataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // ChartTab
            // 
            this.ChartTab.Controls.Add(this.pnChart);
            this.ChartTab.Controls.Add(this.pnChartY);
            this.ChartTab.Controls.Add(this.pnChartSelect);
            this.ChartTab.Name = "ChartTab";
            this.ChartTab.Text = "Charts";
            this.pnChartSelect.Controls.Add(this.cbChart1Select);
            this.pnChartSelect.Controls.Add(this.cbChart2Select);
            this.pnChartSelect.Controls.Add(this.cbStretchChart);
            this.pnChartSelect.Dock = DockStyle.Top;
            this.pnChartSelect.Height = 30;
            this.pnChartSelect.Name = "pnChartSelect";
            this.cbChart1Select.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbChart1Select.Name = "cbChart1Select";
            this.cbChart1Select.Width = 140;
            this.cbChart2Select.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbChart2Select.Name = "cbChart2Select";
            this.cbChart2Select.Width = 140;
            this.cbStretchChart.AutoSize = true;
            this.cbStretchChart.Name = "cbStretchChart";
            this.cbStretchChart.Text = "Stretch";
            this.cbStretchChart.CheckedChanged += new System.EventHandler(this.cbStretchChart_CheckedChanged);
            this.pnChartY.Dock = DockStyle.Left;
            this.pnChartY.Name = "pnChartY";
            this.pnChartY.Width = 40;
            this.pnChart.AutoScroll = true;
            this.pnChart.BackColor = Color.White;
            this.pnChart.Dock = DockStyle.Fill;
            this.pnChart.Name = "pnChart";
            // 
            // ReportTab
            // 
            this.ReportTab.Controls.Add(this.listBoxReports);
            this.ReportTab.Controls.Add(this.pnReports);
            this.ReportTab.Controls.Add(this.lbReportsHeader);
            this.ReportTab.Name = "ReportTab";
            this.ReportTab.Text = "Reports";
            this.lbReportsHeader.Dock = DockStyle.Top;
            this.lbReportsHeader.Name = "lbReportsHeader";
            this.lbReportsHeader.Text = "Select a report";
            this.pnReports.Controls.Add(this.cmbReportType);
            this.pnReports.Controls.Add(this.btCreateReport);
            this.pnReports.Controls.Add(this.btAdjust);
            this.pnReports.Dock = DockStyle.Bottom;
            this.pnReports.Height = 32;
            this.pnReports.Name = "pnReports";
            this.cmbReportType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbReportType.Items.Add("Xml");
            this.cmbReportType.Name = "cmbReportType";
            this.btCreateReport.AutoSize = true;
            this.btCreateReport.Name = "btCreateReport";
            this.btCreateReport.Text = "Create Report";
            this.btAdjust.AutoSize = true;
            this.btAdjust.Name = "btAdjust";
            this.btAdjust.Text = "Adjust Results";
            this.listBoxReports.Dock = DockStyle.Fill;
            this.listBoxReports.Name = "listBoxReports";
            // 
            // LogRallyResultsTab
            // 
            this.LogRallyResultsTab.Controls.Add(this.rallyResultsDataGrid);
            this.LogRallyResultsTab.Controls.Add(this.pnRallyReports);
            this.LogRallyResultsTab.Name = "LogRallyResultsTab";
            this.LogRallyResultsTab.Text = "Rally Results";
            this.pnRallyReports.Controls.Add(this.lnkRptCourse);
            this.pnRallyReports.Controls.Add(this.lnkRptResults);
            this.pnRallyReports.Dock = DockStyle.Bottom;
            this.pnRallyReports.Height = 24;
            this.pnRallyReports.Name = "pnRallyReports";
            this.lnkRptCourse.AutoSize = true;
            this.lnkRptCourse.Name = "lnkRptCourse";
            this.lnkRptCourse.Text = "Course Report";
            this.lnkRptResults.AutoSize = true;
            this.lnkRptResults.Name = "lnkRptResults";
            this.lnkRptResults.Text = "Results Report";
            this.rallyResultsDataGrid.AllowUserToAddRows = false;
            this.rallyResultsDataGrid.Dock = DockStyle.Fill;
            this.rallyResultsDataGrid.Name = "rallyResultsDataGrid";
            this.rallyResultsDataGrid.RowHeadersVisible = false;
            // 
            // plotTableLayoutPanel: tools in column 0; the plot (row 0, RowSpan 2) over the nav
            // stats grid (row 2) in column 1. Rows 1 and 2 together hold two grid rows in compare.
            // 
            this.plotTableLayoutPanel.ColumnCount = 2;
            this.plotTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 44F));
            this.plotTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.plotTableLayoutPanel.Controls.Add(this.pnPlotTools, 0, 0);
            this.plotTableLayoutPanel.Controls.Add(this.trackPlot, 1, 0);
            this.plotTableLayoutPanel.Controls.Add(this.navStatsDataGrid, 1, 2);
            this.plotTableLayoutPanel.Dock = DockStyle.Fill;
            this.plotTableLayoutPanel.Name = "plotTableLayoutPanel";
            this.plotTableLayoutPanel.RowCount = 3;
            this.plotTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.plotTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this.plotTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 48F));
            this.plotTableLayoutPanel.SetRowSpan(this.pnPlotTools, 3);
            this.plotTableLayoutPanel.SetRowSpan(this.trackPlot, 2);
            // 
            // pnPlotTools
            // 
            this.pnPlotTools.Controls.AddRange(new Control[] {
                this.btZoomIn, this.btZoomOut, this.lbTrack, this.lbAuto, this.lbMap, this.lbSync, this.btFullscreen});
            this.pnPlotTools.Dock = DockStyle.Fill;
            this.pnPlotTools.FlowDirection = FlowDirection.TopDown;
            this.pnPlotTools.Margin = new Padding(0);
            this.pnPlotTools.Name = "pnPlotTools";
            this.btZoomIn.BackgroundImage = Properties.Resources.ZoomIn;
            this.btZoomIn.BackgroundImageLayout = ImageLayout.Zoom;
            this.btZoomIn.Name = "btZoomIn";
            this.btZoomIn.Size = new Size(36, 32);
            this.btZoomIn.Text = "+";
            this.btZoomIn.Click += new System.EventHandler(this.btZoomIn_Click);
            this.btZoomOut.BackgroundImage = Properties.Resources.ZoomOut;
            this.btZoomOut.BackgroundImageLayout = ImageLayout.Zoom;
            this.btZoomOut.Name = "btZoomOut";
            this.btZoomOut.Size = new Size(36, 32);
            this.btZoomOut.Text = "-";
            this.btZoomOut.Click += new System.EventHandler(this.btZoomOut_Click);
            this.lbTrack.BackColor = Color.DarkGray;
            this.lbTrack.Name = "lbTrack";
            this.lbTrack.Size = new Size(36, 22);
            this.lbTrack.Text = "Track";
            this.lbTrack.TextAlign = ContentAlignment.MiddleCenter;
            this.lbTrack.Click += new System.EventHandler(this.lbTrack_Click);
            this.lbAuto.BackColor = Color.DarkGray;
            this.lbAuto.Name = "lbAuto";
            this.lbAuto.Size = new Size(36, 22);
            this.lbAuto.Text = "Auto";
            this.lbAuto.TextAlign = ContentAlignment.MiddleCenter;
            this.lbAuto.Click += new System.EventHandler(this.lbAuto_Click);
            this.lbMap.BackColor = Color.DarkGray;
            this.lbMap.Name = "lbMap";
            this.lbMap.Padding = new Padding(0, 0, 3, 0);
            this.lbMap.Size = new Size(36, 22);
            this.lbMap.Text = "Map";
            this.lbMap.TextAlign = ContentAlignment.MiddleCenter;
            this.lbMap.Click += new System.EventHandler(this.lbMap_Click);
            this.lbSync.BackColor = Color.DarkGray;
            this.lbSync.Name = "lbSync";
            this.lbSync.Size = new Size(36, 22);
            this.lbSync.Text = "Sync";
            this.lbSync.TextAlign = ContentAlignment.MiddleCenter;
            this.lbSync.Click += new System.EventHandler(this.lbSync_Click);
            this.btFullscreen.BackColor = Color.Transparent;
            this.btFullscreen.BackgroundImage = Properties.Resources.fullscreen;
            this.btFullscreen.BackgroundImageLayout = ImageLayout.Zoom;
            this.btFullscreen.Name = "btFullscreen";
            this.btFullscreen.Size = new Size(36, 32);
            this.btFullscreen.Click += new System.EventHandler(this.HandleBtFullscreenClick);
            // 
            // trackPlot
            // 
            this.trackPlot.BackColor = Color.SkyBlue;
            this.trackPlot.Dock = DockStyle.Fill;
            this.trackPlot.Margin = new Padding(0);
            this.trackPlot.Name = "trackPlot";
            // 
            // navStatsDataGrid: NavStats keeps column 0 and clones its cell template
            // 
            this.navStatsDataGrid.AllowUserToAddRows = false;
            this.navStatsDataGrid.AllowUserToDeleteRows = false;
            this.navStatsDataGrid.AllowUserToResizeRows = false;
            this.navStatsDataGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = "nameCol", HeaderText = "", AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells, SortMode = DataGridViewColumnSortMode.NotSortable });
            this.navStatsDataGrid.Dock = DockStyle.Fill;
            this.navStatsDataGrid.Margin = new Padding(0);
            this.navStatsDataGrid.Name = "navStatsDataGrid";
            this.navStatsDataGrid.ReadOnly = true;
            this.navStatsDataGrid.RowHeadersVisible = false;
            this.navStatsDataGrid.ScrollBars = ScrollBars.None;
            // 
            // pnNavigation: time line over the replay buttons; dark behind the white clock text
            // 
            this.pnNavigation.BackColor = Color.DarkSlateGray;
            this.pnNavigation.Controls.Add(this.pnNavButtons);
            this.pnNavigation.Controls.Add(this.timeLine);
            this.pnNavigation.Dock = DockStyle.Bottom;
            this.pnNavigation.Height = 84;
            this.pnNavigation.Name = "pnNavigation";
            this.timeLine.Dock = DockStyle.Top;
            this.timeLine.Height = 40;
            this.timeLine.Name = "timeLine";
            this.pnNavButtons.Controls.AddRange(new Control[] {
                this.btLegL, this.btTackL, this.btPtL, this.btPlotAction, this.btPtR, this.btTackR, this.btLegR,
                this.throttle, this.zoomBar, this.plotModeCombo, this.plotTextCombo, this.lbTime, this.lbTimeOfDay});
            this.pnNavButtons.Dock = DockStyle.Fill;
            this.pnNavButtons.Name = "pnNavButtons";
            this.btLegL.BackgroundImage = Properties.Resources.LegLeft;
            this.btLegL.Name = "btLegL";
            this.btLegL.Text = "|<";
            this.btTackL.BackgroundImage = Properties.Resources.TackLeft;
            this.btTackL.Name = "btTackL";
            this.btTackL.Text = "<<";
            this.btPtL.BackgroundImage = Properties.Resources.PtLeft;
            this.btPtL.Name = "btPtL";
            this.btPtL.Text = "<";
            this.btPlotAction.Name = "btPlotAction";
            this.btPtR.BackgroundImage = Properties.Resources.PtRight;
            this.btPtR.Name = "btPtR";
            this.btPtR.Text = ">";
            this.btTackR.BackgroundImage = Properties.Resources.TackRight;
            this.btTackR.Name = "btTackR";
            this.btTackR.Text = ">>";
            this.btLegR.BackgroundImage = Properties.Resources.LegRight;
            this.btLegR.Name = "btLegR";
            this.btLegR.Text = ">|";
            foreach (Button button in new Button[] { this.btLegL, this.btTackL, this.btPtL, this.btPlotAction, this.btPtR, this.btTackR, this.btLegR })
            {
                button.BackColor = Color.Transparent;
                button.ForeColor = Color.White;
                button.BackgroundImageLayout = ImageLayout.Zoom;
                button.Size = new Size(32, 32);
            }
            this.throttle.Name = "throttle";
            this.throttle.Size = new Size(120, 32);
            this.zoomBar.Name = "zoomBar";
            this.zoomBar.Size = new Size(120, 32);
            this.plotModeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.plotModeCombo.Name = "plotModeCombo";
            this.plotModeCombo.Width = 80;
            this.plotTextCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.plotTextCombo.Name = "plotTextCombo";
            this.plotTextCombo.Width = 90;
            this.lbTime.ForeColor = Color.White;
            this.lbTime.Name = "lbTime";
            this.lbTime.Size = new Size(80, 36);
            this.lbTime.TextAlign = ContentAlignment.MiddleCenter;
            this.lbTimeOfDay.ForeColor = Color.White;
            this.lbTimeOfDay.Name = "lbTimeOfDay";
            this.lbTimeOfDay.Size = new Size(100, 36);
            this.lbTimeOfDay.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // pnToolbar
            // 
            this.pnToolbar.Controls.AddRange(new Control[] {
                this.btFile, this.btSettings, this.btTrackLoader, this.btCreateRaces, this.btRaceEditor,
                this.btLogin, this.btLicense, this.btHelp, this.btGoResults, this.btClear, this.lbTitle});
            this.pnToolbar.Dock = DockStyle.Top;
            this.pnToolbar.Height = 54;
            this.pnToolbar.Name = "pnToolbar";
            this.btFile.Name = "btFile";
            this.btFile.Text = "File";
            this.btFile.Click += new System.EventHandler(this.btFile_Click);
            this.btSettings.Image = Properties.Resources.settings;
            this.btSettings.Name = "btSettings";
            this.btSettings.Text = "Settings";
            this.btSettings.Click += new System.EventHandler(this.btSettings_Click);
            this.btTrackLoader.Image = Properties.Resources.gpsfile24;
            this.btTrackLoader.Name = "btTrackLoader";
            this.btTrackLoader.Text = "Tracks";
            this.btTrackLoader.Click += new System.EventHandler(this.btTrackLoader_Click);
            this.btCreateRaces.Image = Properties.Resources.createraces24;
            this.btCreateRaces.Name = "btCreateRaces";
            this.btCreateRaces.Text = "Races";
            this.btCreateRaces.Click += new System.EventHandler(this.btCreateRaces_Click);
            this.btRaceEditor.Image = Properties.Resources.raceeditor24;
            this.btRaceEditor.Name = "btRaceEditor";
            this.btRaceEditor.Text = "Editor";
            this.btRaceEditor.Click += new System.EventHandler(this.btRaceEditor_Click);
            this.btLogin.Image = Properties.Resources.cloud24;
            this.btLogin.Name = "btLogin";
            this.btLogin.Text = "Sign in";
            this.btLogin.Click += new System.EventHandler(this.btLogin_Click);
            this.btLicense.Image = Properties.Resources.license;
            this.btLicense.Name = "btLicense";
            this.btLicense.Text = "About";
            this.btLicense.Click += new System.EventHandler(this.btLicense_Click);
            this.btHelp.Image = Properties.Resources.help;
            this.btHelp.Name = "btHelp";
            this.btHelp.Text = "Help";
            this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
            this.btGoResults.Name = "btGoResults";
            this.btGoResults.Text = "Hide Results";
            this.btGoResults.Click += new System.EventHandler(this.btGoResults_Click);
            this.btClear.Name = "btClear";
            this.btClear.Text = "Clear";
            this.btClear.Click += new System.EventHandler(this.btClear_Click);
            foreach (Button button in new Button[] { this.btFile, this.btSettings, this.btTrackLoader, this.btCreateRaces, this.btRaceEditor, this.btLogin, this.btLicense, this.btHelp, this.btGoResults, this.btClear })
            {
                button.Size = new Size(64, 46);
                button.TextImageRelation = TextImageRelation.ImageAboveText;
            }
            this.lbTitle.AutoSize = true;
            this.lbTitle.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold);
            this.lbTitle.Margin = new Padding(8, 14, 3, 0);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Text = "SelnoRa";
            // 
            // trackImages: one image per MainForm.TrackImage value, in its order
            // 
            this.trackImages.ColorDepth = ColorDepth.Depth32Bit;
            this.trackImages.ImageSize = new Size(16, 16);
            foreach (string key in System.Enum.GetNames(typeof(TrackImage)))
                this.trackImages.Images.Add(key, ((Image)(resources.GetObject("trackImages.Blank"))));
            // 
            // MainForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(1264, 761);
            this.Controls.Add(this.verticalSplitter);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "SelnoRa";
            this.verticalSplitter.Panel1.ResumeLayout(false);
            this.verticalSplitter.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.verticalSplitter)).EndInit();
            this.verticalSplitter.ResumeLayout(false);
            this.sidebarSplitter.Panel1.ResumeLayout(false);
            this.sidebarSplitter.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.sidebarSplitter)).EndInit();
            this.sidebarSplitter.ResumeLayout(false);
            this.tabControlTop.ResumeLayout(false);
            this.tabControlBottom.ResumeLayout(false);
            ((ISupportInitialize)(this.selectGrid)).EndInit();
            ((ISupportInitialize)(this.legsDataGrid)).EndInit();
            ((ISupportInitialize)(this.tackDataGrid)).EndInit();
            ((ISupportInitialize)(this.rallyResultsDataGrid)).EndInit();
            ((ISupportInitialize)(this.navStatsDataGrid)).EndInit();
            this.plotTableLayoutPanel.ResumeLayout(false);
            this.pnNavigation.ResumeLayout(false);
            this.pnToolbar.ResumeLayout(false);
            this.pnToolbar.PerformLayout();
            this.ResumeLayout(false);
        }

        private static DataGridViewTextBoxColumn StatColumn(string name, string header, DataGridViewContentAlignment alignment = DataGridViewContentAlignment.MiddleRight)
        {
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn { Name = name, HeaderText = header, AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells };
            column.DefaultCellStyle.Alignment = alignment;
            return column;
        }

        #endregion

        private SplitContainer verticalSplitter;
        private SplitContainer sidebarSplitter;
        private TabControl tabControlTop;
        private TabPage RacesTab;
        private WebBrowser RaceBrowser;
        private LinkLabel lbRefresh;
        private TabPage BrowseTab;
        private TreeView tvLibrary;
        private ComboBox cmbEventFilter;
        private TabPage LogRallyEventTab;
        private Label lbRallyEventName;
        private Button btRallyRename;
        private DateTimePicker dtRallyStart;
        private ComboBox cmbRallyInterval;
        private Button btRallyAddTurn;
        private Button btRallyAddGate;
        private Button btRallyDeleteLast;
        private Label lbRallyCourse;
        private CheckBox cbRallyFinishAtStart;
        private Label lbRallyTask;
        private Label lbRallyLat;
        private TextBox tbRallyLat;
        private Label lbRallyLon;
        private TextBox tbRallyLon;
        private Button btRallyApplyLatLong;
        private Label lbRallyDist;
        private TextBox tbRallyDist;
        private Label lbRallyBearing;
        private TextBox tbRallyBearing;
        private Button btRallyApplyDistBrng;
        private RadioButton rbTrue;
        private RadioButton rbMagnetic;
        private Label lbRallyDistTurn;
        private TextBox tbRallyGateDistFromTurn;
        private Button btRallyApplyDistTurn;
        private Button btRallyLay;
        private Button btRallySchedule;
        private Button btRallyRules;
        private Button btSimulate;
        private Button btRallySaveEvent;
        private TabControl tabControlBottom;
        private TabPage SelectTab;
        private SelectGrid selectGrid;
        private FlowLayoutPanel pnSelect;
        private CheckBox cbSelectAll;
        private CheckBox cbLeaderBoard;
        private CheckBox cbCompare;
        private TabPage LegsTab;
        private DataGridView legsDataGrid;
        private CheckBox cbCurrentLeg;
        private TabPage TackTab;
        private DataGridView tackDataGrid;
        private ComboBox cbTackTrackee;
        private TabPage ChartTab;
        private ChartPanel pnChart;
        private ChartAxisPanel pnChartY;
        private FlowLayoutPanel pnChartSelect;
        private ComboBox cbChart1Select;
        private ComboBox cbChart2Select;
        private CheckBox cbStretchChart;
        private TabPage ReportTab;
        private ListBox listBoxReports;
        private Label lbReportsHeader;
        private FlowLayoutPanel pnReports;
        private ComboBox cmbReportType;
        private Button btCreateReport;
        private Button btAdjust;
        private TabPage LogRallyResultsTab;
        private DataGridView rallyResultsDataGrid;
        private FlowLayoutPanel pnRallyReports;
        private LinkLabel lnkRptCourse;
        private LinkLabel lnkRptResults;
        private TableLayoutPanel plotTableLayoutPanel;
        private FlowLayoutPanel pnPlotTools;
        private Button btZoomIn;
        private Button btZoomOut;
        private ZoomBar zoomBar;
        private Label lbTrack;
        private Label lbAuto;
        private Label lbMap;
        private Label lbSync;
        private Button btFullscreen;
        private TrackPlotter trackPlot;
        private DataGridView navStatsDataGrid;
        private Panel pnNavigation;
        private FlowLayoutPanel pnNavButtons;
        private Button btLegL;
        private Button btTackL;
        private Button btPtL;
        private Button btPlotAction;
        private Button btPtR;
        private Button btTackR;
        private Button btLegR;
        private Throttle throttle;
        private PlotModeCombo plotModeCombo;
        private PlotTextCombo plotTextCombo;
        private Label lbTime;
        private Label lbTimeOfDay;
        private TimeLine timeLine;
        private FlowLayoutPanel pnToolbar;
        private Button btFile;
        private Button btSettings;
        private Button btTrackLoader;
        private Button btCreateRaces;
        private Button btRaceEditor;
        private Button btLogin;
        private Button btLicense;
        private Button btHelp;
        private Button btGoResults;
        private Button btClear;
        private Label lbTitle;
        private ImageList trackImages;
    }
}
