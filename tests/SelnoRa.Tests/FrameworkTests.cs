/*
 * Tests framework helpers one at a time: StreamingXmlReader's delegate handoff and abort, distance
 * and bearing under both calculation methods, latitude/longitude text, date strings, NMEA framing
 * and reading, and the NMEA, GPX, SBP and CSV converters round-tripped through temporary files.
 * Some tests change process-wide state: custom stats they define remain in StatDictionary, and the
 * distance method is put back to Rhumb in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SelnoRa.Framework;
using SelnoRa.Model;
using Xunit;

namespace SelnoRa.Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// Logs every element start and end seen, prefixed by its name; a parent hands each Child
        /// element to a new child recorder, and a Stop end aborts parsing.
        /// </summary>
        private class Recorder : XmlDelegate
        {
            public readonly List<string> Log;
            private readonly string _name;
            public Recorder(string name, List<string> log) { _name = name; Log = log; }

            public void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader)
            {
                string a;
                // TryGetValue leaves a null when the element has no n attribute, so no " n=" part
                // is logged.
                attributes.TryGetValue("n", out a);
                Log.Add(_name + "<" + elementName + (a != null ? " n=" + a : ""));
                if (_name == "parent" && elementName == "Child")
                    reader.RegisterAndUseDelegate(new Recorder("child", Log), "Child");
            }

            public void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
            {
                // CurrentAttributes still holds the ending element's attributes, which is why
                // Child's end logs n=x and Leaf's does not.
                Log.Add(_name + ">" + elementName + "=" + content + (reader.CurrentAttributes.ContainsKey("n") ? " n=" + reader.CurrentAttributes["n"] : ""));
                if (elementName == "Stop")
                    reader.AbortParsing();
            }
        }

        [Fact]
        public void XmlReaderHandsChildElementToChildDelegateAndAborts()
        {
            string xml = "<Doc><Root><Child n=\"x\"><Leaf>text</Leaf><Empty/></Child><After> </After><Stop/><Never/></Root></Doc>";
            List<string> log = new List<string>();
            using (StreamingXmlReader xr = new StreamingXmlReader(new MemoryStream(Encoding.UTF8.GetBytes(xml))))
            {
                xr.RegisterAndUseDelegate(new Recorder("parent", log), "Root");
                xr.Parse();
            }
            // After's single space is logged as empty content, and <Empty/> gives both a start and
            // an end; Never is missing because parsing stopped at Stop's end.
            Assert.Equal(new[] { "parent<Root", "parent<Child n=x", "child<Child n=x", "child<Leaf", "child>Leaf=text", "child<Empty", "child>Empty=",
                "child>Child= n=x", "parent>Child= n=x", "parent<After", "parent>After=", "parent<Stop", "parent>Stop=" }, log);
        }

        [Fact]
        public void DistanceAndBearingBetweenKnownPoints()
        {
            // One degree of longitude on the equator is about 111195 m on a mean Earth radius of
            // 6371 km.
            Assert.Equal(111195, TtMath.ComputeDistance(0, 0, 0, 1), 0);
            Assert.Equal(90, TtMath.ComputeAngle(0, 0, 0, 1), 6);
            Assert.Equal(180, TtMath.ComputeAngle(0, 0, -1, 0), 6);
            double lat, lon;
            TtMath.ComputeLatLon(-37.8, 144.9, 5000, 225, out lat, out lon);
            Assert.Equal(5000, TtMath.ComputeDistance(-37.8, 144.9, lat, lon), 3);
            // Under the rhumb method a course along the 60° N parallel is due east.
            Assert.Equal(90, TtMath.ComputeAngle(60, 0, 60, 10), 6);
            Settings.DistanceCalculationMethod = Settings.DistCalculationMethod.GreatCircle;
            try
            {
                // The great-circle initial bearing from 60° N 0° to 60° N 10° is about 85.7°, not
                // 90; on the equator both methods give the same distance.
                Assert.Equal(85.7, TtMath.ComputeAngle(60, 0, 60, 10), 1);
                Assert.Equal(111195, TtMath.ComputeDistance(0, 0, 0, 1), 0);
                TtMath.ComputeLatLon(-37.8, 144.9, 5000, 225, out lat, out lon);
                Assert.Equal(225, TtMath.ComputeAngle(-37.8, 144.9, lat, lon), 1);
            }
            finally
            {
                // Put back in finally so later tests run under Rhumb even when an assert fails.
                Settings.DistanceCalculationMethod = Settings.DistCalculationMethod.Rhumb;
            }
            // The turn wraps through north: 10° to 350° is −20, not 340, and 350° to 10° is +20.
            Assert.Equal(-20, TtMath.Veer(10, 350));
            Assert.Equal(20.0, TtMath.Veer(350.0, 10.0), 9);
        }

        [Fact]
        public void LatLonTextRoundTripsAndRejectsJunk()
        {
            Assert.Equal(-37.8123456, TtMath.ParseLat(TtMath.FormatLatitude(-37.8123456)), 1e-5);
            Assert.Equal(144.9999999, TtMath.ParseLon(TtMath.FormatLongitude(144.9999999)), 1e-5);
            // A W suffix makes the value negative.
            Assert.Equal(-0.5, TtMath.ParseLon("0.5W"), 9);
            Assert.True(double.IsNaN(TtMath.ParseLat("abc")));
            // Text that is not a number, or a latitude past 90, gives NaN rather than throwing.
            Assert.True(double.IsNaN(TtMath.ParseLat("95")));
        }

        [Fact]
        public void DateStringsKeepUtcAndFixedWidths()
        {
            DateTime utc = new DateTime(2024, 5, 1, 3, 4, 5, 67, DateTimeKind.Utc);
            // Milliseconds are written as three digits with a Z suffix.
            Assert.Equal("2024-05-01T03:04:05.067Z", DateUtils.UtcToStringWithMs(utc));
            // The no-milliseconds form loses the 67 ms, so parsing it back gives 03:04:05.000.
            Assert.Equal(utc.AddMilliseconds(-67), DateUtils.DateFromDateTimeString(DateUtils.UtcToStringNoMs(utc)));
            Assert.Equal(DateTimeKind.Utc, DateUtils.DateFromDateTimeString("2024-05-01T03:04:05Z").Kind);
            // The Unix time round trip also drops the milliseconds.
            Assert.Equal(utc, DateUtils.ToUxTimeUtc(utc).FromUxTimeUtc().AddMilliseconds(67));
            // A negative interval of 65 s keeps its sign and shows hours: "-0:01:05".
            Assert.Equal("-0:01:05", DateUtils.ShortStringFromInterval(TimeSpan.FromSeconds(-65), true));
            // Adding 7 days to a day before MaxValue would overflow, so the result is clamped to
            // MaxValue.
            Assert.Equal(DateTime.MaxValue.Ticks, DateUtils.AddTimeSpan(DateTime.MaxValue.AddDays(-1), TimeSpan.FromDays(7)).Ticks);
        }

        [Fact]
        public void NmeaCoderFramesAndRejectsBadChecksum()
        {
            // The frame is $, the sentence, * and the two-hex-digit checksum of the sentence.
            Assert.Equal("$PMTK101*32", NmeaCoder.Encode("PMTK101"));
            // A trailing CR LF is added, as on a line read from a device.
            string good = NmeaCoder.Encode("PMTK001", new[] { "182", "3" }) + "\r\n";
            string type;
            string[] fields;
            Assert.True(NmeaCoder.Decode(ref good, out type, out fields));
            Assert.Equal("PMTK001", type);
            Assert.Equal(new[] { "182", "3" }, fields);
            // A wrong checksum or text with no $…* frame both fail to decode.
            string bad = "$PMTK001,182,3*00";
            Assert.False(NmeaCoder.Decode(ref bad, out type, out fields));
            string text = "hello";
            Assert.False(NmeaCoder.Decode(ref text, out type, out fields));
        }

        // Reads lines as ConvertNmea does: a new builder after each finished record, the last one kept if valid.
        private static List<LogRecord> ReadNmea(NmeaReader reader, IEnumerable<string> lines, DateTime timeReference)
        {
            List<LogRecord> records = new List<LogRecord>();
            int index = 0;
            // Each builder starts Invalid, so a record the reader never gives a fix to is not
            // added at the end.
            LogRecordBuilder current = new LogRecordBuilder(index++, true) { ValidCode = LogRecord.Valid.Invalid };
            reader.NewLogRecordEvent += b =>
            {
                records.Add(b.Build());
                // Indexes keep counting across records, and only the first builder is marked as a
                // start.
                current = new LogRecordBuilder(index++, false) { ValidCode = LogRecord.Valid.Invalid };
            };
            foreach (string line in lines)
                reader.Read(line, ref timeReference, current);
            if (current.IsValid)
                records.Add(current.Build());
            return records;
        }

        [Fact]
        public void NmeaLogWrittenByNmeaWriterReadsBackThroughConvertNmea()
        {
            StatDictionary.DefineCustomStat("TESTHR", "Heart rate", "TESTBODY", 0, 0, 0, "bpm", "F0", 0);
            List<StatDictionary.StatDef> tag = new List<StatDictionary.StatDef>();
            // The definition just made is found again by its tag among the listed custom stats.
            foreach (StatDictionary.StatDef def in StatDictionary.ListCustomStats(true))
                if (def.TagName == "TESTBODY")
                    tag.Add(def);
            List<string> lines = new List<string> { NmeaWriter.EncodeMetaData("Boat", "Crew", "Red"), NmeaWriter.EncodeStatDef(tag[0]) };
            // Starting at 23:59:58.5, the third fix falls at 00:00:00.5 on the next day, so the
            // date must roll over.
            DateTime t0 = new DateTime(2024, 5, 1, 23, 59, 58, 500, DateTimeKind.Utc);
            for (int i = 0; i < 3; i++)
            {
                LogRecordBuilder b = new LogRecordBuilder(i, i == 0) { utc = t0.AddSeconds(i), lat = -37.5 - i * 0.001, lon = 144.25 + i * 0.001, speed = 18.52 };
                // Only record 1 carries the heart-rate value, so EncodeCustomStats returns an
                // empty string for the others and no line is added.
                if (i == 1)
                    b.SetValue("TESTHR", 120);
                LogRecord r = b.Build();
                lines.Add(NmeaWriter.EncodeGPRMC(r));
                string custom = NmeaWriter.EncodeCustomStats(tag, r);
                if (custom.Length > 0)
                    lines.Add(custom);
            }
            // A sentence with a bad checksum is placed between the header lines and the first fix;
            // it must be skipped.
            lines.Insert(2, "$GPGSV,garbage*00");
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            TrackMetaData meta = new TrackMetaData();
            List<LogRecord> records = new List<LogRecord>();
            new ConvertNmea(path).ReadGpsData(meta, records);
            File.Delete(path);

            Assert.Equal(3, records.Count);
            Assert.Equal("Boat", meta.Trackee);
            Assert.Equal(t0.AddSeconds(2), records[2].utc);
            Assert.Equal(-37.502, records[2].lat, 6);
            Assert.Equal(144.252, records[2].lon, 6);
            Assert.Equal(18.52, records[0].speed, 2);
            Assert.True(records[0].IsValid);
            Assert.False(records[0].HasCustomStats);
            Assert.Equal(120, records[1].value("TESTHR"));
            Assert.False(records[2].HasCustomStats);
        }

        [Fact]
        public void GpxFileReadsThroughConvertGpx()
        {
            // The metadata bounds and a statdef extension mapping tag pulse, index 1, to
            // TESTPULSE; the second point has fractional seconds and a pulse value of 131.
            string gpx = "<?xml version=\"1.0\"?><gpx version=\"1.1\" creator=\"t\" xmlns=\"http://www.topografix.com/GPX/1/1\"><metadata>"
                + "<bounds minlat=\"-37.9\" minlon=\"144.8\" maxlat=\"-37.7\" maxlon=\"145.0\"/><extensions><statdef><key>TESTPULSE</key><name>Pulse</name>"
                + "<tag>pulse</tag><tagIndex>1</tagIndex><dateIndex>0</dateIndex><timeIndex>0</timeIndex><units>bpm</units><format>F0</format><default>0</default></statdef>"
                + "</extensions></metadata><trk><name>Boat</name><trkseg><trkpt lat=\"-37.8\" lon=\"144.9\"><time>2024-05-01T12:00:00Z</time></trkpt>"
                + "<trkpt lat=\"-37.801\" lon=\"144.901\"><time>2024-05-01T12:00:01.500Z</time><extensions><pulse tagIndex=\"1\">131</pulse></extensions></trkpt>"
                + "</trkseg></trk></gpx>";
            string path = Path.GetTempFileName();
            File.WriteAllText(path, gpx);
            TrackMetaData meta = new TrackMetaData();
            List<LogRecord> records = new List<LogRecord>();
            new ConvertGpx(path).ReadGpsData(meta, records);
            // GetTrackMetaData reads the metadata without the full track, and its bounds must
            // match the full read's.
            TrackMetaData quick = new ConvertGpx(path).GetTrackMetaData();
            // Exported as GPX, the stat value reads back.
            new ConvertGpx(path).ConvertFromTrackData(new TrackData(TrackData.GpsSource.File, path, records, TrackSplitMode.NoSplit));
            List<LogRecord> exported = new List<LogRecord>();
            new ConvertGpx(path).ReadGpsData(new TrackMetaData(), exported);
            File.Delete(path);
            Assert.Equal(131, exported[1].value("TESTPULSE"));

            Assert.Equal(2, records.Count);
            Assert.Equal(new DateTime(2024, 5, 1, 12, 0, 1, 500), records[1].utc);
            Assert.Equal(-37.801, records[1].lat);
            Assert.Equal(131, records[1].value("TESTPULSE"));
            Assert.Equal(-37.9, meta.Bounds.MinLat);
            Assert.Equal(145.0, quick.Bounds.MaxLon);
            // The statdef's name names the stat, not the event.
            Assert.Equal("Boat", meta.Event);
            StatDictionary.StatDef pulse = null;
            Assert.True(StatDictionary.FindTag("pulse", 1, ref pulse));
            Assert.Equal("Pulse", pulse.Name);
        }

        [Fact]
        public void SbpFileReadsThroughConvertSbp()
        {
            // A 64-byte header, then 32-byte records: packed UTC at 4 (months counted as 12 a year
            // plus the month, from 2000), latitude and longitude in 1e-7 degrees at 12 and 16.
            byte[] sbp = new byte[64 + 2 * 32];
            int[][] fixes = { new[] { 11, 30, 23, 59, 50 }, new[] { 12, 31, 23, 59, 59 } };
            for (int i = 0; i < 2; i++)
            {
                int[] f = fixes[i];
                // Months are packed as 12·years since 2000 plus the month, shifted 22 bits; e.g.
                // 24·12 + 11 = 299 gives November 2024, then day, hour, minute and second fill
                // lower fields from bit 17, 12, 6 and 0.
                uint utc = (uint)(((24 * 12 + f[0]) << 22) | (f[1] << 17) | (f[2] << 12) | (f[3] << 6) | f[4]);
                BitConverter.GetBytes(utc).CopyTo(sbp, 64 + 32 * i + 4);
                // In 1e-7 degrees: −378000000 is −37.8, and the second record's −378000001 is
                // −37.8000001.
                BitConverter.GetBytes(-378000000 - i).CopyTo(sbp, 64 + 32 * i + 12);
                BitConverter.GetBytes(1449000000).CopyTo(sbp, 64 + 32 * i + 16);
            }
            // The file name begins kea_, and kea is the trackee the reader is expected to report.
            string path = Path.Combine(Path.GetTempPath(), "kea_" + Guid.NewGuid().ToString("N") + ".sbp");
            File.WriteAllBytes(path, sbp);
            TrackMetaData meta = new TrackMetaData();
            List<LogRecord> records = new List<LogRecord>();
            new ConvertSbp(path).ReadGpsData(meta, records);
            File.Delete(path);

            Assert.Equal(new[] { new DateTime(2024, 11, 30, 23, 59, 50), new DateTime(2024, 12, 31, 23, 59, 59) }, records.ConvertAll(r => r.utc));
            Assert.Equal(-37.8000001, records[1].lat, 7);
            Assert.Equal(144.9, records[1].lon, 7);
            Assert.Equal("kea", meta.Trackee);
        }

        [Fact]
        public void CsvExportReadsBackThroughConvertCsv()
        {
            StatDictionary.DefineCustomStat("TESTDEPTH", "Depth", "depth", 0, 0, 0, "m", "F1", 0);
            List<LogRecord> source = new List<LogRecord>();
            DateTime t0 = new DateTime(2024, 5, 1, 12, 0, 0, 250, DateTimeKind.Utc);
            for (int i = 0; i < 3; i++)
            {
                LogRecordBuilder b = new LogRecordBuilder(i, i == 0) { utc = t0.AddSeconds(i), lat = -37.5 - i * 0.001, lon = 144.25 };
                b.SetValue("TESTDEPTH", 4.5 + i);
                source.Add(b.Build());
            }
            TrackData td = new TrackData(TrackData.GpsSource.File, "boat.csv", source, TrackSplitMode.NoSplit);
            td.Trackee = new Trackee("Boat");
            string path = Path.GetTempFileName();
            // The track is written with ConvertCsv's serialiser and read back through a separate
            // ConvertCsv, so both sides must agree on columns.
            using (StreamWriter sw = new StreamWriter(path))
                ConvertCsv.Serialise(td, sw);
            TrackMetaData meta = new TrackMetaData();
            List<LogRecord> records = new List<LogRecord>();
            new ConvertCsv(path).ReadGpsData(meta, records);
            File.Delete(path);

            Assert.Equal(3, records.Count);
            Assert.Equal(t0.AddSeconds(2), records[2].utc);
            Assert.Equal(-37.502, records[2].lat, 6);
            // Depth is 4.5 + i, so the third record reads back 6.5.
            Assert.Equal(6.5, records[2].value("TESTDEPTH"), 6);
            Assert.Equal(3, meta.Count);
        }

        [Fact]
        public void NmeaTimeOnlySentencesMoveOnPastMidnight()
        {
            // GGA sentences carry a time but no date: 23:59:59 then 00:00:00, read against a
            // reference date of 2024-05-01. 3730.0000 S is 37° 30′ south, −37.5°.
            string[] lines = { NmeaCoder.Encode("GPGGA,235959.000,3730.0000,S,14415.0000,E,1,08,1.0,5.0,M,,,,"),
                NmeaCoder.Encode("GPGGA,000000.000,3730.0000,S,14415.0000,E,1,08,1.0,5.0,M,,,,"), NmeaCoder.Encode("GPGSA,A,3,,,,,,,,,,,,,2.0,1.0,1.7") };
            List<LogRecord> records = ReadNmea(new NmeaReader(), lines, new DateTime(2024, 5, 1, 12, 0, 0));
            // The GSA sentence carries no position or time, so the count stays at two.
            Assert.Equal(2, records.Count);
            Assert.Equal(new DateTime(2024, 5, 2, 0, 0, 0), records[1].utc);
            Assert.Equal(-37.5, records[1].lat, 9);
        }

        [Fact]
        public void CsvReaderHelperSkipsCommentsTrimsAndPads()
        {
            string path = Path.GetTempFileName();
            // The text has a comment line, spaces after commas, a trailing comma, a blank line and
            // a short last row.
            File.WriteAllText(path, "# wind\nTIME, BEARING, SPEEDKMH,\n10:00, 200, 12.5,\n\n10:30,210\n");
            CsvReaderHelper reader = new CsvReaderHelper(path);
            // The file is deleted straight after construction, so the constructor has read all of
            // it by then.
            File.Delete(path);
            // The trailing comma gives an empty fourth header, and the spaces are trimmed.
            Assert.Equal(new[] { "TIME", "BEARING", "SPEEDKMH", "" }, reader.Headers.ToArray());
            // The blank line and the comment give no rows.
            Assert.Equal(2, reader.Data.Length);
            Assert.Equal("200", reader.Data[0][1]);
            // The short row is padded with empty strings to the header's width.
            Assert.Equal(new[] { "10:30", "210", "", "" }, reader.Data[1].ToArray());
        }
    }
}
