/*
 * Adapts an MtkDevice to the DeviceManager contract by caching the device's answers in fields. The
 * constructor attaches private Set handlers to the device and log loader events, then calls
 * Refresh. Refresh sends a batch of queries, and the replies arrive through those handlers. Each
 * handler stores its value under _lock, and most raise SettingChangedEvent, so the public getters
 * read cached state rather than query the device. ClearLog sends one fixed sequence of stop,
 * erase, format, interval and start commands, and the erase-complete reply triggers another
 * Refresh. Download progress is kept in _percentComplete, which decides whether LogData hands out
 * a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelnoRa.Framework;

namespace SelnoRa.Device
{
    public class MtkDeviceManager : DeviceManager
    {
        private MtkDevice _mtk;
        private LogData _log;

        /// <summary>
        /// Guards the cached fields below, which are written from device and loader callbacks and
        /// read through the public getters.
        /// </summary>
        private object _lock = new Object();
        /// <summary>
        /// Used in both directions: WriteNameData joins entries with '/' and SetNameData splits the
        /// device's reply on it.
        /// </summary>
        private readonly char[] _nameSep = new char[] { '/' };

        // Firmware version and release
        private string[] _firmwareVersion;
        /// <summary>
        /// Stays null until the device reports it, so FirmwareRelease, FirmwareVersion and
        /// LogFormat can return null before the first replies.
        /// </summary>
        private string[] _firmwareRelease;
        private List<MtkDevice.LogValue> _logFormat;

        // Configuration parameters
        private int _timeInterval;
        private int _distInterval;
        private int _speedInterval;
        private bool _stopOnFull;

        // The number of bytes of memory actually used.
        private int _bytesUsed;

        // The number of logs stored.
        private int _logCount;
        private bool _logState;

        private string _lat = String.Empty;
        private string _lon = String.Empty;

        private bool _validDevice;
        /// <summary>
        /// Download progress from 0 to 100; only the exact value 100 lets LogData return the
        /// loader's list directly.
        /// </summary>
        private int _percentComplete;
        
        /// <summary>
        /// Starts as an empty array so NameData returns an empty array, not null, before any name
        /// data arrives.
        /// </summary>
        private string[] _nameData = new string[0];

        /// <summary>
        /// Handlers are attached before Refresh runs so replies to its queries find a subscriber;
        /// the log loader is built on the same device object.
        /// </summary>
        public MtkDeviceManager(ISerialGpsDriver device)
        {
            _mtk = new MtkDevice(device);
            _mtk.PositionReceivedEvent += SetPositionReceived;
            _mtk.FirmwareVersionEvent += SetFirmwareVersion;
            _mtk.FirmwareReleaseEvent += SetFirmwareRelease;
            _mtk.LogFormatEvent += SetLogFormat;
            _mtk.TimeIntervalEvent += SetTimeInterval;
            _mtk.DistanceIntervalEvent += SetDistanceInterval;
            _mtk.SpeedIntervalEvent += SetSpeedInterval;
            _mtk.RecordingMethodEvent += SetRecordingMethod;
            _mtk.MemoryUsedEvent += SetMemoryUsed;
            _mtk.LogCountEvent += SetLogCount;
            _mtk.LogStateEvent += SetLogState;
            _mtk.EraseCompleteEvent += SetEraseComplete;
            _mtk.ValidDeviceEvent += SetValidDevice;
            _mtk.NameDataEvent += SetNameData;

            _log = new LogData(_mtk);
            _log.LogPercentLoadedEvent += SetPercentComplete;
            _log.DownloadCompleteEvent += SetDownloadComplete;

            Refresh();
        }

        /// <summary>
        /// Queues queries for the firmware release, log counters, logging settings and name data.
        /// Nothing is returned here; each answer updates its field through the matching Set
        /// handler.
        /// </summary>
        public override void Refresh()
        {
            _mtk.SendQueryFirmwareRelease();
            _mtk.SendLogQuery(MtkDevice.QueryCode.LOG_COUNT);
            _mtk.SendLogQuery(MtkDevice.QueryCode.MEMORY_USED);
            _mtk.SendLogQuery(MtkDevice.QueryCode.LOG_STATUS);
            _mtk.SendLogQuery(MtkDevice.QueryCode.LOG_FORMAT);
            _mtk.SendLogQuery(MtkDevice.QueryCode.RECORDING_METHOD);
            _mtk.SendLogQuery(MtkDevice.QueryCode.DISTANCE_INTERVAL);
            _mtk.SendLogQuery(MtkDevice.QueryCode.SPEED_INTERVAL);
            _mtk.SendLogQuery(MtkDevice.QueryCode.TIME_INTERVAL);
            _mtk.SendNameDataQuery();
        }

        public override bool SupportsTimeIntervalSetting
        {
            get
            {
                return true;
            }
        }

        public override bool SupportsStopOnFullSetting
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Counts the records the loader currently holds, as opposed to LogCount, which caches the
        /// count the device itself reports.
        /// </summary>
        public override int LogDataCount
        {
            get
            {
                lock (_lock)
                {
                    return _log.LogRecords.Count;
                }
            }
        }

        public override bool CanStoreTrackee
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Once progress is exactly 100, the loader's own list is returned. At any other progress,
        /// a new list copied under the lock is returned, giving the caller a snapshot of the
        /// records loaded so far.
        /// </summary>
        public override List<LogRecord> LogData
        {
            get
            {
                lock (_lock)
                {
                    if (_percentComplete == 100)
                    {
                        return _log.LogRecords;
                    }

                    List<LogRecord> lr = new List<LogRecord>();

                    foreach (LogRecord r in _log.LogRecords)
                    {
                        lr.Add(r);
                    }

                    return lr;
                }
            }
        }

        public override long Capacity
        {
            get
            {
                return _mtk.Capacity;
            }
        }

        public override string DeviceType
        {
            get
            {
                return _mtk.DeviceType;
            }
        }

        /// <summary>
        /// Caches the array under the lock, then sends it as one joined string; for example
        /// {"home","work"} goes out as "home/work". If the device answers with name data,
        /// SetNameData replaces this cache.
        /// </summary>
        public override void WriteNameData(string[] nameData )
        {
            lock (_lock)
            {
                _nameData = nameData;
            }
            _mtk.SendSetNameData(String.Join("/", nameData));
        }

        public override void ClearLog(GpsDevice.LogInterval logInterval, bool stopOnFull)
        {
            // Note: order is critical here; erase, then set format, then start logging

            // Stop any existing log operations
            _mtk.SendLogStop();

            // Erase the log
            _mtk.SendLogErase();

            // Instruct device to log time, position, valid, HDOP, RCR and milliseconds
            List<MtkDevice.LogValue> logValues = new List<MtkDevice.LogValue>();
            logValues.Add(MtkDevice.LogValue.UTC);
            logValues.Add(MtkDevice.LogValue.VALID);
            logValues.Add(MtkDevice.LogValue.LATITUDE);
            logValues.Add(MtkDevice.LogValue.LONGITUDE);
            logValues.Add(MtkDevice.LogValue.HDOP);
            logValues.Add(MtkDevice.LogValue.RCR);
            logValues.Add(MtkDevice.LogValue.MILLISECOND);
            _mtk.SendSetLogFormat(logValues);

            // Instruct device to log location fixes at the specified interval
            _mtk.SendSetLogTimeInterval((int)logInterval);
            // The speed and distance intervals are fixed values, whatever the caller chooses. Only
            // the time interval above comes from the caller, sent as the enum's underlying
            // integer.
            _mtk.SendSetLogSpeedInterval(60);
            _mtk.SendSetLogDistanceInterval(0);
            // DGPS mode is switched on every time the log is cleared.
            _mtk.SendSetDpgsMode(true);

            // Instruct device to use, or not use, full-memory recording method
            _mtk.SendSetRecordingMethod(stopOnFull);

            // Turn off both buzzer and vibe on 1000XT device only
            if (_mtk.DeviceType.Contains("1000XT"))
            {
                // The model test above is a case-sensitive substring match on DeviceType.
                _mtk.SwitchOffBuzzer();
                _mtk.SwitchOffVibrationSensor();
            }

            // Start logging again
            _mtk.SendLogStart();
        }

        /// <summary>
        /// Resetting progress to 0 before the download starts makes LogData return copies until
        /// SetDownloadComplete marks it finished.
        /// </summary>
        public override void GetLog()
        {
            _percentComplete = 0;
            _log.GetLog();
        }

        public override bool LogDataOk
        {
            get
            {
                return _log.IsOk;
            }
        }

        /// <summary>
        /// Holds the last position strings delivered by the device, or empty strings before the
        /// first one arrives.
        /// </summary>
        public string Latitude
        {
            get
            {
                lock (_lock)
                {
                    return _lat;
                }
            }
        }

        public string Longitude
        {
            get
            {
                lock (_lock)
                {
                    return _lon;
                }
            }
        }

        public string[] FirmwareVersion
        {
            get
            {
                lock (_lock)
                {
                    return _firmwareVersion;
                }
            }
        }

        public string[] FirmwareRelease
        {
            get
            {
                lock (_lock)
                {
                    return _firmwareRelease;
                }
            }
        }

        public List<MtkDevice.LogValue> LogFormat
        {
            get
            {
                lock (_lock)
                {
                    return _logFormat;
                }
            }
        }

        public override int TimeInterval
        {
            get
            {
                lock (_lock)
                {
                    return _timeInterval;
                }
            }
        }

        public int DistInterval
        {
            get
            {
                lock( _lock )
                {
                    return _distInterval;
                }
            }
        }

        public int SpeedInterval
        {
            get
            {
                lock( _lock )
                {
                    return _speedInterval;
                }
            }
        }

        public override bool StopOnFull
        {
            get
            {
                lock( _lock )
                {
                    return _stopOnFull;
                }
            }
        }

        public override long BytesUsed
        {
            get
            {
                lock (_lock)
                {
                    return _bytesUsed;
                }
            }
        }

        public override int LogCount
        {
            get
            {
                lock (_lock)
                {
                    return _logCount;
                }
            }
        }

        public bool LogState
        {
            get
            {
                lock (_lock)
                {
                    return _logState;
                }
            }
        }

        public override bool ValidDevice
        {
            get
            {
                lock (_lock)
                {
                    return _validDevice;
                }
            }
        }

        public override int NameDataLimit
        {
            get
            {
                return _mtk.NameDataLimit;
            }
        }

        /// <summary>
        /// Returns the cached array reference as last set by WriteNameData or SetNameData.
        /// </summary>
        public override string[] NameData
        {
            get
            {
                return _nameData;
            }
        }

        /// <summary>
        /// Each value handler compares the new value with the cache before locking.
        /// SettingChangedEvent is raised, after the lock is released, only when the value differs,
        /// so a repeated identical reply to Refresh stays silent.
        /// </summary>
        private void SetMemoryUsed(int bytes)
        {
            if (bytes != _bytesUsed)
            {
                lock (_lock)
                {
                    _bytesUsed = bytes;
                }
                NotifySettingChanged();
            }
        }

        private void SetRecordingMethod(bool stopOnFull)
        {
            if (stopOnFull != _stopOnFull)
            {
                lock (_lock)
                {
                    _stopOnFull = stopOnFull;
                }
                NotifySettingChanged();
            }
        }

        private void SetSpeedInterval(int speedKmh)
        {
            if (speedKmh != _speedInterval)
            {
                lock (_lock)
                {
                    _speedInterval = speedKmh;
                }
                NotifySettingChanged();
            }
        }

        private void SetDistanceInterval(int distanceMeter)
        {
            if (distanceMeter != _distInterval)
            {
                lock (_lock)
                {
                    _distInterval = distanceMeter;
                }
                NotifySettingChanged();
            }
        }

        private void SetTimeInterval(int timeSec)
        {
            if (timeSec != _timeInterval)
            {
                lock (_lock)
                {
                    _timeInterval = timeSec;
                }
                NotifySettingChanged();
            }
        }

        private void SetLogState(bool isOn)
        {
            if (isOn != _logState)
            {
                lock (_lock)
                {
                    _logState = isOn;
                }
                NotifySettingChanged();
            }
        }

        /// <summary>
        /// Unlike the numeric and flag handlers, the format, firmware release and name data
        /// handlers store and notify on every reply, even an unchanged one.
        /// </summary>
        private void SetLogFormat(List<MtkDevice.LogValue> logValues)
        {
            lock (_lock)
            {
                _logFormat = logValues;
            }
            NotifySettingChanged();
        }

        private void SetFirmwareRelease(string[] releaseStrings)
        {
            lock (_lock)
            {

                _firmwareRelease = releaseStrings;
            }
            NotifySettingChanged();
        }

        /// <summary>
        /// Stores the version strings without raising SettingChangedEvent.
        /// </summary>
        private void SetFirmwareVersion(string[] versionStrings)
        {
            lock (_lock)
            {

                _firmwareVersion = versionStrings;
            }
        }

        /// <summary>
        /// Every position reply is cached and forwarded to PositionReceivedEvent, with no change
        /// check.
        /// </summary>
        private void SetPositionReceived(string latitude, string longitude)
        {
            lock (_lock)
            {
                _lat = latitude;
                _lon = longitude;
            }
            NotifyPositionReceived( latitude, longitude );
        }

        private void SetLogCount(int count)
        {
            if (count != _logCount)
            {
                lock (_lock)
                {
                    _logCount = count;
                }
                NotifySettingChanged();
            }
        }

        private void SetValidDevice(bool isValid)
        {
            if (isValid != _validDevice)
            {
                lock (_lock)
                {
                    _validDevice = isValid;
                }
                NotifySettingChanged();
            }
        }

        /// <summary>
        /// Splits the device's single string back into entries, for example "home/work" becomes
        /// {"home","work"}.
        /// </summary>
        private void SetNameData(string nameData)
        {
            lock ( _lock )
            {
                _nameData = nameData.Split(_nameSep);
            }
            NotifySettingChanged();
        }

        /// <summary>
        /// Forwards the loader's progress value unchanged to LogPercentLoadedEvent.
        /// </summary>
        private void SetPercentComplete(int percent)
        {
            lock (_lock)
            {
                _percentComplete = percent;
            }
            NotifyLogPercentLoaded(percent);
        }

        /// <summary>
        /// Completion forces progress to 100 and reports it, even if the last progress event
        /// reported less; this is what switches LogData to returning the loader's list.
        /// </summary>
        private void SetDownloadComplete()
        {
            lock (_lock)
            {
                _percentComplete = 100;
            }
            NotifyLogPercentLoaded( _percentComplete );
        }

        /// <summary>
        /// Subscribers hear of the erase first. Refresh then re-queries counts, memory used and
        /// settings so the cached values are updated from the device.
        /// </summary>
        private void SetEraseComplete()
        {
            NotifyEraseComplete();
            Refresh();
        }
    }
}
