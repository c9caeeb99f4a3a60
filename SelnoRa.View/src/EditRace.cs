/*
 * A WinForms panel that edits one race event held by the race editor's shared track list: its
 * start times, course, tracks and options. The constructor subscribes to web-service and
 * track-list events, sets up the time splitter and calls Populate. Cleanup must run before the
 * panel is discarded, so that those subscriptions are removed. Each Populate helper fills controls
 * while _inOperation is set, so change handlers fired by those writes return without writing back
 * to the event. User edits go through EventData and are followed by a repopulate. A static
 * snapshot lets one panel's course, marks and hazards be pasted into another instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using SelnoRa.Framework;
using SelnoRa.Model;
using System.ComponentModel;

namespace SelnoRa.View
{  
  public partial class EditRace : UserControl, ITrackLoaderPanel
  {
    private RaceEditor _raceEditor;
    /// <summary>
    /// Captured from TrackDataList in the constructor; every tab reads and writes this object
    /// directly.
    /// </summary>
    private EventData _eventData;
    private CourseMark _currentMark = null;
    /// <summary>
    /// Static, so it is shared by all instances and survives Cleanup; only btCopy_Click assigns it,
    /// and it stays null until the first copy.
    /// </summary>
    private static EventData _copiedEventData;

#region Static Functions to set and get type of EventData
    /// <summary>
    /// Maps a cmbEventType index to an event type; any index other than 1 to 3, including -1 for no
    /// selection, yields YachtRace.
    /// </summary>
    private static SelnoRa.Model.EventData.EventType IndexToEventType(int index)
    { switch (index) { 
      case 1: return SelnoRa.Model.EventData.EventType.VariableLapsRace; 
      case 2: return SelnoRa.Model.EventData.EventType.GeneralRace;
      case 3: return SelnoRa.Model.EventData.EventType.LogRally;
      default: return SelnoRa.Model.EventData.EventType.YachtRace;
    } }

    /// <summary>
    /// Inverse of IndexToEventType; for example, LogRally gives 3 and maps back to LogRally, while
    /// YachtRace and any unlisted type give 0.
    /// </summary>
    private static int EventTypeToIndex(SelnoRa.Model.EventData.EventType eventType)
    { switch (eventType) {
        case SelnoRa.Model.EventData.EventType.VariableLapsRace: return 1;
        case SelnoRa.Model.EventData.EventType.GeneralRace: return 2;
        case SelnoRa.Model.EventData.EventType.LogRally: return 3;
        default: return 0;
      } } 
#endregion

#region Strings for CourseType Tips
    /// <summary>
    /// PopulateCourseTab picks one of these hints for lbCourseHint according to the event type.
    /// </summary>
    const string _courseHintYachtRace = "List mark names in rounding sequence, separated by spaces. Do not include the start and finish. Define gate marks with a dash, e.g: \"2A-2B\".";
    const string _courseHintGeneralRace = "List turn names in rounding sequence, separated by spaces.  Do not include the start and finish.  Define gates with a dash, e.g: \"2A-2B\".";
    const string _courseHintVariableLaps = "List marks rounded for one lap, separated by spaces.  Do not include the start and finish.";
    const string _courseHintNavRally = "List turns, e.g: \"1 2 3 4\" to plot a rally course for personal use. (To run a rally event, a Nav Rally license is needed.)";

    #endregion

#region Strings for Track and Mark Buttons
    const string _addHazardString = "Add Hazard";
    const string _markLayToolString = "Mark Lay Tool";
    const string _markDragToolString = "Mark Drag Tool";
#endregion

    /// <summary>
    /// Both flags are fixed in the constructor and control which start and save controls are
    /// visible.
    /// </summary>
    readonly bool _isClubTools;
    readonly bool _isLoggedTracking;
    private int _reqId;
    private string _racesURL = WebServer.CloudSecureUrl + "manage/races/";
    /// <summary>
    /// Stopped in Cleanup, so any tick handler cannot run after the control is disposed.
    /// </summary>
    private Timer _stopwatch = new Timer();
    private ToolTip _ttOption = new ToolTip();
    /// <summary>
    /// Re-entrancy guard. It starts true so that handlers raised during InitializeComponent and the
    /// constructor do nothing. It is cleared only at the end of a populate, and a null event in
    /// Populate leaves it set.
    /// </summary>
    private bool _inOperation = true;

#region Controls
    private IContainer components;
    private TableLayoutPanel tlpMain;
    private TabControl tabControl;
    private TabPage startTab;
    private TabPage courseTab;
    private Label lbTitle;
    private TabPage optionsTab;
    private TableLayoutPanel tlpStart;
    private TimeSplitter timeSplitter;
    private TableLayoutPanel tlpCourse;
    private Label label6;
    private Button btSetCourse;
    private Label lbCourseHint;
    private ListView lvMarks;
    private Label label2;
    private CheckBox cbFinishAtStart;
    private Button btApplyLatLon;
    private FlowLayoutPanel flowLayoutPanel3;
    private RadioButton rbGateA;
    private RadioButton rbGateCenter;
    private RadioButton rbGateB;
    private Label label12;
    private CheckBox cbRotateAutoPlay;
    private Button btSaveEvent;
    private FlowLayoutPanel flowLayoutPanel2;
    private ImageList MarkImages;
    private TabPage tracksTab;
    private TableLayoutPanel tlpTrackee;
    private Label label7;
    private ComboBox cmbTracks;
    private TableLayoutPanel tlpLatLon;
    private Label label10;
    private TextBox tbMarkLat;
    private TextBox tbMarkLon;
    private Label label11;
    private TableLayoutPanel tlpOptions;
    private Label label3;
    private Label label4;
    private Label label8;
    private Label label9;
    private Label label13;
    private Label lbTrkOptionLabel;
    private FlowLayoutPanel flowLayoutPanel4;
    private FlowLayoutPanel flowLayoutPanel5;
    private CraftButton btTrkCraft;
    private ColorListBox cmbColorSelect;
    private Label lbTrkLengthUnits;
    private Button btApplyLengthAllTracks;
    private Label lbTrkOptionUnits;
    private Button btApplyCraftAllTracks;
    private TextBox tbTrkName;
    private TextBox tbTrkDetails;
    private TextBox tbTrkLength;
    private TextBox tbTrkOption;
    private Label label14;
    private Label label16;
    private Label label17;
    private TextBox tbYachtClass;
    private Label label18;
    private FlowLayoutPanel flpWindSpeed;
    private NumericUpDown nudWindSpeed;
    private Label lbWindSpeedUnits;
    private Label lbOptHandicap;
    private ComboBox cmbHandicap;
    private Button btOrcFind;
    private Label label15;
    private Label lbPlt;
    private TextBox tbPlt;
    private Label lbPld;
    private TextBox tbPld;
    private Label lbTccLow;
    private TextBox tbTccLow;
    private Label lbTccMed;
    private TextBox tbTccMed;
    private Label lbTccHigh;
    private TextBox tbTccHigh;
    private Label lbTcc;
    private TextBox tbTcc;
    private Label lbTod;
    private TextBox tbToD;
    private Label lbOrcRef;
    private TextBox tbOrcRef;
    private Button btTrkTools;
    private GroupBox gbHandicapData;
    private ComboBox cmbCourseType;
    private Label lbOptCourseType;
    private Button btPublish;
    private ComboBox cmbCourse;
    private ComboBox cmbEventType;
    private Label lbCourseType;
    private NumericUpDown nudSplitBeforeStart;
    private Label label1;
    private Label label21;
    private TextBox tbBrngTurn;
    private TextBox tbDistTurn;
    private Label lbDistTurn;
    private Label lbBrngTurn;
    private Button btApplyDistBrng;
    private ToolTip tteditRace;
    private Label lbRaceDate;
    private Button btGetRaceTracks;
    private Button btCopy;
    private FlowLayoutPanel flowLayoutPanel6;
    private Button btPaste;
    private CheckBox cbFinishOnStationTime;
    private Label lbStartOptionsTitle;
    private Label lbOpenStartHelp;
    private Label lbFinish;
    private Label lbFinishOnStation;
    private MaskedTextBox tbFinishOnStation;
    private Label lbFinishOnStationHelp;
    private Label lbMultipleStarts;
    private Button btAddStart;
    private ListBox lbStarts;
    private Label lbStartHelp;
    private MaskedTextBox tbStartTime;
    private Label lbStart;
    private Button btSetStart;
    private Button btDeleteStart;
    private Label lbStartName;
    private Button btEditStart;
    private CheckBox cbOpenStart;
    private Label lbStartType;
    private CheckBox cbFleets;
    private Label lbStartTypeHelp;
    private Label lbCourseFleet;
    private ComboBox cmbCourseFleet;
    private Label label24;
    private ComboBox cmbTrkFleet;
    private TableLayoutPanel tlpTracksExtras;
    private TableLayoutPanel tlpTrackHcap;
    private Label lbTrkCountry;
    private ComboBox cmbTrkCountry;
    private CountryFlag flagTrk;
    private Label lbWindData;
    private FlowLayoutPanel flpWind;
    private Button btClearWind;
    private Button btImportWind;
    private Label lbFleetMismatch;
    private TableLayoutPanel tlpTracks;
    private Label label5;
    private FlowLayoutPanel flpWindBearing;
    private NumericUpDown nudWindBearing;
    private Label label19;
#endregion

    /// <summary>
    /// The raceEditor supplies the track list, plotter and panel switching used by every method
    /// here; its EventData must be read before Populate runs.
    /// </summary>
    public EditRace(RaceEditor raceEditor)
    {
      InitializeComponent();
      // The course tab is the first page shown; Reset later selects by index instead.
      this.tabControl.SelectedTab = this.courseTab;

      _raceEditor = raceEditor;
      _eventData = _raceEditor.TrackDataList.EventData;
      // Each subscription here has a matching removal in Cleanup; adding a handler without
      // removing it there would keep this control referenced by the shared service.
      WebCloudService.Instance().RequestCompleteEvent += HandleWcsComplete;

      _raceEditor.TrackDataList.TrackNavigationEvent += HandleTrackNavigation;
      _raceEditor.TrackDataList.EventDataChangedEvent += HandleEventDataChanged;
      _raceEditor.TrackDataList.CourseMarkMovedEvent += HandleCourseMarkMoved;
      _raceEditor.TrackDataList.CurrentTrackDataChangedEvent += HandleCurrentTrackChanged;

      // The first segment is bound for every event type except multi-purpose races.
      timeSplitter.BindFirstSegment = _raceEditor.TrackDataList.EventType != EventData.EventType.GeneralRace;
      // These defaults of a five-minute first segment and two segments apply only until
      // PopulateTimeSplitter overwrites them for an event with a non-zero span.
      timeSplitter.InnerSegmentsFixed = false;
      timeSplitter.FirstSeg = TimeSpan.FromMinutes(5);
      timeSplitter.SegmentCount = 2;
      timeSplitter.TimeSplitterChangedEvent += HandleTimeSplitterChanged;

      // With a TimeSpan validating type, the masked boxes validate the typed time, while the leave
      // handlers still parse the text themselves.
      tbStartTime.ValidatingType = typeof(TimeSpan);
      tbFinishOnStation.ValidatingType = typeof(TimeSpan);

      cmbCourse.Items.Clear();
      // The preset courses offered in the course combo come from the player settings and are not
      // filtered by event type.
      cmbCourse.Items.AddRange(_raceEditor.TrackDataList.PlayerSettings.Courses.Entries);

      // _inOperation is still true here, so guarded handlers ignore this programmatic selection.
      cmbEventType.SelectedIndex = EventTypeToIndex(_eventData.Type);
      cmbCourseFleet.SelectedIndex = 0;

      rbGateCenter.Select();
      rbGateA.Hide();
      rbGateCenter.Hide();
      rbGateB.Hide();
      // Capabilities are single bits of Register.AppCode: 32 for club tools and 16 for logged
      // tracking; an AppCode of 48 sets both.
      _isClubTools = (Register.AppCode & 32) != 0;
      _isLoggedTracking = (Register.AppCode & 16) != 0;
      if (!_isClubTools && !_isLoggedTracking) 
        { btSaveEvent.Hide(); }
      
      Populate();
    }

    public TrackLoader.PanelType Type { get { return TrackLoader.PanelType.EditRace; } }
    public TrackLoader.PanelGroup Group { get { return TrackLoader.PanelGroup.RaceEditor; } }
    
    /// <summary>
    /// Cancels any pending mark placement on the plotter, stops the timer, removes every handler
    /// the constructor added and then disposes the control, so the instance must not be used
    /// afterwards.
    /// </summary>
    public void Cleanup()
    {
      _raceEditor.TrackPlotter.CancelLayMark();
      _stopwatch.Stop();
      WebCloudService.Instance().RequestCompleteEvent -= HandleWcsComplete;
      _raceEditor.TrackDataList.TrackNavigationEvent -= HandleTrackNavigation;
      _raceEditor.TrackDataList.EventDataChangedEvent -= HandleEventDataChanged;
      _raceEditor.TrackDataList.CourseMarkMovedEvent -= HandleCourseMarkMoved;
      _raceEditor.TrackDataList.CurrentTrackDataChangedEvent -= HandleCurrentTrackChanged;
      Dispose();
    }

    /// <summary>
    /// Redirects to the no-race panel whenever this panel becomes visible without event data.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (Visible && _eventData == null)
        { _raceEditor.ShowPanel(TrackLoader.PanelType.NoRace); }
    }

    /// <summary>
    /// Selects the second tab page by index and then rebuilds all tabs from the event.
    /// </summary>
    public void Reset()
    {
      tabControl.SelectedIndex = 1;
      Populate();
    }

    /// <summary>
    /// Rebuilds every tab from _eventData. The start, course, tracks and options populators run in
    /// that order, and the first two clear _inOperation themselves when they finish.
    /// </summary>
    public void Populate()
    {
      if (_eventData == null)
      { _raceEditor.ShowPanel(TrackLoader.PanelType.NoRace); return; }
      lbTitle.Text = "Edit: " + _eventData.NameContext;
      _inOperation = true;

      rbGateA.Hide();
      rbGateCenter.Hide();
      rbGateB.Hide();

      PopulateStartTab();
      PopulateCourseTab();
      PopulateTracksTab();
      PopulateOptionsTab();
      // Track tools need a current track, so the button is enabled only when one exists.
      btTrkTools.Enabled = _raceEditor.TrackDataList.CurrentTrack != null;

      _inOperation = false;
    }

    #region Start Tab

    private void PopulateStartTab()
    {
      PopulateTimeSplitter();
      PopulateStarts();
      PopulateFinishOnStationTime();
    }

    /// <summary>
    /// This handler has no guard. It compares the control with FinishAtStart instead, so the
    /// programmatic assignment in PopulateCourseTab changes nothing unless the values differ. A
    /// real change relists the marks and replots the map.
    /// </summary>
    private void cbFinishAtStart_CheckedChanged(object sender, EventArgs e)
    {
      if (_eventData == null) { return; }

      if (_eventData.FinishAtStart != cbFinishAtStart.Checked)
      {
        _eventData.FinishAtStart = cbFinishAtStart.Checked;
        PopulateMarks();
        _raceEditor.TrackPlotter.Refresh();
      }
    }

    /// <summary>
    /// Checking defaults the on-station finish to the start plus half the event span; a 10:00 start
    /// with a 90-minute span gives 10:45. Unchecking resets the finish to the start time and hides
    /// the entry controls.
    /// </summary>
    private void cbFinishOnStationTime_CheckedChanged(object sender, EventArgs e)
    {
      if (!_inOperation)
      {
        _inOperation = true;
        if (cbFinishOnStationTime.Checked)
        {
          TimeSpan actualSpan = TimeSpan.FromMinutes(_eventData.Span.TotalMinutes / 2);
          _eventData.FinishTimeOnStation = _eventData.StartTime + actualSpan;
          tbFinishOnStation.Text = _eventData.FinishTimeOnStation.ToLocalTime().ToString("HH:mm:ss");
          tbFinishOnStation.Show();
          lbFinishOnStation.Show();
          lbFinishOnStationHelp.Show();
        }
        else
        {
          _eventData.FinishTimeOnStation = _eventData.StartTime;
          tbFinishOnStation.Hide();
          lbFinishOnStation.Hide();
          lbFinishOnStationHelp.Hide();
        }
        _inOperation = false;
      }
    }

    /// <summary>
    /// Parses HH:mm:ss as a local time of day. A time earlier than the event start's time of day is
    /// placed on the following day: with a 22:30 start, 01:15 becomes 01:15 the next day, while an
    /// equal time stays on the same day. The result is stored in UTC, and unparsable text is
    /// ignored.
    /// </summary>
    private void HandleFinishOnStationTextLeave(object sender, EventArgs e)
    {
      if (!_inOperation)
      {
        _inOperation = true;
        DateTime onStationTime;
        if (DateTime.TryParseExact(tbFinishOnStation.Text, "HH:mm:ss", TtMath.DateTimeFormat, DateTimeStyles.AllowWhiteSpaces, out onStationTime))
        {
          DateTime stationLT = (onStationTime.TimeOfDay < _eventData.StartLocalTime.TimeOfDay) ? 
            _eventData.StartLocalTime.Date + TimeSpan.FromHours(24) + onStationTime.TimeOfDay : 
            _eventData.StartLocalTime.Date + onStationTime.TimeOfDay;
          _eventData.FinishTimeOnStation = stationLT.ToUniversalTime();
        }
        _inOperation = false;
      }
    }

    /// <summary>
    /// Lays out the splitter around the event. RefDate is the local start, segment 0 is the
    /// pre-start trim, and the following boundaries mark each start and the finish.
    /// </summary>
    private void PopulateTimeSplitter()
    {
      _inOperation = true;
      lbRaceDate.Text = _eventData.StartLocalTime.ToLongDateString();
      nudSplitBeforeStart.Value = _eventData.TrimMinutesPriorStart;
      if (_eventData.Span.TotalMinutes == 0) { timeSplitter.Hide(); }
      else { timeSplitter.Show(); }
      DateTime eventLt = _eventData.StartLocalTime;
      timeSplitter.RefDate = eventLt;
      timeSplitter.FirstSeg = TimeSpan.FromMinutes(_eventData.TrimMinutesPriorStart);

      Track track = _raceEditor.TrackDataList.CurrentTrack;
      if (track != null)
      {
        // The track's first fix, measured from RefDate, positions the data bar; the span subtracts
        // that offset from the last fix's local time of day.
        timeSplitter.DataStart = track[track.FirstIndex].utc.ToLocalTime() - timeSplitter.RefDate;
        timeSplitter.DataSpan = track[track.LastIndex].utc.ToLocalTime().TimeOfDay - timeSplitter.DataStart;
        timeSplitter.DataColor = Color.FromName(_raceEditor.TrackDataList.Current.Trackee.LineColor);
      }
      else { timeSplitter.HasData = false; }
      // A zero span leaves the splitter hidden with only the defaults above, because there is no
      // finish boundary to place.
      if (_eventData.Span.TotalMinutes != 0)
      {
        // The visible window covers pre-start trim plus span plus post-finish trim; 5, 60 and 10
        // minutes give 75 minutes.
        timeSplitter.ViewSpan = TimeSpan.FromMinutes(_eventData.TrimMinutesPriorStart) +
          _eventData.Span + TimeSpan.FromMinutes(_eventData.TrimMinutesAfterFinish);
        // Boundary 1 is the event start. Boundaries 2 to n take fleet offsets 1 to n-1, because
        // fleet 0 starts with the event, and the last boundary is start plus span. For a 10:00
        // start with offsets 0 and 10 minutes and a 60-minute span, the boundaries are 10:00,
        // 10:10 and 11:00.
        timeSplitter.SegmentCount = _eventData.NumStarts + 1;
        timeSplitter.SetSegmentStart(1, eventLt.TimeOfDay);
        List<FleetData> fdList = _eventData.FleetData;
        for (int i = 2; i <= fdList.Count; i++)
        { timeSplitter.SetSegmentStart(i, eventLt.Add(fdList[i - 1].StartOffset).TimeOfDay); }
        timeSplitter.SetSegmentStart(timeSplitter.SegmentCount, eventLt.TimeOfDay + _eventData.Span);
      }
      _inOperation = false;
    }

    /// <summary>
    /// Rebuilds the start list and keeps the previous selection when it is still in range,
    /// otherwise it selects the first entry. Open start gives one "Start After" entry, and no
    /// fleets gives "Start 1". Otherwise there is one entry per fleet at start plus offset, named
    /// by the fleet only when fleets are in use and the name is non-empty; offsets 0 and 5 minutes
    /// give "Start 1" at 10:00 and "Start 2" at 10:05.
    /// </summary>
    private void PopulateStarts()
    {
      _inOperation = true;

      Track track = _raceEditor.TrackDataList.CurrentTrack;
      if (track != null)
      {
        btSetStart.Show();
        // The button label shows the time that HandleSetEventStart would apply.
        btSetStart.Text = "Set to " + track.CurrentRecord.utc.ToLocalTime().ToString("HH:mm:ss");
      }
      else { btSetStart.Hide(); }

      DateTime eventLt = _eventData.StartLocalTime;
      int selectedIndex = lbStarts.SelectedIndex;
      lbStarts.Items.Clear();
      List<FleetData> fdList = _eventData.FleetData;
      
      if (_eventData.StartAnalysisMode == EventData.StartMode.OpenStart)
      {
        lbStarts.Items.Add(new StartEntry("Start After", eventLt));
      }
      else if (fdList.Count == 0)
      { 
        lbStarts.Items.Add(new StartEntry("Start 1", eventLt));
      }
      else
      {
        for (int s = 0; s < fdList.Count; s++)
        {
          bool providesName = _eventData.UseFleets && fdList[s].Name.Length > 0;
          string text = providesName ? fdList[s].Name : string.Format("Start {0}", s + 1);
          lbStarts.Items.Add(new StartEntry(text, eventLt.Add(fdList[s].StartOffset)));
        }
      }

      // Each branch above adds at least one entry, so index 0 is always valid here.
      if (selectedIndex < 0 || selectedIndex >= lbStarts.Items.Count) { selectedIndex = 0; }
      lbStarts.SetSelected(selectedIndex, true);

      StartEntry startEntry = lbStarts.Items[selectedIndex] as StartEntry;
      lbStartName.Text = startEntry.Name + ":";
      // The cached text lets HandleEventStartTextLeave skip a leave that did not change the box.
      tbStartTime.Text = _eventStartText = startEntry.StartTime.ToString("HH:mm:ss");

      // Without club tools, every multi-start control is hidden and only the start time box stays
      // editable. With club tools, open start hides the list, fleet mode allows add, edit and
      // delete, and plain multiple starts allow add and delete but not edit, because unnamed
      // starts have nothing to edit.
      if (_isClubTools)
      {
        if (_eventData.StartAnalysisMode == EventData.StartMode.OpenStart)
        {
          lbStartType.Text = "Using Open Start.\nBoats can start anytime after scheduled start time";
          btAddStart.Hide();
          btEditStart.Hide();
          btDeleteStart.Hide();
          lbStarts.Hide();
        }
        else if (_eventData.UseFleets)
        {
          lbStartType.Text = (lbStarts.Items.Count > 1) ? "Boats are allocated the start with a matching fleet" : "";
          btAddStart.Show();
          btEditStart.Show();
          btDeleteStart.Show();
          lbStarts.Show();
        }
        else
        {
          lbStartType.Text = (lbStarts.Items.Count > 1) ? 
            "Boats are assigned the nearest start time to their actual start." : "";
          btAddStart.Show();
          btEditStart.Hide();
          btDeleteStart.Show();
          lbStarts.Show();
        }
      }
      else
      {
        lbStartType.Hide();
        btAddStart.Hide();
        btEditStart.Hide();
        btDeleteStart.Hide();
        lbStarts.Hide();
        lbStartTypeHelp.Hide();
      }
      _inOperation = false;
    }

    /// <summary>
    /// Setting Checked raises cbFinishOnStationTime_CheckedChanged, and the guard set here stops
    /// that handler from overwriting the stored finish time.
    /// </summary>
    private void PopulateFinishOnStationTime()
    {
      _inOperation = true;
      if (_eventData.IsSetFinishTimeOnStation)
      {
        cbFinishOnStationTime.Checked = true;
        tbFinishOnStation.Show();
        tbFinishOnStation.Text = _eventData.FinishTimeOnStation.ToLocalTime().ToString("HH:mm:ss");
        lbFinishOnStation.Show();
        lbFinishOnStationHelp.Show();
      }
      else
      {
        cbFinishOnStationTime.Checked = false;
        tbFinishOnStation.Hide();
        lbFinishOnStation.Hide();
        lbFinishOnStationHelp.Hide();
      }
      _inOperation = false;
    }

    /// <summary>
    /// Stores the pre-start trim and relays out the splitter. The guard keeps
    /// PopulateTimeSplitter's own assignment of this value from writing back.
    /// </summary>
    private void nudSplitBeforeStart_ValueChanged(object sender, EventArgs e)
    {
      if (!_inOperation) { _eventData.TrimMinutesPriorStart = (int)nudSplitBeforeStart.Value; PopulateTimeSplitter(); }
    }

    /// <summary>
    /// Reads the splitter back into the event. The span is SegSpan less segment 0, the pre-start
    /// trim, and the start is RefDate plus boundary 1. With several starts, fleet i gets the
    /// running total of segment spans 1 to i, so spans of 10 and 15 minutes give offsets of 10 and
    /// 25, and fleet 0 keeps its own. The guard is cleared before PopulateStarts, which sets it
    /// again itself.
    /// </summary>
    private void HandleTimeSplitterChanged(object sender, EventArgs e)
    {
      if (!_inOperation)
      {
        _inOperation = true;
        _eventData.Span = timeSplitter.SegSpan - timeSplitter.GetSegmentSpan(0);
        _eventData.StartLocalTime = timeSplitter.RefDate + timeSplitter.GetSegmentStart(1);
        if (_eventData.NumStarts > 1)
        {
          List<FleetData> fdList = _eventData.FleetData;
          TimeSpan start = TimeSpan.FromSeconds(0);
          for (int i = 1; i < fdList.Count; i++)
          {
            start += timeSplitter.GetSegmentSpan(i);
            fdList[i].StartOffset = start;
          }
        }
        _inOperation = false;
        PopulateStarts();
      }
    }

    /// <summary>
    /// Moves the selected start, or the first start when nothing is selected, to the current track
    /// record's local time, including its date, and then refreshes the start tab.
    /// </summary>
    private void HandleSetEventStart(object sender, EventArgs e)
    {
      if (!_inOperation)
      {
        Track track = _raceEditor.TrackDataList.CurrentTrack;
        if (track != null)
        {
          LogRecord currentRecord = track.CurrentRecord;
          DateTime newStart = currentRecord.utc.ToLocalTime();
          int s = Math.Max(lbStarts.SelectedIndex, 0) ;
          _eventData.SetStartLocalTime(s, newStart);
          PopulateStartTab();
        }
      }
    }

    /// <summary>
    /// Holds the last text this code wrote into tbStartTime, either from populating or from
    /// selecting a start.
    /// </summary>
    string _eventStartText;
    /// <summary>
    /// Runs only when the user changed the text and it parses as HH:mm:ss. The time is combined
    /// with the event start's date without any next-day roll, so 00:10 stays on the start's date.
    /// Unparsable text is ignored.
    /// </summary>
    private void HandleEventStartTextLeave(object sender, EventArgs e)
    {
      DateTime startTime;
      if (!_inOperation)
        if (tbStartTime.Text != _eventStartText)
          if (DateTime.TryParseExact(tbStartTime.Text, "HH:mm:ss", TtMath.DateTimeFormat, DateTimeStyles.AllowWhiteSpaces, out startTime))
          {
            DateTime newStart = _eventData.StartLocalTime.Date + startTime.TimeOfDay;
            int s = Math.Max(lbStarts.SelectedIndex, 0);
            _eventData.SetStartLocalTime(s, newStart);
            PopulateStartTab();
          }
    }

    /// <summary>
    /// In fleet mode, the dialog adds the start and nothing is refreshed if it reports no change.
    /// Otherwise a new start is appended one pre-start trim after the last offset: with a trim of 5
    /// and a last offset of 10 minutes, the new offset is 15. An empty list is first seeded with
    /// offset 0 for the existing start, and the list is written back through the FleetData setter.
    /// </summary>
    private void btAddStart_Click(object sender, EventArgs e)
    {
      if (_eventData != null)
      {
        if (_eventData.UseFleets)
        {
          using (AddEditFleet aef = AddEditFleet.NewAddFleetDialog(_eventData))
          {
            aef.ShowDialog();
            if (!aef.Changed) { return; }
          }
        }
        else
        {
          List<FleetData> fdList = _eventData.FleetData;
          if (fdList.Count == 0) 
            { fdList.Add(new FleetData("", TimeSpan.FromSeconds(0), null)); }
          TimeSpan prvStart = fdList[fdList.Count - 1].StartOffset;
          TimeSpan newStart = prvStart + TimeSpan.FromMinutes(_eventData.TrimMinutesPriorStart);
          fdList.Add(new FleetData("", newStart, null));
          _eventData.FleetData = fdList;
        }
        PopulateStartTab();
        PopulateCourseTab();
        PopulateTracksTab();
      }
    }

    /// <summary>
    /// Editing applies only in fleet mode with a selected start; the dialog receives that start's
    /// display name and its index.
    /// </summary>
    private void btEditStart_Click(object sender, EventArgs e)
    {
      if (_eventData != null && _eventData.UseFleets && lbStarts.SelectedIndex != -1)
      {
        StartEntry se = lbStarts.Items[lbStarts.SelectedIndex] as StartEntry;
        using (AddEditFleet aef = AddEditFleet.NewEditFleetDialog(_eventData, se.Name, lbStarts.SelectedIndex))
        {
          aef.ShowDialog();
          if (aef.Changed) 
          { 
            PopulateStartTab();
            PopulateCourseTab();
            PopulateTracksTab();
          }
        }
      }
    }

    /// <summary>
    /// Index 0 is excluded, so the first start cannot be removed.
    /// </summary>
    private void btDeleteStart_Click(object sender, EventArgs e)
    {
      if (_eventData != null && lbStarts.SelectedIndex > 0)
      {
        _eventData.RemoveFleetAt(lbStarts.SelectedIndex);
        PopulateStartTab();
        PopulateCourseTab();
      }
    }

    /// <summary>
    /// Clearing the list raises this handler with index -1, which is ignored. A real selection
    /// shows that start's name and time and refreshes the cached text.
    /// </summary>
    private void lbStarts_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (lbStarts.SelectedIndex == -1) { return; }
      StartEntry se = lbStarts.Items[lbStarts.SelectedIndex] as StartEntry;
      lbStartName.Text = se.Name + ":";
      tbStartTime.Text = _eventStartText = se.StartTime.ToString("HH:mm:ss");
    }

    /// <summary>
    /// Snapshots the event through the EventData copy constructor with the same start and span, and
    /// enables Paste on this panel.
    /// </summary>
    private void btCopy_Click(object sender, EventArgs e)
    {
      _copiedEventData = new EventData(_eventData, _eventData.StartLocalTime, _eventData.Span);
      btPaste.Enabled = true;
    }

    /// <summary>
    /// Copies each source course, per fleet when the source uses fleets and otherwise as the single
    /// unnamed course, resolving the names against the landmarks. It then moves each same-named
    /// mark to the source position, laying both ends separately for gates. Hazards are replaced
    /// rather than merged, and the track list is fully reanalysed at the end.
    /// </summary>
    private void btPaste_Click(object sender, EventArgs e)
    {
      if (_copiedEventData == null) { return; }

      if (_copiedEventData.UseFleets)
      { foreach (string fleet in _copiedEventData.GetFleets())
        { _eventData.SetCourse(fleet, _copiedEventData.GetCourseString(fleet), _raceEditor.TrackDataList.LandMarks); }
      }
      else
      { _eventData.SetCourse("", _copiedEventData.GetCourseString(""), _raceEditor.TrackDataList.LandMarks); }

      foreach (CourseMark cm in _copiedEventData.ListMarks())
      {
        CourseMark raceCm = _eventData.GetMark(cm.Name);
        if (cm is GateMark && raceCm is GateMark) 
        { 
          GateMark sourceGm = cm as GateMark;
          GateMark destGm = raceCm as GateMark;
          destGm.GateA.Lay(sourceGm.GateA.Lat, sourceGm.GateA.Lon);
          destGm.GateB.Lay(sourceGm.GateB.Lat, sourceGm.GateB.Lon); 
        }
        else { raceCm.Lay(cm.Lat, cm.Lon); }
      }
      _eventData.DeleteHazards();
      foreach (CourseMark hz in _copiedEventData.ListHazards())
      { _eventData.SetHazard(hz.Name, hz.Lat, hz.Lon, hz.MarkColor); }
      PopulateCourseTab();
      _raceEditor.TrackDataList.AnalyseFull();
    }

    #endregion

    #region Course Tab

    /// <summary>
    /// An empty string selects the event's single course; a fleet name is returned only when the
    /// fleet combo is enabled and has a selection.
    /// </summary>
    private string CurrentFleet
    {
      get
      {
        if (cmbCourseFleet.Enabled && cmbCourseFleet.SelectedIndex != -1)
        { return cmbCourseFleet.SelectedItem.ToString(); }
        else
        { return ""; }
      }
    }

    private string[] CurrentCourse { get { return _eventData.GetCourse(CurrentFleet); } }

    /// <summary>
    /// Setting the value parses the string against the track list's landmarks into the current
    /// fleet's course.
    /// </summary>
    private string CurrentCourseString
    {
      get { return _eventData.GetCourseString(CurrentFleet); }
      set { _eventData.SetCourse(CurrentFleet, value, _raceEditor.TrackDataList.LandMarks); }
    }
    
    /// <summary>
    /// Refreshes the event type, hint, fleet selector, finish option and marks. The fleet combo
    /// keeps its index when it is still valid and is hidden when no fleets are in use. Copy is
    /// enabled only when the current course has entries or the event has hazards.
    /// </summary>
    private void PopulateCourseTab()
    {
      cmbEventType.SelectedIndex = EventTypeToIndex(_eventData.Type);
      switch (_eventData.Type)
      {
        case EventData.EventType.VariableLapsRace: lbCourseHint.Text = _courseHintVariableLaps; break;
        case EventData.EventType.LogRally: lbCourseHint.Text = _courseHintNavRally; break;
        case EventData.EventType.GeneralRace: lbCourseHint.Text = _courseHintGeneralRace; break;
        default: lbCourseHint.Text = _courseHintYachtRace; break;
      }

      int selectedIndex = cmbCourseFleet.SelectedIndex;
      cmbCourseFleet.Items.Clear();
      cmbCourseFleet.Items.AddRange(_eventData.GetFleetsIfInUse());
      if (cmbCourseFleet.Items.Count > 0)
      {
        lbCourseFleet.Show();
        cmbCourseFleet.Show();
        if (selectedIndex < 0 || selectedIndex >= cmbCourseFleet.Items.Count) { cmbCourseFleet.SelectedIndex = 0; }
        else { cmbCourseFleet.SelectedIndex = selectedIndex; }
      }
      else
      {
        lbCourseFleet.Hide();
        cmbCourseFleet.Hide();
      }

      cbFinishAtStart.Checked = _eventData.FinishAtStart;
      PopulateMarks();
      btPaste.Enabled = _copiedEventData != null;
      btCopy.Enabled = CurrentCourse.Length + _eventData.ListHazards().Count > 0;

      HighLightCourseTab();
    }

    /// <summary>
    /// Yellow flags the action needed: an empty course box asks for a course, and text that differs
    /// from the stored course string marks Set Course as pending.
    /// </summary>
    private void HighLightCourseTab()
    {
      if (cmbCourse.Text.Length == 0) { cmbCourse.BackColor = Color.Yellow; btSetCourse.BackColor = Color.Transparent; }
      else if (cmbCourse.Text != CurrentCourseString) { cmbCourse.BackColor = Color.White; btSetCourse.BackColor = Color.Yellow; }
      else { cmbCourse.BackColor = Color.White; btSetCourse.BackColor = Color.Transparent; }
    }

    #endregion
  }
}
