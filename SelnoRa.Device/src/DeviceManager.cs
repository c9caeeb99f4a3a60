/*
 * Defines what any GPS logger manager exposes: abstract queries for device validity, log contents
 * and counts, capacity and stored name entries, plus operations to refresh, download, erase and
 * write names. Subclasses report changes through the protected Notify helpers. Each helper raises
 * its matching public event only when something has subscribed, so a subclass can call them
 * whether or not anyone listens. TimeInterval and StopOnFull default to 0 and true for subclasses
 * that do not override them.
 */
using System.Collections.Generic;

using SelnoRa.Framework;

namespace SelnoRa.Device
{
    public abstract class DeviceManager
    {
        public delegate void SettingChanged();

        public event SettingChanged SettingChangedEvent;
        public event GpsDevice.PositionReceived PositionReceivedEvent;
        public event LogData.LogPercentLoaded LogPercentLoadedEvent;
        /// <summary>
        /// Reuses the parameterless SettingChanged delegate type for the signal that an erase has
        /// finished.
        /// </summary>
        public event SettingChanged EraseCompleteEvent;

        public abstract bool ValidDevice { get; }

        public abstract bool LogDataOk { get; }

        public abstract void Refresh();

        public abstract void GetLog();

        public abstract void ClearLog( GpsDevice.LogInterval interval, bool stopOnFull );

        public abstract bool CanStoreTrackee { get; }

        public abstract int LogCount { get; }
        
        public abstract int LogDataCount { get; }

        public abstract List<LogRecord> LogData { get; }

        /// <summary>
        /// Returns 0 unless overridden; SupportsTimeIntervalSetting tells a caller whether the
        /// subclass offers a real value.
        /// </summary>
        public virtual int TimeInterval
        {
            get
            {
                return 0;
            }
        }

        public virtual bool StopOnFull
        {
            get
            {
                return true;
            }
        }

        public abstract long Capacity { get; }

        public abstract long BytesUsed { get; }

        public abstract string DeviceType { get; }

        public abstract bool SupportsTimeIntervalSetting { get; }

        public abstract bool SupportsStopOnFullSetting { get; }

        protected void NotifySettingChanged()
        {
            if (SettingChangedEvent != null)
            {
                SettingChangedEvent();
            }
        }


        protected void NotifyEraseComplete()
        {
            if (EraseCompleteEvent != null)
            {
                EraseCompleteEvent();
            }
        }

        protected void NotifyPositionReceived(string latitude, string longitude)
        {
            if (PositionReceivedEvent != null)
            {
                PositionReceivedEvent( latitude, longitude );
            }
        }

        protected void NotifyLogPercentLoaded( int percent )
        {
            if (LogPercentLoadedEvent != null)
            {
                LogPercentLoadedEvent(percent);
            }
        }

        /// <summary>
        /// Upper bound reported by the device for name entries; it is not enforced by this base
        /// class.
        /// </summary>
        public abstract int NameDataLimit { get; }

        public abstract void WriteNameData(string[] nameData);

        public abstract string[] NameData { get; }
    }
}
