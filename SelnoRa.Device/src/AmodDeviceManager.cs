/*
 * Adapts a removable USB drive that holds GPS log files to the DeviceManager contract by handing
 * each call to a UsbDiskGpsDriver. The constructor and Refresh build a new driver, which locates
 * the drive, and cache the number of fixes counted in its files. GetLog loads every record in one
 * pass, and ClearLog deletes the files. Name data is stored on the drive as one slash-joined line.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO.Ports;
using SelnoRa.Framework;


namespace SelnoRa.Device
{    
    public class AmodDeviceManager : DeviceManager
    {
        private UsbDiskGpsDriver mAmodDriver;
        private int mLogCount = 0;
        private List<LogRecord> mLogRecords = new List<LogRecord>();
        private string mLocation = string.Empty;

        public AmodDeviceManager(string aLocation)
        {
            mLocation = aLocation;
            Refresh();
        }

        public override bool LogDataOk
        {
            get
            {
                return true;
            }
        }

        public override void Refresh()
        {
            // A new driver is built on each call, so a drive plugged in later can be found. A
            // location such as "H:\ LABEL" is cut to "H:\" by the driver, and an empty one selects
            // the first ready removable drive.
            mAmodDriver = new UsbDiskGpsDriver("USB GPS", mLocation, "GPSFILES", "GPS_yyyyMMdd_HHmmss", ".log");
            // This stores the driver's "name label" form back, or an empty string when no drive
            // matched, so the next Refresh again takes the first removable drive.
            mLocation = mAmodDriver.DriveName;
            mLogCount = mAmodDriver.GetLogCount();
        }
       
        public override bool ValidDevice
        {
            get { return mAmodDriver.IsMounted; }
        }

        public override bool SupportsTimeIntervalSetting
        {
            get { return false; }
        }

        public override bool SupportsStopOnFullSetting
        {
            get { return false; }
        }

        public override void GetLog()
        {
            mLogRecords = mAmodDriver.ReadGpsData();
            // Reading happens in a single blocking call, so progress is reported once at 100.
            NotifyLogPercentLoaded(100);
        }

        public override void ClearLog(GpsDevice.LogInterval aTimeInterval, bool aStopOnFull)
        {
            // The interval and stop-on-full arguments are not used here; clearing empties the
            // cache, zeroes the count and deletes the drive's GPS files.
            mLogRecords.Clear();
            mLogCount = 0;
            mAmodDriver.ClearGpsFiles();
            NotifyEraseComplete();
        }

        public override int LogCount
        {
            get { return mLogCount; }
        }

        public override int LogDataCount 
        {
            get { return mLogRecords.Count; }
        }

        public override List<LogRecord> LogData
        {
            get { return mLogRecords; }
        }

        public override long Capacity
        {
            get { return mAmodDriver.Capacity; }
        }

        public override long BytesUsed
        {
            get { return mAmodDriver.BytesUsed; }
        }

        public override string DeviceType
        {
            get { return mAmodDriver.DeviceType; }
        }

        public override void WriteNameData(string[] aNameData)
        {
            // Names are stored as one line, so {"A","B"} becomes "A/B"; a name that itself
            // contains '/' comes back from NameData as two entries.
            mAmodDriver.WriteNameData(string.Join("/", aNameData));
            NotifySettingChanged();
        }

        public override int NameDataLimit
        {
            get { return 500; }
        }

        public override string[] NameData
        {
            get
            {
                return mAmodDriver.GetNameData();
            }
        }
    }
}
