/*
 * Adapts a USB-attached GPS driver to DeviceManager. It picks a device class that accepts the
 * driver and forwards log and setting requests to it. GetLog and ClearLog run under one lock and
 * fill or clear the shared record list. Most queries catch device exceptions and return a fixed
 * fallback such as 0, an empty string or an empty array.
 */
using System;
using System.Collections.Generic;
using SelnoRa.Framework;

namespace SelnoRa.Device
{
  public class UsbDeviceManager : DeviceManager
  {
    private UsbGpsDriver _usbDriver;
    private IUsbDevice _usbDevice;
    private List<LogRecord> _logRecords = new List<LogRecord>();

    private readonly Object _lock = new Object();

    public UsbDeviceManager(UsbGpsDriver usbDriver) : base()
    {
      _usbDriver = usbDriver;
      Refresh();
    }

    public override bool LogDataOk
    {
      get { return true; }
    }

    public override void Refresh()
    {
      // Device classes are tried in this order. If neither accepts the driver, the previous
      // _usbDevice is kept, which is null on first use.
      if (UsbQstarzDevice.Validate(_usbDriver))
      {
        _usbDevice = new UsbQstarzDevice(_usbDriver);
      }
      else if (UsbNmeaDevice.Validate(_usbDriver))
      {
        _usbDevice = new UsbNmeaDevice(_usbDriver);
      }
    }

    public override bool ValidDevice
    {
      get { return _usbDriver.IsOpen && (_usbDevice != null); }
    }

    public override bool SupportsTimeIntervalSetting
    {
      get { return ValidDevice && _usbDevice.CanConfigure; }
    }

    public override bool SupportsStopOnFullSetting
    {
      get { return false; }
    }

    public override bool CanStoreTrackee
    {
      get { return true; }
    }

    public override void GetLog()
    {
      lock (_lock)
      {
        _logRecords.Clear();
        if (!ValidDevice)
        {
          return;
        }

        try
        {
          List<string> tracks = _usbDevice.ListTracks();
          if (tracks.Count == 0)
          {
            return;
          }

          // Progress rises by an equal share per track and is reported truncated while below 100.
          // 100 is sent once after all tracks, e.g. 25, 50, 75, then 100 for four tracks.
          double percent = 0;
          double stepSize = 100.0 / tracks.Count;
          foreach (string track in tracks)
          {
            _logRecords.AddRange(_usbDevice.ReadTrack(track));
            percent = Math.Min(percent + stepSize, 100);
            if (percent < 100)
            {
              NotifyLogPercentLoaded((int)percent);
            }
          }
          NotifyLogPercentLoaded(100);
        }
        catch (Exception)
        {
          // Any failure discards the records read so far, so the list ends up complete or empty,
          // and no final progress is sent.
          _logRecords.Clear();
        }
      }
    }

    public override void ClearLog(GpsDevice.LogInterval interval, bool stopOnFull)
    {
      lock (_lock)
      {
        _logRecords.Clear();
        try
        {
          // A failed reset, including one with no device, is ignored, and erase completion is
          // still notified.
          _usbDevice.Reset(interval);
        }
        catch (Exception)
        {
        }
        NotifyEraseComplete();
      }
    }

    public override int LogCount
    {
      get
      {
        if (_usbDevice != null)
        {
          try
          {
            // Zero when there is no device or the query throws.
            return _usbDevice.GetLogCount();
          }
          catch (Exception)
          {
          }
        }
        return 0;
      }
    }

    public override int LogDataCount
    {
      get { return _logRecords.Count; }
    }

    public override List<LogRecord> LogData
    {
      get
      {
        lock (_lock)
        {
          // Returns the manager's own list, not a copy, so a later GetLog or ClearLog clears and
          // refills it.
          return _logRecords;
        }
      }
    }

    public override long Capacity
    {
      get { return _usbDriver.Capacity; }
    }

    public override long BytesUsed
    {
      get { return _usbDriver.BytesUsed; }
    }

    public override string DeviceType
    {
      get
      {
        if (ValidDevice)
        {
          return (_usbDevice.Model);
        }
        return "";
      }
    }

    public override int TimeInterval
    {
      get
      {
        try
        {
          return ((int)_usbDevice.Interval);
        }
        catch (Exception)
        {
        }
        return 0;
      }
    }

    public override void WriteNameData(string[] nameData)
    {
      if (ValidDevice)
      {
        try
        {
          _usbDevice.NameData = nameData;
        }
        catch (Exception)
        {
          // A failed write returns without a setting-changed notice; with no valid device the
          // notice is still sent.
          return;
        }
      }
      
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
        if (ValidDevice)
        {
          try
          {
            return _usbDevice.NameData;
          }
          catch (Exception)
          {
          }
        }

        return new string[0];
      }
    }
  }
}
