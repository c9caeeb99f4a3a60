/*
 * Runs the client's cloud, licence, error-report and map-tile services against a CloudServer on
 * loopback. The static constructor sets the environment before the client singletons are first
 * created, then hooks two Replies recorders to their RequestCompleteEvent. Each test starts
 * requests, blocks in Replies.Await until the matching completion is recorded, and checks the
 * status and context object it carries. Csv, Race and Publish build a QStarz CSV track, a race
 * around it and its upload, and every test shares Dir, Wcs and the singletons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using SelnoRa.Framework;
using SelnoRa.Model;
using SelnoRa.Model.MapServer;
using SelnoRa.Stubs;
using Xunit;

namespace SelnoRa.Tests
{
    // Runs alone: it points the program's data folder (XDG_DATA_HOME, Mono) and its server (SELNORA_SERVER)
    // at this test's temp folder and at the stand-in cloud server started here on loopback.
    [CollectionDefinition("Cloud", DisableParallelization = true)]
    public class CloudCollection { }

    [Collection("Cloud")]
    public class CloudServerTests
    {
        class Replies
        {
            /// <summary>
            /// Every completed request, with its status read at completion time and the context
            /// passed with the event; the list is also the monitor that waiters sleep on.
            /// </summary>
            readonly List<Tuple<WebCloudConnection, HttpStatusCode, object>> _done = new List<Tuple<WebCloudConnection, HttpStatusCode, object>>();

            /// <summary>
            /// Handler for RequestCompleteEvent; PulseAll wakes every waiting Await so each
            /// rechecks its own predicate against the new entry.
            /// </summary>
            public void On(WebCloudConnection wcc, object context)
            {
                lock (_done) { _done.Add(Tuple.Create(wcc, wcc.StatusCode, context)); Monitor.PulseAll(_done); }
            }

            /// <summary>
            /// Entries are never removed, so a reply that completed before Await was called is
            /// still found, and two calls may match the same entry. Each Monitor.Wait releases the
            /// lock for up to 20 s, and the timer restarts whenever another reply arrives.
            /// </summary>
            public Tuple<WebCloudConnection, HttpStatusCode, object> Await(Func<WebCloudConnection, bool> match)
            {
                lock (_done)
                {
                    Tuple<WebCloudConnection, HttpStatusCode, object> reply;
                    while ((reply = _done.FirstOrDefault(r => match(r.Item1))) == null)
                        Assert.True(Monitor.Wait(_done, 20000), "no reply");
                    return reply;
                }
            }

            /// <summary>
            /// Matches the Id of a connection against the int that a service call returned when the
            /// request was started.
            /// </summary>
            public Tuple<WebCloudConnection, HttpStatusCode, object> Await(int id)
            {
                return Await(wcc => wcc.Id == id);
            }
        }

        /// <summary>
        /// The GUID in "N" format (32 hex digits, no hyphens) gives each run its own folder for app
        /// data, server files and generated tracks.
        /// </summary>
        internal static readonly string Dir = Path.Combine(Path.GetTempPath(), "cloud_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Cloud records WebCloudService completions and Licence records WebLicenseService
        /// completions, so each Await searches only its own service's replies.
        /// </summary>
        static readonly Replies Cloud = new Replies(), Licence = new Replies();
        static readonly WebCloudService Wcs;

        static CloudServerTests()
        {
            // Port 0 lets the OS pick a free loopback port; the listener is stopped at once so
            // that port can be named as the server address.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Environment.SetEnvironmentVariable("SELNORA_SERVER", "http://127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Dir, "appdata"));
            // Both variables are set before any singleton is created, so the server address and
            // data folder the client reads come from this run; the server's port is taken back
            // from WebServer.BaseSecureUrl.
            new CloudServer(new Uri(WebServer.BaseSecureUrl).Port, Path.Combine(Dir, "server")).Start();
            // The client registers first, so its handlers have run by the time a reply is recorded here.
            SynchronizationContext.SetSynchronizationContext(null);
            WebClientId.Instance();
            Wcs = WebCloudService.Instance();
            Wcs.RequestCompleteEvent += Cloud.On;
            WebLicenseService.Instance().RequestCompleteEvent += Licence.On;
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so the context is cleared on each test's
        /// thread as well as in the static constructor.
        /// </summary>
        public CloudServerTests()
        {
            SynchronizationContext.SetSynchronizationContext(null);
        }

        // A QStarz CSV track of five points a minute apart, heading south from lat.
        internal static string Csv(string name, DateTime start, double lat = -37.8)
        {
            // The header's LastTime is start plus 4 minutes and MinLat is lat − 0.004; with lat
            // −37.8 that is MinLat −37.804 and MaxLat −37.8, and the trackee line reads
            // name-Boat-Red.
            var sb = new StringBuilder(string.Format(CultureInfo.InvariantCulture, "#Trackee: {0}-Boat-Red\n#FirstTime: {1:yyyy-MM-ddTHH:mm:ssZ}\n#LastTime: {2:yyyy-MM-ddTHH:mm:ssZ}\n#MinLat: {3}\n#MaxLat: {4}\n#MinLon: 144.9\n#MaxLon: 144.9\n"
                + "INDEX,DATE,TIME,MILLISECOND,LATITUDE,LONGITUDE,\n", name, start, start.AddMinutes(4), lat - 0.004, lat));
            // Point i is at start + i minutes and lat − i·0.001, so the fifth point is at −37.804,
            // the last latitude the track search test checks.
            for (int i = 0; i < 5; i++)
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0},{1:yyyy-MM-dd},{1:HH:mm:ss},000,{2:F6},144.900000,\n", i, start.AddMinutes(i), lat - i * 0.001);
            // The folder is named by start.Ticks, so tracks with different starts never share a
            // folder, while a second call with the same start and name overwrites the file.
            string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Dir, start.Ticks.ToString())).FullName, name + ".csv");
            File.WriteAllText(path, sb.ToString());
            return path;
        }

        /// <summary>
        /// Event.xml sits directly in Dir and is rewritten on each call; its Span of 600 fits the
        /// end time ten minutes after start that the regatta test expects.
        /// </summary>
        internal static TrackDataList Race(DateTime start, string name = "Sat9 Heat 1")
        {
            string xml = Path.Combine(Dir, "Event.xml");
            File.WriteAllText(xml, "<?xml version=\"1.0\"?><EventData><Type>GeneralRace</Type><StartTime>" + start.ToString("yyyy-MM-ddTHH:mm:ssZ")
                + "</StartTime><Span>600</Span><TrimMinutes>5</TrimMinutes></EventData>");
            var tdl = new TrackDataList { EventData = new EventData(xml) };
            tdl.EventData.SetContext(name);
            // A single Tui track read without splitting becomes the race's only entry.
            new TrackLibrarian().LoadFile(Csv("Tui", start), tdl, TrackSplitMode.NoSplit);
            return tdl;
        }

        /// <summary>
        /// Uploads tdl as "Heat 1", published Online into regatta rgid (0 where no regatta is
        /// wanted), and returns the race id the server reports.
        /// </summary>
        static int Publish(TrackDataList tdl, int rgid)
        {
            var parms = new UploadRaceParms(WebClientId.Instance().ClientId, "Heat 1", "", false, false, 0, rgid, 1, false, PublishState.Online, "");
            var reply = Cloud.Await(Wcs.UploadRace(tdl, parms));
            Assert.Equal(HttpStatusCode.OK, reply.Item2);
            // The id is the first run of digits in parentheses in the reply's context string, e.g.
            // "… (42)" gives 42; without one the Value is empty and int.Parse throws, failing the
            // test.
            return int.Parse(Regex.Match((string)reply.Item3, @"\((\d+)\)").Groups[1].Value);
        }

        [Fact]
        public void ClientRegistersThenUpdatesWithoutALicence()
        {
            WebClientId client = WebClientId.Instance();
            // Registration runs in the background after Instance, so the id is polled for; it must
            // also be the first line of the ClientId file in the licence folder.
            DeviceTests.Until(() => client.ClientId != 0);
            Assert.Equal(client.ClientId.ToString(), File.ReadAllLines(TrackLibrary.LicenseDir + "ClientId")[0]);

            int id = client.ClientId;
            // With an id already held, registering again is expected to go out as an UpdateClient
            // request and leave the id unchanged.
            client.RegisterClient();
            Assert.Equal(HttpStatusCode.OK, Cloud.Await(wcc => wcc.ServiceType == WebServer.ServiceType.UpdateClient).Item2);
            Assert.Equal(id, client.ClientId);
            Assert.Equal("", client.Error);
            Assert.Equal(0, client.TlicId);
            Assert.Equal(0, Register.AppCode);
        }

        [Fact]
        public void LicenceRequestsAreRefusedAndTheProgramStaysUnlicensed()
        {
            WebClientId client = WebClientId.Instance();
            bool upgraded = false;
            client.LicenseUpgradedEvent += (s, e) => upgraded = true;
            // The server refuses both licence requests with 403, so neither LicenseUpgradedEvent
            // nor a .lic file nor registration data may result.
            var update = Licence.Await(client.LicenseService.GetUpdatedLicense(client.ClientId));
            var fresh = Licence.Await(client.LicenseService.GetNewLicense(client.ClientId, "ANY-CODE"));
            Assert.Equal(HttpStatusCode.Forbidden, update.Item2);
            Assert.Equal(HttpStatusCode.Forbidden, fresh.Item2);
            Assert.IsNotType<WebLicenseService.LicenseData>(update.Item3);
            Assert.False(upgraded);
            Assert.Equal(0, Register.AppCode);
            Assert.Equal("", Register.Name);
            Assert.Empty(Directory.GetFiles(TrackLibrary.LicenseDir, "*.lic"));
        }

        [Fact]
        public void PublishedRaceIsListedInItsRegattaAndLoadsBack()
        {
            DateTime start = new DateTime(2024, 3, 9, 1, 0, 0, DateTimeKind.Utc);
            TrackDataList tdl = Race(start);
            int raceId = Publish(tdl, 7);

            // The regatta listing comes back as the reply's context; the race is picked out by the
            // id Publish parsed.
            var regattas = (WebRegattaData)Cloud.Await(Wcs.GetRegattaData(7)).Item3;
            WebRegattaData.RaceMeta race = regattas.regattas.Single().races.Single(r => r.raceid == raceId);
            Assert.Equal("Heat 1", race.name);
            Assert.Equal(start, race.GetStartUtc());
            Assert.Equal(start.AddMinutes(10), race.GetEndUtc());

            var back = new TrackDataList();
            // A null context is what a successful load is expected to carry here.
            Assert.Null(Cloud.Await(Wcs.LoadRace(back, raceId, "Heat 1", null)).Item3);
            Assert.Equal("Tui", back.Single().Trackee.Name);
            Assert.Equal(5, back[0].CurrentTrack.Count);
            Assert.Equal(start, back.EventData.StartTime);
        }

        [Fact]
        public void UploadedTrackMatchesItsRaceAndIsFoundAroundIt()
        {
            DateTime start = new DateTime(2024, 4, 13, 2, 0, 0, DateTimeKind.Utc);
            // Regatta 0 is passed when the race belongs to no regatta.
            int raceId = Publish(Race(start), 0);
            var raw = new RawTrack(Csv("Kea", start));
            Assert.Equal(HttpStatusCode.OK, Cloud.Await(Wcs.UploadTrack(raw, false, new[] { raceId })).Item2);

            // The matching-races query sends the same raw track, and the race found by id must
            // list Kea as its only track.
            var matches = (WebCloudService.MatchingRaces)Cloud.Await(Wcs.GetMatchingRaces(new[] { raw })).Item3;
            Assert.Equal(new[] { "Kea" }, matches.races.Single(r => r.raceid == raceId).tracks);

            // The tile at WebServer.TileZoom that holds the track's start point; the second search
            // moves five tiles east and must come back empty.
            TilePos tp = TilePos.CreateFromLatLon(-37.8, 144.9, WebServer.TileZoom);
            var found = new TrackDataList();
            Assert.Null(Cloud.Await(Wcs.GetTracks(found, start, TimeSpan.FromMinutes(10), (int)tp.XIndex, (int)tp.YIndex, 1)).Item3);
            Assert.Equal("Kea", found.Single().Trackee.Name);
            Assert.Equal(-37.804, found[0].CurrentTrack[found[0].CurrentTrack.LastIndex].lat, 6);

            var elsewhere = new TrackDataList();
            Cloud.Await(Wcs.GetTracks(elsewhere, start, TimeSpan.FromMinutes(10), (int)tp.XIndex + 5, (int)tp.YIndex, 1));
            Assert.Empty(elsewhere);
        }

        [Fact]
        public void LiveUpdateAddsTracksUploadedToTheRaceSinceItsLastRecord()
        {
            DateTime start = new DateTime(2024, 5, 11, 3, 0, 0, DateTimeKind.Utc);
            int raceId = Publish(Race(start), 0);
            // Kea is uploaded into the race after it was published, starting five minutes after
            // the race start.
            Cloud.Await(Wcs.UploadTrack(new RawTrack(Csv("Kea", start.AddMinutes(5))), false, new[] { raceId }));
            var live = new TrackDataList();
            Cloud.Await(Wcs.LoadRace(live, raceId, "Heat 1", null));
            live.RequestLiveUpdate();
            // The live update is awaited by service type and by live being its context, since
            // several GetRaceUpdate replies may be recorded over the run.
            Assert.Equal(HttpStatusCode.OK, Cloud.Await(wcc => wcc.ServiceType == WebServer.ServiceType.GetRaceUpdate && wcc.Context == live).Item2);
            Assert.Equal(new[] { "Tui", "Kea" }, live.Select(td => td.Trackee.Name));
            Assert.Equal(5, live[1].CurrentTrack.Count);

            // New event data in an update is taken up: its mark moves reach the list's views, and the race stays.
            EventData update = Race(start).EventData;
            CourseMark moved = null;
            live.CourseMarkMovedEvent += (mark, lat, lon) => moved = mark;
            Assert.True(live.ApplyUpdate(new TrackDataList { EventData = update }));
            // The mark is moved only after ApplyUpdate, so the event reaching live shows it now
            // follows the new EventData's marks.
            update.Start.Lay(-37.9, 144.9);
            Assert.Same(update.Start, moved);
            Assert.Equal(raceId, live.RaceId);
        }

        [Fact]
        public void SignInWithACodeFetchesProfileAndPictureThenSignsOut()
        {
            // Exchanging the code "ann" signs in, and the profile fetched next is expected under
            // that user name.
            Cloud.Await(Wcs.ExchangeAppLoginCode("ann", null));
            Assert.True(WebServer.LoggedIn);
            Assert.Null(Cloud.Await(Wcs.GetProfile()).Item3);
            Assert.Equal("ann", WebServer.Profile.UserName);
            // The decoder callback builds the photo from the downloaded stream.
            Cloud.Await(Wcs.GetPicture(s => new Bitmap(s)));
            Assert.IsType<Bitmap>(WebServer.Profile.Photo);
            Cloud.Await(Wcs.Logout());
            Assert.False(WebServer.LoggedIn);
        }

        [Fact]
        public void ErrorReportsAreSentThenDeleted()
        {
            WebReportError.GenerateReport(new InvalidOperationException("boom"), "what happened", null);
            Assert.NotEmpty(WebReportError.ListReports());
            // SendReports returns true on success and the sent reports are deleted from disk.
            Assert.True(WebReportError.SendReports());
            Assert.Empty(WebReportError.ListReports());
        }

        [Fact]
        public void MapTilesComeThroughTheServerCacheRoute()
        {
            // Tile bytes are decoded into a Bitmap; the tile is fetched in the background, so
            // GetTile is polled until it returns one.
            var maps = new WebMapServer<Bitmap>(MapDefs.eTileSource.HereMaps, 10, new DummySecondaryCache(), b => new Bitmap(new MemoryStream(b)));
            TilePos tp = TilePos.CreateFromLatLon(-37.8, 144.9, 12);
            DeviceTests.Until(() => maps.GetTile(tp) != null);
            Assert.Null(maps.CopyrightFetchUrl);
        }
    }
}
