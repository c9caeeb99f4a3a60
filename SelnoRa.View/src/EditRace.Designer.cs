using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using SelnoRa.Model;

namespace SelnoRa.View
{
    public partial class EditRace : UserControl, ITrackLoaderPanel
    {
        #region Component Designer generated code
        /// <summary>
        /// Layout stays suspended until every control is set, avoiding repeated relayout.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditRace));
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.startTab = new System.Windows.Forms.TabPage();
            this.tlpStart = new System.Windows.Forms.TableLayoutPanel();
            this.lbStartHelp = new System.Windows.Forms.Label();
            this.tbStartTime = new System.Windows.Forms.MaskedTextBox();
            this.lbFinish = new System.Windows.Forms.Label();
            this.lbStart = new System.Windows.Forms.Label();
            this.lbFinishOnStation = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.timeSplitter = new TimeSplitter();
            this.nudSplitBeforeStart = new System.Windows.Forms.NumericUpDown();
            this.lbRaceDate = new System.Windows.Forms.Label();
            this.cbFinishOnStationTime = new System.Windows.Forms.CheckBox();
            this.tbFinishOnStation = new System.Windows.Forms.MaskedTextBox();
            this.lbFinishOnStationHelp = new System.Windows.Forms.Label();
            this.lbMultipleStarts = new System.Windows.Forms.Label();
            this.btAddStart = new System.Windows.Forms.Button();
            this.lbStarts = new System.Windows.Forms.ListBox();
            this.btSetStart = new System.Windows.Forms.Button();
            this.btDeleteStart = new System.Windows.Forms.Button();
            this.lbStartName = new System.Windows.Forms.Label();
            this.btEditStart = new System.Windows.Forms.Button();
            this.lbStartType = new System.Windows.Forms.Label();
            this.lbStartTypeHelp = new System.Windows.Forms.Label();
            this.courseTab = new System.Windows.Forms.TabPage();
            this.tlpCourse = new System.Windows.Forms.TableLayoutPanel();
            this.label12 = new System.Windows.Forms.Label();
            this.flowLayoutPanel3 = new System.Windows.Forms.FlowLayoutPanel();
            this.rbGateA = new System.Windows.Forms.RadioButton();
            this.rbGateCenter = new System.Windows.Forms.RadioButton();
            this.rbGateB = new System.Windows.Forms.RadioButton();
            this.tlpLatLon = new System.Windows.Forms.TableLayoutPanel();
            this.tbBrngTurn = new System.Windows.Forms.TextBox();
            this.tbDistTurn = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.tbMarkLat = new System.Windows.Forms.TextBox();
            this.tbMarkLon = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.btApplyLatLon = new System.Windows.Forms.Button();
            this.lbDistTurn = new System.Windows.Forms.Label();
            this.lbBrngTurn = new System.Windows.Forms.Label();
            this.btApplyDistBrng = new System.Windows.Forms.Button();
            this.cbFinishAtStart = new System.Windows.Forms.CheckBox();
            this.lvMarks = new System.Windows.Forms.ListView();
            this.MarkImages = new System.Windows.Forms.ImageList(this.components);
            this.lbCourseHint = new System.Windows.Forms.Label();
            this.btSetCourse = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbCourse = new System.Windows.Forms.ComboBox();
            this.cmbEventType = new System.Windows.Forms.ComboBox();
            this.lbCourseType = new System.Windows.Forms.Label();
            this.flowLayoutPanel6 = new System.Windows.Forms.FlowLayoutPanel();
            this.btPaste = new System.Windows.Forms.Button();
            this.btCopy = new System.Windows.Forms.Button();
            this.lbCourseFleet = new System.Windows.Forms.Label();
            this.cmbCourseFleet = new System.Windows.Forms.ComboBox();
            this.tracksTab = new System.Windows.Forms.TabPage();
            this.tlpTracks = new System.Windows.Forms.TableLayoutPanel();
            this.tlpTrackHcap = new System.Windows.Forms.TableLayoutPanel();
            this.tbOrcRef = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.btOrcFind = new System.Windows.Forms.Button();
            this.lbOrcRef = new System.Windows.Forms.Label();
            this.gbHandicapData = new System.Windows.Forms.GroupBox();
            this.tbTccHigh = new System.Windows.Forms.TextBox();
            this.lbTccHigh = new System.Windows.Forms.Label();
            this.tbTccMed = new System.Windows.Forms.TextBox();
            this.lbTccMed = new System.Windows.Forms.Label();
            this.tbTccLow = new System.Windows.Forms.TextBox();
            this.lbTccLow = new System.Windows.Forms.Label();
            this.tbToD = new System.Windows.Forms.TextBox();
            this.lbTod = new System.Windows.Forms.Label();
            this.tbTcc = new System.Windows.Forms.TextBox();
            this.lbTcc = new System.Windows.Forms.Label();
            this.tbPld = new System.Windows.Forms.TextBox();
            this.lbPld = new System.Windows.Forms.Label();
            this.tbPlt = new System.Windows.Forms.TextBox();
            this.lbPlt = new System.Windows.Forms.Label();
            this.tlpTracksExtras = new System.Windows.Forms.TableLayoutPanel();
            this.label24 = new System.Windows.Forms.Label();
            this.cmbTrkFleet = new System.Windows.Forms.ComboBox();
            this.lbTrkCountry = new System.Windows.Forms.Label();
            this.cmbTrkCountry = new System.Windows.Forms.ComboBox();
            this.flagTrk = new CountryFlag();
            this.lbFleetMismatch = new System.Windows.Forms.Label();
            this.tlpTrackee = new System.Windows.Forms.TableLayoutPanel();
            this.label7 = new System.Windows.Forms.Label();
            this.btTrkTools = new System.Windows.Forms.Button();
            this.cmbTracks = new System.Windows.Forms.ComboBox();
            this.btApplyLengthAllTracks = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.lbTrkOptionLabel = new System.Windows.Forms.Label();
            this.flowLayoutPanel4 = new System.Windows.Forms.FlowLayoutPanel();
            this.tbTrkLength = new System.Windows.Forms.TextBox();
            this.lbTrkLengthUnits = new System.Windows.Forms.Label();
            this.flowLayoutPanel5 = new System.Windows.Forms.FlowLayoutPanel();
            this.tbTrkOption = new System.Windows.Forms.TextBox();
            this.lbTrkOptionUnits = new System.Windows.Forms.Label();
            this.cmbColorSelect = new ColorListBox();
            this.btApplyCraftAllTracks = new System.Windows.Forms.Button();
            this.btTrkCraft = new CraftButton();
            this.tbTrkName = new System.Windows.Forms.TextBox();
            this.tbTrkDetails = new System.Windows.Forms.TextBox();
            this.btGetRaceTracks = new System.Windows.Forms.Button();
            this.optionsTab = new System.Windows.Forms.TabPage();
            this.tlpOptions = new System.Windows.Forms.TableLayoutPanel();
            this.cmbCourseType = new System.Windows.Forms.ComboBox();
            this.lbOptCourseType = new System.Windows.Forms.Label();
            this.cbRotateAutoPlay = new System.Windows.Forms.CheckBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.tbYachtClass = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.flpWindSpeed = new System.Windows.Forms.FlowLayoutPanel();
            this.nudWindSpeed = new System.Windows.Forms.NumericUpDown();
            this.lbWindSpeedUnits = new System.Windows.Forms.Label();
            this.lbOptHandicap = new System.Windows.Forms.Label();
            this.cmbHandicap = new System.Windows.Forms.ComboBox();
            this.lbStartOptionsTitle = new System.Windows.Forms.Label();
            this.cbFleets = new System.Windows.Forms.CheckBox();
            this.lbOpenStartHelp = new System.Windows.Forms.Label();
            this.cbOpenStart = new System.Windows.Forms.CheckBox();
            this.lbWindData = new System.Windows.Forms.Label();
            this.flpWind = new System.Windows.Forms.FlowLayoutPanel();
            this.btImportWind = new System.Windows.Forms.Button();
            this.btClearWind = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.flpWindBearing = new System.Windows.Forms.FlowLayoutPanel();
            this.nudWindBearing = new System.Windows.Forms.NumericUpDown();
            this.label19 = new System.Windows.Forms.Label();
            this.lbTitle = new System.Windows.Forms.Label();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.btSaveEvent = new System.Windows.Forms.Button();
            this.btPublish = new System.Windows.Forms.Button();
            this.tteditRace = new System.Windows.Forms.ToolTip(this.components);
            this.tlpMain.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.startTab.SuspendLayout();
            this.tlpStart.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudSplitBeforeStart)).BeginInit();
            this.courseTab.SuspendLayout();
            this.tlpCourse.SuspendLayout();
            this.flowLayoutPanel3.SuspendLayout();
            this.tlpLatLon.SuspendLayout();
            this.flowLayoutPanel6.SuspendLayout();
            this.tracksTab.SuspendLayout();
            this.tlpTracks.SuspendLayout();
            this.tlpTrackHcap.SuspendLayout();
            this.gbHandicapData.SuspendLayout();
            this.tlpTracksExtras.SuspendLayout();
            this.tlpTrackee.SuspendLayout();
            this.flowLayoutPanel4.SuspendLayout();
            this.flowLayoutPanel5.SuspendLayout();
            this.optionsTab.SuspendLayout();
            this.tlpOptions.SuspendLayout();
            this.flpWindSpeed.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWindSpeed)).BeginInit();
            this.flpWind.SuspendLayout();
            this.flpWindBearing.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWindBearing)).BeginInit();
            this.flowLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            this.tlpMain.ColumnCount = 1;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Controls.Add(this.tabControl, 0, 1);
            this.tlpMain.Controls.Add(this.lbTitle, 0, 0);
            this.tlpMain.Controls.Add(this.flowLayoutPanel2, 0, 2);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 3;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tlpMain.Size = new System.Drawing.Size(978, 1146);
            this.tlpMain.TabIndex = 0;
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.startTab);
            this.tabControl.Controls.Add(this.courseTab);
            this.tabControl.Controls.Add(this.tracksTab);
            this.tabControl.Controls.Add(this.optionsTab);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl.HotTrack = true;
            this.tabControl.ItemSize = new System.Drawing.Size(83, 26);
            this.tabControl.Location = new System.Drawing.Point(0, 33);
            this.tabControl.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(978, 1073);
            this.tabControl.TabIndex = 0;
            // 
            // startTab
            // 
            this.startTab.Controls.Add(this.tlpStart);
            this.startTab.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.startTab.Location = new System.Drawing.Point(4, 30);
            this.startTab.Name = "startTab";
            this.startTab.Padding = new System.Windows.Forms.Padding(6);
            this.startTab.Size = new System.Drawing.Size(970, 1039);
            this.startTab.TabIndex = 0;
            this.startTab.Text = "Start";
            this.startTab.UseVisualStyleBackColor = true;
            // 
            // tlpStart
            // 
            this.tlpStart.ColumnCount = 3;
            this.tlpStart.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            this.tlpStart.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 65F));
            this.tlpStart.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpStart.Controls.Add(this.lbStartHelp, 2, 5);
            this.tlpStart.Controls.Add(this.tbStartTime, 1, 4);
            this.tlpStart.Controls.Add(this.lbFinish, 0, 11);
            this.tlpStart.Controls.Add(this.lbStart, 0, 3);
            this.tlpStart.Controls.Add(this.lbFinishOnStation, 0, 13);
            this.tlpStart.Controls.Add(this.label21, 2, 2);
            this.tlpStart.Controls.Add(this.label1, 0, 2);
            this.tlpStart.Controls.Add(this.timeSplitter, 0, 1);
            this.tlpStart.Controls.Add(this.nudSplitBeforeStart, 1, 2);
            this.tlpStart.Controls.Add(this.lbRaceDate, 0, 0);
            this.tlpStart.Controls.Add(this.cbFinishOnStationTime, 0, 12);
            this.tlpStart.Controls.Add(this.tbFinishOnStation, 1, 13);
            this.tlpStart.Controls.Add(this.lbFinishOnStationHelp, 2, 12);
            this.tlpStart.Controls.Add(this.lbMultipleStarts, 2, 13);
            this.tlpStart.Controls.Add(this.btAddStart, 1, 6);
            this.tlpStart.Controls.Add(this.lbStarts, 2, 6);
            this.tlpStart.Controls.Add(this.btSetStart, 2, 4);
            this.tlpStart.Controls.Add(this.btDeleteStart, 1, 8);
            this.tlpStart.Controls.Add(this.lbStartName, 0, 4);
            this.tlpStart.Controls.Add(this.btEditStart, 1, 7);
            this.tlpStart.Controls.Add(this.lbStartType, 0, 6);
            this.tlpStart.Controls.Add(this.lbStartTypeHelp, 0, 10);
            this.tlpStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tlpStart.Location = new System.Drawing.Point(6, 6);
            this.tlpStart.Margin = new System.Windows.Forms.Padding(0);
            this.tlpStart.Name = "tlpStart";
            this.tlpStart.RowCount = 15;
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 96F));
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpStart.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tlpStart.Size = new System.Drawing.Size(958, 1027);
            this.tlpStart.TabIndex = 0;
            // 
            // lbStartHelp
            // 
            this.lbStartHelp.AutoSize = true;
            this.lbStartHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbStartHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbStartHelp.ForeColor = System.Drawing.Color.Gray;
            this.lbStartHelp.Location = new System.Drawing.Point(218, 211);
            this.lbStartHelp.Name = "lbStartHelp";
            this.lbStartHelp.Size = new System.Drawing.Size(737, 30);
            this.lbStartHelp.TabIndex = 76;
            this.lbStartHelp.Text = "Move timeline to adjust";
            this.lbStartHelp.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // tbStartTime
            // 
            this.tbStartTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbStartTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbStartTime.Location = new System.Drawing.Point(150, 184);
            this.tbStartTime.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.tbStartTime.Mask = "00:00:00";
            this.tbStartTime.Name = "tbStartTime";
            this.tbStartTime.Size = new System.Drawing.Size(65, 22);
            this.tbStartTime.TabIndex = 73;
            this.tbStartTime.Leave += new System.EventHandler(this.HandleEventStartTextLeave);
            // 
            // lbFinish
            // 
            this.lbFinish.AutoSize = true;
            this.lbFinish.Dock = System.Windows.Forms.DockStyle.Left;
            this.lbFinish.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbFinish.Location = new System.Drawing.Point(3, 403);
            this.lbFinish.Margin = new System.Windows.Forms.Padding(3, 12, 3, 3);
            this.lbFinish.Name = "lbFinish";
            this.lbFinish.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lbFinish.Size = new System.Drawing.Size(53, 15);
            this.lbFinish.TabIndex = 68;
            this.lbFinish.Text = "Finish:";
            this.lbFinish.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbStart
            // 
            this.lbStart.AutoSize = true;
            this.lbStart.Dock = System.Windows.Forms.DockStyle.Left;
            this.lbStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbStart.Location = new System.Drawing.Point(3, 163);
            this.lbStart.Margin = new System.Windows.Forms.Padding(3, 12, 3, 3);
            this.lbStart.Name = "lbStart";
            this.lbStart.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lbStart.Size = new System.Drawing.Size(83, 15);
            this.lbStart.TabIndex = 58;
            this.lbStart.Text = "Start Time:";
            this.lbStart.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbFinishOnStation
            // 
            this.lbFinishOnStation.AutoSize = true;
            this.lbFinishOnStation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbFinishOnStation.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbFinishOnStation.Location = new System.Drawing.Point(3, 451);
            this.lbFinishOnStation.Name = "lbFinishOnStation";
            this.lbFinishOnStation.Size = new System.Drawing.Size(144, 20);
            this.lbFinishOnStation.TabIndex = 64;
            this.lbFinishOnStation.Text = "On-Station Time:";
            this.lbFinishOnStation.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Dock = System.Windows.Forms.DockStyle.Left;
            this.label21.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label21.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label21.Location = new System.Drawing.Point(218, 126);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(157, 25);
            this.label21.TabIndex = 57;
            this.label21.Text = "minutes before race start.";
            this.label21.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label1.Location = new System.Drawing.Point(0, 126);
            this.label1.Margin = new System.Windows.Forms.Padding(0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(150, 25);
            this.label1.TabIndex = 56;
            this.label1.Text = "Commence track";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // timeSplitter
            // 
            this.timeSplitter.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.timeSplitter.BackColor = System.Drawing.Color.Transparent;
            this.timeSplitter.BindFirstSegment = false;
            this.tlpStart.SetColumnSpan(this.timeSplitter, 3);
            this.timeSplitter.DataColor = System.Drawing.Color.White;
            this.timeSplitter.DataSpan = System.TimeSpan.Parse("00:00:00");
            this.timeSplitter.DataStart = System.TimeSpan.Parse("00:00:00");
            this.timeSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.timeSplitter.FirstSeg = System.TimeSpan.Parse("00:05:00");
            this.timeSplitter.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.timeSplitter.HasData = true;
            this.timeSplitter.InnerSegmentsFixed = true;
            this.timeSplitter.LastSeg = System.TimeSpan.Parse("00:35:00");
            this.timeSplitter.Location = new System.Drawing.Point(3, 33);
            this.timeSplitter.Name = "timeSplitter";
            this.timeSplitter.RefDate = new System.DateTime(2015, 11, 29, 0, 0, 0, 0);
            this.timeSplitter.SegmentColor = System.Drawing.Color.IndianRed;
            this.timeSplitter.SegmentCount = 3;
            this.timeSplitter.SegSpan = System.TimeSpan.Parse("01:00:00");
            this.timeSplitter.SegStart = System.TimeSpan.Parse("00:00:00");
            this.timeSplitter.Size = new System.Drawing.Size(952, 90);
            this.timeSplitter.StartDate = new System.DateTime(2015, 11, 29, 0, 0, 0, 0);
            this.timeSplitter.TabIndex = 0;
            this.timeSplitter.TabStop = false;
            this.timeSplitter.ViewSpan = System.TimeSpan.Parse("01:40:00");
            this.timeSplitter.ViewStart = System.TimeSpan.Parse("12:00:00");
            // 
            // nudSplitBeforeStart
            // 
            this.nudSplitBeforeStart.Location = new System.Drawing.Point(153, 129);
            this.nudSplitBeforeStart.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.nudSplitBeforeStart.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudSplitBeforeStart.Name = "nudSplitBeforeStart";
            this.nudSplitBeforeStart.Size = new System.Drawing.Size(59, 22);
            this.nudSplitBeforeStart.TabIndex = 55;
            this.nudSplitBeforeStart.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudSplitBeforeStart.ValueChanged += new System.EventHandler(this.nudSplitBeforeStart_ValueChanged);
            // 
            // lbRaceDate
            // 
            this.lbRaceDate.AutoSize = true;
            this.tlpStart.SetColumnSpan(this.lbRaceDate, 3);
            this.lbRaceDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbRaceDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbRaceDate.Location = new System.Drawing.Point(3, 0);
            this.lbRaceDate.Name = "lbRaceDate";
            this.lbRaceDate.Size = new System.Drawing.Size(952, 30);
            this.lbRaceDate.TabIndex = 60;
            this.lbRaceDate.Text = "Saturday March 3, 2012";
            this.lbRaceDate.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // cbFinishOnStationTime
            // 
            this.cbFinishOnStationTime.AutoSize = true;
            this.tlpStart.SetColumnSpan(this.cbFinishOnStationTime, 2);
            this.cbFinishOnStationTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbFinishOnStationTime.Location = new System.Drawing.Point(12, 424);
            this.cbFinishOnStationTime.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
            this.cbFinishOnStationTime.Name = "cbFinishOnStationTime";
            this.cbFinishOnStationTime.Size = new System.Drawing.Size(200, 24);
            this.cbFinishOnStationTime.TabIndex = 61;
            this.cbFinishOnStationTime.Text = "Set Finish On-Station Time";
            this.cbFinishOnStationTime.UseVisualStyleBackColor = true;
            this.cbFinishOnStationTime.CheckedChanged += new System.EventHandler(this.cbFinishOnStationTime_CheckedChanged);
            // 
            // tbFinishOnStation
            // 
            this.tbFinishOnStation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbFinishOnStation.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbFinishOnStation.Location = new System.Drawing.Point(150, 451);
            this.tbFinishOnStation.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.tbFinishOnStation.Mask = "00:00:00";
            this.tbFinishOnStation.Name = "tbFinishOnStation";
            this.tbFinishOnStation.Size = new System.Drawing.Size(65, 22);
            this.tbFinishOnStation.TabIndex = 62;
            this.tbFinishOnStation.Leave += new System.EventHandler(this.HandleFinishOnStationTextLeave);
            // 
            // lbFinishOnStationHelp
            // 
            this.lbFinishOnStationHelp.AutoSize = true;
            this.lbFinishOnStationHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbFinishOnStationHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbFinishOnStationHelp.ForeColor = System.Drawing.Color.Gray;
            this.lbFinishOnStationHelp.Location = new System.Drawing.Point(218, 421);
            this.lbFinishOnStationHelp.Name = "lbFinishOnStationHelp";
            this.tlpStart.SetRowSpan(this.lbFinishOnStationHelp, 2);
            this.lbFinishOnStationHelp.Size = new System.Drawing.Size(737, 50);
            this.lbFinishOnStationHelp.TabIndex = 63;
            this.lbFinishOnStationHelp.Text = "Boats cannot finish before this time.";
            // 
            // lbMultipleStarts
            // 
            this.lbMultipleStarts.AutoSize = true;
            this.lbMultipleStarts.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F);
            this.lbMultipleStarts.ForeColor = System.Drawing.Color.Gray;
            this.lbMultipleStarts.Location = new System.Drawing.Point(3, 471);
            this.lbMultipleStarts.Name = "lbMultipleStarts";
            this.lbMultipleStarts.Padding = new System.Windows.Forms.Padding(3);
            this.lbMultipleStarts.Size = new System.Drawing.Size(6, 19);
            this.lbMultipleStarts.TabIndex = 49;
            // 
            // btAddStart
            // 
            this.btAddStart.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btAddStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btAddStart.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btAddStart.Location = new System.Drawing.Point(153, 244);
            this.btAddStart.Name = "btAddStart";
            this.btAddStart.Size = new System.Drawing.Size(59, 24);
            this.btAddStart.TabIndex = 69;
            this.btAddStart.Text = "Add ...";
            this.btAddStart.UseVisualStyleBackColor = false;
            this.btAddStart.Click += new System.EventHandler(this.btAddStart_Click);
            // 
            // lbStarts
            // 
            this.lbStarts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbStarts.FormattingEnabled = true;
            this.lbStarts.ItemHeight = 16;
            this.lbStarts.Location = new System.Drawing.Point(224, 244);
            this.lbStarts.Margin = new System.Windows.Forms.Padding(9, 3, 3, 3);
            this.lbStarts.Name = "lbStarts";
            this.tlpStart.SetRowSpan(this.lbStarts, 5);
            this.lbStarts.Size = new System.Drawing.Size(731, 144);
            this.lbStarts.TabIndex = 70;
            this.lbStarts.SelectedIndexChanged += new System.EventHandler(this.lbStarts_SelectedIndexChanged);
            // 
            // btSetStart
            // 
            this.btSetStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btSetStart.Image = global::SelnoRa.View.Properties.Resources.prev;
            this.btSetStart.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btSetStart.Location = new System.Drawing.Point(227, 184);
            this.btSetStart.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
            this.btSetStart.Name = "btSetStart";
            this.btSetStart.Size = new System.Drawing.Size(728, 24);
            this.btSetStart.TabIndex = 74;
            this.btSetStart.Text = "Set";
            this.btSetStart.UseVisualStyleBackColor = true;
            this.btSetStart.Click += new System.EventHandler(this.HandleSetEventStart);
            // 
            // btDeleteStart
            // 
            this.btDeleteStart.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.btDeleteStart.Location = new System.Drawing.Point(153, 304);
            this.btDeleteStart.Name = "btDeleteStart";
            this.btDeleteStart.Size = new System.Drawing.Size(59, 23);
            this.btDeleteStart.TabIndex = 75;
            this.btDeleteStart.Text = "Delete";
            this.btDeleteStart.UseVisualStyleBackColor = false;
            this.btDeleteStart.Click += new System.EventHandler(this.btDeleteStart_Click);
            // 
            // lbStartName
            // 
            this.lbStartName.AutoSize = true;
            this.lbStartName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbStartName.Location = new System.Drawing.Point(3, 181);
            this.lbStartName.Name = "lbStartName";
            this.lbStartName.Size = new System.Drawing.Size(144, 30);
            this.lbStartName.TabIndex = 81;
            this.lbStartName.Text = "Fleet:";
            this.lbStartName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btEditStart
            // 
            this.btEditStart.Dock = System.Windows.Forms.DockStyle.Right;
            this.btEditStart.Location = new System.Drawing.Point(153, 274);
            this.btEditStart.Name = "btEditStart";
            this.btEditStart.Size = new System.Drawing.Size(59, 24);
            this.btEditStart.TabIndex = 82;
            this.btEditStart.Text = "Edit ...";
            this.btEditStart.UseVisualStyleBackColor = true;
            this.btEditStart.Click += new System.EventHandler(this.btEditStart_Click);
            // 
            // lbStartType
            // 
            this.lbStartType.AutoSize = true;
            this.lbStartType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbStartType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbStartType.Location = new System.Drawing.Point(12, 241);
            this.lbStartType.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
            this.lbStartType.Name = "lbStartType";
            this.tlpStart.SetRowSpan(this.lbStartType, 4);
            this.lbStartType.Size = new System.Drawing.Size(135, 130);
            this.lbStartType.TabIndex = 83;
            this.lbStartType.Text = "Using Open Start.  \r\nBoats can start anytime after scheduled start time.";
            // 
            // lbStartTypeHelp
            // 
            this.lbStartTypeHelp.AutoSize = true;
            this.tlpStart.SetColumnSpan(this.lbStartTypeHelp, 2);
            this.lbStartTypeHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbStartTypeHelp.ForeColor = System.Drawing.Color.Gray;
            this.lbStartTypeHelp.Location = new System.Drawing.Point(3, 371);
            this.lbStartTypeHelp.Name = "lbStartTypeHelp";
            this.lbStartTypeHelp.Size = new System.Drawing.Size(179, 15);
            this.lbStartTypeHelp.TabIndex = 84;
            this.lbStartTypeHelp.Text = "Change start type in Options tab";
            // 
            // courseTab
            // 
            this.courseTab.Controls.Add(this.tlpCourse);
            this.courseTab.Location = new System.Drawing.Point(4, 30);
            this.courseTab.Name = "courseTab";
            this.courseTab.Padding = new System.Windows.Forms.Padding(6);
            this.courseTab.Size = new System.Drawing.Size(970, 1039);
            this.courseTab.TabIndex = 1;
            this.courseTab.Text = "Course & Marks";
            this.courseTab.UseVisualStyleBackColor = true;
            // 
            // tlpCourse
            // 
            this.tlpCourse.ColumnCount = 3;
            this.tlpCourse.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tlpCourse.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpCourse.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 59F));
            this.tlpCourse.Controls.Add(this.label12, 1, 6);
            this.tlpCourse.Controls.Add(this.flowLayoutPanel3, 1, 8);
            this.tlpCourse.Controls.Add(this.tlpLatLon, 1, 9);
            this.tlpCourse.Controls.Add(this.cbFinishAtStart, 1, 5);
            this.tlpCourse.Controls.Add(this.lvMarks, 1, 7);
            this.tlpCourse.Controls.Add(this.lbCourseHint, 1, 4);
            this.tlpCourse.Controls.Add(this.btSetCourse, 2, 3);
            this.tlpCourse.Controls.Add(this.label6, 0, 3);
            this.tlpCourse.Controls.Add(this.label2, 0, 6);
            this.tlpCourse.Controls.Add(this.cmbCourse, 1, 3);
            this.tlpCourse.Controls.Add(this.cmbEventType, 1, 1);
            this.tlpCourse.Controls.Add(this.lbCourseType, 0, 1);
            this.tlpCourse.Controls.Add(this.flowLayoutPanel6, 1, 0);
            this.tlpCourse.Controls.Add(this.lbCourseFleet, 0, 2);
            this.tlpCourse.Controls.Add(this.cmbCourseFleet, 1, 2);
            this.tlpCourse.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpCourse.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.tlpCourse.Location = new System.Drawing.Point(6, 6);
            this.tlpCourse.Margin = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.tlpCourse.Name = "tlpCourse";
            this.tlpCourse.RowCount = 10;
            this.tlpCourse.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpCourse.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpCourse.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpCourse.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpCourse.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tlpCourse.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tlpCourse.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpCourse.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpCourse.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tlpCourse.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 96F));
            this.tlpCourse.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpCourse.Size = new System.Drawing.Size(958, 1027);
            this.tlpCourse.TabIndex = 0;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.tlpCourse.SetColumnSpan(this.label12, 2);
            this.label12.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F);
            this.label12.ForeColor = System.Drawing.Color.Gray;
            this.label12.Location = new System.Drawing.Point(63, 193);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(892, 13);
            this.label12.TabIndex = 54;
            this.label12.Text = "Select a mark and click in map to lay. ";
            this.label12.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // flowLayoutPanel3
            // 
            this.flowLayoutPanel3.Controls.Add(this.rbGateA);
            this.flowLayoutPanel3.Controls.Add(this.rbGateCenter);
            this.flowLayoutPanel3.Controls.Add(this.rbGateB);
            this.flowLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.flowLayoutPanel3.Location = new System.Drawing.Point(60, 905);
            this.flowLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel3.Name = "flowLayoutPanel3";
            this.flowLayoutPanel3.Size = new System.Drawing.Size(839, 26);
            this.flowLayoutPanel3.TabIndex = 53;
            // 
            // rbGateA
            // 
            this.rbGateA.AutoSize = true;
            this.rbGateA.Location = new System.Drawing.Point(3, 3);
            this.rbGateA.Name = "rbGateA";
            this.rbGateA.Size = new System.Drawing.Size(67, 20);
            this.rbGateA.TabIndex = 29;
            this.rbGateA.TabStop = true;
            this.rbGateA.Text = "Gate A";
            this.rbGateA.UseVisualStyleBackColor = true;
            this.rbGateA.Click += new System.EventHandler(this.HandleRadioButtonClick);
            // 
            // rbGateCenter
            // 
            this.rbGateCenter.AutoSize = true;
            this.rbGateCenter.Location = new System.Drawing.Point(76, 3);
            this.rbGateCenter.Name = "rbGateCenter";
            this.rbGateCenter.Size = new System.Drawing.Size(65, 20);
            this.rbGateCenter.TabIndex = 29;
            this.rbGateCenter.TabStop = true;
            this.rbGateCenter.Text = "Center";
            this.rbGateCenter.UseVisualStyleBackColor = true;
            this.rbGateCenter.Click += new System.EventHandler(this.HandleRadioButtonClick);
            // 
            // rbGateB
            // 
            this.rbGateB.AutoSize = true;
            this.rbGateB.Location = new System.Drawing.Point(147, 3);
            this.rbGateB.Name = "rbGateB";
            this.rbGateB.Size = new System.Drawing.Size(67, 20);
            this.rbGateB.TabIndex = 29;
            this.rbGateB.TabStop = true;
            this.rbGateB.Text = "Gate B";
            this.rbGateB.UseVisualStyleBackColor = true;
            this.rbGateB.Click += new System.EventHandler(this.HandleRadioButtonClick);
            // 
            // tlpLatLon
            // 
            this.tlpLatLon.ColumnCount = 3;
            this.tlpCourse.SetColumnSpan(this.tlpLatLon, 2);
            this.tlpLatLon.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpLatLon.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpLatLon.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tlpLatLon.Controls.Add(this.tbBrngTurn, 1, 3);
            this.tlpLatLon.Controls.Add(this.tbDistTurn, 0, 3);
            this.tlpLatLon.Controls.Add(this.label10, 1, 0);
            this.tlpLatLon.Controls.Add(this.tbMarkLat, 0, 1);
            this.tlpLatLon.Controls.Add(this.tbMarkLon, 1, 1);
            this.tlpLatLon.Controls.Add(this.label11, 0, 0);
            this.tlpLatLon.Controls.Add(this.btApplyLatLon, 2, 1);
            this.tlpLatLon.Controls.Add(this.lbDistTurn, 0, 2);
            this.tlpLatLon.Controls.Add(this.lbBrngTurn, 1, 2);
            this.tlpLatLon.Controls.Add(this.btApplyDistBrng, 2, 3);
            this.tlpLatLon.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpLatLon.Location = new System.Drawing.Point(60, 931);
            this.tlpLatLon.Margin = new System.Windows.Forms.Padding(0);
            this.tlpLatLon.Name = "tlpLatLon";
            this.tlpLatLon.RowCount = 4;
            this.tlpLatLon.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpLatLon.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tlpLatLon.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpLatLon.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.tlpLatLon.Size = new System.Drawing.Size(898, 96);
            this.tlpLatLon.TabIndex = 52;
            // 
            // tbBrngTurn
            // 
            this.tbBrngTurn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbBrngTurn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbBrngTurn.Location = new System.Drawing.Point(425, 71);
            this.tbBrngTurn.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.tbBrngTurn.Name = "tbBrngTurn";
            this.tbBrngTurn.Size = new System.Drawing.Size(407, 22);
            this.tbBrngTurn.TabIndex = 43;
            // 
            // tbDistTurn
            // 
            this.tbDistTurn.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbDistTurn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbDistTurn.Location = new System.Drawing.Point(6, 71);
            this.tbDistTurn.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.tbDistTurn.Name = "tbDistTurn";
            this.tbDistTurn.Size = new System.Drawing.Size(407, 22);
            this.tbDistTurn.TabIndex = 42;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(422, 4);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(413, 16);
            this.label10.TabIndex = 38;
            this.label10.Text = "Longitude:";
            // 
            // tbMarkLat
            // 
            this.tbMarkLat.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbMarkLat.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbMarkLat.Location = new System.Drawing.Point(6, 23);
            this.tbMarkLat.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.tbMarkLat.Name = "tbMarkLat";
            this.tbMarkLat.Size = new System.Drawing.Size(407, 22);
            this.tbMarkLat.TabIndex = 26;
            // 
            // tbMarkLon
            // 
            this.tbMarkLon.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbMarkLon.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbMarkLon.Location = new System.Drawing.Point(425, 23);
            this.tbMarkLon.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.tbMarkLon.Name = "tbMarkLon";
            this.tbMarkLon.Size = new System.Drawing.Size(407, 22);
            this.tbMarkLon.TabIndex = 27;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(3, 4);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(413, 16);
            this.label11.TabIndex = 34;
            this.label11.Text = "Latitude:";
            // 
            // btApplyLatLon
            // 
            this.btApplyLatLon.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btApplyLatLon.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btApplyLatLon.Location = new System.Drawing.Point(841, 23);
            this.btApplyLatLon.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
            this.btApplyLatLon.Name = "btApplyLatLon";
            this.btApplyLatLon.Size = new System.Drawing.Size(54, 24);
            this.btApplyLatLon.TabIndex = 28;
            this.btApplyLatLon.Text = "Apply";
            this.btApplyLatLon.UseVisualStyleBackColor = true;
            this.btApplyLatLon.Click += new System.EventHandler(this.HandleApplyLatLon);
            // 
            // lbDistTurn
            // 
            this.lbDistTurn.AutoSize = true;
            this.lbDistTurn.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lbDistTurn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbDistTurn.Location = new System.Drawing.Point(3, 52);
            this.lbDistTurn.Name = "lbDistTurn";
            this.lbDistTurn.Size = new System.Drawing.Size(413, 16);
            this.lbDistTurn.TabIndex = 39;
            this.lbDistTurn.Text = "Distance:";
            // 
            // lbBrngTurn
            // 
            this.lbBrngTurn.AutoSize = true;
            this.lbBrngTurn.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lbBrngTurn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbBrngTurn.Location = new System.Drawing.Point(422, 52);
            this.lbBrngTurn.Name = "lbBrngTurn";
            this.lbBrngTurn.Size = new System.Drawing.Size(413, 16);
            this.lbBrngTurn.TabIndex = 40;
            this.lbBrngTurn.Text = "Bearing:";
            // 
            // btApplyDistBrng
            // 
            this.btApplyDistBrng.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btApplyDistBrng.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btApplyDistBrng.Location = new System.Drawing.Point(841, 71);
            this.btApplyDistBrng.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
            this.btApplyDistBrng.Name = "btApplyDistBrng";
            this.btApplyDistBrng.Size = new System.Drawing.Size(54, 24);
            this.btApplyDistBrng.TabIndex = 41;
            this.btApplyDistBrng.Text = "Apply";
            this.btApplyDistBrng.UseVisualStyleBackColor = true;
            this.btApplyDistBrng.Click += new System.EventHandler(this.HandleApplyDistBrng);
            // 
            // cbFinishAtStart
            // 
            this.cbFinishAtStart.AutoSize = true;
            this.cbFinishAtStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbFinishAtStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbFinishAtStart.Location = new System.Drawing.Point(63, 163);
            this.cbFinishAtStart.Name = "cbFinishAtStart";
            this.cbFinishAtStart.Size = new System.Drawing.Size(833, 20);
            this.cbFinishAtStart.TabIndex = 25;
            this.cbFinishAtStart.Text = "Finish through the start line";
            this.cbFinishAtStart.UseVisualStyleBackColor = true;
            this.cbFinishAtStart.CheckedChanged += new System.EventHandler(this.cbFinishAtStart_CheckedChanged);
            // 
            // lvMarks
            // 
            this.lvMarks.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.lvMarks.AutoArrange = false;
            this.tlpCourse.SetColumnSpan(this.lvMarks, 2);
            this.lvMarks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvMarks.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lvMarks.ForeColor = System.Drawing.SystemColors.WindowText;
            this.lvMarks.HideSelection = false;
            this.lvMarks.LargeImageList = this.MarkImages;
            this.lvMarks.Location = new System.Drawing.Point(63, 209);
            this.lvMarks.MultiSelect = false;
            this.lvMarks.Name = "lvMarks";
            this.lvMarks.Size = new System.Drawing.Size(892, 693);
            this.lvMarks.SmallImageList = this.MarkImages;
            this.lvMarks.TabIndex = 24;
            this.lvMarks.UseCompatibleStateImageBehavior = false;
            this.lvMarks.View = System.Windows.Forms.View.List;
            this.lvMarks.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.HandleSelectedMarkChanged);
            this.lvMarks.Click += new System.EventHandler(this.HandleLayMark);
            // 
            // MarkImages
            // 
            this.MarkImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("MarkImages.ImageStream")));
            this.MarkImages.TransparentColor = System.Drawing.Color.Transparent;
            this.MarkImages.Images.SetKeyName(0, "StartBoat.bmp");
            this.MarkImages.Images.SetKeyName(1, "startpin.bmp");
            this.MarkImages.Images.SetKeyName(2, "FinishBoat.bmp");
            this.MarkImages.Images.SetKeyName(3, "finishpin.bmp");
            this.MarkImages.Images.SetKeyName(4, "Mark.bmp");
            this.MarkImages.Images.SetKeyName(5, "GateMark.bmp");
            this.MarkImages.Images.SetKeyName(6, "Hazard.bmp");
            this.MarkImages.Images.SetKeyName(7, "NewHazard.bmp");
            this.MarkImages.Images.SetKeyName(8, "MarkLayTool.bmp");
            this.MarkImages.Images.SetKeyName(9, "MarkMoveTool.bmp");
            // 
            // lbCourseHint
            // 
            this.lbCourseHint.AutoSize = true;
            this.lbCourseHint.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.25F);
            this.lbCourseHint.ForeColor = System.Drawing.Color.Gray;
            this.lbCourseHint.Location = new System.Drawing.Point(63, 120);
            this.lbCourseHint.Name = "lbCourseHint";
            this.lbCourseHint.Size = new System.Drawing.Size(684, 13);
            this.lbCourseHint.TabIndex = 48;
            this.lbCourseHint.Text = "List mark names in rounding sequence, separate with spaces.  Do not include the s" +
    "tart and finish.  Use a dash to define gate marks, e.g: \"2a-2b\".\r\n";
            // 
            // btSetCourse
            // 
            this.btSetCourse.BackColor = System.Drawing.Color.Transparent;
            this.btSetCourse.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btSetCourse.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btSetCourse.Location = new System.Drawing.Point(902, 93);
            this.btSetCourse.Name = "btSetCourse";
            this.btSetCourse.Size = new System.Drawing.Size(53, 24);
            this.btSetCourse.TabIndex = 22;
            this.btSetCourse.Text = "Apply";
            this.btSetCourse.UseVisualStyleBackColor = false;
            this.btSetCourse.Click += new System.EventHandler(this.HandleSetCourse);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Dock = System.Windows.Forms.DockStyle.Right;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(3, 90);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(54, 30);
            this.label6.TabIndex = 33;
            this.label6.Text = "Course:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(3, 190);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 16);
            this.label2.TabIndex = 33;
            this.label2.Text = "Marks:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // cmbCourse
            // 
            this.cmbCourse.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cmbCourse.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cmbCourse.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbCourse.FormattingEnabled = true;
            this.cmbCourse.Location = new System.Drawing.Point(63, 93);
            this.cmbCourse.Name = "cmbCourse";
            this.cmbCourse.Size = new System.Drawing.Size(833, 24);
            this.cmbCourse.TabIndex = 55;
            // 
            // cmbEventType
            // 
            this.cmbEventType.BackColor = System.Drawing.Color.WhiteSmoke;
            this.cmbEventType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbEventType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbEventType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbEventType.FormattingEnabled = true;
            this.cmbEventType.Items.AddRange(new object[] {
            "Yacht Race",
            "Variable Laps Race",
            "Multi-Purpose Race",
            "Navigation Rally"});
            this.cmbEventType.Location = new System.Drawing.Point(63, 33);
            this.cmbEventType.Name = "cmbEventType";
            this.cmbEventType.Size = new System.Drawing.Size(833, 24);
            this.cmbEventType.TabIndex = 56;
            this.cmbEventType.SelectedIndexChanged += new System.EventHandler(this.HandleSelectEventType);
            // 
            // lbCourseType
            // 
            this.lbCourseType.AutoSize = true;
            this.lbCourseType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbCourseType.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbCourseType.Location = new System.Drawing.Point(3, 30);
            this.lbCourseType.Name = "lbCourseType";
            this.lbCourseType.Size = new System.Drawing.Size(54, 30);
            this.lbCourseType.TabIndex = 57;
            this.lbCourseType.Text = "Type:";
            this.lbCourseType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // flowLayoutPanel6
            // 
            this.tlpCourse.SetColumnSpan(this.flowLayoutPanel6, 2);
            this.flowLayoutPanel6.Controls.Add(this.btPaste);
            this.flowLayoutPanel6.Controls.Add(this.btCopy);
            this.flowLayoutPanel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.flowLayoutPanel6.Location = new System.Drawing.Point(60, 0);
            this.flowLayoutPanel6.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel6.Name = "flowLayoutPanel6";
            this.flowLayoutPanel6.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.flowLayoutPanel6.Size = new System.Drawing.Size(898, 30);
            this.flowLayoutPanel6.TabIndex = 59;
            // 
            // btPaste
            // 
            this.btPaste.FlatAppearance.BorderColor = System.Drawing.Color.LightGray;
            this.btPaste.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btPaste.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btPaste.Location = new System.Drawing.Point(842, 0);
            this.btPaste.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.btPaste.Name = "btPaste";
            this.btPaste.Size = new System.Drawing.Size(53, 26);
            this.btPaste.TabIndex = 59;
            this.btPaste.Text = "Paste";
            this.tteditRace.SetToolTip(this.btPaste, "Replace course and marks for this race with the definition copied to the clipboar" +
        "d.");
            this.btPaste.UseVisualStyleBackColor = true;
            this.btPaste.Click += new System.EventHandler(this.btPaste_Click);
            // 
            // btCopy
            // 
            this.btCopy.FlatAppearance.BorderColor = System.Drawing.Color.LightGray;
            this.btCopy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btCopy.Location = new System.Drawing.Point(783, 0);
            this.btCopy.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.btCopy.Name = "btCopy";
            this.btCopy.Size = new System.Drawing.Size(53, 26);
            this.btCopy.TabIndex = 58;
            this.btCopy.Text = "Copy";
            this.tteditRace.SetToolTip(this.btCopy, "Copy Course and Marks to an internal clipboard, to be pasted into another race.");
            this.btCopy.UseVisualStyleBackColor = true;
            this.btCopy.Click += new System.EventHandler(this.btCopy_Click);
            // 
            // lbCourseFleet
            // 
            this.lbCourseFleet.AutoSize = true;
            this.lbCourseFleet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbCourseFleet.Location = new System.Drawing.Point(3, 60);
            this.lbCourseFleet.Name = "lbCourseFleet";
            this.lbCourseFleet.Size = new System.Drawing.Size(54, 30);
            this.lbCourseFleet.TabIndex = 60;
            this.lbCourseFleet.Text = "Fleet:";
            this.lbCourseFleet.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbCourseFleet
            // 
            this.cmbCourseFleet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbCourseFleet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCourseFleet.FormattingEnabled = true;
            this.cmbCourseFleet.Items.AddRange(new object[] {
            "Default"});
            this.cmbCourseFleet.Location = new System.Drawing.Point(63, 63);
            this.cmbCourseFleet.Name = "cmbCourseFleet";
            this.cmbCourseFleet.Size = new System.Drawing.Size(833, 24);
            this.cmbCourseFleet.TabIndex = 61;
            this.cmbCourseFleet.SelectedIndexChanged += new System.EventHandler(this.cmbCourseFleet_SelectedIndexChanged);
            // 
            // tracksTab
            // 
            this.tracksTab.Controls.Add(this.tlpTracks);
            this.tracksTab.Location = new System.Drawing.Point(4, 30);
            this.tracksTab.Name = "tracksTab";
            this.tracksTab.Padding = new System.Windows.Forms.Padding(6);
            this.tracksTab.Size = new System.Drawing.Size(970, 1039);
            this.tracksTab.TabIndex = 3;
            this.tracksTab.Text = "Tracks";
            this.tracksTab.UseVisualStyleBackColor = true;
            // 
            // tlpTracks
            // 
            this.tlpTracks.ColumnCount = 1;
            this.tlpTracks.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTracks.Controls.Add(this.tlpTrackHcap, 0, 3);
            this.tlpTracks.Controls.Add(this.tlpTracksExtras, 0, 2);
            this.tlpTracks.Controls.Add(this.tlpTrackee, 0, 1);
            this.tlpTracks.Controls.Add(this.btGetRaceTracks, 0, 0);
            this.tlpTracks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpTracks.Location = new System.Drawing.Point(6, 6);
            this.tlpTracks.Name = "tlpTracks";
            this.tlpTracks.RowCount = 5;
            this.tlpTracks.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpTracks.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTracks.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTracks.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTracks.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTracks.Size = new System.Drawing.Size(958, 1027);
            this.tlpTracks.TabIndex = 2;
            // 
            // tlpTrackHcap
            // 
            this.tlpTrackHcap.ColumnCount = 3;
            this.tlpTrackHcap.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tlpTrackHcap.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTrackHcap.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tlpTrackHcap.Controls.Add(this.tbOrcRef, 1, 1);
            this.tlpTrackHcap.Controls.Add(this.label15, 0, 0);
            this.tlpTrackHcap.Controls.Add(this.btOrcFind, 2, 1);
            this.tlpTrackHcap.Controls.Add(this.lbOrcRef, 0, 1);
            this.tlpTrackHcap.Controls.Add(this.gbHandicapData, 1, 0);
            this.tlpTrackHcap.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpTrackHcap.Location = new System.Drawing.Point(0, 322);
            this.tlpTrackHcap.Margin = new System.Windows.Forms.Padding(0);
            this.tlpTrackHcap.MinimumSize = new System.Drawing.Size(396, 142);
            this.tlpTrackHcap.Name = "tlpTrackHcap";
            this.tlpTrackHcap.RowCount = 2;
            this.tlpTrackHcap.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTrackHcap.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpTrackHcap.Size = new System.Drawing.Size(958, 142);
            this.tlpTrackHcap.TabIndex = 54;
            // 
            // tbOrcRef
            // 
            this.tbOrcRef.Location = new System.Drawing.Point(93, 115);
            this.tbOrcRef.Name = "tbOrcRef";
            this.tbOrcRef.Size = new System.Drawing.Size(100, 22);
            this.tbOrcRef.TabIndex = 0;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label15.Location = new System.Drawing.Point(3, 0);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(84, 112);
            this.label15.TabIndex = 39;
            this.label15.Text = "Handicap\r\nData:";
            this.label15.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btOrcFind
            // 
            this.btOrcFind.Location = new System.Drawing.Point(871, 115);
            this.btOrcFind.Name = "btOrcFind";
            this.btOrcFind.Size = new System.Drawing.Size(75, 23);
            this.btOrcFind.TabIndex = 40;
            // 
            // lbOrcRef
            // 
            this.lbOrcRef.Location = new System.Drawing.Point(3, 112);
            this.lbOrcRef.Name = "lbOrcRef";
            this.lbOrcRef.Size = new System.Drawing.Size(84, 23);
            this.lbOrcRef.TabIndex = 41;
            // 
            // gbHandicapData
            // 
            this.tlpTrackHcap.SetColumnSpan(this.gbHandicapData, 2);
            this.gbHandicapData.Controls.Add(this.tbTccHigh);
            this.gbHandicapData.Controls.Add(this.lbTccHigh);
            this.gbHandicapData.Controls.Add(this.tbTccMed);
            this.gbHandicapData.Controls.Add(this.lbTccMed);
            this.gbHandicapData.Controls.Add(this.tbTccLow);
            this.gbHandicapData.Controls.Add(this.lbTccLow);
            this.gbHandicapData.Controls.Add(this.tbToD);
            this.gbHandicapData.Controls.Add(this.lbTod);
            this.gbHandicapData.Controls.Add(this.tbTcc);
            this.gbHandicapData.Controls.Add(this.lbTcc);
            this.gbHandicapData.Controls.Add(this.tbPld);
            this.gbHandicapData.Controls.Add(this.lbPld);
            this.gbHandicapData.Controls.Add(this.tbPlt);
            this.gbHandicapData.Controls.Add(this.lbPlt);
            this.gbHandicapData.Location = new System.Drawing.Point(93, 3);
            this.gbHandicapData.Name = "gbHandicapData";
            this.gbHandicapData.Size = new System.Drawing.Size(312, 100);
            this.gbHandicapData.TabIndex = 51;
            this.gbHandicapData.TabStop = false;
            // 
            // tbTccHigh
            // 
            this.tbTccHigh.Location = new System.Drawing.Point(93, 69);
            this.tbTccHigh.Margin = new System.Windows.Forms.Padding(0, 6, 3, 3);
            this.tbTccHigh.MaxLength = 10;
            this.tbTccHigh.Name = "tbTccHigh";
            this.tbTccHigh.Size = new System.Drawing.Size(60, 22);
            this.tbTccHigh.TabIndex = 86;
            this.tbTccHigh.Leave += new System.EventHandler(this.tbTccHigh_Leave);
            // 
            // lbTccHigh
            // 
            this.lbTccHigh.AutoSize = true;
            this.lbTccHigh.Location = new System.Drawing.Point(58, 72);
            this.lbTccHigh.Margin = new System.Windows.Forms.Padding(3, 9, 3, 0);
            this.lbTccHigh.Name = "lbTccHigh";
            this.lbTccHigh.Size = new System.Drawing.Size(39, 16);
            this.lbTccHigh.TabIndex = 51;
            this.lbTccHigh.Text = "High:";
            // 
            // tbTccMed
            // 
            this.tbTccMed.Location = new System.Drawing.Point(93, 43);
            this.tbTccMed.Margin = new System.Windows.Forms.Padding(0, 6, 3, 3);
            this.tbTccMed.MaxLength = 10;
            this.tbTccMed.Name = "tbTccMed";
            this.tbTccMed.Size = new System.Drawing.Size(60, 22);
            this.tbTccMed.TabIndex = 85;
            this.tbTccMed.Leave += new System.EventHandler(this.tbTccMed_Leave);
            // 
            // lbTccMed
            // 
            this.lbTccMed.AutoSize = true;
            this.lbTccMed.Location = new System.Drawing.Point(60, 46);
            this.lbTccMed.Margin = new System.Windows.Forms.Padding(3, 9, 3, 0);
            this.lbTccMed.Name = "lbTccMed";
            this.lbTccMed.Size = new System.Drawing.Size(38, 16);
            this.lbTccMed.TabIndex = 49;
            this.lbTccMed.Text = "Med:";
            // 
            // tbTccLow
            // 
            this.tbTccLow.Location = new System.Drawing.Point(93, 18);
            this.tbTccLow.Margin = new System.Windows.Forms.Padding(0, 6, 3, 3);
            this.tbTccLow.MaxLength = 10;
            this.tbTccLow.Name = "tbTccLow";
            this.tbTccLow.Size = new System.Drawing.Size(60, 22);
            this.tbTccLow.TabIndex = 84;
            this.tbTccLow.Leave += new System.EventHandler(this.tbTccLow_Leave);
            // 
            // lbTccLow
            // 
            this.lbTccLow.AutoSize = true;
            this.lbTccLow.Location = new System.Drawing.Point(60, 21);
            this.lbTccLow.Margin = new System.Windows.Forms.Padding(3, 9, 3, 0);
            this.lbTccLow.Name = "lbTccLow";
            this.lbTccLow.Size = new System.Drawing.Size(35, 16);
            this.lbTccLow.TabIndex = 47;
            this.lbTccLow.Text = "Low:";
            // 
            // tbToD
            // 
            this.tbToD.Location = new System.Drawing.Point(93, 18);
            this.tbToD.Margin = new System.Windows.Forms.Padding(0, 6, 3, 3);
            this.tbToD.MaxLength = 10;
            this.tbToD.Name = "tbToD";
            this.tbToD.Size = new System.Drawing.Size(60, 22);
            this.tbToD.TabIndex = 81;
            this.tbToD.Leave += new System.EventHandler(this.tbToD_Leave);
            // 
            // lbTod
            // 
            this.lbTod.AutoSize = true;
            this.lbTod.Location = new System.Drawing.Point(59, 21);
            this.lbTod.Margin = new System.Windows.Forms.Padding(3, 9, 3, 0);
            this.lbTod.Name = "lbTod";
            this.lbTod.Size = new System.Drawing.Size(38, 16);
            this.lbTod.TabIndex = 46;
            this.lbTod.Text = "ToD:";
            // 
            // tbTcc
            // 
            this.tbTcc.Location = new System.Drawing.Point(93, 18);
            this.tbTcc.Margin = new System.Windows.Forms.Padding(0, 6, 3, 3);
            this.tbTcc.MaxLength = 10;
            this.tbTcc.Name = "tbTcc";
            this.tbTcc.Size = new System.Drawing.Size(60, 22);
            this.tbTcc.TabIndex = 80;
            this.tbTcc.Leave += new System.EventHandler(this.tbTcc_Leave);
            // 
            // lbTcc
            // 
            this.lbTcc.AutoSize = true;
            this.lbTcc.Location = new System.Drawing.Point(6, 21);
            this.lbTcc.Margin = new System.Windows.Forms.Padding(3, 9, 3, 0);
            this.lbTcc.Name = "lbTcc";
            this.lbTcc.Size = new System.Drawing.Size(38, 16);
            this.lbTcc.TabIndex = 0;
            this.lbTcc.Text = "TCC:";
            // 
            // tbPld
            // 
            this.tbPld.Location = new System.Drawing.Point(216, 18);
            this.tbPld.Margin = new System.Windows.Forms.Padding(0, 6, 3, 3);
            this.tbPld.MaxLength = 10;
            this.tbPld.Name = "tbPld";
            this.tbPld.Size = new System.Drawing.Size(60, 22);
            this.tbPld.TabIndex = 83;
            this.tbPld.Leave += new System.EventHandler(this.tbPld_Leave);
            // 
            // lbPld
            // 
            this.lbPld.AutoSize = true;
            this.lbPld.Location = new System.Drawing.Point(173, 21);
            this.lbPld.Margin = new System.Windows.Forms.Padding(3, 9, 3, 0);
            this.lbPld.Name = "lbPld";
            this.lbPld.Size = new System.Drawing.Size(37, 16);
            this.lbPld.TabIndex = 46;
            this.lbPld.Text = "PLD:";
            // 
            // tbPlt
            // 
            this.tbPlt.Location = new System.Drawing.Point(93, 18);
            this.tbPlt.Margin = new System.Windows.Forms.Padding(0, 6, 3, 3);
            this.tbPlt.MaxLength = 10;
            this.tbPlt.Name = "tbPlt";
            this.tbPlt.Size = new System.Drawing.Size(60, 22);
            this.tbPlt.TabIndex = 82;
            this.tbPlt.Leave += new System.EventHandler(this.tbPlt_Leave);
            // 
            // lbPlt
            // 
            this.lbPlt.AutoSize = true;
            this.lbPlt.Location = new System.Drawing.Point(7, 21);
            this.lbPlt.Margin = new System.Windows.Forms.Padding(3, 9, 3, 0);
            this.lbPlt.Name = "lbPlt";
            this.lbPlt.Size = new System.Drawing.Size(36, 16);
            this.lbPlt.TabIndex = 45;
            this.lbPlt.Text = "PLT:";
            // 
            // tlpTracksExtras
            // 
            this.tlpTracksExtras.ColumnCount = 3;
            this.tlpTracksExtras.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tlpTracksExtras.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTracksExtras.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tlpTracksExtras.Controls.Add(this.label24, 0, 0);
            this.tlpTracksExtras.Controls.Add(this.cmbTrkFleet, 1, 0);
            this.tlpTracksExtras.Controls.Add(this.lbTrkCountry, 0, 1);
            this.tlpTracksExtras.Controls.Add(this.cmbTrkCountry, 1, 1);
            this.tlpTracksExtras.Controls.Add(this.flagTrk, 2, 1);
            this.tlpTracksExtras.Controls.Add(this.lbFleetMismatch, 2, 0);
            this.tlpTracksExtras.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpTracksExtras.Location = new System.Drawing.Point(0, 256);
            this.tlpTracksExtras.Margin = new System.Windows.Forms.Padding(0);
            this.tlpTracksExtras.MinimumSize = new System.Drawing.Size(396, 66);
            this.tlpTracksExtras.Name = "tlpTracksExtras";
            this.tlpTracksExtras.RowCount = 2;
            this.tlpTracksExtras.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpTracksExtras.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpTracksExtras.Size = new System.Drawing.Size(958, 66);
            this.tlpTracksExtras.TabIndex = 53;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label24.Location = new System.Drawing.Point(3, 0);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(84, 30);
            this.label24.TabIndex = 102;
            this.label24.Text = "Fleet:";
            this.label24.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbTrkFleet
            // 
            this.cmbTrkFleet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbTrkFleet.FormattingEnabled = true;
            this.cmbTrkFleet.Location = new System.Drawing.Point(93, 3);
            this.cmbTrkFleet.Name = "cmbTrkFleet";
            this.cmbTrkFleet.Size = new System.Drawing.Size(772, 24);
            this.cmbTrkFleet.TabIndex = 103;
            this.cmbTrkFleet.TextChanged += new System.EventHandler(this.cmbTrkFleet_TextChanged);
            this.cmbTrkFleet.Leave += new System.EventHandler(this.cmbTrkFleet_Leave);
            // 
            // lbTrkCountry
            // 
            this.lbTrkCountry.AutoSize = true;
            this.lbTrkCountry.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbTrkCountry.Location = new System.Drawing.Point(3, 30);
            this.lbTrkCountry.Name = "lbTrkCountry";
            this.lbTrkCountry.Size = new System.Drawing.Size(84, 36);
            this.lbTrkCountry.TabIndex = 104;
            this.lbTrkCountry.Text = "Country:";
            this.lbTrkCountry.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbTrkCountry
            // 
            this.cmbTrkCountry.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbTrkCountry.FormattingEnabled = true;
            this.cmbTrkCountry.Location = new System.Drawing.Point(93, 33);
            this.cmbTrkCountry.Name = "cmbTrkCountry";
            this.cmbTrkCountry.Size = new System.Drawing.Size(772, 24);
            this.cmbTrkCountry.TabIndex = 105;
            this.cmbTrkCountry.TextChanged += new System.EventHandler(this.cmbTrkCountry_TextChanged);
            this.cmbTrkCountry.Leave += new System.EventHandler(this.cmbTrkCountry_Leave);
            // 
            // flagTrk
            // 
            this.flagTrk.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.flagTrk.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.flagTrk.Country = null;
            this.flagTrk.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flagTrk.Location = new System.Drawing.Point(1085, 121);
            this.flagTrk.Margin = new System.Windows.Forms.Padding(217, 91, 68, 37);
            this.flagTrk.MaximumSize = new System.Drawing.Size(587, 166);
            this.flagTrk.MinimumSize = new System.Drawing.Size(587, 166);
            this.flagTrk.Name = "flagTrk";
            this.flagTrk.Size = new System.Drawing.Size(587, 166);
            this.flagTrk.TabIndex = 106;
            // 
            // lbFleetMismatch
            // 
            this.lbFleetMismatch.AutoSize = true;
            this.lbFleetMismatch.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbFleetMismatch.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbFleetMismatch.ForeColor = System.Drawing.Color.DarkRed;
            this.lbFleetMismatch.Location = new System.Drawing.Point(871, 0);
            this.lbFleetMismatch.Name = "lbFleetMismatch";
            this.lbFleetMismatch.Size = new System.Drawing.Size(84, 30);
            this.lbFleetMismatch.TabIndex = 102;
            this.lbFleetMismatch.Text = "No match";
            this.lbFleetMismatch.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tlpTrackee
            // 
            this.tlpTrackee.ColumnCount = 3;
            this.tlpTrackee.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tlpTrackee.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTrackee.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tlpTrackee.Controls.Add(this.label7, 0, 0);
            this.tlpTrackee.Controls.Add(this.btTrkTools, 2, 0);
            this.tlpTrackee.Controls.Add(this.cmbTracks, 1, 0);
            this.tlpTrackee.Controls.Add(this.btApplyLengthAllTracks, 2, 6);
            this.tlpTrackee.Controls.Add(this.label3, 0, 2);
            this.tlpTrackee.Controls.Add(this.label4, 0, 3);
            this.tlpTrackee.Controls.Add(this.label8, 0, 4);
            this.tlpTrackee.Controls.Add(this.label9, 0, 5);
            this.tlpTrackee.Controls.Add(this.label13, 0, 6);
            this.tlpTrackee.Controls.Add(this.lbTrkOptionLabel, 0, 7);
            this.tlpTrackee.Controls.Add(this.flowLayoutPanel4, 1, 6);
            this.tlpTrackee.Controls.Add(this.flowLayoutPanel5, 1, 7);
            this.tlpTrackee.Controls.Add(this.cmbColorSelect, 1, 4);
            this.tlpTrackee.Controls.Add(this.btApplyCraftAllTracks, 2, 5);
            this.tlpTrackee.Controls.Add(this.btTrkCraft, 1, 5);
            this.tlpTrackee.Controls.Add(this.tbTrkName, 1, 2);
            this.tlpTrackee.Controls.Add(this.tbTrkDetails, 1, 3);
            this.tlpTrackee.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpTrackee.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tlpTrackee.Location = new System.Drawing.Point(0, 36);
            this.tlpTrackee.Margin = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.tlpTrackee.Name = "tlpTrackee";
            this.tlpTrackee.RowCount = 8;
            this.tlpTrackee.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpTrackee.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tlpTrackee.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpTrackee.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpTrackee.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpTrackee.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpTrackee.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpTrackee.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpTrackee.Size = new System.Drawing.Size(958, 220);
            this.tlpTrackee.TabIndex = 0;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(3, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(84, 30);
            this.label7.TabIndex = 0;
            this.label7.Text = "Track:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btTrkTools
            // 
            this.btTrkTools.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btTrkTools.Image = global::SelnoRa.View.Properties.Resources.configure;
            this.btTrkTools.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btTrkTools.Location = new System.Drawing.Point(871, 3);
            this.btTrkTools.Name = "btTrkTools";
            this.btTrkTools.Size = new System.Drawing.Size(84, 24);
            this.btTrkTools.TabIndex = 101;
            this.btTrkTools.Text = "Edit";
            this.btTrkTools.UseVisualStyleBackColor = true;
            this.btTrkTools.Click += new System.EventHandler(this.btTrkTools_Click);
            // 
            // cmbTracks
            // 
            this.cmbTracks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbTracks.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTracks.FormattingEnabled = true;
            this.cmbTracks.Location = new System.Drawing.Point(93, 3);
            this.cmbTracks.Name = "cmbTracks";
            this.cmbTracks.Size = new System.Drawing.Size(772, 24);
            this.cmbTracks.TabIndex = 30;
            this.cmbTracks.SelectedIndexChanged += new System.EventHandler(this.cmbTracks_SelectedIndexChanged);
            // 
            // btApplyLengthAllTracks
            // 
            this.btApplyLengthAllTracks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btApplyLengthAllTracks.Location = new System.Drawing.Point(871, 163);
            this.btApplyLengthAllTracks.Name = "btApplyLengthAllTracks";
            this.btApplyLengthAllTracks.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btApplyLengthAllTracks.Size = new System.Drawing.Size(84, 24);
            this.btApplyLengthAllTracks.TabIndex = 37;
            this.btApplyLengthAllTracks.Text = "Apply All";
            this.btApplyLengthAllTracks.UseVisualStyleBackColor = true;
            this.btApplyLengthAllTracks.Click += new System.EventHandler(this.btApplyLengthAllTracks_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Location = new System.Drawing.Point(3, 40);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(84, 30);
            this.label3.TabIndex = 0;
            this.label3.Text = "Name:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label4.Location = new System.Drawing.Point(3, 70);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(84, 30);
            this.label4.TabIndex = 0;
            this.label4.Text = "Details:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label8.Location = new System.Drawing.Point(3, 100);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(84, 30);
            this.label8.TabIndex = 0;
            this.label8.Text = "Color:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label9.Location = new System.Drawing.Point(3, 130);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(84, 30);
            this.label9.TabIndex = 0;
            this.label9.Text = "Craft:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label13.Location = new System.Drawing.Point(3, 160);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(84, 30);
            this.label13.TabIndex = 0;
            this.label13.Text = "Length:";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbTrkOptionLabel
            // 
            this.lbTrkOptionLabel.AutoSize = true;
            this.lbTrkOptionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbTrkOptionLabel.Location = new System.Drawing.Point(3, 190);
            this.lbTrkOptionLabel.Name = "lbTrkOptionLabel";
            this.lbTrkOptionLabel.Size = new System.Drawing.Size(84, 30);
            this.lbTrkOptionLabel.TabIndex = 0;
            this.lbTrkOptionLabel.Text = "Option:";
            this.lbTrkOptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // flowLayoutPanel4
            // 
            this.flowLayoutPanel4.Controls.Add(this.tbTrkLength);
            this.flowLayoutPanel4.Controls.Add(this.lbTrkLengthUnits);
            this.flowLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel4.Location = new System.Drawing.Point(90, 160);
            this.flowLayoutPanel4.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel4.Name = "flowLayoutPanel4";
            this.flowLayoutPanel4.Size = new System.Drawing.Size(778, 30);
            this.flowLayoutPanel4.TabIndex = 3;
            // 
            // tbTrkLength
            // 
            this.tbTrkLength.Location = new System.Drawing.Point(3, 6);
            this.tbTrkLength.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.tbTrkLength.MaxLength = 10;
            this.tbTrkLength.Name = "tbTrkLength";
            this.tbTrkLength.Size = new System.Drawing.Size(84, 22);
            this.tbTrkLength.TabIndex = 36;
            this.tbTrkLength.Leave += new System.EventHandler(this.tbTrkLength_Leave);
            // 
            // lbTrkLengthUnits
            // 
            this.lbTrkLengthUnits.AutoSize = true;
            this.lbTrkLengthUnits.Location = new System.Drawing.Point(93, 8);
            this.lbTrkLengthUnits.Margin = new System.Windows.Forms.Padding(3, 8, 3, 3);
            this.lbTrkLengthUnits.Name = "lbTrkLengthUnits";
            this.lbTrkLengthUnits.Size = new System.Drawing.Size(19, 16);
            this.lbTrkLengthUnits.TabIndex = 5;
            this.lbTrkLengthUnits.Text = "m";
            this.lbTrkLengthUnits.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // flowLayoutPanel5
            // 
            this.flowLayoutPanel5.Controls.Add(this.tbTrkOption);
            this.flowLayoutPanel5.Controls.Add(this.lbTrkOptionUnits);
            this.flowLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel5.Location = new System.Drawing.Point(90, 190);
            this.flowLayoutPanel5.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel5.Name = "flowLayoutPanel5";
            this.flowLayoutPanel5.Size = new System.Drawing.Size(778, 30);
            this.flowLayoutPanel5.TabIndex = 4;
            // 
            // tbTrkOption
            // 
            this.tbTrkOption.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbTrkOption.Location = new System.Drawing.Point(3, 6);
            this.tbTrkOption.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.tbTrkOption.MaxLength = 10;
            this.tbTrkOption.Name = "tbTrkOption";
            this.tbTrkOption.Size = new System.Drawing.Size(84, 22);
            this.tbTrkOption.TabIndex = 38;
            this.tbTrkOption.Leave += new System.EventHandler(this.tbTrkOption_Leave);
            // 
            // lbTrkOptionUnits
            // 
            this.lbTrkOptionUnits.AutoSize = true;
            this.lbTrkOptionUnits.Location = new System.Drawing.Point(93, 8);
            this.lbTrkOptionUnits.Margin = new System.Windows.Forms.Padding(3, 8, 3, 3);
            this.lbTrkOptionUnits.Name = "lbTrkOptionUnits";
            this.lbTrkOptionUnits.Size = new System.Drawing.Size(38, 16);
            this.lbTrkOptionUnits.TabIndex = 5;
            this.lbTrkOptionUnits.Text = "Units";
            this.lbTrkOptionUnits.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbColorSelect
            // 
            this.cmbColorSelect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbColorSelect.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbColorSelect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbColorSelect.FormattingEnabled = true;
            this.cmbColorSelect.Items.AddRange(new object[] {
            "Red", "Lime", "Blue", "Violet", "Yellow", "Purple", "Green", "Maroon", "LightCoral", "CornflowerBlue", "Chocolate", "Firebrick", "DeepPink", "Turquoise", "Tomato", "DarkKhaki", "Coral", "GreenYellow", "OrangeRed", "Sienna", "LightGreen", "Peru", "Tan", "Orange", "Olive", "Orchid", "SlateBlue"});
            this.cmbColorSelect.Location = new System.Drawing.Point(93, 103);
            this.cmbColorSelect.Name = "cmbColorSelect";
            this.cmbColorSelect.Size = new System.Drawing.Size(772, 23);
            this.cmbColorSelect.TabIndex = 33;
            this.cmbColorSelect.SelectedIndexChanged += new System.EventHandler(this.cmbColorSelect_SelectedIndexChanged);
            // 
            // btApplyCraftAllTracks
            // 
            this.btApplyCraftAllTracks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btApplyCraftAllTracks.Location = new System.Drawing.Point(871, 133);
            this.btApplyCraftAllTracks.Name = "btApplyCraftAllTracks";
            this.btApplyCraftAllTracks.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btApplyCraftAllTracks.Size = new System.Drawing.Size(84, 24);
            this.btApplyCraftAllTracks.TabIndex = 35;
            this.btApplyCraftAllTracks.Text = "Apply All";
            this.btApplyCraftAllTracks.UseVisualStyleBackColor = true;
            this.btApplyCraftAllTracks.Click += new System.EventHandler(this.btApplyCraftAllTracks_Click);
            // 
            // btTrkCraft
            // 
            this.btTrkCraft.CraftType = SelnoRa.Model.Trackee.Craft.SmallMono;
            this.btTrkCraft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btTrkCraft.Image = ((System.Drawing.Image)(resources.GetObject("btTrkCraft.Image")));
            this.btTrkCraft.LineColor = "White";
            this.btTrkCraft.Location = new System.Drawing.Point(93, 133);
            this.btTrkCraft.Name = "btTrkCraft";
            this.btTrkCraft.ShowText = false;
            this.btTrkCraft.Size = new System.Drawing.Size(772, 24);
            this.btTrkCraft.TabIndex = 34;
            this.btTrkCraft.Text = "craftButton1";
            this.btTrkCraft.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btTrkCraft.UseVisualStyleBackColor = true;
            this.btTrkCraft.Click += new System.EventHandler(this.btTrkCraft_Click);
            // 
            // tbTrkName
            // 
            this.tbTrkName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbTrkName.Location = new System.Drawing.Point(93, 43);
            this.tbTrkName.MaxLength = 40;
            this.tbTrkName.Name = "tbTrkName";
            this.tbTrkName.Size = new System.Drawing.Size(772, 22);
            this.tbTrkName.TabIndex = 31;
            this.tbTrkName.Leave += new System.EventHandler(this.tbTrkName_Leave);
            // 
            // tbTrkDetails
            // 
            this.tbTrkDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbTrkDetails.Location = new System.Drawing.Point(93, 73);
            this.tbTrkDetails.MaxLength = 40;
            this.tbTrkDetails.Name = "tbTrkDetails";
            this.tbTrkDetails.Size = new System.Drawing.Size(772, 22);
            this.tbTrkDetails.TabIndex = 32;
            this.tbTrkDetails.Leave += new System.EventHandler(this.tbTrkDetails_Leave);
            // 
            // btGetRaceTracks
            // 
            this.btGetRaceTracks.Dock = System.Windows.Forms.DockStyle.Top;
            this.btGetRaceTracks.Image = global::SelnoRa.View.Properties.Resources.cloudget;
            this.btGetRaceTracks.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btGetRaceTracks.Location = new System.Drawing.Point(3, 3);
            this.btGetRaceTracks.Name = "btGetRaceTracks";
            this.btGetRaceTracks.Size = new System.Drawing.Size(952, 24);
            this.btGetRaceTracks.TabIndex = 52;
            this.btGetRaceTracks.Text = "Get cloud tracks matching this race";
            this.btGetRaceTracks.UseVisualStyleBackColor = true;
            this.btGetRaceTracks.Click += new System.EventHandler(this.btGetRaceTracks_Click);
            // 
            // optionsTab
            // 
            this.optionsTab.Controls.Add(this.tlpOptions);
            this.optionsTab.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.optionsTab.Location = new System.Drawing.Point(4, 30);
            this.optionsTab.Name = "optionsTab";
            this.optionsTab.Padding = new System.Windows.Forms.Padding(6);
            this.optionsTab.Size = new System.Drawing.Size(970, 1039);
            this.optionsTab.TabIndex = 2;
            this.optionsTab.Text = "Options";
            this.optionsTab.UseVisualStyleBackColor = true;
            // 
            // tlpOptions
            // 
            this.tlpOptions.ColumnCount = 3;
            this.tlpOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 204F));
            this.tlpOptions.Controls.Add(this.cmbCourseType, 2, 12);
            this.tlpOptions.Controls.Add(this.lbOptCourseType, 1, 12);
            this.tlpOptions.Controls.Add(this.cbRotateAutoPlay, 1, 5);
            this.tlpOptions.Controls.Add(this.label14, 0, 4);
            this.tlpOptions.Controls.Add(this.label16, 0, 6);
            this.tlpOptions.Controls.Add(this.label17, 1, 7);
            this.tlpOptions.Controls.Add(this.tbYachtClass, 2, 7);
            this.tlpOptions.Controls.Add(this.label18, 1, 8);
            this.tlpOptions.Controls.Add(this.flpWindSpeed, 2, 8);
            this.tlpOptions.Controls.Add(this.lbOptHandicap, 1, 11);
            this.tlpOptions.Controls.Add(this.cmbHandicap, 2, 11);
            this.tlpOptions.Controls.Add(this.lbStartOptionsTitle, 0, 0);
            this.tlpOptions.Controls.Add(this.cbFleets, 1, 1);
            this.tlpOptions.Controls.Add(this.lbOpenStartHelp, 2, 2);
            this.tlpOptions.Controls.Add(this.cbOpenStart, 1, 2);
            this.tlpOptions.Controls.Add(this.lbWindData, 1, 10);
            this.tlpOptions.Controls.Add(this.flpWind, 2, 10);
            this.tlpOptions.Controls.Add(this.label5, 1, 9);
            this.tlpOptions.Controls.Add(this.flpWindBearing, 2, 9);
            this.tlpOptions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tlpOptions.Location = new System.Drawing.Point(6, 6);
            this.tlpOptions.Margin = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.tlpOptions.Name = "tlpOptions";
            this.tlpOptions.RowCount = 14;
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 33F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpOptions.Size = new System.Drawing.Size(958, 1027);
            this.tlpOptions.TabIndex = 7;
            // 
            // cmbCourseType
            // 
            this.cmbCourseType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbCourseType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCourseType.FormattingEnabled = true;
            this.cmbCourseType.Items.AddRange(new object[] {
            "Inshore (Windward/Leeward)",
            "Offshore (Coastal/Long)"});
            this.cmbCourseType.Location = new System.Drawing.Point(757, 350);
            this.cmbCourseType.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.cmbCourseType.Name = "cmbCourseType";
            this.cmbCourseType.Size = new System.Drawing.Size(198, 24);
            this.cmbCourseType.TabIndex = 16;
            this.cmbCourseType.SelectedIndexChanged += new System.EventHandler(this.cmbCourseType_SelectedIndexChanged);
            // 
            // lbOptCourseType
            // 
            this.lbOptCourseType.AutoSize = true;
            this.lbOptCourseType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbOptCourseType.Location = new System.Drawing.Point(33, 344);
            this.lbOptCourseType.Name = "lbOptCourseType";
            this.lbOptCourseType.Size = new System.Drawing.Size(718, 30);
            this.lbOptCourseType.TabIndex = 15;
            this.lbOptCourseType.Text = "Handicap Course Type:";
            this.lbOptCourseType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cbRotateAutoPlay
            // 
            this.cbRotateAutoPlay.AutoSize = true;
            this.cbRotateAutoPlay.Checked = true;
            this.cbRotateAutoPlay.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tlpOptions.SetColumnSpan(this.cbRotateAutoPlay, 2);
            this.cbRotateAutoPlay.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbRotateAutoPlay.Location = new System.Drawing.Point(33, 137);
            this.cbRotateAutoPlay.Name = "cbRotateAutoPlay";
            this.cbRotateAutoPlay.Size = new System.Drawing.Size(195, 20);
            this.cbRotateAutoPlay.TabIndex = 6;
            this.cbRotateAutoPlay.Text = "Rotate course in Auto replay";
            this.cbRotateAutoPlay.UseVisualStyleBackColor = true;
            this.cbRotateAutoPlay.CheckedChanged += new System.EventHandler(this.cbRotateAutoPlay_CheckedChanged);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.tlpOptions.SetColumnSpan(this.label14, 2);
            this.label14.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label14.Location = new System.Drawing.Point(3, 107);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(748, 27);
            this.label14.TabIndex = 7;
            this.label14.Text = "Player Options:";
            this.label14.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.tlpOptions.SetColumnSpan(this.label16, 3);
            this.label16.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label16.Location = new System.Drawing.Point(3, 167);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(952, 27);
            this.label16.TabIndex = 8;
            this.label16.Text = "Event Metadata:";
            this.label16.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label17.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label17.Location = new System.Drawing.Point(33, 194);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(718, 30);
            this.label17.TabIndex = 9;
            this.label17.Text = "Class:";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbYachtClass
            // 
            this.tbYachtClass.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbYachtClass.Location = new System.Drawing.Point(757, 197);
            this.tbYachtClass.Name = "tbYachtClass";
            this.tbYachtClass.Size = new System.Drawing.Size(198, 22);
            this.tbYachtClass.TabIndex = 10;
            this.tbYachtClass.Leave += new System.EventHandler(this.tbYachtClass_Leave);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label18.Location = new System.Drawing.Point(33, 224);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(718, 30);
            this.label18.TabIndex = 11;
            this.label18.Text = "Average Wind Speed:";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // flpWindSpeed
            // 
            this.flpWindSpeed.Controls.Add(this.nudWindSpeed);
            this.flpWindSpeed.Controls.Add(this.lbWindSpeedUnits);
            this.flpWindSpeed.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpWindSpeed.Location = new System.Drawing.Point(754, 224);
            this.flpWindSpeed.Margin = new System.Windows.Forms.Padding(0);
            this.flpWindSpeed.Name = "flpWindSpeed";
            this.flpWindSpeed.Size = new System.Drawing.Size(204, 30);
            this.flpWindSpeed.TabIndex = 12;
            // 
            // nudWindSpeed
            // 
            this.nudWindSpeed.Dock = System.Windows.Forms.DockStyle.Left;
            this.nudWindSpeed.Location = new System.Drawing.Point(3, 6);
            this.nudWindSpeed.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.nudWindSpeed.Maximum = new decimal(new int[] {
            200,
            0,
            0,
            0});
            this.nudWindSpeed.Name = "nudWindSpeed";
            this.nudWindSpeed.Size = new System.Drawing.Size(47, 22);
            this.nudWindSpeed.TabIndex = 0;
            this.nudWindSpeed.ValueChanged += new System.EventHandler(this.nudWindSpeed_ValueChanged);
            // 
            // lbWindSpeedUnits
            // 
            this.lbWindSpeedUnits.AutoSize = true;
            this.lbWindSpeedUnits.Dock = System.Windows.Forms.DockStyle.Left;
            this.lbWindSpeedUnits.Location = new System.Drawing.Point(56, 9);
            this.lbWindSpeedUnits.Margin = new System.Windows.Forms.Padding(3, 9, 3, 0);
            this.lbWindSpeedUnits.Name = "lbWindSpeedUnits";
            this.lbWindSpeedUnits.Size = new System.Drawing.Size(41, 16);
            this.lbWindSpeedUnits.TabIndex = 1;
            this.lbWindSpeedUnits.Text = "Knots";
            // 
            // lbOptHandicap
            // 
            this.lbOptHandicap.AutoSize = true;
            this.lbOptHandicap.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbOptHandicap.Location = new System.Drawing.Point(33, 314);
            this.lbOptHandicap.Name = "lbOptHandicap";
            this.lbOptHandicap.Size = new System.Drawing.Size(718, 30);
            this.lbOptHandicap.TabIndex = 13;
            this.lbOptHandicap.Text = "Handicap Mode:";
            this.lbOptHandicap.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbHandicap
            // 
            this.cmbHandicap.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbHandicap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbHandicap.FormattingEnabled = true;
            this.cmbHandicap.Items.AddRange(new object[] {
            "None",
            "Time on Time (TCC)",
            "Time on Distance (BSF)",
            "Performance Line",
            "Triple Number"});
            this.cmbHandicap.Location = new System.Drawing.Point(757, 320);
            this.cmbHandicap.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.cmbHandicap.Name = "cmbHandicap";
            this.cmbHandicap.Size = new System.Drawing.Size(198, 24);
            this.cmbHandicap.TabIndex = 14;
            this.cmbHandicap.SelectedIndexChanged += new System.EventHandler(this.cmbHandicap_SelectedIndexChanged);
            // 
            // lbStartOptionsTitle
            // 
            this.lbStartOptionsTitle.AutoSize = true;
            this.tlpOptions.SetColumnSpan(this.lbStartOptionsTitle, 3);
            this.lbStartOptionsTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbStartOptionsTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbStartOptionsTitle.Location = new System.Drawing.Point(3, 0);
            this.lbStartOptionsTitle.Name = "lbStartOptionsTitle";
            this.lbStartOptionsTitle.Size = new System.Drawing.Size(952, 27);
            this.lbStartOptionsTitle.TabIndex = 19;
            this.lbStartOptionsTitle.Text = "Start Options:";
            this.lbStartOptionsTitle.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // cbFleets
            // 
            this.cbFleets.AutoSize = true;
            this.tlpOptions.SetColumnSpan(this.cbFleets, 2);
            this.cbFleets.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbFleets.Location = new System.Drawing.Point(33, 30);
            this.cbFleets.Name = "cbFleets";
            this.cbFleets.Size = new System.Drawing.Size(922, 24);
            this.cbFleets.TabIndex = 22;
            this.cbFleets.Text = "Multiple fleets and start times";
            this.cbFleets.UseVisualStyleBackColor = true;
            this.cbFleets.CheckedChanged += new System.EventHandler(this.cbFleets_CheckedChanged);
            // 
            // lbOpenStartHelp
            // 
            this.lbOpenStartHelp.AutoSize = true;
            this.lbOpenStartHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbOpenStartHelp.ForeColor = System.Drawing.Color.Gray;
            this.lbOpenStartHelp.Location = new System.Drawing.Point(754, 60);
            this.lbOpenStartHelp.Margin = new System.Windows.Forms.Padding(0, 3, 3, 0);
            this.lbOpenStartHelp.Name = "lbOpenStartHelp";
            this.tlpOptions.SetRowSpan(this.lbOpenStartHelp, 2);
            this.lbOpenStartHelp.Size = new System.Drawing.Size(201, 47);
            this.lbOpenStartHelp.TabIndex = 21;
            this.lbOpenStartHelp.Text = "Boats start any time after scheduled start.";
            // 
            // cbOpenStart
            // 
            this.cbOpenStart.AutoSize = true;
            this.cbOpenStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbOpenStart.Location = new System.Drawing.Point(33, 60);
            this.cbOpenStart.Name = "cbOpenStart";
            this.cbOpenStart.Size = new System.Drawing.Size(718, 24);
            this.cbOpenStart.TabIndex = 20;
            this.cbOpenStart.Text = "Open Start";
            this.cbOpenStart.UseVisualStyleBackColor = true;
            this.cbOpenStart.CheckedChanged += new System.EventHandler(this.cbOpenStart_CheckedChanged);
            // 
            // lbWindData
            // 
            this.lbWindData.AutoSize = true;
            this.lbWindData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbWindData.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.125F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbWindData.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lbWindData.Location = new System.Drawing.Point(33, 284);
            this.lbWindData.Name = "lbWindData";
            this.lbWindData.Size = new System.Drawing.Size(718, 30);
            this.lbWindData.TabIndex = 24;
            this.lbWindData.Text = "Imported Wind Data:";
            this.lbWindData.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // flpWind
            // 
            this.flpWind.Controls.Add(this.btImportWind);
            this.flpWind.Controls.Add(this.btClearWind);
            this.flpWind.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpWind.Location = new System.Drawing.Point(754, 284);
            this.flpWind.Margin = new System.Windows.Forms.Padding(0);
            this.flpWind.Name = "flpWind";
            this.flpWind.Size = new System.Drawing.Size(204, 30);
            this.flpWind.TabIndex = 25;
            // 
            // btImportWind
            // 
            this.btImportWind.Location = new System.Drawing.Point(3, 3);
            this.btImportWind.Name = "btImportWind";
            this.btImportWind.Size = new System.Drawing.Size(75, 23);
            this.btImportWind.TabIndex = 2;
            this.btImportWind.Text = "Import CSV ...";
            this.btImportWind.UseVisualStyleBackColor = true;
            this.btImportWind.Click += new System.EventHandler(this.btImportWind_Click);
            // 
            // btClearWind
            // 
            this.btClearWind.Location = new System.Drawing.Point(84, 3);
            this.btClearWind.Name = "btClearWind";
            this.btClearWind.Size = new System.Drawing.Size(75, 23);
            this.btClearWind.TabIndex = 1;
            this.btClearWind.Text = "Clear";
            this.btClearWind.UseVisualStyleBackColor = true;
            this.btClearWind.Click += new System.EventHandler(this.btClearWind_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label5.Location = new System.Drawing.Point(33, 254);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(718, 30);
            this.label5.TabIndex = 26;
            this.label5.Text = "Average Wind Direction:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // flpWindBearing
            // 
            this.flpWindBearing.Controls.Add(this.nudWindBearing);
            this.flpWindBearing.Controls.Add(this.label19);
            this.flpWindBearing.Location = new System.Drawing.Point(754, 254);
            this.flpWindBearing.Margin = new System.Windows.Forms.Padding(0);
            this.flpWindBearing.Name = "flpWindBearing";
            this.flpWindBearing.Size = new System.Drawing.Size(200, 30);
            this.flpWindBearing.TabIndex = 27;
            // 
            // nudWindBearing
            // 
            this.nudWindBearing.Location = new System.Drawing.Point(3, 3);
            this.nudWindBearing.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.nudWindBearing.Name = "nudWindBearing";
            this.nudWindBearing.Size = new System.Drawing.Size(47, 22);
            this.nudWindBearing.TabIndex = 0;
            this.nudWindBearing.ValueChanged += new System.EventHandler(this.nudWindBearing_ValueChanged);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(56, 9);
            this.label19.Margin = new System.Windows.Forms.Padding(3, 9, 3, 0);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(61, 16);
            this.label19.TabIndex = 1;
            this.label19.Text = "Degrees";
            // 
            // lbTitle
            // 
            this.lbTitle.AutoSize = true;
            this.lbTitle.Dock = System.Windows.Forms.DockStyle.Left;
            this.lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbTitle.Location = new System.Drawing.Point(3, 0);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new System.Drawing.Size(79, 30);
            this.lbTitle.TabIndex = 1;
            this.lbTitle.Text = "Edit Race";
            this.lbTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this.btSaveEvent);
            this.flowLayoutPanel2.Controls.Add(this.btPublish);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(0, 1106);
            this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.flowLayoutPanel2.Size = new System.Drawing.Size(978, 40);
            this.flowLayoutPanel2.TabIndex = 3;
            // 
            // btSaveEvent
            // 
            this.btSaveEvent.BackColor = System.Drawing.Color.CornflowerBlue;
            this.btSaveEvent.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btSaveEvent.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btSaveEvent.ForeColor = System.Drawing.Color.White;
            this.btSaveEvent.Location = new System.Drawing.Point(9, 6);
            this.btSaveEvent.Margin = new System.Windows.Forms.Padding(9, 6, 20, 3);
            this.btSaveEvent.Name = "btSaveEvent";
            this.btSaveEvent.Size = new System.Drawing.Size(141, 24);
            this.btSaveEvent.TabIndex = 100;
            this.btSaveEvent.Text = "Save and Close";
            this.btSaveEvent.UseVisualStyleBackColor = false;
            this.btSaveEvent.Click += new System.EventHandler(this.btSaveEvent_Click);
            // 
            // btPublish
            // 
            this.btPublish.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btPublish.Image = global::SelnoRa.View.Properties.Resources.publish;
            this.btPublish.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btPublish.Location = new System.Drawing.Point(190, 6);
            this.btPublish.Margin = new System.Windows.Forms.Padding(20, 6, 20, 3);
            this.btPublish.Name = "btPublish";
            this.btPublish.Size = new System.Drawing.Size(110, 23);
            this.btPublish.TabIndex = 102;
            this.btPublish.Text = "Publish";
            this.btPublish.UseVisualStyleBackColor = true;
            this.btPublish.Click += new System.EventHandler(this.btPublish_Click);
            // 
            // EditRace
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tlpMain);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MinimumSize = new System.Drawing.Size(420, 600);
            this.Name = "EditRace";
            this.Size = new System.Drawing.Size(978, 1146);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.startTab.ResumeLayout(false);
            this.tlpStart.ResumeLayout(false);
            this.tlpStart.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudSplitBeforeStart)).EndInit();
            this.courseTab.ResumeLayout(false);
            this.tlpCourse.ResumeLayout(false);
            this.tlpCourse.PerformLayout();
            this.flowLayoutPanel3.ResumeLayout(false);
            this.flowLayoutPanel3.PerformLayout();
            this.tlpLatLon.ResumeLayout(false);
            this.tlpLatLon.PerformLayout();
            this.flowLayoutPanel6.ResumeLayout(false);
            this.tracksTab.ResumeLayout(false);
            this.tlpTracks.ResumeLayout(false);
            this.tlpTrackHcap.ResumeLayout(false);
            this.tlpTrackHcap.PerformLayout();
            this.gbHandicapData.ResumeLayout(false);
            this.gbHandicapData.PerformLayout();
            this.tlpTracksExtras.ResumeLayout(false);
            this.tlpTracksExtras.PerformLayout();
            this.tlpTrackee.ResumeLayout(false);
            this.tlpTrackee.PerformLayout();
            this.flowLayoutPanel4.ResumeLayout(false);
            this.flowLayoutPanel4.PerformLayout();
            this.flowLayoutPanel5.ResumeLayout(false);
            this.flowLayoutPanel5.PerformLayout();
            this.optionsTab.ResumeLayout(false);
            this.tlpOptions.ResumeLayout(false);
            this.tlpOptions.PerformLayout();
            this.flpWindSpeed.ResumeLayout(false);
            this.flpWindSpeed.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWindSpeed)).EndInit();
            this.flpWind.ResumeLayout(false);
            this.flpWindBearing.ResumeLayout(false);
            this.flpWindBearing.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWindBearing)).EndInit();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }

}
