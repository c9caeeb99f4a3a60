// Stand-in for an MTK/QStarz serial GPS logger, which can't be had here (and Mono's SerialPort cannot
// open a pseudo-terminal). It takes the place of SerialGpsDriver as the ISerialGpsDriver of
// MtkDeviceManager and answers the PMTK/PTSI sentences that MtkDevice sends, on its own thread and in
// order like a serial line, computing each reply from its state: a 4 MB flash log in the MTK binary
// layout that LogBlock decodes (built from the track it is given), the log settings and the boat ID.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using SelnoRa.Device;
using SelnoRa.Framework;

namespace SelnoRa.Stubs
{
    public class GpsLogger : ISerialGpsDriver
    {
        const int BlockSize = 0x10000, HeaderSize = 512, ChunkSize = 2048;
        // Field sizes in bit order of the log format (MtkDevice.LogValue); SID holds no satellites here.
        static readonly int[] FieldSizes = { 4, 2, 8, 8, 4, 4, 4, 2, 4, 2, 2, 2, 2, 4, 0, 0, 0, 2, 2, 8 };

        public event PacketDataDelegate PacketReceivedEvent;
        public readonly byte[] Flash = new byte[4 * 1024 * 1024];

        // PMTK182 settings by query code: format (hex), time (s x10), distance (m x10), speed (km/h x10), method (1 overwrite, 2 stop on full).
        readonly Dictionary<int, string> _settings = new Dictionary<int, string> { { 2, "0006040F" }, { 3, "10" }, { 4, "0" }, { 5, "0" }, { 6, "1" } };
        readonly BlockingCollection<string> _commands = new BlockingCollection<string>();
        int _used, _count;
        bool _logging = true;
        string _names = "";

        public GpsLogger(IEnumerable<LogRecord> track)
        {
            Erase();
            foreach (LogRecord record in track)
            {
                Log(record);
            }
            new Thread(() => { foreach (string command in _commands.GetConsumingEnumerable()) Answer(command); }) { IsBackground = true }.Start();
        }

        public bool IsOpen { get { return !_commands.IsAddingCompleted; } }

        public bool Write(string sentence)
        {
            if (!IsOpen) return false;
            _commands.Add(sentence);
            return true;
        }

        public void Close() { _commands.CompleteAdding(); }

        void Answer(string sentence)
        {
            string type;
            string[] f;
            if (!NmeaCoder.Decode(ref sentence, out type, out f)) return;
            if (type == "PMTK605")
                Reply("PMTK705", "AXN_1.0", "0000", "QST1000X", "1.0"); // taken by MtkDevice as a QStarz BT-Q1000X, 4 MB
            else if (type == "PTSI002" && f[0] == "1")
                _names = f[1];
            else if (type == "PTSI002" && f[0] == "2")
                Reply("PTSI002", "0", _names);
            else if (type == "PMTK182")
            {
                switch (f[0])
                {
                    case "1": _settings[int.Parse(f[1])] = f[2]; break;
                    case "2": Reply("PMTK182", "3", f[1], Query(int.Parse(f[1]))); break;
                    case "4": _logging = true; break;
                    case "5": _logging = false; break;
                    case "6": Thread.Sleep(200); Erase(); break; // erasing flash takes a while; commands sent meanwhile wait
                    case "7":
                        int start = int.Parse(f[1], NumberStyles.HexNumber), end = Math.Min(start + int.Parse(f[2], NumberStyles.HexNumber), Flash.Length);
                        for (int a = start; a < end; a += ChunkSize)
                            Reply("PMTK182", "8", a.ToString("X8"), BitConverter.ToString(Flash, a, ChunkSize).Replace("-", ""));
                        break;
                }
                Reply("PMTK001", "182", f[0], "3");
            }
        }

        string Query(int code)
        {
            switch (code)
            {
                case 7: return ((_logging ? 2 : 0) | (_settings[6] == "2" ? 4 : 0)).ToString();
                case 8: return _used.ToString("X8");
                case 10: return _count.ToString("X8");
                default: return _settings[code];
            }
        }

        void Reply(string type, params string[] fields)
        {
            string line = NmeaCoder.Encode(type, fields);
            PacketDataDelegate handler = PacketReceivedEvent;
            if (handler != null) handler(ref line);
        }

        void Erase()
        {
            for (int i = 0; i < Flash.Length; i++) Flash[i] = 0xFF;
            _used = _count = 0;
        }

        /// <summary>
        /// Appends a record in the current format: fields in bit order, then '*' and the XOR of the record
        /// bytes. A record that does not fit its 64 KiB block opens the next one, whose header holds the
        /// block's record count (u16) and the format (u32).
        /// </summary>
        void Log(LogRecord r)
        {
            int format = int.Parse(_settings[2], NumberStyles.HexNumber);
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            for (int bit = 0; bit < FieldSizes.Length; bit++)
            {
                if ((format & (1 << bit)) == 0) continue;
                switch ((MtkDevice.LogValue)(1 << bit))
                {
                    case MtkDevice.LogValue.UTC: w.Write((uint)DateUtils.ToUxTimeUtc(r.utc)); break;
                    case MtkDevice.LogValue.VALID: w.Write((ushort)(r.IsValid ? LogRecord.Valid.SPS : LogRecord.Valid.NO_GPS_NO_FIX)); break;
                    case MtkDevice.LogValue.LATITUDE: w.Write(r.lat); break;
                    case MtkDevice.LogValue.LONGITUDE: w.Write(r.lon); break;
                    case MtkDevice.LogValue.RCR: w.Write((ushort)1); break; // timer
                    case MtkDevice.LogValue.MILLISECOND: w.Write((ushort)r.Millisecond); break;
                    default: w.Write(new byte[FieldSizes[bit]]); break;
                }
            }
            byte check = 0;
            foreach (byte b in ms.ToArray()) check ^= b;
            w.Write((byte)'*');
            w.Write(check);
            byte[] data = ms.ToArray();

            if (_used % BlockSize == 0 || _used % BlockSize + data.Length > BlockSize)
            {
                _used = (_used + BlockSize - 1) / BlockSize * BlockSize;
                BitConverter.GetBytes(format).CopyTo(Flash, _used + 2);
                _used += HeaderSize;
            }
            data.CopyTo(Flash, _used);
            _used += data.Length;
            _count++;
            int block = (_used - 1) / BlockSize * BlockSize;
            BitConverter.GetBytes((ushort)((_used - block - HeaderSize) / data.Length)).CopyTo(Flash, block);
        }
    }
}
