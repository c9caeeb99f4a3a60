/*
 * Tests the Track Loader window's panels on their own: dropping GPX files, filtering the loaded
 * list, splitting tracks into saved races, editing a race's marks, start, fleets, handicap and
 * wind, overriding results, and thinning or deleting a track. Each test makes its own documents
 * folder in the constructor, and Dispose restores the variable. A 50 ms timer closes message
 * boxes, recording their captions, and offers every other open form to the queued answer
 * functions, dropping each answer that reports it handled a form. Handlers behind licence checks
 * are called by reflection through JobUi's helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;
using SelnoRa.View;
using Xunit;

namespace SelnoRa.Tests
{
    // The Track Loader window and its panels as the main window opens them. SELNORA_DOCUMENTS is
    // process-wide, so these run in the collection of the other main-window tests and put it back.
    [Collection("Cloud")]
    public class LoaderTests : IDisposable
    {
        /// <summary>
        /// The day the tracks are recorded on; races are filed under its year and month, and the
        /// expected names "2026", "Dec" and "Sat12" follow from it.
        /// </summary>
        static readonly DateTime Day = new DateTime(2026, 12, 12);
        readonly string _dir = Path.Combine(Path.GetTempPath(), "loader_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so that Dispose can put the process-wide variable back.
        /// </summary>
        readonly string _oldDocs = Environment.GetEnvironmentVariable("SELNORA_DOCUMENTS");
        readonly List<string> _messages = new List<string>();
        // Answers to the next modal dialogs: each is tried on every open form until it handles one.
        readonly List<Func<Form, bool>> _answers = new List<Func<Form, bool>>();
        /// <summary>
        /// Ticks every 50 ms while a test waits inside a modal dialog or a pumped loop.
        /// </summary>
        readonly Timer _closer = new Timer { Interval = 50 };
        TrackDataList _tdList;
        /// <summary>
        /// Set by the close callback that LoaderFor passes to each loader.
        /// </summary>
        bool _closed;

        public LoaderTests()
        {
            Directory.CreateDirectory(_dir);
            Environment.SetEnvironmentVariable("SELNORA_DOCUMENTS", _dir);
            // Message boxes are noted by caption and closed, as a user would.
            _closer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if (f.GetType().Name == "MessageBoxForm") { _messages.Add(f.Text); f.Close(); }
                    else _answers.RemoveAll(a => a(f));
            };
            _closer.Start();
        }

        public void Dispose()
        {
            _closer.Dispose();
            Environment.SetEnvironmentVariable("SELNORA_DOCUMENTS", _oldDocs);
        }

        static object Get(object o, string name) { return JobUi.Field<object>(o, name); }

        /// <summary>
        /// The handler receives the object itself as its sender.
        /// </summary>
        static void Call(object o, string method) { JobUi.Call(o, method, o, EventArgs.Empty); }

        /// <summary>
        /// Yields every descendant control, each parent before its children.
        /// </summary>
        static IEnumerable<Control> All(Control c)
        {
            foreach (Control x in c.Controls) { yield return x; foreach (Control y in All(x)) yield return y; }
        }

        // Picks the file in the next open-file dialog (Mono's dialog form: file type and file name combos, Open button).
        void OpenFile(string path)
        {
            _answers.Add(f =>
            {
                if (f.GetType().Name != "DialogForm") return false;
                // Only a combo whose type is exactly ComboBox counts, not a subclass; the last
                // such combo takes the path.
                All(f).OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text = path;
                All(f).OfType<Button>().First(b => b.Text == "Open").PerformClick();
                return true;
            });
        }

        // A boat hovering below the start line from 09:50, sailing north from 10:00 to 50.81 and back.
        string Gpx(string name, double lonOffset)
        {
            StringBuilder sb = new StringBuilder("<?xml version=\"1.0\"?><gpx version=\"1.1\" xmlns=\"http://www.topografix.com/GPX/1/1\"><trk><trkseg>");
            double lat = 50.7995;
            // 481 points, 5 s apart, over 40 minutes from 09:50.
            for (int s = 0; s <= 40 * 60; s += 5)
            {
                DateTime t = Day.AddHours(9).AddMinutes(50).AddSeconds(s);
                // 12.5 / 111320 turns 12.5 m into degrees of latitude, about 0.000112; the boat
                // holds still for the first 600 s, moves 2.5 m/s north until s reaches 1200, then
                // returns.
                if (s > 600) lat += (s < 1200 ? 1 : -1) * 12.5 / 111320;
                sb.AppendFormat("<trkpt lat=\"{0:F7}\" lon=\"{1:F7}\"><time>{2:yyyy-MM-ddTHH:mm:ssZ}</time></trkpt>",
                    lat, -1.3 + lonOffset, t.ToUniversalTime());
            }
            string path = Path.Combine(_dir, name + "-race.gpx");
            File.WriteAllText(path, sb.Append("</trkseg></trk></gpx>").ToString());
            return path;
        }

        TrackLoader LoaderFor(TrackDataList tdList)
        {
            TrackLoader loader = new TrackLoader(tdList, new TrackLibrarian(), new RawTracks(), null, new TrackPlotter(),
                new SaveData(Path.Combine(_dir, "SaveData.xml")), () => _closed = true);
            loader.Show();
            return loader;
        }

        // The loader as MainForm.btTrackLoader_Click makes it, with three files dropped one by one.
        TrackLoader LoaderWithTracks()
        {
            TrackLoader loader = LoaderFor(_tdList = new TrackDataList());
            loader.SetGroup(TrackLoader.PanelGroup.TrackLoader);
            foreach (string file in new[] { Gpx("Kiwi", 0), Gpx("Tui", 0.0002), Gpx("Moa", -0.0002) })
                loader.HandleDragDrop(null, Drop(file));
            return loader;
        }

        static DragEventArgs Drop(params string[] files)
        {
            // A FileDrop data object, as a drag from the file manager carries.
            return new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
        }

        // Create Races from the tracks' 09:50 to 10:30 split into races, the first start moved to 10:00.
        void CreateRace(TrackLoader loader, string name, int races)
        {
            loader.RaceEditor.ShowPanel(TrackLoader.PanelType.CreateRaces);
            object panel = Get(loader, "_rePanel");
            // The panel's time splitter, whose first segment start is moved to 10:00 below.
            TimeSplitter splitter = (TimeSplitter)Get(panel, "timeSplitter");
            ((NumericUpDown)Get(panel, "nudRaces")).Value = races;
            splitter.SetSegmentStart(0, TimeSpan.FromHours(10));
            ((TextBox)Get(panel, "tbName")).Text = name;
            // Runs the Create button's handler with the panel as sender.
            Call(panel, "btCreate_Click");
        }

        [Fact]
        public void LoadedTracksListsDroppedFilesThroughTheFilters()
        {
            TrackLoader loader = LoaderWithTracks();
            LoadedTracks panel = (LoadedTracks)Get(loader, "_tlPanel");
            ListView list = (ListView)Get(panel, "lvTracks");
            // Each drop is its own batch, so Just Loaded lists the last file only.
            Assert.True(((CheckBox)Get(panel, "cbJustLoaded")).Checked);
            // Moa was dropped last, so it is the whole of the last batch.
            Assert.Equal("Moa", list.Items.Cast<ListViewItem>().Single().Text);
            ((CheckBox)Get(panel, "cbJustLoaded")).Checked = false;
            Assert.Equal(new[] { "Kiwi", "Moa", "Tui" }, list.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(n => n));
            ((TextBox)Get(panel, "tbSearch")).Text = "kiw";
            Assert.Equal("Kiwi", list.Items.Cast<ListViewItem>().Single().Text);
            list.Items[0].Selected = true;
            Assert.Equal("Kiwi", panel.SelectedTrack.Trackee.Name);
            // Only one dropped file of a known type is accepted.
            DragEventArgs two = Drop(Gpx("A", 0), Gpx("B", 0));
            // Reset to None first, so the assertion shows that the handler did not raise it.
            two.Effect = DragDropEffects.None;
            loader.HandleDragEnter(null, two);
            Assert.Equal(DragDropEffects.None, two.Effect);
            loader.Close();
        }

        [Fact]
        public void CreateRacesSavesEachRaceAndLoadsTheFirstForReplay()
        {
            TrackLoader loader = LoaderWithTracks();
            // A name of blanks only is refused with the "Race Name" message, and nothing is saved.
            CreateRace(loader, "  ", 2);
            Assert.Contains("Race Name", _messages);
            Assert.False(Directory.Exists(Path.Combine(TrackLibrary.TrackRoot, "2026")));
            CreateRace(loader, "Cup", 2);
            string[] events = TrackLibrary.EventFolders("2026", "Dec");
            // Each race is named with the day prefix and a number after the given name.
            Assert.Equal(new[] { "Sat12 Cup 1", "Sat12 Cup 2" }, events);
            // Each race folder holds all three tracks.
            Assert.All(events, e => Assert.Equal(3, TrackLibrarian.GetTrackPaths("2026", "Dec", e).Length));
            Assert.Equal("Sat12 Cup 1", _tdList.EventData.NameContext);
            Assert.Equal(Day.AddHours(10), _tdList.EventData.StartLocalTime);
            Assert.Equal(TimeSpan.FromMinutes(10), _tdList.EventData.Span);
            Assert.Equal(3, _tdList.Count);
            // The loader closed itself after creating the races.
            Assert.True(_closed);
        }

        [Fact]
        public void EditRaceLaysTheCourseMovesTheStartAndSaves()
        {
            TrackLoader loader = LoaderWithTracks();
            CreateRace(loader, "Cup", 1);
            // A new loader over the same list, now holding the first created race.
            loader = LoaderFor(_tdList);
            // The panel chosen for this event is expected to be EditRace, which the cast below
            // assumes.
            loader.RaceEditor.ShowPanel(RaceEditor.DefaultPanelType(_tdList.EventData));
            EditRace edit = (EditRace)Get(loader, "_rePanel");
            ((ComboBox)Get(edit, "cmbCourse")).Text = "W";
            // A course of the single mark W.
            Call(edit, "HandleSetCourse");
            ListView marks = (ListView)Get(edit, "lvMarks");
            // The start and finish lines run 0.002 degrees of longitude from boat to pin, the
            // finish 0.0001 south of the start, with W about a kilometre north.
            foreach (var m in new[] { ("StartBoat", "50.8", "-1.299"), ("StartPin", "50.8", "-1.301"), ("FinishBoat", "50.7999", "-1.299"),
                ("FinishPin", "50.7999", "-1.301"), ("W", "50.8095", "-1.3") })
            {
                marks.Items.Cast<ListViewItem>().Single(i => i.Text == m.Item1).Selected = true;
                ((TextBox)Get(edit, "tbMarkLat")).Text = m.Item2;
                ((TextBox)Get(edit, "tbMarkLon")).Text = m.Item3;
                Call(edit, "HandleApplyLatLon");
            }
            Assert.Equal(50.8095, _tdList.EventData.GetMark("W").Lat, 6);
            ((MaskedTextBox)Get(edit, "tbStartTime")).Text = "10:01:00";
            // The leave handler reads the masked text and moves the start.
            Call(edit, "HandleEventStartTextLeave");
            Assert.Equal(Day.AddHours(10).AddMinutes(1), _tdList.EventData.StartLocalTime);
            // Save is shown only with a licence; the click behind that check saves and closes.
            Call(edit, "btSaveEvent_Click");
            // Save closed and disposed the loader.
            Assert.True(loader.IsDisposed);
            // Opened again from the library, the race is analysed on the new course: start, W, finish.
            TrackDataList reopened = new TrackDataList();
            // A single race is saved without a number after its name.
            new TrackLibrarian().LoadEvent(reopened, TrackLibrary.GetEventPath("2026", "Dec", "Sat12 Cup"));
            Assert.True(reopened.EventData.GetMark("W").IsLaid);
            Assert.Equal(Day.AddHours(10).AddMinutes(1), reopened.EventData.StartLocalTime);
            Assert.Equal(3, reopened[0].CurrentTrack.Legs.Count);

            // As a general race the start is a gate: the end chosen alone goes where the editor puts it.
            loader = LoaderFor(_tdList);
            loader.RaceEditor.ShowPanel(TrackLoader.PanelType.EditRace);
            edit = (EditRace)Get(loader, "_rePanel");
            ((ComboBox)Get(edit, "cmbEventType")).SelectedIndex = 2;
            GateMark start = (GateMark)_tdList.EventData.GetMark("Start");
            double gateBLat = start.GateB.Lat;
            marks = (ListView)Get(edit, "lvMarks");
            marks.Items.Cast<ListViewItem>().Single(i => i.Text == "Start").Selected = true;
            ((RadioButton)Get(edit, "rbGateA")).PerformClick();
            ((TextBox)Get(edit, "tbMarkLat")).Text = "50.8001";
            Call(edit, "HandleApplyLatLon");
            Assert.Equal(50.8001, start.GateA.Lat, 6);
            // The other end, B, keeps its latitude.
            Assert.Equal(gateBLat, start.GateB.Lat, 6);
            loader.Close();
        }

        [Fact]
        public void AdjustResultsAppliesAnOverrideThatCancelUndoes()
        {
            TrackLoader loader = LoaderWithTracks();
            CreateRace(loader, "Cup", 1);
            using (AdjustResultsDialog dialog = new AdjustResultsDialog(_tdList))
            {
                ((AdjustResultsList)Get(dialog, "_arList"))[0].Code = ResultCode.DNF;
                // Apply writes the override to the event at once.
                Call(dialog, "btApply_Click");
                Assert.Single(_tdList.EventData.ResultOverrides);
                dialog.Show();
                dialog.Close();
            }
            // Showing and closing the dialog without OK took the applied override back out.
            Assert.Empty(_tdList.EventData.ResultOverrides);
        }
    

        [Fact]
        public void EditRaceOptionsAddAFleetSetAHandicapAndImportWind()
        {
            TrackLoader loader = LoaderWithTracks();
            CreateRace(loader, "Cup", 1);
            loader = LoaderFor(_tdList);
            loader.RaceEditor.ShowPanel(TrackLoader.PanelType.EditRace);
            EditRace edit = (EditRace)Get(loader, "_rePanel");
            // Starts, fleets and handicaps are shown with a club licence only; their handlers are driven here.
            ((CheckBox)Get(edit, "cbFleets")).Checked = true;
            // Matches only an AddEditFleet form; the assignment's value is the non-null string, so
            // the chain goes on to the click, and the true result marks this answer as used.
            _answers.Add(f => f is AddEditFleet && (((TextBox)Get(f, "tbFleetName")).Text = "Red") != null && Click(f, "btAddEdit"));
            Call(edit, "btAddStart_Click");
            Assert.Contains("Red", _tdList.EventData.GetFleets(), StringComparer.OrdinalIgnoreCase);
            ((ComboBox)Get(edit, "cmbHandicap")).SelectedIndex = (int)Settings.Handicap.TCC;
            ((TextBox)Get(edit, "tbTcc")).Text = "1.05";
            Call(edit, "tbTcc_Leave");
            // The allowance is stored on the current boat for the event's handicap course type.
            Assert.Equal(1.05, _tdList.Current.Trackee.GetTcc(_tdList.EventData.HandicapCourseType));
            string csv = Path.Combine(_dir, "wind.csv");
            // Two good rows and one row that cannot be read; only the two bearings come back.
            File.WriteAllText(csv, "TIME,BEARING,SPEED\n2026-12-12 10:00:00,350,20\n2026-12-12 10:10:00,10,25\nbad,,\n");
            // Queued before the click that opens the file dialog.
            OpenFile(csv);
            Call(edit, "btImportWind_Click");
            Assert.Equal(new[] { 350, 10 }, _tdList.EventData.Wind.ListWindEntries().Select(w => w.Bearing));
            loader.Close();
        }

        [Fact]
        public void TrackToolsThinAndDeleteTheCurrentTrack()
        {
            TrackLoader loader = LoaderWithTracks();
            CreateRace(loader, "Cup", 1);
            loader = LoaderFor(_tdList);
            loader.RaceEditor.ShowPanel(TrackLoader.PanelType.EditRace);
            EditRace edit = (EditRace)Get(loader, "_rePanel");
            // The current track's point count before thinning.
            int points = _tdList.CurrentTrack.Count;
            // One answer thins the track and then closes the same TrackTools form.
            _answers.Add(f => f is TrackTools && Click(f, "btThinTrack") && Click(f, "btClose"));
            Call(edit, "btTrkTools_Click");
            // Thinning about halves the points: within one of points / 2.
            Assert.InRange(_tdList.CurrentTrack.Count, points / 2 - 1, points / 2 + 1);
            string name = _tdList.Current.Trackee.Name;
            _answers.Add(f => f is TrackTools && Click(f, "btDeleteTrack"));
            Call(edit, "btTrkTools_Click");
            // The delete leaves two of the three tracks.
            Assert.Equal(2, _tdList.Count);
            Assert.DoesNotContain(name, Enumerable.Range(0, 2).Select(i => _tdList[i].Trackee.Name));
            loader.Close();
        }

        /// <summary>
        /// Returns true so the click can end an &amp;&amp; chain in an answer function.
        /// </summary>
        static bool Click(Form f, string button)
        {
            ((Button)Get(f, button)).PerformClick();
            return true;
        }
    }
}
