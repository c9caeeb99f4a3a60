/*
 * Finds a ready removable drive and treats it as a GPS logger, exposing its size, a name-data file
 * at its root and the log files in a named folder. ReadGpsData orders the files by the timestamp
 * in their names and feeds every line to an NmeaReader. The reader's NewLogRecordEvent calls
 * HandleNewLogRecord, which appends the finished record and starts the next one. mRecords,
 * mCurrentRecord and mIndex are shared between these methods for the length of a read. When no
 * drive was matched, most members return empty strings, empty arrays or zero.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SelnoRa.Framework;
using System.Globalization;
using System.Text;

namespace SelnoRa.Device
{
    public class UsbDiskGpsDriver
    {
        string mDeviceType;
        string mDriveName;
        string mGpsDataFolder;
        string mGpsFileDateTimeFormat;
        string mGpsFileExtension;

        readonly string mSaveFile = "selnora.xml";

        DriveInfo mDriveInfo = null;

        NmeaReader mNmea = new NmeaReader();

        /// <summary>
        /// This is the record the NMEA reader is filling. It is replaced whenever one is completed,
        /// and it carries over into the next file while it is still invalid.
        /// </summary>
        LogRecord mCurrentRecord;

        List<LogRecord> mRecords;

        /// <summary>
        /// This holds the index of the next record to create and is reset to 0 at the start of each
        /// public ReadGpsData call.
        /// </summary>
        int mIndex = 0;

        public UsbDiskGpsDriver(string aDeviceType, string aDriveName, string aGpsDataFolder, string aGpsFileDateTimeFormat, string aGpsFileExtension)
        {
            mDeviceType = aDeviceType;

            mDriveName = aDriveName;

            // Must convert to just H:\ for findDrive, volume label is used in mDriveName for GUI display and save files names,
            // but not used for finding drive
            int i = mDriveName.IndexOf(' ');
            if (i != -1)
            {
                mDriveName = mDriveName.Substring(0, i);
            }

            mGpsDataFolder = aGpsDataFolder;
            mGpsFileDateTimeFormat = aGpsFileDateTimeFormat;
            mGpsFileExtension = aGpsFileExtension;
            // The handler is subscribed before any read, so records completed by the reader are
            // added to mRecords.
            mNmea.NewLogRecordEvent += (HandleNewLogRecord);

            // When no ready removable drive matches, mDriveInfo stays null, and the properties
            // below then report empty or zero values.
            FindDrive(mDriveName);
        }

        public bool IsMounted
        {
            get { return mDriveInfo != null; }
        }

        public string DriveName
        {
            get { return mDriveInfo == null ? string.Empty : mDriveInfo.Name + " " + mDriveInfo.VolumeLabel; }
        }

        public string GetRootPath()
        {
            return mDriveInfo == null ? string.Empty : mDriveInfo.RootDirectory.FullName;
        }

        public string GetSaveDataFile()
        {
            return mDriveInfo == null ? string.Empty :  Path.Combine(mDriveInfo.RootDirectory.FullName, mSaveFile);
        }

        public string DeviceType
        {
            get { return mDriveInfo == null ? string.Empty : mDeviceType; }
        }

        public long Capacity
        {
            get { return mDriveInfo == null ? 0 : mDriveInfo.TotalSize; }
        }

        public long BytesUsed
        {
            // For example, an 8,000,000-byte drive with 3,000,000 bytes free reports 5,000,000
            // bytes used.
            get { return mDriveInfo == null ? 0 : mDriveInfo.TotalSize - mDriveInfo.TotalFreeSpace; }
        }

        // Save name data
        public void WriteNameData(string aData)
        {
            string saveFile = GetSaveDataFile();
            if (string.IsNullOrEmpty(saveFile))
            {
                return;
            }

            try
            {
                // Passing false overwrites the whole file, so only the latest set of names is
                // kept.
                using (StreamWriter sw = new StreamWriter(saveFile, false, Encoding.UTF8))
                {
                    sw.WriteLine(aData);
                }
            }
            catch (Exception )
            {
                // If drive cannot be written too don't save it
            }
        }

        // Get from file in save location
        public string[] GetNameData()
        {
            string fileName = GetSaveDataFile();
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return new string[0];
            }

            string data = string.Empty;
            try
            {
                using (StreamReader sr = new StreamReader(fileName, Encoding.UTF8))
                {
                    // Only the first line is read, matching the single line that WriteNameData
                    // writes; an empty file gives an empty string.
                    data = sr.ReadLine() ?? string.Empty;
                }
            }
            catch(Exception)
            {
                // If reading of file fails don't set the values and leave memory as is
            }

            // Splitting an empty string still yields one empty entry, so a failed or empty read
            // returns {""} rather than an empty array.
            return data.Split(new char[]{'/'});
        }

        // Get all files inside the GPS data folder of the drive
        public string[] GetGpsFiles()
        {
            if (mDriveInfo == null)
            {
                return new string[0];
            }

            string dir = Path.Combine(mDriveInfo.RootDirectory.FullName, mGpsDataFolder);
            if (!Directory.Exists(dir))
            {
                return new string[0];
            }

            // Only files directly inside the folder that end with the configured extension are
            // returned.
            return Directory.GetFiles(dir, "*" + mGpsFileExtension);
        }

        public int GetLogCount()
        {
            int lineCount = 0;
            string[] file = GetGpsFiles();
            string msg;

            foreach (string f in file)
            {
                using (StreamReader str = new StreamReader(f))
                {
                    while (!str.EndOfStream)
                    {
                        msg = str.ReadLine();
                        // One fix is counted per $GPRMC line across all files; other sentence
                        // types are ignored.
                        if (msg.Length > 6 && msg.Substring(0, 6) == "$GPRMC")
                        {
                            lineCount++;
                        }
                    }
                }
            }

            return lineCount;
        }

        public bool ClearGpsFiles()
        {
            // Records from the previous read are dropped.
            mRecords = null;
            bool retval = true;
            string[] files = GetGpsFiles();
            // A file that cannot be deleted makes the result false, but the loop still tries the
            // remaining files.
            foreach (string file in files)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                    retval = false;
                }
            }

            return retval;
        }

        public List<LogRecord> ReadGpsData()
        {
            // Sort file list by file date time
            SortedDictionary<DateTime, string> files = new SortedDictionary<DateTime, string>();
            string[] file = GetGpsFiles();
            foreach (string f in file)
            {
                string name = Path.GetFileNameWithoutExtension(f);
                DateTime fileDate;
                // Files whose names do not match the pattern exactly are left out. Two files that
                // parse to the same timestamp make SortedDictionary.Add throw.
                if (DateTime.TryParseExact(name, mGpsFileDateTimeFormat, TtMath.DateTimeFormat, DateTimeStyles.None, out fileDate))
                {
                    files.Add(fileDate, f);
                }
            }

            mIndex = 0;
            mRecords = new List<LogRecord>();
            // Only the first record of a read is created with true; every later record uses false.
            mCurrentRecord = new LogRecord(mIndex++, true);
            string fileName;
            foreach( DateTime fileDate in files.Keys)
            {
                fileName = files[fileDate];
                // The current record is marked as starting this file, whether it is fresh or
                // carried over as still invalid from the previous file.
                mCurrentRecord.IsStart = true;
                ReadGpsData(fileName, fileDate);
            }
            return mRecords;
        }

        // Read lines from the GPS files appending them into a block of data
        private void ReadGpsData(string aFile, DateTime aFileDate)
        {
            using (StreamReader str = new StreamReader(aFile))
            {
                while (!str.EndOfStream)
                {
                    // Read from file, parse the nema sentences and build the log record
                    string msg = str.ReadLine();
                    // aFileDate is passed by ref, so the reader may change the date used for later
                    // lines of this file; the next file starts again from its own name date.
                    mNmea.Read(msg, ref aFileDate, mCurrentRecord);
                }
            }

            // The record still open at the end of a file is kept only if valid; a fresh record
            // then carries on into the next file.
            if (mCurrentRecord.IsValid)
            {
                mRecords.Add(mCurrentRecord);
                mCurrentRecord = new LogRecord(mIndex++, false);
            }
        }

        private void HandleNewLogRecord(LogRecord aRecord)
        {
             // This runs from inside mNmea.Read during ReadGpsData, and the record created here
             // becomes the target for the following lines.
             mRecords.Add(aRecord);
             mCurrentRecord = new LogRecord(mIndex++, false);
        }

        public static string[] ListDrives()
        {
            List<string> files = new List<string>();
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo info in drives)
            {
                // Only removable drives and mounted
                if ( info.DriveType == DriveType.Removable && info.IsReady)
                {
                    // Entries use the same "name label" format as DriveName, so any entry can be
                    // passed straight to the constructor.
                    files.Add(info.Name + " " + info.VolumeLabel);
                }
            }

            string[] retval = new string[files.Count];
            int i = 0;
            foreach (string s in files)
            {
                retval[i++] = s;
            }

            return retval;
        }

        private void FindDrive(string aDriveName)
        {
            // The field is reset first, so a search that finds nothing leaves the driver
            // unmounted.
            mDriveInfo = null;
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo info in drives)
            {
                // Only removable drives and mounted
                if (info.DriveType == DriveType.Removable && info.IsReady)
                {
                    // Match drive letter, if no drive letter is given pick the first and go
                    if (aDriveName.Length == 0 || info.Name == aDriveName)
                    {
                        mDriveInfo = info;
                        break;
                    }
                }
            }
        }
    }
}
