/*
 * Exercises the event model and the track library against a temporary folder that
 * SELNORA_DOCUMENTS points at. The sample event XML has a gate start, a hazard, two fleets, wind,
 * upload settings and a result override. Tests read it, save it to the library, export it to ttz,
 * edit it, and load CSV and GPX tracks beside it. Round trips are checked by serialising both
 * EventData objects to XML text and comparing the strings, so any field lost on the way shows up
 * as a difference. xUnit builds a new instance per test, so each test gets its own folder and
 * environment value, and Dispose removes both.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SelnoRa.Framework;
using SelnoRa.Model;
using Xunit;

namespace SelnoRa.Tests
{
    public class ModelEventTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" form (32 hex digits) gives each instance a folder of its own.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "me_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Silver starts 300 s after Gold and sails course "1"; Gold has no course of its own and
        /// uses "1 2a-2b". The start gate's centre is at 144.90 with ends at 144.89 and 144.91. The
        /// wind entry at Offset 600 applies from 10 minutes after RefTime.
        /// </summary>
        const string EventXml = @"<?xml version=""1.0""?>
<EventData>
  <Type>GeneralRace</Type>
  <StartTime>2024-03-09T01:00:00Z</StartTime>
  <Span>3600</Span>
  <TrimMinutes>5</TrimMinutes>
  <UseFleets>1</UseFleets>
  <Course>1 2a-2b</Course>
  <Fleet name=""Gold"" offset=""0"" />
  <Fleet name=""Silver"" offset=""300"" course=""1"" />
  <GateMark><Mark><Name>Start</Name><Lat>-37.80000000</Lat><Lon>144.90000000</Lon><Color>Yellow</Color><Type>Start</Type></Mark>
    <Mark><Name>Start</Name><Lat>-37.80000000</Lat><Lon>144.89000000</Lon><Color>Yellow</Color><Type>GateMark</Type></Mark>
    <Mark><Name>Start</Name><Lat>-37.80000000</Lat><Lon>144.91000000</Lon><Color>Yellow</Color><Type>GateMark</Type></Mark></GateMark>
  <Mark><Name>1</Name><Lat>-37.78000000</Lat><Lon>144.90000000</Lon><Color>Blue</Color><Type>Rounding</Type></Mark>
  <Hazards><Mark><Name>Rock</Name><Lat>-37.79000000</Lat><Lon>144.95000000</Lon><Color>DarkOrange</Color><Type>Fixed</Type></Mark></Hazards>
  <Wind RefTime=""2024-03-09T01:00:00Z"" NominatedBearing=""200""><Entry Offset=""600"">210</Entry></Wind>
  <UploadParms cid=""3"" locked=""0"" private=""0"" raceid=""77"" rgid=""0"" seq=""1"" state=""HIDDEN""><RaceName>Heat</RaceName><Comment /><Message /></UploadParms>
  <Result name=""Tui"" code=""DSQ"" detected=""None"" finish=""0"" place=""0"" />
</EventData>";

        public ModelEventTests()
        {
            Directory.CreateDirectory(_dir);
            Environment.SetEnvironmentVariable("SELNORA_DOCUMENTS", _dir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SELNORA_DOCUMENTS", null);
            foreach (string f in Directory.GetFiles(_dir, "*", SearchOption.AllDirectories))
                File.SetAttributes(f, FileAttributes.Normal);
            Directory.Delete(_dir, true);
        }

        string Write(string name, string text)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Wraps the event in an EventData root, the same shape as the sample file, and returns the
        /// UTF-8 text for string comparison.
        /// </summary>
        static string Xml(EventData ed)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                StreamingXmlWriter xw = new StreamingXmlWriter(ms);
                xw.WriteStartElement("EventData");
                ed.Serialise(xw);
                xw.WriteEndElement();
                xw.Close();
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// Five fixes one minute apart from 01:00:00, with latitude rising 0.001 each, so the last
        /// is lat0 + 0.004 at 01:04:00. For -37.81 that gives -37.806.
        /// </summary>
        string Csv(string name, double lat0)
        {
            StringBuilder sb = new StringBuilder("#Trackee: " + name + "-Boat-Red\nINDEX,DATE,TIME,MILLISECOND,LATITUDE,LONGITUDE,\n");
            for (int i = 0; i < 5; i++)
                sb.AppendFormat("{0},2024-03-09,01:0{0}:00,000,{1:F6},144.900000,\n", i, lat0 + i * 0.001);
            return Write(name + ".csv", sb.ToString());
        }

        EventData LoadSample()
        {
            EventData ed = new EventData(Write("Event.xml", EventXml));
            // Sets the event's name context, which TtzExport later expects back as NameContext.
            ed.SetContext("Sat9 Heat 1");
            return ed;
        }

        [Fact]
        public void EventFileIsReadWithGatesHazardsFleetsAndResults()
        {
            EventData ed = LoadSample();
            GateMark start = ed.Start as GateMark;
            Assert.Equal(144.89, start.GateA.Lon, 6);
            Assert.Equal(144.91, start.GateB.Lon, 6);
            Assert.Equal("Rock", ed.ListHazards().Single().Name);
            // The hazard is listed by ListHazards but is not a course mark, so GetMark does not
            // find it.
            Assert.Null(ed.GetMark("Rock"));
            // 2a-2b appears only in the course string, so it exists as a mark but is not laid.
            Assert.False(ed.GetMark("2a-2b").IsLaid);
            Assert.IsType<GateMark>(ed.Finish);
            // "silver" in lower case still matches the Silver fleet.
            Assert.Equal(new[] { "1" }, ed.GetCourse(ed.MatchFleet("silver")));
            Assert.Equal(new[] { "1", "2a-2b" }, ed.GetCourse("Gold"));
            Assert.Equal(ed.StartTime.AddMinutes(5), ed.GetStartTime("Silver"));
            Assert.Equal(ResultCode.DSQ, ed.ResultOverrides["Tui"].Code);
            // 11 minutes after the start falls after the 600 s entry, so the bearing is 210 rather
            // than the nominated 200.
            Assert.Equal(210, ed.Wind.GetWind(ed.StartTime.AddMinutes(11)).Bearing);
            Assert.Equal(77, ed.UploadParms.RaceId);
            Assert.Equal(PublishState.Hidden, ed.UploadParms.State);
            // GetEventType reads the event file written into the test folder.
            Assert.Equal(EventData.EventType.GeneralRace, TrackLibrarian.GetEventType(_dir));
        }

        [Fact]
        public void EventSavedToLibraryLoadsBackEqual()
        {
            TrackDataList tdl = new TrackDataList();
            tdl.EventData = LoadSample();
            TrackLibrarian librarian = new TrackLibrarian();
            librarian.LoadFile(Csv("Tui", -37.81), tdl, TrackSplitMode.NoSplit);
            tdl.AddRaceEvent(new RaceEvent(new DateTime(2024, 3, 9, 0, 55, 0, DateTimeKind.Utc), RaceEventActions.Raise, "Gold", RaceEventSignals.Warning));
            string year = null;
            // The handler keeps the first argument, which must be the event's year context.
            librarian.EventUpdateEvent += (y, m) => year = y;
            librarian.SaveEvent(tdl);
            Assert.Equal(tdl.EventData.YearContext, year);

            string eventPath = TrackLibrarian.GetEventPath(tdl.EventData, false);
            TrackDataList back = new TrackDataList();
            librarian.LoadEvent(back, eventPath);
            // Event, track and race events must all come back equal from the saved event folder.
            Assert.Equal(Xml(tdl.EventData), Xml(back.EventData));
            Assert.Equal("Tui", back[0].Trackee.Name);
            Assert.Equal(tdl[0].CurrentTrack.Count, back[0].CurrentTrack.Count);
            Assert.Equal(tdl.RaceEvents, back.RaceEvents);
        }

        [Fact]
        public void LoadFileReadsGpxAndCsvTracks()
        {
            string gpx = Write("a.gpx", @"<?xml version=""1.0""?>
<gpx version=""1.1"" creator=""test"" xmlns=""http://www.topografix.com/GPX/1/1""><trk><name>Kea</name><trkseg>
<trkpt lat=""-37.800000"" lon=""144.900000""><time>2024-03-09T01:00:00Z</time></trkpt>
<trkpt lat=""-37.801000"" lon=""144.901000""><time>2024-03-09T01:00:10Z</time></trkpt>
<trkpt lat=""-37.802000"" lon=""144.902000""><time>2024-03-09T01:00:20Z</time></trkpt>
</trkseg></trk></gpx>");
            TrackDataList tdl = new TrackDataList();
            TrackLibrarian librarian = new TrackLibrarian();
            // LoadFile reports the source type found for each file and appends a track for each.
            Assert.Equal(GpsSourceType.GPX, librarian.LoadFile(gpx, tdl, TrackSplitMode.NoSplit));
            Assert.Equal(GpsSourceType.CSV, librarian.LoadFile(Csv("Tui", -37.81), tdl, TrackSplitMode.NoSplit));
            Assert.Equal(2, tdl.Count);
            Track g = tdl[0].CurrentTrack, c = tdl[1].CurrentTrack;
            Assert.Equal(3, g.Count);
            Assert.Equal(-37.802, g[g.LastIndex].lat, 6);
            Assert.Equal(5, c.Count);
            Assert.Equal(-37.806, c[c.LastIndex].lat, 6);
            Assert.Equal(new DateTime(2024, 3, 9, 1, 4, 0), c[c.LastIndex].utc);
            // An unknown extension is refused with InvalidDataException.
            Assert.Throws<InvalidDataException>(() => librarian.LoadFile(Write("x.abc", "?"), tdl, TrackSplitMode.NoSplit));
            // A GT-31 file of a header and no fixes is refused the same way, and adds nothing.
            Assert.Throws<InvalidDataException>(() => librarian.LoadFile(Write("empty.sbp", new string('\0', 64)), tdl, TrackSplitMode.NoSplit));
            // The two refused loads left the list at its two tracks.
            Assert.Equal(2, tdl.Count);
        }

        // Track tools' Delete Track: the boat leaves the list, the views are told, the active count follows.
        [Fact]
        public void DeletedTrackLeavesTheListAndTellsTheViews()
        {
            TrackDataList tdl = new TrackDataList();
            TrackLibrarian librarian = new TrackLibrarian();
            librarian.LoadFile(Csv("Tui", -37.81), tdl, TrackSplitMode.NoSplit);
            librarian.LoadFile(Csv("Kea", -37.82), tdl, TrackSplitMode.NoSplit);
            int told = 0;
            tdl.TrackDataChangedEvent += () => told++;
            // Deleting the first of two tracks raises one change event and leaves Kea as the
            // current track.
            Assert.True(tdl.Delete(0));
            Assert.Equal(1, told);
            Assert.Equal(1, tdl.ActiveCount);
            Assert.Equal("Kea", tdl.Current.Trackee.Name);
        }

        [Fact]
        public void TtzExportReadsBackEventTracksAndRaceEvents()
        {
            TrackDataList tdl = new TrackDataList();
            tdl.EventData = LoadSample();
            TrackLibrarian librarian = new TrackLibrarian();
            librarian.LoadFile(Csv("Tui", -37.81), tdl, TrackSplitMode.NoSplit);
            tdl.AddRaceEvent(new RaceEvent(new DateTime(2024, 3, 9, 0, 56, 0, DateTimeKind.Utc), RaceEventActions.Raise, "Silver", RaceEventSignals.Prep));
            string ttz = Path.Combine(_dir, "race.ttz");
            new ConvertTtx(ttz).ExportTtx(tdl);

            TrackDataList back = new TrackDataList();
            // The .ttz file is read back as TTX, with event, name context, race events and track
            // intact.
            Assert.Equal(GpsSourceType.TTX, librarian.LoadFile(ttz, back, TrackSplitMode.NoSplit));
            Assert.Equal(Xml(tdl.EventData), Xml(back.EventData));
            Assert.Equal("Sat9 Heat 1", back.EventData.NameContext);
            Assert.Equal(tdl.RaceEvents, back.RaceEvents);
            Assert.Equal(tdl[0].CurrentTrack.Count, back[0].CurrentTrack.Count);
        }

        [Fact]
        public void MarkBoatTrackMovesItsMarkAndTravelsWithTheEvent()
        {
            TrackDataList tdl = new TrackDataList();
            tdl.EventData = LoadSample();
            TrackData boat = new ConvertCsv(Csv("1", -37.70)).ConvertToTrackData(TrackSplitMode.NoSplit);
            // Marking the track as a course mark makes Add attach it to mark "1" instead of the
            // boat list, hence a count of 0.
            boat.Trackee.CraftType = Trackee.Craft.CourseMark;
            tdl.Add(boat);
            Assert.Equal(0, tdl.Count);
            Assert.Same(boat, tdl.EventData.GetMark("1").TrackData);

            string ttz = Path.Combine(_dir, "race.ttz");
            new ConvertTtx(ttz).ExportTtx(tdl);
            TrackDataList back = new TrackDataList();
            new TrackLibrarian().LoadFile(ttz, back, TrackSplitMode.NoSplit);
            Assert.Equal(0, back.Count);
            CourseMark mark = back.EventData.GetMark("1");
            Assert.Equal(5, mark.TrackData.CurrentTrack.Count);
            back.EventData.GotoTime(new DateTime(2024, 3, 9, 1, 2, 30, DateTimeKind.Utc));
            // At 01:02:30 the fixes are -37.698 (01:02) and -37.697 (01:03). The mark takes
            // -37.698, the fix at or before the time, not the interpolated -37.6975.
            Assert.Equal(-37.698, mark.Lat, 6);
        }

        [Fact]
        public void MovingAStartKeepsTheOtherStartsAndDragTimes()
        {
            EventData ed = LoadSample();
            CourseMark mark = ed.GetMark("1");
            DateTime drag = ed.StartTime.AddMinutes(20);
            mark.Drag(drag, -37.70, 144.90);
            DateTime silver = ed.GetStartTime("Silver");
            // Moving the first start 10 minutes earlier keeps Silver's absolute start, so its
            // offset from the first start grows.
            ed.SetStartLocalTime(0, ed.StartLocalTime.AddMinutes(-10));
            Assert.Equal(silver, ed.GetStartTime("Silver"));
            Assert.Equal(-37.70, mark.GetPositionAtTime(drag).Lat, 6);
            // The drag takes effect at its own time; one second earlier the mark is still at
            // -37.78.
            Assert.Equal(-37.78, mark.GetPositionAtTime(drag.AddSeconds(-1)).Lat, 6);
            // A later first start of the second fleet makes Silver the first start.
            ed.SetStartLocalTime(1, ed.StartLocalTime.AddMinutes(-5));
            // Gold is now at the original start minus 10 minutes and Silver at minus 15. The order
            // flips, and Gold's offset is 5 minutes.
            Assert.Equal("Silver", ed.FleetData[0].Name);
            Assert.Equal(TimeSpan.FromMinutes(5), ed.FleetData[1].StartOffset);
        }

        [Fact]
        public void SetCourseLaysNewMarksOnLandmarksAndDropsUnusedOnes()
        {
            EventData ed = LoadSample();
            LandMarks landMarks = new LandMarks();
            landMarks.Add(LandMark.NewWithColorString("3", -37.75, 144.85, "Red"));
            // Mark "3" did not exist, so it is laid at the landmark's position.
            ed.SetCourse("Silver", "1 3", landMarks);
            Assert.Equal(-37.75, ed.GetMark("3").Lat, 6);
            Assert.True(ed.GetMark("3").IsLaid);
            // An empty fleet name sets the course that Gold uses. 2a-2b is then on no course and
            // is dropped, while "1" stays for Silver.
            ed.SetCourse("", "3", landMarks);
            Assert.Null(ed.GetMark("2a-2b"));
            Assert.Equal(-37.78, ed.GetMark("1").Lat, 6);
            Assert.Equal("1 3", ed.GetCourseString("Silver"));
            Assert.Equal("3", ed.GetCourseString("Gold"));
        }

        [Fact]
        public void ChangingTheEventTypeLaysTheNewLineWhereTheOldOneWas()
        {
            EventData ed = LoadSample();
            // The gate's ends become the start boat and pin, and its centre becomes the start
            // location; the finish boat is created but not laid.
            ed.ChangeEventType(EventData.EventType.YachtRace);
            Assert.Null(ed.GetMark("Start"));
            Assert.Equal(144.89, ed.StartBoat.Lon, 6);
            Assert.Equal(144.91, ed.StartPin.Lon, 6);
            Assert.Equal(144.90, ed.StartLocation.Lon, 6);
            Assert.False(ed.FinishBoat.IsLaid);
            ed.ChangeEventType(EventData.EventType.GeneralRace);
            Assert.Null(ed.StartBoat);
            // Going back puts a single start mark at the old line's centre.
            Assert.Equal(144.90, ed.Start.Lon, 6);
        }

        [Fact]
        public void RenameAndTheAutoPlayList()
        {
            TrackDataList tdl = new TrackDataList();
            tdl.EventData = LoadSample();
            TrackLibrarian librarian = new TrackLibrarian();
            librarian.SaveEvent(tdl);
            string a = TrackLibrarian.GetEventPath(tdl.EventData, false);
            Assert.False(librarian.hasAutoPlayList);
            librarian.AddEventToAutoPlayList("other");
            librarian.AddEventToAutoPlayList(a);
            // The next entry is "other", the one added first.
            Assert.Equal("other", librarian.GetNextAutoPlayEventName(tdl));
            librarian.RemoveEventFromAutoPlayList("other");
            // With "other" removed, the only entry left is the saved event's own path.
            Assert.Equal(a, librarian.GetNextAutoPlayEventName(tdl));

            EventData ed = tdl.EventData;
            // Renaming moves the event folder and updates its path in the auto-play list; the old
            // folder no longer exists.
            librarian.RenameEvent(ed.YearContext, ed.MonthContext, ed.NameContext, "Sat9 Final");
            string renamed = TrackLibrary.GetEventPath(ed.YearContext, ed.MonthContext, "Sat9 Final");
            Assert.True(File.Exists(TrackLibrary.GetEventDataPath(renamed)));
            Assert.True(librarian.IsEventInAutoPlayList(renamed));
            Assert.False(Directory.Exists(a));
        }
    }
}
