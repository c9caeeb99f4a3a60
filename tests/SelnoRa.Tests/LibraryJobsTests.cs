/*
 * Drives the real main window through its library tree to check that a race saved to the track
 * library can be opened, refreshed, locked, queued for autoplay, overlaid, copied, renamed,
 * deleted, exported and filtered, and that result edits and settings last. JobUi starts each
 * MainForm against one temporary documents folder and first clears the static event handlers of
 * earlier windows. A timer then records and answers each new modal dialog with the next queued
 * action, or with OK when none is queued. Tests queue answers with Answer before the click that
 * opens the dialog, in the order the dialogs will appear. Private fields and handlers are reached
 * by reflection, and the message loop is pumped so that handlers and dialogs finish before each
 * assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using SelnoRa.Framework;
using SelnoRa.Model;
using SelnoRa.View;
using Xunit;

namespace SelnoRa.Tests
{
    // The main window as the program starts it, its unlicensed pages put back as TabPageBase.Enable
    // would with a licence; dialogs are answered as they open.
    static class JobUi
    {
        /// <summary>
        /// One folder per test run, made unique by a GUID; Start points SELNORA_DOCUMENTS at it, so
        /// the library and the exports of every test here land in it.
        /// </summary>
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "jobs_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Answers are taken first in, first out, one for each newly seen modal dialog; a dialog
        /// that finds the queue empty is given Ok.
        /// </summary>
        static readonly Queue<Action<Form>> Answers = new Queue<Action<Form>>();
        /// <summary>
        /// The time each dialog was first seen; it keeps a dialog from being answered twice and
        /// lets the timer close one still visible after 5 s.
        /// </summary>
        static readonly Dictionary<Form, DateTime> Seen = new Dictionary<Form, DateTime>();
        /// <summary>
        /// "TypeName:caption" of each dialog answered since the last Start, such as
        /// "MessageBoxForm:Saved", for tests to assert on.
        /// </summary>
        public static readonly List<string> Dialogs = new List<string>();

        static JobUi()
        {
            // Forces the static constructor of CloudServerTests, whose collection these tests
            // share, to run before this folder is made and before any window starts.
            RuntimeHelpers.RunClassConstructor(typeof(CloudServerTests).TypeHandle);
            Directory.CreateDirectory(Dir);
        }

        public static MainForm Start(params string[] args)
        {
            // Set before MainForm is built, so the library that the window opens lives under Dir.
            Environment.SetEnvironmentVariable("SELNORA_DOCUMENTS", Dir);
            // As at a program start, no window of an earlier test listens to the shared events.
            typeof(Settings).GetField("SettingsUnitsChangedEvent", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(TrackLibrarian).GetField("_eventUpdate", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Answers that a previous test did not use would otherwise be given to this window's
            // dialogs.
            Answers.Clear();
            Dialogs.Clear();
            // Closes an AboutTT form if one is open while MainForm is constructed; the timer is
            // disposed right after the constructor, so it covers only that span.
            Timer closeAbout = new Timer { Interval = 100 };
            closeAbout.Tick += (s, e) => { foreach (Form f in Application.OpenForms) if (f is AboutTT) { f.Close(); break; } };
            closeAbout.Start();
            MainForm form = new MainForm(args);
            closeAbout.Dispose();
            // Polls every 200 ms for dialogs, separately from the About timer above.
            Timer answerer = new Timer { Interval = 200 };
            answerer.Tick += (s, e) =>
            {
                // A dialog left open closes after 5 s, so a test fails instead of hanging.
                foreach (Form o in Application.OpenForms.Cast<Form>().Where(o => o.Visible && Seen.ContainsKey(o) && Seen[o] < DateTime.Now.AddSeconds(-5)).ToList())
                    o.Close();
                // Handles at most one new dialog per tick; a visible modal form other than the
                // main window that is not yet in Seen is the candidate.
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o != form && o.Visible && o.Modal && !Seen.ContainsKey(o));
                if (f == null) return;
                Seen[f] = DateTime.Now;
                Dialogs.Add(f.GetType().Name + ":" + f.Text);
                Action<Form> a = Answers.Count > 0 ? Answers.Dequeue() : Ok;
                // Posted to the main window's queue, so the answer runs after this tick handler
                // returns, from the message loop that the modal dialog is pumping.
                form.BeginInvoke((Action)(() => a(f)));
            };
            answerer.Start();
            // Tied to the window's lifetime, so this timer stops once the test disposes the form.
            form.Disposed += delegate { answerer.Dispose(); };
            form.Show();
            return form;
        }

        /// <summary>
        /// Must be called before the step that opens the dialog; queued answers are matched to
        /// dialogs in the order those dialogs appear.
        /// </summary>
        public static void Answer(Action<Form> a) { Answers.Enqueue(a); }
        /// <summary>
        /// Prefers the dialog's AcceptButton; otherwise it searches for a button whose text,
        /// without the &amp; mnemonic markers, is OK, or whose text is Save.
        /// </summary>
        public static void Ok(Form f) { (f.AcceptButton as Button ?? Find<Button>(f, b => b.Text.Replace("&", "") == "OK" || b.Text == "Save")).PerformClick(); }
        /// <summary>
        /// Found by text only; a dialog with no such button raises a NullReferenceException here.
        /// </summary>
        public static void Yes(Form f) { Find<Button>(f, b => b.Text.Replace("&", "") == "Yes").PerformClick(); }

        // The save dialog's file name box gets a path in the test folder.
        public static Action<Form> SaveAs(string name)
        {
            // The file name box is taken to be the first ComboBox whose text already contains a
            // dot, that is, a suggested file name; it is replaced by a full path under Dir and
            // then confirmed.
            return f => { Find<ComboBox>(f, c => c.Text.Length > 0 && c.Text.Contains(".")).Text = Path.Combine(Dir, name); Ok(f); };
        }

        /// <summary>
        /// Depth-first search in which each child is tested before its own descendants; returns
        /// null when nothing in the tree matches.
        /// </summary>
        public static T Find<T>(Control c, Func<T, bool> match) where T : Control
        {
            foreach (Control k in c.Controls)
            {
                T t = k as T;
                if (t != null && match(t)) return t;
                T r = Find(k, match);
                if (r != null) return r;
            }
            return null;
        }

        /// <summary>
        /// Waits ms milliseconds while processing window messages every 10 ms, so timers,
        /// BeginInvoke callbacks and dialogs run on this thread in the meantime.
        /// </summary>
        public static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        /// <summary>
        /// Walks up the base types because GetField with NonPublic and Instance does not return
        /// private fields declared on a base class; throws MissingFieldException when no type in
        /// the chain has the field.
        /// </summary>
        public static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        public static object Call(object o, string name, params object[] args)
        {
            // Event handlers are called this way with their (sender, EventArgs) arguments; a name
            // with several overloads makes GetMethod throw AmbiguousMatchException.
            return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(o, args);
        }

        /// <summary>
        /// tabs and tabPage name private fields of MainForm. The page's _isEnabled flag is set, its
        /// TabPage is put back into the TabControl if it is missing, and it is selected; the 100 ms
        /// pump lets the selection handlers run.
        /// </summary>
        public static void ShowBehindLicence(MainForm form, string tabs, string tabPage)
        {
            object page = Field<object>(form, tabPage);
            typeof(TabPageBase).GetField("_isEnabled", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, true);
            TabControl tc = Field<TabControl>(form, tabs);
            if (!tc.TabPages.Contains(((TabPageBase)page).Page)) tc.TabPages.Add(((TabPageBase)page).Page);
            tc.SelectedTab = ((TabPageBase)page).Page;
            Pump(100);
        }

        // Clicks the item of a library tree node's context menu whose text starts so.
        public static void Menu(TreeNode node, string item)
        {
            // The menu is shown before its items are read and closed before the click; First
            // throws when no item's text starts with item.
            node.ContextMenuStrip.Show(node.TreeView, 0, 0);
            ToolStripItem it = node.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text.StartsWith(item));
            node.ContextMenuStrip.Close();
            it.PerformClick();
            // Gives the handler, any queued dialog answer and the tree's refresh time to finish
            // before the caller asserts.
            Pump(300);
        }

        /// <summary>
        /// Follows node texts from the root of tvLibrary, expanding each matched node so its
        /// children are present; returns null as soon as a level has no match. Texts are compared
        /// with any \x200E characters removed.
        /// </summary>
        public static TreeNode Node(MainForm form, params string[] path)
        {
            TreeNodeCollection nodes = Field<TreeView>(form, "tvLibrary").Nodes;
            TreeNode n = null;
            foreach (string p in path)
            {
                n = nodes.Cast<TreeNode>().FirstOrDefault(x => x.Text.Replace("\x200E", "") == p);
                if (n == null) return null;
                n.Expand();
                nodes = n.Nodes;
            }
            return n;
        }

        /// <summary>
        /// Writes 60 points 10 s apart, each 0.0003 north and 0.0001 east of the last, starting
        /// from a fixed origin that dLon moves east; a track therefore spans 590 s. Returns the
        /// file's path.
        /// </summary>
        static string Gpx(string name, double dLon)
        {
            string path = Path.Combine(Dir, name + "_in.gpx");
            using (StreamWriter w = new StreamWriter(path))
            {
                w.WriteLine("<?xml version=\"1.0\"?><gpx version=\"1.1\" xmlns=\"http://www.topografix.com/GPX/1/1\"><trk><trkseg>");
                for (int i = 0; i < 60; i++)
                    w.WriteLine("<trkpt lat=\"{0:F6}\" lon=\"{1:F6}\"><time>{2:yyyy-MM-ddTHH:mm:ssZ}</time></trkpt>", -36.83 + i * 0.0003, 174.80 + dLon + i * 0.0001, new DateTime(2024, 6, 1, 10, 0, 0).AddSeconds(i * 10));
                w.WriteLine("</trkseg></trk></gpx>");
            }
            return path;
        }

        // A race made in the main window: two boats and a course of two marks, saved with File > Save to Library.
        public static EventData SaveRace(MainForm form, string name)
        {
            // The window's own list and librarian, so the save goes through the same objects the
            // menu handlers use.
            TrackDataList tdl = Field<TrackDataList>(form, "_tdList");
            TrackLibrarian lib = Field<TrackLibrarian>(form, "_trackLibrarian");
            tdl.Clear(0, "");
            // Each LoadFile appends one track to the cleared list, so the boat just loaded is
            // tdl[0] and then tdl[1].
            lib.LoadFile(Gpx("Kea", 0), tdl, TrackSplitMode.NoSplit);
            tdl[0].Trackee.Name = "Kea";
            lib.LoadFile(Gpx("Tui", 0.001), tdl, TrackSplitMode.NoSplit);
            tdl[1].Trackee.Name = "Tui";
            // Starts at the first track point, given in UTC and turned into local time, and lasts
            // an hour, which covers all 60 points.
            EventData ed = new EventData(EventData.EventType.GeneralRace, new DateTime(2024, 6, 1, 10, 0, 0, DateTimeKind.Utc).ToLocalTime(), TimeSpan.FromHours(1));
            // The course's two marks are created against the list's landmarks and laid on the next
            // lines.
            ed.SetCourse("", "M1 M2", tdl.LandMarks);
            ed.GetMark("M1").Lay(-36.82, 174.81);
            ed.GetMark("M2").Lay(-36.81, 174.80);
            // The context name is the race's name in the library; the tree files it under
            // ed.YearContext and ed.MonthContext.
            ed.SetContext(name);
            tdl.EventData = ed;
            tdl.AnalyseFull();
            // Runs the File > Save to Library handler directly with a null sender; the timer
            // answers the "Saved" message it shows.
            Call(form, "OnSaveToLibrary", null, EventArgs.Empty);
            // The browse page fills tvLibrary, which Node searches in later steps.
            ShowBehindLicence(form, "tabControlTop", "_browseTabPage");
            return ed;
        }
    }

    [Collection("Cloud")]
    public class LibraryJobsTests
    {
        [Fact]
        public void SavedRaceIsInTheLibraryAndOpensBack()
        {
            // Each test starts its own window; disposing it also disposes its dialog answerer.
            using (MainForm form = JobUi.Start())
            {
                EventData ed = JobUi.SaveRace(form, "Harbour Race");
                Assert.Contains("MessageBoxForm:Saved", JobUi.Dialogs);
                TrackDataList tdl = JobUi.Field<TrackDataList>(form, "_tdList");
                // Cleared so that the assertions below see only what Open loads.
                tdl.Clear(0, "");
                JobUi.Menu(JobUi.Node(form, ed.YearContext, ed.MonthContext, "Harbour Race"), "Open");
                // Sorted because the order in which the tracks are loaded is not checked.
                Assert.Equal(new[] { "Kea", "Tui" }, tdl.Select(td => td.Trackee.Name).OrderBy(n => n));
                Assert.Equal(new[] { "M1", "M2" }, tdl.EventData.DefaultCourse);

                // Refresh on the year lists a race filed meanwhile under another month (the library is shared: it goes again).
                string later = TrackLibrary.GetEventPath(ed.YearContext, "Dec", "Later Race");
                Directory.CreateDirectory(later);
                JobUi.Menu(JobUi.Node(form, ed.YearContext), "Refresh");
                bool listed = JobUi.Node(form, ed.YearContext, "Dec", "Later Race") != null;
                // Deleted before asserting, so the extra "Dec" folder is gone even when the
                // assertion throws.
                Directory.Delete(Path.GetDirectoryName(later), true);
                Assert.True(listed);

                // A race whose event file is corrupt is refused, and the list still tells the views of changes.
                string eventFile = TrackLibrary.GetEventDataPath(TrackLibrarian.GetEventPath(ed, false));
                // The valid content is kept and written back after the refused open, so the later
                // steps find a loadable race.
                string kept = File.ReadAllText(eventFile);
                // An unclosed root element, which cannot be parsed as XML.
                File.WriteAllText(eventFile, "<EventData>");
                JobUi.Menu(JobUi.Node(form, ed.YearContext, ed.MonthContext, "Harbour Race"), "Open");
                File.WriteAllText(eventFile, kept);
                Assert.Contains("MessageBoxForm:Unable to Load - this race may be corrupted", JobUi.Dialogs);
                Assert.True(JobUi.Field<bool>(tdl, "_notify"));
            }
        }

        [Fact]
        public void LockAutoplayOverlayCopyRenameAndDelete()
        {
            using (MainForm form = JobUi.Start())
            {
                EventData ed = JobUi.SaveRace(form, "Bay Race");
                // Year and month node texts, reused for every lookup below.
                string[] month = { ed.YearContext, ed.MonthContext };
                string path = TrackLibrarian.GetEventPath(ed, false);
                TrackLibrarian lib = JobUi.Field<TrackLibrarian>(form, "_trackLibrarian");
                TrackDataList tdl = JobUi.Field<TrackDataList>(form, "_tdList");

                JobUi.Menu(JobUi.Node(form, month[0], month[1], "Bay Race"), "Lock Race");
                Assert.True(TrackLibrarian.IsEventLocked(path));
                // Fetched again after locking, so the menu checked is the node's current one.
                TreeNode locked = JobUi.Node(form, month[0], month[1], "Bay Race");
                Assert.DoesNotContain(locked.ContextMenuStrip.Items.Cast<ToolStripItem>(), i => i.Text.StartsWith("Delete") || i.Text.StartsWith("Rename"));
                JobUi.Menu(locked, "Unlock Race");
                Assert.False(TrackLibrarian.IsEventLocked(path));

                // Adding to the autoplay list is a licensed menu entry: its handler is driven behind the check.
                JobUi.Call(JobUi.Field<object>(form, "_browseTabPage"), "HandleAddAutoPlay", new ToolStripMenuItem { Tag = JobUi.Node(form, month[0], month[1], "Bay Race").Tag }, EventArgs.Empty);
                Assert.True(lib.IsEventInAutoPlayList(path));
                JobUi.Menu(JobUi.Node(form, month[0], month[1], "Bay Race"), "Remove from Autoplay");
                Assert.False(lib.IsEventInAutoPlayList(path));

                JobUi.Menu(JobUi.Node(form, month[0], month[1], "Bay Race"), "Open");
                JobUi.Menu(JobUi.Node(form, month[0], month[1], "Bay Race"), "Overlay onto current race");
                // Open loads the race's two boats, and the overlay adds the same race's two again,
                // giving 4.
                Assert.Equal(4, tdl.Count);

                // The copy's name is the picked day's weekday and day number before the typed
                // name, hence "Sat8 Bay Race Copy".
                JobUi.Answer(f => { JobUi.Field<DateTimePicker>(f, "dtEventDate").Value = new DateTime(2024, 6, 8, 10, 0, 0); JobUi.Field<TextBox>(f, "tbEventName").Text = "Bay Race Copy"; JobUi.Ok(f); });
                JobUi.Menu(JobUi.Node(form, month[0], month[1], "Bay Race"), "Copy to new Race");
                Assert.Equal("Sat8 Bay Race Copy", tdl.EventData.NameContext);
                Assert.Equal(new[] { "M1", "M2" }, tdl.EventData.DefaultCourse);
                // A name already taken that day is refused and the dialog stays for another.
                bool copyStayed = false;
                // The first Ok with the name already used must leave DialogResult at None; the
                // same answer then types a free name and presses Ok again.
                JobUi.Answer(f => { JobUi.Field<DateTimePicker>(f, "dtEventDate").Value = new DateTime(2024, 6, 8, 10, 0, 0); TextBox tb = JobUi.Field<TextBox>(f, "tbEventName"); tb.Text = "Bay Race Copy"; JobUi.Ok(f); copyStayed = f.DialogResult == DialogResult.None; tb.Text = "Bay Race Spare"; JobUi.Ok(f); });
                JobUi.Menu(JobUi.Node(form, month[0], month[1], "Bay Race"), "Copy to new Race");
                Assert.True(copyStayed);
                Assert.Equal("Sat8 Bay Race Spare", tdl.EventData.NameContext);

                // An empty name is refused and the dialog stays (seen once the dialog's own loop has run); the new name moves the folder.
                bool stayed = false;
                JobUi.Answer(f => { TextBox tb = JobUi.Field<TextBox>(f, "tbName"); tb.Text = ""; JobUi.Ok(f); f.BeginInvoke((Action)(() => { stayed = f.Visible; tb.Text = "Bay Race Two"; JobUi.Ok(f); })); });
                // The copy is renamed, so the original Bay Race stays in place.
                JobUi.Menu(JobUi.Node(form, month[0], month[1], "Sat8 Bay Race Copy"), "Rename");
                Assert.True(stayed);
                Assert.True(Directory.Exists(TrackLibrary.GetEventPath(month[0], month[1], "Bay Race Two")));
                Assert.False(Directory.Exists(TrackLibrary.GetEventPath(month[0], month[1], "Sat8 Bay Race Copy")));

                // Confirms the delete question that the menu item asks.
                JobUi.Answer(JobUi.Yes);
                JobUi.Menu(JobUi.Node(form, month[0], month[1], "Bay Race Two"), "Delete");
                Assert.False(Directory.Exists(TrackLibrary.GetEventPath(month[0], month[1], "Bay Race Two")));
                // The node is also gone from the tree, not only the folder from the disk.
                Assert.Null(JobUi.Node(form, month[0], month[1], "Bay Race Two"));
            }
        }

        [Fact]
        public void ExportsAreReadBack()
        {
            using (MainForm form = JobUi.Start())
            {
                EventData ed = JobUi.SaveRace(form, "Export Race");
                TrackLibrarian lib = JobUi.Field<TrackLibrarian>(form, "_trackLibrarian");
                TreeNode ev = JobUi.Node(form, ed.YearContext, ed.MonthContext, "Export Race");

                // Queued before the menu click that opens the save dialog.
                JobUi.Answer(JobUi.SaveAs("race.ttz"));
                JobUi.Menu(ev, "Export race to TTZ");
                TrackDataList back = new TrackDataList();
                // Read back with the window's own librarian; two boats and the course show that
                // the archive holds both the tracks and the event.
                lib.LoadFile(Path.Combine(JobUi.Dir, "race.ttz"), back, TrackSplitMode.NoSplit);
                Assert.Equal(2, back.Count);
                Assert.Equal(new[] { "M1", "M2" }, back.EventData.DefaultCourse);

                JobUi.Answer(JobUi.SaveAs("course.gpx"));
                JobUi.Menu(ev, "Export course to GPX");
                XmlDocument course = new XmlDocument();
                course.Load(Path.Combine(JobUi.Dir, "course.gpx"));
                // The exported course lists its marks as route points with a name child.
                Assert.Contains("M2", course.GetElementsByTagName("rtept").Cast<XmlNode>().Select(n => n["name"].InnerText));

                // The tracks of an event are listed when it is clicked.
                JobUi.Call(JobUi.Field<object>(form, "_browseTabPage"), "HandleTreeNodeMouseClick", ev.TreeView, new TreeNodeMouseClickEventArgs(ev, MouseButtons.Left, 1, ev.Bounds.X + 20, ev.Bounds.Y + 2));
                // Tracks are listed under the event by their file names.
                TreeNode kea = ev.Nodes.Cast<TreeNode>().First(n => n.Text == "Kea.csv");
                foreach (string file in new[] { "kea.gpx", "kea.nmea" })
                {
                    JobUi.Answer(JobUi.SaveAs(file));
                    JobUi.Menu(kea, "Export to " + (file.EndsWith("gpx") ? "GPX" : "NMEA"));
                    Assert.Equal("Kea", JobUi.Field<TrackDataList>(form, "_tdList").Single().Trackee.Name);   // the track alone is opened
                    back = new TrackDataList();
                    lib.LoadFile(Path.Combine(JobUi.Dir, file), back, TrackSplitMode.NoSplit);
                    // All 60 points that Gpx wrote survive the export and the reload.
                    Assert.Equal(60, back.RecordCount);
                }
                JobUi.Answer(JobUi.SaveAs("kea.kml"));
                JobUi.Menu(kea, "Export to KML");
                XmlDocument kml = new XmlDocument();
                kml.Load(Path.Combine(JobUi.Dir, "kea.kml"));
                // LocalName is compared, so the check holds whatever namespace the root element
                // uses.
                Assert.Equal("kml", kml.DocumentElement.LocalName);
                Assert.NotEmpty(kml.GetElementsByTagName("coordinates"));
            }
        }

        [Fact]
        public void TypeFilterShowsOnlyThatKindOfEvent()
        {
            using (MainForm form = JobUi.Start())
            {
                EventData ed = JobUi.SaveRace(form, "Filter Race");
                ComboBox filter = JobUi.Field<ComboBox>(form, "cmbEventFilter");
                filter.SelectedIndex = 4;       // navigation rallies
                // Null means the race's node is hidden under its month while this filter is
                // chosen.
                Assert.Null(JobUi.Node(form, ed.YearContext, ed.MonthContext, "Filter Race"));
                filter.SelectedIndex = 2;       // general races
                Assert.NotNull(JobUi.Node(form, ed.YearContext, ed.MonthContext, "Filter Race"));
            }
        }

        // Fast's finish time is edited in Adjust Results' grid (Enter commits it) to after Slow's.
        // Saved, every results report lists Slow first.
        [Fact]
        public void AdjustedFinishTimeLandsOnItsBoatAndReordersTheReports()
        {
            using (MainForm form = JobUi.Start())
            {
                TrackDataList tdl = JobUi.Field<TrackDataList>(form, "_tdList");
                tdl.Clear(0, "");
                ModelAnalysisTests.Race(tdl).EventData.SetContext("Sat1 Adjust Race");
                tdl.GotoLast();
                // slow is tdl[1]'s finish cut to whole seconds, so it compares with the grid's
                // formatted text, and late is 100 s after it: a finish at 3725.8 s gives 3725 s
                // and 3825 s.
                TimeSpan slow = TimeSpan.FromSeconds((int)tdl[1].FinishTime.TotalSeconds), late = slow.Add(TimeSpan.FromSeconds(100));
                // The page's licence check empties and disables it; its lists are filled as Populate does past that check.
                JobUi.ShowBehindLicence(form, "tabControlBottom", "_reportsTabPage");
                string[] rows = null;
                JobUi.Answer(f =>
                {
                    DataGridView grid = JobUi.Field<DataGridView>(f, "gridViewList");
                    int finish = JobUi.Field<DataGridViewColumn>(f, "colFinish").Index;
                    // Fast's finish cell, typed into and left with Enter.
                    grid.CurrentCell = grid[finish, 0];
                    grid.EditingControl.Text = late.ToString();
                    // ProcessDialogKey is protected, so Enter is fed through reflection,
                    // committing the edit as the key would.
                    typeof(DataGridView).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { Keys.Enter });
                    JobUi.Pump(200);
                    // Read before Ok closes the dialog: each row's name, formatted finish and
                    // whether its result is overridden.
                    rows = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + " " + r.Cells[finish].FormattedValue + " " + ((PlaceRank)r.DataBoundItem).Result.Overridden).ToArray();
                    JobUi.Ok(f);
                });
                // Opens the dialog that the answer queued above handles.
                JobUi.Field<Button>(form, "btAdjust").PerformClick();
                // Slow now comes first, and only Fast's result is marked as overridden.
                Assert.Equal(new[] { "Slow " + slow + " False", "Fast " + late + " True" }, rows);

                ListBox reports = JobUi.Field<ListBox>(form, "listBoxReports");
                ComboBox format = JobUi.Field<ComboBox>(form, "cmbReportType");
                reports.Items.Clear();
                reports.Items.AddRange(SelnoRa.Reports.ReportFactory.ListReports(tdl.EventType));
                format.Items.Clear();
                foreach (var f in SelnoRa.Reports.DesktopReportFormatter.AvailableFormats) format.Items.Add(f.ToString());
                for (int i = 0; i < format.Items.Count; i++)
                {
                    // A second earlier than the click, so the report this click writes can be told
                    // from older Results_ files in the temp folder despite coarse file times.
                    DateTime t0 = DateTime.Now.AddSeconds(-1);
                    format.SelectedIndex = i;
                    reports.SelectedItem = "Results";
                    JobUi.Field<Button>(form, "btCreateReport").PerformClick();
                    JobUi.Pump(500);
                    // Each report is written to the temp folder as Results_ followed by a suffix
                    // and the format's lower-case name as extension.
                    string file = Directory.GetFiles(Path.GetTempPath(), "Results_*." + format.Items[i].ToString().ToLower()).First(p => File.GetLastWriteTime(p) >= t0);
                    string text = File.ReadAllText(file);
                    // Slow's index must lie between 0 and Fast's index, so Slow appears and
                    // appears before Fast.
                    Assert.InRange(text.IndexOf("Slow"), 0, text.IndexOf("Fast"));
                    Assert.Contains(late.ToString(), text);
                }
            }
        }

        [Fact]
        public void SettingAndLandmarkFromTheDialogAreKeptAtTheNextStart()
        {
            try
            {
                using (MainForm form = JobUi.Start())
                {
                    // The settings dialog is not modal, so the answer timer leaves it alone and
                    // the test drives it directly.
                    JobUi.Field<Button>(form, "btSettings").PerformClick();
                    Form dlg = Application.OpenForms.Cast<Form>().First(f => f.GetType().Name == "SettingsDialog");
                    Assert.False(dlg.Modal);
                    JobUi.Field<ComboBox>(dlg, "_cmbSpeed").SelectedItem = "Kmh";
                    // The fourth tab is selected before its NewLandmark control is searched for.
                    JobUi.Find<TabControl>(dlg, t => true).SelectedIndex = 3;
                    Control newLandmark = JobUi.Find<UserControl>(dlg, c => c is NewLandmark);
                    JobUi.Field<TextBox>(newLandmark, "tbName").Text = "Bean Rock";
                    // 36 degrees 49.9 minutes south is -(36 + 49.9 / 60) = -36.8317, checked to
                    // three places after the restart.
                    JobUi.Field<TextBox>(newLandmark, "tbLat").Text = "36 49.9S";
                    JobUi.Field<TextBox>(newLandmark, "tbLon").Text = "174 49.8E";
                    JobUi.Field<Button>(newLandmark, "btAdd").PerformClick();
                    JobUi.Find<Button>(dlg, b => b.Text == "OK").PerformClick();
                    Assert.False(dlg.Visible);
                }
                // Reset in memory, so the next start can only show km/h if it reads the saved
                // setting back.
                Settings.DefaultSpeedUnits = Settings.SpeedUnits.Knot;
                using (MainForm form = JobUi.Start())
                {
                    Assert.Equal(Settings.SpeedUnits.Kmh, Settings.DefaultSpeedUnits);
                    ILandMark lm = JobUi.Field<TrackDataList>(form, "_tdList").LandMarks.SortedLandmarks.Single(l => l.Name == "Bean Rock");
                    Assert.Equal(-36.8317, lm.Lat, 3);
                }
            }
            finally
            {
                // Runs even when an assertion throws: knots are saved again so later tests start
                // with the usual units.
                using (MainForm form = JobUi.Start())
                {
                    Settings.DefaultSpeedUnits = Settings.SpeedUnits.Knot;
                    JobUi.Field<SaveData>(form, "_saveData").Save();
                }
            }
        }

        [Fact]
        public void RenameToAnExistingOrMissingEventIsRefused()
        {
            // No window is started here, so the variable is set directly for TrackLibrary's paths
            // to resolve under Dir.
            Environment.SetEnvironmentVariable("SELNORA_DOCUMENTS", JobUi.Dir);
            Directory.CreateDirectory(TrackLibrary.GetEventPath("2020", "Jan", "A"));
            Directory.CreateDirectory(TrackLibrary.GetEventPath("2020", "Jan", "B"));
            TrackLibrarian lib = new TrackLibrarian();
            // Refused because the target B already exists.
            Assert.False(lib.RenameEvent("2020", "Jan", "A", "B"));
            // Refused because the source C does not exist.
            Assert.False(lib.RenameEvent("2020", "Jan", "C", "D"));
            // A is left where it was after both refusals.
            Assert.True(Directory.Exists(TrackLibrary.GetEventPath("2020", "Jan", "A")));
        }
    }
}
