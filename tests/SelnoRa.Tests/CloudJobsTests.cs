using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;
using SelnoRa.View;
using SelnoRa.View.Cloud;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SelnoRa.Tests
{
    // The cloud dialog as the program opens it (CloudServiceForm + controller), against the stand-in server
    // that CloudServerTests starts on loopback. Signed in with a code, as CloudWebForm's login page would be.
    [Collection("Cloud")]
    public class CloudJobsTests : IDisposable
    {
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "cloudjobs_" + Guid.NewGuid().ToString("N"));
        static WebCloudService Wcs { get { return WebCloudService.Instance(); } }

        public CloudJobsTests()
        {
            RuntimeHelpers.RunClassConstructor(typeof(CloudServerTests).TypeHandle);
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("SELNORA_DOCUMENTS", Dir);
            _previous = SynchronizationContext.Current;
            // Mono's WinForms context posts to the thread that first made a control, which may be another test's.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(UiThread);
            if (!WebServer.LoggedIn) Wcs.ExchangeAppLoginCode("kim", null);
            Pump(() => WebServer.LoggedIn);
        }

        readonly SynchronizationContext _previous;

        // Other tests on this thread keep their own context: connections post their replies to the one current
        // when they are made.
        public void Dispose()
        {
            WindowsFormsSynchronizationContext.AutoInstall = true;
            SynchronizationContext.SetSynchronizationContext(_previous);
        }

        // Replies come back on the test thread, as on the program's UI thread.
        class Queue : SynchronizationContext
        {
            readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
            public override void Post(SendOrPostCallback d, object state) { _posted.Enqueue(() => d(state)); }
            public void Run() { Action a; while (_posted.TryDequeue(out a)) a(); }
        }
        static readonly Queue UiThread = new Queue();

        static void Pump(Func<bool> done)
        {
            for (int i = 0; i < 1000 && !done(); i++) { UiThread.Run(); Application.DoEvents(); Thread.Sleep(20); }
            Assert.True(done());
        }

        static object Send(Func<int> request)
        {
            object reply = null;
            int id = 0;
            WebCloudService.RequestComplete on = (wcc, context) => { if (wcc.Id == id) { reply = context ?? ""; } };
            Wcs.RequestCompleteEvent += on;
            id = request();
            Pump(() => reply != null);
            Wcs.RequestCompleteEvent -= on;
            return reply;
        }

        static ICloudServiceController New(string controller, params object[] args)
        {
            Type type = typeof(CloudServiceForm).Assembly.GetType("SelnoRa.View.Cloud." + controller);
            return (ICloudServiceController)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        static CloudServiceForm Open(ICloudServiceController controller)
        {
            var form = new CloudServiceForm(controller);
            form.Show();
            return form;
        }

        static Control Find(Control c, string name) { return c.Controls.Find(name, true)[0]; }
        static void Click(Control c, string name) { ((Button)Find(c, name)).PerformClick(); }
        static string Message(CloudServiceForm form) { return Find(form, "lbMessage").Text; }
        static string[] Log(CloudServiceForm form) { return ((ListBox)Find(form, "lbLog")).Items.Cast<string>().ToArray(); }

        // A race saved into the library and opened from it, as the library tree does.
        static TrackDataList Race(string name, DateTime start)
        {
            TrackDataList tdl = CloudServerTests.Race(start, name);
            var librarian = new TrackLibrarian();
            librarian.SaveEvent(tdl);
            var race = new TrackDataList();
            librarian.LoadEvent(race, TrackLibrarian.GetEventPath(tdl.EventData, false));
            return race;
        }

        static int Publish(TrackDataList tdl, int rgid)
        {
            var parms = new UploadRaceParms(WebClientId.Instance().ClientId, "Heat 1", "", false, false, 0, rgid, 1, false, PublishState.Online, "");
            return int.Parse(Regex.Match((string)Send(() => Wcs.UploadRace(tdl, parms)), @"\((\d+)\)").Groups[1].Value);
        }

        [Fact]
        public void PublishWizardPublishesToTheHomePageThenRepublishesIntoARegatta()
        {
            DateTime start = new DateTime(2024, 6, 8, 1, 0, 0, DateTimeKind.Utc);
            Publish(Race("Heat 1", start.AddHours(-2)), 12);
            TrackDataList tdl = Race("Sat9 Heat 1", start);

            CloudServiceForm form = Open(New("PublishController", tdl, "Sat9 Heat 1"));
            Pump(() => form.Panel is CloudServicePanelPublish4);
            Click(form.Panel, "btNext");
            Pump(() => Message(form) == "Upload Successful");
            int homeId = tdl.EventData.UploadParms.RaceId;
            Assert.NotEqual(0, homeId);
            form.Close();

            // A published race opens at the last step; Back leads through the regatta steps.
            form = Open(New("PublishController", tdl, "Sat9 Heat 1"));
            Pump(() => form.Panel is CloudServicePanelPublish4);
            Click(form.Panel, "btBack");
            Pump(() => form.Panel is CloudServicePanelPublish1);
            Click(form.Panel, "btNext");
            Pump(() => form.Panel is CloudServicePanelPublish2);
            var regattas = (ComboBox)Find(form.Panel, "cmbRegattas");
            regattas.SelectedItem = regattas.Items.Cast<WebRegattaData.RegattaInfo>().Single(r => r.rgmeta.rgid == 12);
            Click(form.Panel, "btNext");
            Pump(() => form.Panel is CloudServicePanelPublish3);
            Assert.Equal("Heat 1", ((CloudServicePanelPublish3)form.Panel).Regatta.races.Single().name);
            Click(form.Panel, "btNext");
            Pump(() => form.Panel is CloudServicePanelPublish4);
            Click(form.Panel, "btNext");
            Pump(() => Message(form) == "Upload Successful");
            form.Close();

            int raceId = tdl.EventData.UploadParms.RaceId;
            Assert.NotEqual(homeId, raceId);
            var saved = new EventData(TrackLibrary.GetEventDataPath(TrackLibrarian.GetEventPath(tdl.EventData, false)));
            Assert.Equal(raceId, saved.UploadParms.RaceId);
            var regatta = ((WebRegattaData)Send(() => Wcs.GetRegattaData(12))).regattas.Single();
            Assert.Equal(new[] { "Heat 1", "Sat9 Heat 1" }, regatta.races.Select(r => r.name));
            Assert.Equal(2, regatta.races.Single(r => r.raceid == raceId).seq);

            // Signed out, a sign-in page left without signing in ends the wizard.
            Send(() => Wcs.Logout());
            using (var closer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                closer.Tick += (s, e) => { foreach (CloudWebForm f in Application.OpenForms.OfType<CloudWebForm>().ToList()) f.Close(); };
                closer.Start();
                form = Open(New("PublishController", tdl, "Sat9 Heat 1"));
                Pump(() => form.IsDisposed);
            }
            Wcs.ExchangeAppLoginCode("kim", null);
            Pump(() => WebServer.LoggedIn);
        }

        [Fact]
        public void GetRaceTracksMergesOnlyTracksWithNewNames()
        {
            DateTime start = new DateTime(2024, 6, 15, 1, 0, 0, DateTimeKind.Utc);
            TrackDataList tdl = Race("Sun Heat 2", start);
            Send(() => Wcs.UploadTrack(new RawTrack(CloudServerTests.Csv("Tui", start)), false, new int[0]));
            Send(() => Wcs.UploadTrack(new RawTrack(CloudServerTests.Csv("Kea", start.AddMinutes(2))), false, new int[0]));

            CloudServiceForm form = Open(New("GetRaceTracksController", tdl, new TrackLibrarian(), "Sun Heat 2"));
            Pump(() => form.Panel is CloudServicePanelGetRaceTracks);
            ((CheckBox)Find(form.Panel, "cbReplaceExisting")).Checked = false;
            Click(form.Panel, "btNext");
            Pump(() => Message(form) == "Added 1 new matching track");
            Assert.Equal(new[] { "Added new track: " + tdl[1].Trackee.Moniker }, Log(form));
            form.Close();
            Assert.Equal(new[] { "Tui", "Kea" }, tdl.Select(td => td.Trackee.Name));
            Assert.Equal(2, TrackLibrarian.GetTrackPaths(TrackLibrarian.GetEventPath(tdl.EventData, false)).Length);

            // Replace on loaded tracks with no race: the downloaded tracks take their place.
            var loose = new TrackDataList();
            new TrackLibrarian().LoadFile(CloudServerTests.Csv("Moa", start), loose, TrackSplitMode.NoSplit);
            new TrackLibrarian().LoadFile(CloudServerTests.Csv("Ruru", start.AddMinutes(2)), loose, TrackSplitMode.NoSplit);
            form = Open(New("GetRaceTracksController", loose, new TrackLibrarian(), "Race"));
            Pump(() => form.Panel is CloudServicePanelGetRaceTracks);
            Click(form.Panel, "btNext");
            Pump(() => Message(form) == "Added 2 matching tracks");
            form.Close();
            Assert.Equal(new[] { "Tui", "Kea" }, loose.Select(td => td.Trackee.Name));
        }

        [Fact]
        public void LoadFromCloudGetsMyRecentTracksOrTheTracksAroundASelectedOne()
        {
            DateTime recent = DateTime.UtcNow.AddMinutes(-30);
            recent = recent.AddTicks(-(recent.Ticks % TimeSpan.TicksPerSecond));
            Send(() => Wcs.UploadTrack(new RawTrack(CloudServerTests.Csv("Moa", recent)), false, new int[0]));
            var mine = new TrackDataList();
            CloudServiceForm form = Open(new GetTracksController(mine, DateTime.Now - TimeSpan.FromHours(2), TimeSpan.FromHours(2)));
            Pump(() => form.Panel is CloudServicePanelGetTracks3);
            Assert.True(((CloudServicePanelGetTracks3)form.Panel).UseHoursOld);
            Click(form.Panel, "btNext");
            Pump(() => Message(form) == "Loaded 1 track");
            form.Close();
            Assert.Equal("Moa", mine.Single().Trackee.Name);

            DateTime start = new DateTime(2024, 6, 22, 1, 0, 0, DateTimeKind.Utc);
            Send(() => Wcs.UploadTrack(new RawTrack(CloudServerTests.Csv("Kaka", start.AddMinutes(1))), false, new int[0]));
            Send(() => Wcs.UploadTrack(new RawTrack(CloudServerTests.Csv("Weka", start, -34.5)), false, new int[0]));
            var near = new TrackDataList();
            form = Open(new GetTracksController(near, new RawTrack(CloudServerTests.Csv("Tui", start))));
            Pump(() => form.Panel is CloudServicePanelGetTracks3);
            Click(form.Panel, "btNext");
            Pump(() => Message(form) == "Loaded 1 track");
            form.Close();
            Assert.Equal("Kaka", near.Single().Trackee.Name);
        }

        [Fact]
        public void SendTracksAddsTheAcceptedTracksToTheMatchingRace()
        {
            DateTime start = new DateTime(2024, 6, 29, 1, 0, 0, DateTimeKind.Utc);
            TrackDataList tdl = Race("Sat Heat 3", start);
            int raceId = Publish(tdl, 0);
            var raw = new RawTrack(CloudServerTests.Csv("Kea", start.AddMinutes(1)));

            CloudServiceForm form = Open(new TrackUploadController(new[] { raw }, new TrackDataList()));
            Pump(() => form.Panel is CloudServicePanelQuestion && form.Panel.Visible);
            Assert.Equal("Found matching race: Heat 1", Find(form.Panel, "lbTitle").Text);
            Click(form.Panel, "btYes");
            Pump(() => form.IsDisposed);
            Assert.True(raw.Uploaded);      // the Track Loader lists it as uploaded

            var race = new TrackDataList();
            Send(() => Wcs.LoadRace(race, raceId, "Heat 1", null));
            race.RequestLiveUpdate();
            Pump(() => race.Count == 2);
            Assert.Equal("Kea", race[1].Trackee.Name);
        }

        [Fact]
        public void ScheduleUploadSendsTheNicknamedRowsToTheChosenScheduledRace()
        {
            DateTime start = DateTime.UtcNow.AddHours(1);
            start = start.AddTicks(-(start.Ticks % TimeSpan.TicksPerSecond));
            int raceId = Publish(Race("Sun Live", start), 0);
            using (MainForm main = JobUi.Start())
            using (var pump = new System.Windows.Forms.Timer { Interval = 20 })
            {
                pump.Tick += (s, e) => UiThread.Run();
                pump.Start();
                File.WriteAllText(Path.Combine(TrackLibrary.TrackRoot, "CompetitorSchedule_Club.csv"), "NAME,NICKNAME\nKea,kea-1\nTui,\n");
                JobUi.Answer(f =>
                {
                    ListBox races = JobUi.Find<ListBox>(f, l => true);
                    Pump(() => races.Items.Count > 0);
                    races.SelectedItem = races.Items.Cast<WebRegattaData.RaceMeta>().Single(r => r.raceid == raceId);
                    JobUi.Find<RadioButton>(f, r => r.Text.StartsWith("Replace")).Checked = true;
                    JobUi.Ok(f);
                });
                JobUi.Call(JobUi.Field<object>(main, "_browseTabPage"), "HandleScheduleUpload", new ToolStripMenuItem { Tag = "CompetitorSchedule_Club.csv" }, EventArgs.Empty);
                Pump(() => JobUi.Dialogs.Any(d => d.EndsWith(":Competitor Schedule Uploaded")));
            }
            var schedules = JObject.Parse(File.ReadAllText(Path.Combine(CloudServerTests.Dir, "server", "state.json")))["Schedules"];
            var rows = JArray.Parse((string)schedules[raceId.ToString()]);
            Assert.Equal("kea-1", (string)rows.Single()["nickname"]);
            Assert.Equal("Kea", (string)rows.Single()["trkname"]);

            // A schedule saved with a comma in a boat's details reads back with the details and handicap in place.
            Trackee kea = new Trackee("Kea") { Details = "J/24, blue" };
            kea.SetTcc(EventData.CourseType.Inshore, 0.9);
            var schedule = new TrackeeSchedule("CompetitorSchedule_Commas.csv");
            schedule.SetTrackee(kea, "kea-1");
            schedule.Save();
            Trackee back = new TrackeeSchedule("CompetitorSchedule_Commas.csv").FindTrackee("Kea");
            Assert.Equal("J/24, blue", back.Details);
            Assert.Equal(0.9, back.GetTcc(EventData.CourseType.Inshore));
        }

        [Fact]
        public void ViewRaceLoadsThePublishedRaceAndClosingCancelsIt()
        {
            DateTime start = new DateTime(2024, 7, 6, 1, 0, 0, DateTimeKind.Utc);
            int raceId = Publish(Race("Sat Heat 4", start), 0);
            var list = new TrackDataList();
            CloudServiceForm form = Open(new ViewRaceController(list, raceId, "Heat 1"));
            Pump(() => form.IsDisposed);
            Assert.Equal("Tui", list.Single().Trackee.Name);
            Assert.Equal(start, list.EventData.StartTime);

            // Each cancelled load lets its connection go: the host allows two at a time.
            for (int i = 0; i < 3; i++)
            {
                form = Open(new ViewRaceController(list, raceId, "Heat 1"));
                Pump(() => Message(form) == "Loading Race Heat 1...");
                form.Close();
                Thread.Sleep(500);
                UiThread.Run();
            }
            Assert.Empty(list);
            Assert.NotNull(Send(() => Wcs.GetRegattaData(0)));
        }
    }
}
