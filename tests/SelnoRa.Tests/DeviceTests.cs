/*
 * Drives MtkDeviceManager over GpsLogger objects built from log records, and UsbDeviceManager over
 * UsbDriveFolder, checking status, download, erase and boat ID. Fix makes one-second records from
 * T0, and MakeDrive and WriteLog lay out a temporary drive with NMEA log files. The managers
 * answer in the background, so Connect, Download and several asserts wait through Until, which
 * fails after 20 s.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using SelnoRa.Device;
using SelnoRa.Framework;
using SelnoRa.Stubs;
using Xunit;

namespace SelnoRa.Tests
{
    public class DeviceTests
    {
        static readonly DateTime T0 = new DateTime(2026, 6, 1, 9, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Record i is at T0 + i seconds, lat 50 + i·1e-4, lon −1 − i·1e-4; Fix(2) is at T0+2 s,
        /// 50.0002, −1.0002, and only record 0 is a start.
        /// </summary>
        static LogRecord Fix(int i, bool valid = true)
        {
            LogRecordBuilder b = new LogRecordBuilder(i, i == 0);
            b.utc = T0.AddSeconds(i);
            b.lat = 50 + i * 1e-4;
            b.lon = -1 - i * 1e-4;
            b.ValidCode = valid ? LogRecord.Valid.SPS : LogRecord.Valid.NO_GPS_NO_FIX;
            return b.Build();
        }

        internal static void Until(Func<bool> condition)
        {
            // SpinUntil returns false on timeout, which fails the assert.
            Assert.True(SpinWait.SpinUntil(condition, 20000));
        }

        // A manager whose first round of queries has been answered (the boat ID query comes last).
        static MtkDeviceManager Connect(GpsLogger logger)
        {
            MtkDeviceManager dm = new MtkDeviceManager(logger);
            Until(() => dm.NameData.Length > 0);
            return dm;
        }

        static List<LogRecord> Download(DeviceManager dm)
        {
            bool done = false;
            // |= keeps done true once 100 % is reported, whatever percent later events carry.
            dm.LogPercentLoadedEvent += percent => done |= percent == 100;
            dm.GetLog();
            Until(() => done);
            return dm.LogData;
        }

        [Fact]
        public void MtkStatusShowsTypeMemoryCountAndInterval()
        {
            MtkDeviceManager dm = Connect(new GpsLogger(Enumerable.Range(0, 3).Select(i => Fix(i))));
            Assert.True(dm.ValidDevice);
            Assert.Equal("QStarz BT-Q1000X", dm.DeviceType);
            Assert.Equal(4 * 1024 * 1024, dm.Capacity);
            // Memory used is expected as 512 plus 30 per record: 602 bytes for three.
            Assert.Equal(512 + 3 * 30, dm.BytesUsed);
            Assert.Equal(3, dm.LogCount);
            Assert.Equal(1, dm.TimeInterval);
        }

        [Fact]
        public void MtkDownloadGivesTheLoggedTrackAcrossBlocks()
        {
            // 2500 records fill more than one flash block, so the download must join blocks in
            // order.
            List<LogRecord> track = Enumerable.Range(0, 2500).Select(i => Fix(i)).ToList();
            List<LogRecord> log = Download(Connect(new GpsLogger(track)));
            Assert.Equal(2500, log.Count);
            Assert.True(log[0].IsStart);
            Assert.Equal(track.Select(r => r.utc), log.Select(r => r.utc));
            Assert.Equal(track[2499].lat, log[2499].lat);
            Assert.Equal(track[2499].lon, log[2499].lon);
        }

        [Fact]
        public void MtkDownloadDropsRecordsWithoutFixAndStopsAtErasedFlash()
        {
            GpsLogger logger = new GpsLogger(new[] { Fix(0), Fix(1, false), Fix(2) });
            // Data behind an erased block is not part of the log.
            Array.Copy(logger.Flash, 0, logger.Flash, 0x20000, 0x10000);
            MtkDeviceManager dm = Connect(logger);
            List<LogRecord> log = Download(dm);
            // The record without a fix (Fix(1, false)) is dropped, leaving T0 and T0+2 s.
            Assert.Equal(new[] { T0, T0.AddSeconds(2) }, log.Select(r => r.utc));
            // A second download gives the log once again, not twice.
            Assert.Equal(2, Download(dm).Count);
        }

        [Fact]
        public void MtkEraseEmptiesTheLogAndSetsTheInterval()
        {
            MtkDeviceManager dm = Connect(new GpsLogger(Enumerable.Range(0, 3).Select(i => Fix(i))));
            bool erased = false;
            dm.EraseCompleteEvent += () => erased = true;
            dm.ClearLog(GpsDevice.LogInterval.TwentySec, true);
            // Erasing and setting the interval finish asynchronously, so both are waited for.
            Until(() => erased && dm.TimeInterval == 20);
            Assert.Equal(0, dm.LogCount);
            Assert.Equal(0, dm.BytesUsed);
            Assert.True(dm.StopOnFull);
            // Logging starts again after the erase.
            Assert.True(dm.LogState);
        }

        [Fact]
        public void MtkBoatIdWrittenIsReadBack()
        {
            GpsLogger logger = new GpsLogger(new LogRecord[0]);
            Connect(logger).WriteNameData(new[] { "Sea Dragon", "J 80", "8", "3" });
            // A fresh manager on the same logger must read back the boat ID written by the first.
            Assert.Equal(new[] { "Sea Dragon", "J 80", "8", "3" }, Connect(logger).NameData);
        }

        // A drive laid out by a logger: two NMEA log files (the later one first on disk) and, for a QStarz, its config.
        static string MakeDrive(bool qstarz)
        {
            string root = Path.Combine(Path.GetTempPath(), "SelnoRaDrive" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "GPSFILES"));
            WriteLog(root, T0.AddHours(1), 2);
            // The logs hold 2 and 3 records, 5 in all; the T0 file is written second.
            WriteLog(root, T0, 3);
            if (qstarz)
                File.WriteAllLines(Path.Combine(root, "QSTARZ.CFG"), new[] { "Model=BT-Q2000", "Interval=5" });
            return root;
        }

        static void WriteLog(string root, DateTime start, int count)
        {
            List<string> lines = new List<string>();
            for (int i = 0; i < count; i++)
            {
                DateTime t = start.AddSeconds(i);
                // Each line is a valid GPRMC fix whose time and date come from t, with the index
                // appended as the last digit of latitude and longitude minutes.
                lines.Add(NmeaCoder.Encode("GPRMC", new[] { t.ToString("HHmmss.fff"), "A", "5000.000" + i, "N", "00100.000" + i, "W", "0.0", "0.0", t.ToString("ddMMyy"), "", "" }));
            }
            // The quoted parts are literal, so T0 gives GPS_yyyyMMdd_HHmmss.log with T0's date and
            // time.
            File.WriteAllLines(Path.Combine(root, "GPSFILES", start.ToString("'GPS_'yyyyMMdd_HHmmss'.log'")), lines);
        }

        [Fact]
        public void UsbStatusAndDownloadReadTheLogFilesInTimeOrder()
        {
            UsbDeviceManager dm = new UsbDeviceManager(new UsbDriveFolder(MakeDrive(true)));
            Assert.Equal("QStarz BT-Q2000", dm.DeviceType);
            Assert.Equal(5, dm.LogCount);
            Assert.Equal(5, dm.TimeInterval);
            List<LogRecord> log = Download(dm);
            // Records come in file-time order: 0, 1, 2 from the T0 file, then 3600 and 3601 from
            // the file an hour later.
            Assert.Equal(new[] { 0, 1, 2, 3600, 3601 }, log.Select(r => (int)(r.utc - T0).TotalSeconds));
            // The first record of each file starts a segment.
            Assert.True(log[0].IsStart && log[3].IsStart);
        }

        [Fact]
        public void UsbEraseSetsTheIntervalAndBoatIdIsReadBack()
        {
            string root = MakeDrive(true);
            UsbDeviceManager dm = new UsbDeviceManager(new UsbDriveFolder(root));
            dm.ClearLog(GpsDevice.LogInterval.TwoSec, false);
            dm.WriteNameData(new[] { "Sea Dragon", "J 80" });
            // A new manager over the same folder reads the erase, interval and boat ID back from
            // disk.
            dm = new UsbDeviceManager(new UsbDriveFolder(root));
            Assert.Equal(0, dm.LogCount);
            Assert.Equal(2, dm.TimeInterval);
            Assert.Equal(new[] { "Sea Dragon", "J 80" }, dm.NameData);
        }

        [Fact]
        public void UsbDriveWithoutQstarzConfigIsAPlainNmeaLogger()
        {
            UsbDeviceManager dm = new UsbDeviceManager(new UsbDriveFolder(MakeDrive(false)));
            // Without QSTARZ.CFG the drive reports a plain type with no settable interval, yet its
            // logs still download.
            Assert.Equal("USB GPS", dm.DeviceType);
            Assert.False(dm.SupportsTimeIntervalSetting);
            Assert.Equal(0, dm.TimeInterval);
            Assert.Equal(5, Download(dm).Count);
        }
    }
}
