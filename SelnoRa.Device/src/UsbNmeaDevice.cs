/*
 * Reads and manages a GPS logger seen as a drive: the log files in its GPS folder, a one-line name
 * file beside it, and the NMEA tracks inside the log files. ListTracks orders the log files by the
 * start time parsed from their names. ReadTrack feeds each line of one file to an NmeaReader,
 * whose record event lands in HandleNewLogRecord. The two share the record list, the current
 * builder and the running index, so one read must finish before the next starts. Interval and
 * WriteConfig throw NotSupportedException here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using SelnoRa.Framework;

namespace SelnoRa.Device
{
    /// <summary>
    /// USB drive logger that writes NMEA text files GPSFILES/GPS_yyyyMMdd_HHmmss.log; the boat ID is
    /// the first line of selnora.xml, '/'-separated. Its logging interval cannot be configured.
    /// </summary>
    public class UsbNmeaDevice : IUsbDevice
    {
        protected const string GpsDataFolder = "GPSFILES";
        protected const string GpsFileDateTimeFormat = "GPS_yyyyMMdd_HHmmss";
        protected const string GpsFileExtension = ".log";
        private const string SaveFile = "selnora.xml";

        protected UsbGpsDriver _driver;
        /// <summary>
        /// Shared by ReadTrack and HandleNewLogRecord during one read; ReadTrack resets all three
        /// before each file.
        /// </summary>
        private List<LogRecord> _records;
        private LogRecordBuilder _currentRecord;
        private int _index;

        /// <summary>
        /// Static, so a caller can test a driver before building the device; it needs the driver
        /// open and the GPS folder present on its drive.
        /// </summary>
        public static bool Validate(UsbGpsDriver driver)
        {
            return driver.IsOpen && Directory.Exists(Path.Combine(driver.Name, GpsDataFolder));
        }

        public UsbNmeaDevice(UsbGpsDriver driver)
        {
            _driver = driver;
        }

        public virtual bool CanConfigure
        {
            get { return false; }
        }

        public virtual string Model
        {
            get { return "USB GPS"; }
        }

        public virtual GpsDevice.LogInterval Interval
        {
            get { throw new NotSupportedException(); }
        }

        public virtual void WriteConfig(GpsDevice.LogInterval interval)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Erases the log files; the interval is ignored as this logger cannot be configured.
        /// </summary>
        public virtual void Reset(GpsDevice.LogInterval interval)
        {
            // Deletes only the .log files of the GPS folder; the name file and any other files
            // stay.
            foreach (string file in GetGpsFiles())
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Counts the $GPRMC lines of every log file, one per fix.
        /// </summary>
        public int GetLogCount()
        {
            int count = 0;
            foreach (string file in GetGpsFiles())
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    if (line.StartsWith("$GPRMC,"))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        public string[] NameData
        {
            get
            {
                string file = Path.Combine(_driver.Name, SaveFile);
                // No name file gives an empty array; an empty first line gives one empty string,
                // as Split returns at least one part.
                if (!File.Exists(file))
                {
                    return new string[0];
                }
                using (StreamReader sr = new StreamReader(file, Encoding.UTF8))
                {
                    return (sr.ReadLine() ?? string.Empty).Split('/');
                }
            }
            set
            {
                // Overwrites the whole file with the joined parts and a newline, e.g. {"A", "B"}
                // is written as A/B.
                File.WriteAllText(Path.Combine(_driver.Name, SaveFile), string.Join("/", value) + Environment.NewLine, Encoding.UTF8);
            }
        }

        /// <summary>
        /// The log files whose name holds their start time, oldest first.
        /// </summary>
        public List<string> ListTracks()
        {
            SortedDictionary<DateTime, string> files = new SortedDictionary<DateTime, string>();
            foreach (string file in GetGpsFiles())
            {
                DateTime fileDate;
                if (TryGetFileDate(file, out fileDate))
                {
                    // Files whose names do not match the time format are left out; the sorted
                    // dictionary yields them oldest first.
                    files[fileDate] = file;
                }
            }
            return new List<string>(files.Values);
        }

        /// <summary>
        /// Reads one log file; its first record starts a segment.
        /// </summary>
        public List<LogRecord> ReadTrack(string track)
        {
            DateTime fileDate;
            // The name's time seeds the reference date for GGA sentences that carry no date; if
            // the name does not parse it stays DateTime.MinValue, and the reader moves it forward
            // with each fix.
            TryGetFileDate(track, out fileDate);
            NmeaReader reader = new NmeaReader();
            reader.NewLogRecordEvent += HandleNewLogRecord;
            _records = new List<LogRecord>();
            _index = 0;
            // Only the first builder is a segment start; later ones are made with false, and
            // indices run on from 0 across the file.
            _currentRecord = new LogRecordBuilder(_index++, true);
            _currentRecord.ValidCode = LogRecord.Valid.Invalid;
            foreach (string line in File.ReadAllLines(track))
            {
                reader.Read(line, ref fileDate, _currentRecord);
            }
            // A fix the reader never fired, such as a last GGA-only fix, is still in this builder;
            // it is added only when IsValid holds, while the builder made after the last fired fix
            // has only the Invalid code set.
            if (_currentRecord.IsValid)
            {
                _records.Add(_currentRecord.Build());
            }
            return _records;
        }

        private void HandleNewLogRecord(LogRecordBuilder record)
        {
            // Adds every fired fix, valid or not, then swaps in a new builder; the next Read sees
            // a different object and clears the reader's per-fix state.
            _records.Add(record.Build());
            _currentRecord = new LogRecordBuilder(_index++, false);
            _currentRecord.ValidCode = LogRecord.Valid.Invalid;
        }

        private static bool TryGetFileDate(string file, out DateTime fileDate)
        {
            return DateTime.TryParseExact(Path.GetFileNameWithoutExtension(file), GpsFileDateTimeFormat, TtMath.DateTimeFormat, DateTimeStyles.None, out fileDate);
        }

        protected string[] GetGpsFiles()
        {
            string dir = Path.Combine(_driver.Name, GpsDataFolder);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*" + GpsFileExtension) : new string[0];
        }
    }
}
