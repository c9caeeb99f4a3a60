/*
 * Race editor panel that turns raw tracks of one day into races. The checked tracks set a time
 * splitter running from the earliest fix to the latest end, divided into the chosen number of
 * races. Any change to the date, the checks or the count rebuilds the splitter and the list of
 * race times. Create checks every race name first. It then saves each segment as an event holding
 * its trimmed tracks, and loads the first one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Race editor panel that makes races from the loaded raw tracks of one day: the time splitter
    /// divides the tracks' time into the races, each saved to the library as its own event with the
    /// tracks trimmed to it. The first race is then loaded for replay.
    /// </summary>
    public class CreateRaces : UserControl, ITrackLoaderPanel
    {
        // In the order of EditRace's event type combo.
        private static readonly EventData.EventType[] _types = { EventData.EventType.YachtRace,
            EventData.EventType.VariableLapsRace, EventData.EventType.GeneralRace, EventData.EventType.LogRally };
        private readonly RaceEditor _raceEditor;
        private readonly TrackLoader.PanelType _nextPanel;
        /// <summary>
        /// True while HandleDateChanged refills the list; adding an item as checked raises
        /// ItemCheck, which must be ignored then.
        /// </summary>
        private bool _inOperation;

        public CreateRaces(RaceEditor raceEditor, TrackLoader.PanelType nextPanel)
        {
            _raceEditor = raceEditor;
            _nextPanel = nextPanel;
            InitializeComponent();
            // Index 0 maps to YachtRace in _types.
            cmbEventType.SelectedIndex = 0;
            IList<RawTrack> loaded = _raceEditor.TrackLoader.FilteredRawTracks;
            // The date defaults to the first filtered raw track's day, or to today when none is
            // loaded.
            dtDate.Value = loaded.Count > 0 ? loaded[0].FirstTime.Date : DateTime.Today;
            dtDate.ValueChanged += HandleDateChanged;
            clbTracks.ItemCheck += HandleItemCheck;
            nudRaces.ValueChanged += HandleRacesChanged;
            timeSplitter.TimeSplitterChangedEvent += HandleSplitterChanged;
            // Handlers are attached after the date is set, so the initial list is filled by this
            // explicit call.
            HandleDateChanged(this, EventArgs.Empty);
        }

        public TrackLoader.PanelType Type { get { return TrackLoader.PanelType.CreateRaces; } }
        public TrackLoader.PanelGroup Group { get { return TrackLoader.PanelGroup.RaceEditor; } }

        /// <summary>
        /// Unhooks every handler hooked in the constructor before disposing.
        /// </summary>
        public void Cleanup()
        {
            dtDate.ValueChanged -= HandleDateChanged;
            clbTracks.ItemCheck -= HandleItemCheck;
            nudRaces.ValueChanged -= HandleRacesChanged;
            timeSplitter.TimeSplitterChangedEvent -= HandleSplitterChanged;
            Dispose();
        }

        /// <summary>
        /// Reads CheckedItems each time it is enumerated, so it always reflects the current checks.
        /// </summary>
        private IEnumerable<RawTrack> CheckedTracks { get { return clbTracks.CheckedItems.Cast<TrackItem>().Select(i => i.RawTrack); } }

        private void HandleDateChanged(object sender, EventArgs e)
        {
            _inOperation = true;
            clbTracks.Items.Clear();
            // Every track SelectTracks returns for the picked date is listed and starts checked.
            foreach (RawTrack rt in _raceEditor.TrackLoader.RawTracks.SelectTracks(false, true, dtDate.Value.Date, String.Empty))
                clbTracks.Items.Add(new TrackItem(rt), true);
            _inOperation = false;
            SetSplitterData(CheckedTracks);
        }

        private void HandleItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (_inOperation) return;
            List<RawTrack> tracks = CheckedTracks.ToList();
            RawTrack rt = ((TrackItem)clbTracks.Items[e.Index]).RawTrack;
            // ItemCheck fires before the check changes, so the current checked list is patched
            // with e.NewValue.
            if (e.NewValue == CheckState.Checked) tracks.Add(rt); else tracks.Remove(rt);
            SetSplitterData(tracks);
        }

        // The splitter spans the checked tracks, first fix to last, with one segment per race.
        private void SetSplitterData(IEnumerable<RawTrack> tracks)
        {
            // With nothing checked, Create is disabled and the splitter keeps its previous data.
            if (!tracks.Any()) { lbRaceTimes.Text = "No tracks on this day"; btCreate.Enabled = false; return; }
            // Tracks from 10:00 to 12:00 and from 10:30 to 13:00 give a span from 10:00 to 13:00,
            // three hours.
            DateTime first = tracks.Min(t => t.FirstTime), last = tracks.Max(t => t.FirstTime + t.Duration);
            timeSplitter.RefDate = first;
            timeSplitter.DataStart = first.TimeOfDay;
            timeSplitter.DataSpan = last - first;
            // First sets a single segment covering the whole span, then splits it into the chosen
            // count.
            timeSplitter.SegmentCount = 1;
            timeSplitter.SegSpan = last - first;
            timeSplitter.SegmentCount = (int)nudRaces.Value;
            btCreate.Enabled = true;
            HandleSplitterChanged(this, EventArgs.Empty);
        }

        private void HandleRacesChanged(object sender, EventArgs e)
        {
            timeSplitter.SegmentCount = (int)nudRaces.Value;
            HandleSplitterChanged(this, EventArgs.Empty);
        }

        private void HandleSplitterChanged(object sender, EventArgs e)
        {
            // These values are used as each segment's end, as offsets from RefDate; the start
            // comes from GetSegmentStartDateTime.
            TimeSpan[] ends = timeSplitter.ListStartTimes();
            lbRaceTimes.Text = String.Join("\n", ends.Select((end, i) => String.Format("Race {0}: {1:HH:mm} to {2:HH:mm}",
                i + 1, timeSplitter.GetSegmentStartDateTime(i), timeSplitter.RefDate + end)));
        }

        private string RaceName(int race)
        {
            string name = tbName.Text.Trim();
            // A number is appended only to a non-empty name with more than one race: "Cup" with 3
            // races gives "Cup 1" to "Cup 3".
            return name.Length > 0 && nudRaces.Value > 1 ? name + " " + (race + 1) : name;
        }

        private void btCreate_Click(object sender, EventArgs e)
        {
            int count = timeSplitter.SegmentCount;
            for (int i = 0; i < count; i++)
            {
                // An empty result rejects the name. All names are checked before anything is
                // saved, so one bad name writes nothing.
                if (TrackLibrary.ValidateCandidateEventName(timeSplitter.GetSegmentStartDateTime(i), RaceName(i)) == "")
                {
                    MessageBox.Show(this, "\"" + RaceName(i) + "\" is empty or already names a race on that day. Please give another name.",
                        "Race Name", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
            TrackDataList tdList = _raceEditor.TrackDataList;
            TrackLibrarian librarian = _raceEditor.TrackLibrarian;
            TimeSpan[] ends = timeSplitter.ListStartTimes();
            string firstPath = null;
            for (int i = 0; i < count; i++)
            {
                DateTime start = timeSplitter.GetSegmentStartDateTime(i);
                // The race lasts from its segment start to its segment end.
                EventData ed = new EventData(_types[cmbEventType.SelectedIndex], start, timeSplitter.RefDate + ends[i] - start);
                ed.SetContext(TrackLibrary.EventFolderName(start, TrackLibrary.ValidateCandidateEventName(start, RaceName(i))));
                ed.TrimMinutesPriorStart = 5; // EditRace's lead-in before the start (1 to 30 minutes)
                // The shared list is cleared and its notifications are held while each race is
                // loaded, trimmed and saved.
                tdList.Clear(0, "");
                tdList.StopNotifications();
                tdList.EventData = ed;
                // Only checked tracks that MatchCandidateRawTrack accepts for this race are
                // loaded.
                foreach (RawTrack rt in CheckedTracks.Where(ed.MatchCandidateRawTrack))
                    librarian.LoadFile(rt.FilePath, tdList, TrackSplitMode.NoSplit);
                for (int t = 0; t < tdList.Count; t++)
                    tdList[t].Resize(ed.StartTime - TimeSpan.FromMinutes(ed.TrimMinutesPriorStart), ed.Span + TimeSpan.FromMinutes(ed.TrimMinutesPriorStart));
                librarian.SaveEvent(tdList);
                tdList.ResumeNotifications();
                // Remembers the first race's path, because the list holds the last race once the
                // loop ends.
                if (firstPath == null) firstPath = TrackLibrarian.GetEventPath(ed, false);
            }
            librarian.LoadEvent(tdList, firstPath);
            _raceEditor.ShowPanel(_nextPanel);
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            // Returns to the default panel for the list's current event, saving nothing.
            _raceEditor.ShowPanel(RaceEditor.DefaultPanelType(_raceEditor.TrackDataList.EventData));
        }

        /// <summary>
        /// List entry showing the trackee's name, start time and duration, for example "Name  10:15
        /// (02:30)".
        /// </summary>
        private class TrackItem
        {
            public readonly RawTrack RawTrack;
            public TrackItem(RawTrack rt) { RawTrack = rt; }
            public override string ToString() { return RawTrack.Trackee.Name + "  " + RawTrack.FirstTime.ToString("HH:mm") + " (" + RawTrack.Duration.ToString(@"hh\:mm") + ")"; }
        }

        /// <summary>
        /// Builds a two-column table with labels in column 0. Races are limited to 1 to 20, and the
        /// type items follow the order of _types.
        /// </summary>
        private void InitializeComponent()
        {
            this.tlp = new System.Windows.Forms.TableLayoutPanel();
            this.lbTitle = new System.Windows.Forms.Label();
            this.dtDate = new System.Windows.Forms.DateTimePicker();
            this.clbTracks = new System.Windows.Forms.CheckedListBox();
            this.nudRaces = new System.Windows.Forms.NumericUpDown();
            this.timeSplitter = new TimeSplitter();
            this.lbRaceTimes = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.cmbEventType = new System.Windows.Forms.ComboBox();
            this.flpButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btCreate = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.tlp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlp.BackColor = System.Drawing.Color.Transparent;
            this.tlp.ColumnCount = 2;
            this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.lbTitle.AutoSize = true;
            this.lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.lbTitle.Image = global::SelnoRa.View.Properties.Resources.createraces24;
            this.lbTitle.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbTitle.Padding = new System.Windows.Forms.Padding(28, 4, 0, 4);
            this.lbTitle.Text = "Create Races";
            this.tlp.Controls.Add(this.lbTitle, 0, 0);
            this.tlp.SetColumnSpan(this.lbTitle, 2);
            this.dtDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.clbTracks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clbTracks.CheckOnClick = true;
            this.clbTracks.Height = 180;
            this.nudRaces.Minimum = 1;
            this.nudRaces.Maximum = 20;
            this.nudRaces.Width = 60;
            this.timeSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.timeSplitter.Height = 60;
            this.timeSplitter.InnerSegmentsFixed = false;
            this.lbRaceTimes.AutoSize = true;
            this.tbName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbEventType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbEventType.Items.AddRange(new object[] { "Yacht Race", "Variable Laps Race", "Multi-Purpose Race", "Navigation Rally" });
            this.cmbEventType.Width = 200;
            this.btCreate.AutoSize = true;
            this.btCreate.Text = "Create Races";
            this.btCreate.Click += new System.EventHandler(this.btCreate_Click);
            this.btCancel.AutoSize = true;
            this.btCancel.Text = "Cancel";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            this.flpButtons.AutoSize = true;
            this.flpButtons.Controls.AddRange(new System.Windows.Forms.Control[] { this.btCreate, this.btCancel });
            AddRow("Date", this.dtDate, 1);
            AddRow("Tracks", this.clbTracks, 2);
            AddRow("Races", this.nudRaces, 3);
            AddRow("", this.timeSplitter, 4);
            AddRow("", this.lbRaceTimes, 5);
            AddRow("Name", this.tbName, 6);
            AddRow("Type", this.cmbEventType, 7);
            AddRow("", this.flpButtons, 8);
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tlp);
            this.Name = "CreateRaces";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void AddRow(string label, System.Windows.Forms.Control c, int row)
        {
            // The 6 px top padding lines the label up with the control beside it.
            this.tlp.Controls.Add(new System.Windows.Forms.Label { Text = label, AutoSize = true, Padding = new System.Windows.Forms.Padding(0, 6, 0, 0) }, 0, row);
            this.tlp.Controls.Add(c, 1, row);
        }

        private System.Windows.Forms.TableLayoutPanel tlp;
        private System.Windows.Forms.Label lbTitle;
        private System.Windows.Forms.DateTimePicker dtDate;
        private System.Windows.Forms.CheckedListBox clbTracks;
        private System.Windows.Forms.NumericUpDown nudRaces;
        private TimeSplitter timeSplitter;
        private System.Windows.Forms.Label lbRaceTimes;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.ComboBox cmbEventType;
        private System.Windows.Forms.FlowLayoutPanel flpButtons;
        private System.Windows.Forms.Button btCreate;
        private System.Windows.Forms.Button btCancel;
    }

    /// <summary>
    /// Another version of CreateRaces that nothing asks for by type; it works as CreateRaces.
    /// </summary>
    public class CreateRaces2 : CreateRaces, ITrackLoaderPanel
    {
        public CreateRaces2(RaceEditor raceEditor, TrackLoader.PanelType nextPanel) : base(raceEditor, nextPanel) { }
        /// <summary>
        /// Listing ITrackLoaderPanel again re-implements the interface, so calls through it get
        /// this Type. Group and Cleanup still map to the inherited members.
        /// </summary>
        public new TrackLoader.PanelType Type { get { return TrackLoader.PanelType.CreateRaces2; } }
    }
}
