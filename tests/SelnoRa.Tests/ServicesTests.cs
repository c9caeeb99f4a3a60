/*
 * Checks library services that run without the main form: settings and landmarks restored from one
 * saved XML file, licence gating, event folder naming, the Legs report and KML export. Each test
 * gets a fresh temporary folder, set as SELNORA_DOCUMENTS in the constructor and removed in
 * Dispose, so the library's paths resolve inside it. OneBoat builds a small analysed race from a
 * CSV track and an event file, and the report and export tests share it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using SelnoRa.Framework;
using SelnoRa.Framework.Modules;
using SelnoRa.Model;
using SelnoRa.Reports;
using Xunit;

namespace SelnoRa.Tests
{
    // Settings are static and SELNORA_DOCUMENTS is process-wide: these tests run on their own.
    [CollectionDefinition("Services", DisableParallelization = true)]
    public class ServicesCollection { }

    [Collection("Services")]
    public class ServicesTests : IDisposable
    {
        /// <summary>
        /// A new folder name for each instance; xUnit builds one instance per test, so tests never
        /// share a folder.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "sv_" + Guid.NewGuid().ToString("N"));

        public ServicesTests()
        {
            Directory.CreateDirectory(_dir);
            Environment.SetEnvironmentVariable("SELNORA_DOCUMENTS", _dir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SELNORA_DOCUMENTS", null);
            Directory.Delete(_dir, true);
        }

        static SaveData Start(string path, LandMarks landMarks)
        {
            // Sections are added before Restore so it can fill each from the file; the returned
            // object is kept for a later Save.
            SaveData saveData = new SaveData(path);
            saveData.AddSection(Settings.Core);
            saveData.AddSection(Settings.Analysis);
            saveData.AddSection(Settings.Gps);
            saveData.AddSection(Settings.Rally);
            saveData.AddSection(Settings.Browser);
            // Landmarks join as a named section with a write delegate and a read delegate, not as
            // a settings object.
            saveData.AddSection("LandMarks", landMarks.Serialise, landMarks.ImportFromXmlReader);
            saveData.Restore();
            return saveData;
        }

        [Fact]
        public void SettingsAndLandMarksComeBackAtNextStart()
        {
            string path = Path.Combine(_dir, "SaveData.xml");
            LandMarks landMarks = new LandMarks();
            SaveData saveData = Start(path, landMarks);
            // Coordinates are given to eight decimals so the round trip can be checked at that
            // precision.
            landMarks.Add(LandMark.NewWithColorString("Buoy A", 50.12345678, -1.23456789, "Red"));
            Settings.DefaultLengthUnits = Settings.LengthUnits.LengthFeet;
            Settings.HandicapMode = Settings.Handicap.ThreeTierTCC;
            Settings.Analysis.FinishWindow = TimeSpan.FromMinutes(30);
            Settings.Gps.ComPort = "/dev/ttyUSB0";
            Settings.Rally.ScheduleCustomCol2 = "Sail No";
            Settings.Rally.ScheduleCustomCol2Enabled = true;
            Settings.Browser.SetOpenMonths("2024", new List<string> { "Mar" });
            saveData.Save();
            // Sets values unlike the saved ones. Running it before the restore shows that the
            // asserts read the file, and running it again in finally keeps these static settings
            // from carrying into other tests.
            Action reset = () =>
            {
                Settings.DefaultLengthUnits = Settings.LengthUnits.Meter;
                Settings.HandicapMode = Settings.Handicap.None;
                Settings.Analysis.FinishWindow = TimeSpan.Zero;
                Settings.Gps.ComPort = null;
                Settings.Rally.ScheduleCustomCol2 = "";
                Settings.Rally.ScheduleCustomCol2Enabled = false;
                Settings.Browser.ResetBrowseTree();
            };
            try
            {
                reset();

                LandMarks restored = new LandMarks();
                Start(path, restored);
                // Feet comes back named "ft", and the handicap saved as ThreeTierTCC is expected
                // back as FACTOR3.
                Assert.Equal("ft", Settings.DefaultLengthUnitsName);
                Assert.Equal(Settings.Handicap.FACTOR3, Settings.HandicapMode);
                Assert.Equal(TimeSpan.FromMinutes(30), Settings.Analysis.FinishWindow);
                Assert.Equal("/dev/ttyUSB0", Settings.Gps.ComPort);
                Assert.True(Settings.Rally.ScheduleCustomCol2Enabled);
                Assert.Equal("Sail No", Settings.Rally.ScheduleCustomCol2);
                Assert.True(Settings.Browser.IsMonthOpen("2024", "Mar"));
                Assert.False(Settings.Browser.IsMonthOpen("2024", "Apr"));
                ILandMark mark = restored.SortedLandmarks.Single();
                Assert.Equal("Buoy A", mark.Name);
                Assert.Equal("Red", mark.Color);
                Assert.Equal(50.12345678, mark.Lat, 8);
                Assert.Equal(-1.23456789, mark.Lon, 8);
            }
            finally
            {
                reset();
            }
        }

        [Fact]
        public void WithNoLicenceTheGatedJobsStayShut()
        {
            // A schedule file placed in the library root still lists nothing while AppCode is 0.
            File.WriteAllText(Path.Combine(TrackLibrary.TrackRoot, "CompetitorSchedule_Club.csv"), "Name\n");
            Assert.Equal(0, Register.AppCode);
            Assert.Empty(TrackeeSchedule.ListSchedules());
            Assert.Empty(Modules.CurrentLicensedFeatureNames(Register.AppCode));
            // Each feature sets bit 1 << its number in the code; the Track and LogEdit bits come
            // back as those names, in that order.
            Assert.Equal(new[] { "Track", "LogEdit" }, Modules.CurrentLicensedFeatureNames(1 << (int)Feature.Track | 1 << (int)Feature.LogEdit));
            // The trial install leaves AppCode at 0 and Name empty.
            Register.InstallTrialLicense(32, "Ann", "Lee", "2001-01-31");
            Assert.Equal(0, Register.AppCode);
            Assert.Equal("", Register.Name);
        }

        [Fact]
        public void EventNamesAreCheckedAgainstTheLibrary()
        {
            DateTime start = new DateTime(2024, 3, 9, 14, 0, 0);
            // "ddd%d" gives the short day name and then the day number without a leading zero; the
            // % keeps "dddd" from being read as the full day name.
            string folder = start.ToString("ddd%d") + " Heat 1";
            string path = TrackLibrary.CreateEventPath(start, folder);
            Assert.Equal(TrackLibrary.GetEventPath("2024", start.ToString("MMM"), folder), path);
            Assert.True(Directory.Exists(path));
            Assert.Equal(new[] { "2024" }, TrackLibrary.RootFolders());
            Assert.Equal(new[] { folder }, TrackLibrary.EventFolders("2024", start.ToString("MMM")));
            // A name that matches the existing folder ignoring case, or one that is blank, yields
            // "", while a slash is replaced by an underscore.
            Assert.Equal("", TrackLibrary.ValidateCandidateEventName(start, "heat 1"));
            Assert.Equal("", TrackLibrary.ValidateCandidateEventName(start, "  "));
            Assert.Equal("Heat_2", TrackLibrary.ValidateCandidateEventName(start, "Heat/2"));
            TrackLibrary.DeleteEvent("2024", start.ToString("MMM"), folder);
            Assert.False(Directory.Exists(path));
        }

        TrackDataList OneBoat()
        {
            // Five fixes a minute apart, each 0.001° of latitude north of the last, at a fixed
            // longitude.
            StringBuilder sb = new StringBuilder("#Trackee: Tui-Boat-Red\nINDEX,DATE,TIME,MILLISECOND,LATITUDE,LONGITUDE,\n");
            for (int i = 0; i < 5; i++)
                sb.AppendFormat("{0},2024-03-09,01:0{0}:00,000,{1:F6},144.900000,\n", i, -37.81 + i * 0.001);
            string csv = Path.Combine(_dir, "Tui.csv");
            File.WriteAllText(csv, sb.ToString());
            string eventXml = Path.Combine(_dir, "Event.xml");
            File.WriteAllText(eventXml, "<EventData><Type>GeneralRace</Type><StartTime>2024-03-09T01:00:00Z</StartTime><Span>3600</Span></EventData>");
            TrackDataList tdl = new TrackDataList();
            // Event data is set before the track loads and is analysed, so the fixes are measured
            // against this race's start and its 3600 s span.
            tdl.EventData = new EventData(eventXml);
            new TrackLibrarian().LoadFile(csv, tdl, TrackSplitMode.NoSplit);
            tdl.AnalyseFull();
            return tdl;
        }

        [Fact]
        public void LegsReportIsWrittenInAnOfferedFormat()
        {
            TrackDataList tdl = OneBoat();
            Assert.Contains("Legs", ReportFactory.ListReports(tdl.EventType));
            Assert.Contains(ReportOutputFormat.Csv, DesktopReportFormatter.AvailableFormats);
            // An unknown report name gives null rather than a writer.
            Assert.Null(ReportFactory.CreateReporter(tdl, "Nothing"));
            ReportWriter writer = ReportFactory.CreateReporter(tdl, "Legs");
            Assert.True(writer.Ready);
            string path = writer.CreateReport(ReportOutputFormat.Csv);
            try
            {
                string[] lines = File.ReadAllLines(path);
                Assert.Equal("Boat,Leg,Time,Distance (m),Speed (Knots)", lines[0]);
                // Leg01 covers 4 × 0.001° of latitude ≈ 445 m in 240 s, and 445 / 240 × 3600 /
                // 1852 ≈ 3.60 knots.
                Assert.Equal(new[] { "Tui,Before Race,00:00:00,0,0.00", "Tui,Leg01,00:04:00,445,3.60" }, lines.Skip(1));
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void KmlExportDrawsEachTrackThroughTheShippedStyleSheet()
        {
            string kml = new ConvertKml(Path.Combine(_dir, "race.kml")).ConvertFromTrackData("Heat", OneBoat());
            XmlDocument doc = new XmlDocument();
            doc.Load(kml);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            // KML elements sit in the KML 2.2 default namespace, so XPath needs a prefix bound to
            // it.
            ns.AddNamespace("k", "http://www.opengis.net/kml/2.2");
            Assert.Equal("Heat", doc.SelectSingleNode("/k:kml/k:Document/k:name", ns).InnerText);
            string line = doc.SelectSingleNode("//k:Folder/k:Placemark[k:name='Tui']/k:LineString/k:coordinates", ns).InnerText;
            // There is one coordinate tuple per fix, and KML puts longitude first, so the first
            // tuple starts with 144.9.
            Assert.Equal(5, line.Trim().Split(' ').Length);
            Assert.StartsWith("144.9", line.Trim().Split(' ')[0]);
        }
    }
}
