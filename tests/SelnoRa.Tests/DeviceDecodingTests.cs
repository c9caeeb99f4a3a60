/*
 * Checks that LogBlock turns a hand-built log block into records. The block is given as hex text,
 * one string per sector. It holds a 512-byte header naming the UTC, VALID, LATITUDE and LONGITUDE
 * format, three records, marker runs between them, and FF bytes like erased flash. Each decoded
 * record comes back through a callback, with a flag saying whether it was accepted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SelnoRa.Device;
using SelnoRa.Framework;
using Xunit;

namespace SelnoRa.Tests
{
    public class DeviceDecodingTests
    {
        /// <summary>
        /// Accepts every write and never raises PacketReceivedEvent, so the MtkDevice built on it
        /// only supplies decoding context.
        /// </summary>
        private class SilentDriver : ISerialGpsDriver
        {
            public event PacketDataDelegate PacketReceivedEvent;
            public bool IsOpen { get { return true; } }
            public bool Write(string sentence) { return true; }
            public void Close() { }
        }

        /// <summary>
        /// Two upper-case hex digits per byte, in array order: {0x0F, 0x00} gives "0F00".
        /// </summary>
        private static string Hex(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        /// <summary>
        /// Builds a 24-byte record in the machine's byte order: u32 seconds since 1970, u16 valid
        /// flag, two doubles, then '*' (2A) and a zero byte.
        /// </summary>
        private static string Record(DateTime utc, short valid, double lat, double lon)
        {
            uint seconds = (uint)(utc - new DateTime(1970, 1, 1)).TotalSeconds;
            return Hex(BitConverter.GetBytes(seconds)) + Hex(BitConverter.GetBytes(valid))
                + Hex(BitConverter.GetBytes(lat)) + Hex(BitConverter.GetBytes(lon)) + "2A00";
        }

        [Fact]
        public void LogBlockDecodesRecordsAndMarkers()
        {
            // Header: two bytes, then the format UTC|VALID|LATITUDE|LONGITUDE little-endian, padded to 512 bytes.
            string header = ("0000" + "0F000000").PadRight(1024, '0');
            DateTime t0 = new DateTime(2024, 5, 1, 12, 0, 0);
            // The second record has valid flag 1 and zero coordinates, and serves as the one to be
            // rejected.
            string data = Record(t0, 2, -37.5, 144.25)
                + "AAAAAAAAAAAAAA07" + "BBBBBBBBBBBBBBBB"
                + Record(t0.AddSeconds(1), 1, 0, 0)
                + Record(t0.AddSeconds(2), 4, -37.501, 144.251)
                + "FFFFFFFF";
            // The records run across two sectors.
            List<string> block = new List<string> { header + data.Substring(0, 60), data.Substring(60) };
            List<LogRecord> records = new List<LogRecord>();
            List<bool> oks = new List<bool>();
            // The first sector holds the 1024-character header plus 60 hex characters (30 bytes):
            // the 24-byte first record and 6 bytes of the AA run. The marker therefore straddles
            // the sector boundary.
            int next = new LogBlock(block, new MtkDevice(new SilentDriver())).ExtractRecords(0, (r, ok) => { records.Add(r); oks.Add(ok); });

            Assert.Equal(2, next);
            // All three records are reported, and only the middle one is not accepted.
            Assert.Equal(new[] { true, false, true }, oks);
            Assert.Equal(t0.AddSeconds(2), records[2].utc);
            Assert.Equal(-37.501, records[2].lat);
            Assert.Equal(144.251, records[2].lon);
            // Both the first record and the rejected one are marked as a start. The third record,
            // the second accepted, gets index 1.
            Assert.True(records[0].IsStart);
            Assert.False(records[1].IsValid);
            Assert.True(records[1].IsStart);
            Assert.Equal(1, records[2].index);
        }
    }
}
