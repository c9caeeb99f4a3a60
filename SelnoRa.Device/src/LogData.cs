/*
 * Downloads the device log in 64 KB blocks, driven by device events, and decodes it into
 * LogRecords. GetLog resets state and requests the first chunk. HandleLogData appends each
 * 2048-byte sector that arrives in order. HandleLogBlockComplete requests the rest of the current
 * block, or once a block is full decodes it with LogBlock and asks for the next. Each request arms
 * a one-shot 90-second timer that re-sends from the current offset. The download ends when a block
 * starts with FFFF or no record has been accepted, and logging is then started again.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using SelnoRa.Framework;

namespace SelnoRa.Device
{
  public class LogData
  {
    public delegate void LogPercentLoaded(int percent);
    public event LogPercentLoaded LogPercentLoadedEvent;

    public delegate void DownloadComplete();
    public event DownloadComplete DownloadCompleteEvent;

    /// <summary>
    /// 32 KB per request, so each 64 KB block takes at least two requests.
    /// </summary>
    public static int LogChunkSize
    {
      get { return 0x8000; }
    }

    public List<LogRecord> LogRecords
    {
      get { return _logRecords; }
    }

    public bool IsOk
    {
      get { return _ok; }
    }

    private bool _ok = true;

    private Timer _timer = new Timer(90000); // 90 second time-out

    private MtkDevice _device;
    private bool _logState = true;
    private int _logCount;
    private int _memory;
    private int _index;
    private List<string> _rawLogBlock = new List<string>();
    private List<LogRecord> _logRecords = new List<LogRecord>();
    private bool _lastBlock;
    private int _bytesLoaded;

    public LogData(MtkDevice device)
    {
      _device = device;
      _timer.AutoReset = false;
      _timer.Enabled = false;
      _timer.Elapsed += new ElapsedEventHandler(OnTimedOut);

      _device.LogCountEvent += new MtkDevice.LogCount(HandleLogCount);
      _device.MemoryUsedEvent += new MtkDevice.MemoryUsed(HandleMemoryUsed);
      _device.LogStateEvent += new MtkDevice.LogState(HandleLogState);
      _device.LogDataEvent += new MtkDevice.LogData(HandleLogData);
      _device.LogBlockCompleteEvent += new MtkDevice.LogBlockComplete(HandleLogBlockComplete);

      // The replies set _logCount, _memory and _logState through the handlers above; GetLog does
      // nothing until a non-zero count has arrived.
      _device.SendLogQuery(MtkDevice.QueryCode.LOG_COUNT);
      _device.SendLogQuery(MtkDevice.QueryCode.MEMORY_USED);
      _device.SendLogQuery(MtkDevice.QueryCode.LOG_STATUS);
    }

    void OnTimedOut(object source, ElapsedEventArgs e)
    {
      Console.WriteLine("Timed out - trying again");
      // Time-out, try again
      _device.SendGetLog(_bytesLoaded, LogChunkSize);
      _timer.Start();
    }

    public void GetLog()
    {
      if (_logCount == 0)
      {
        return; // do nothing
      }

      _ok = true;
      _device.SendLogStop();
      _rawLogBlock = new List<string>();
      _logRecords = new List<LogRecord>();
      _lastBlock = false;
      _bytesLoaded = 0;
      _index = 0;

      _device.SendGetLog(_bytesLoaded, LogChunkSize);
      _timer.Start();
    }

    void HandleLogCount(int count)
    {
      _logCount = count;
    }

    void HandleMemoryUsed(int bytes)
    {
      _memory = bytes;
    }

    void HandleLogState(bool isOn)
    {
      _logState = isOn;
    }

    void HandleLogData(int start, string data)
    {
      // Only full 2048-byte sectors (4096 hex characters) at the expected offset are kept, so
      // repeats after a retry and out-of-order data are dropped.
      if (data.Length != 2 * 2048 || start != _bytesLoaded)
      {
        return;
      }
      _bytesLoaded += 2048;

      // Progress stays at 99 or below; e.g. 30,720 of 100,000 bytes gives 30.
      int percent = 99;
      if (_memory > _bytesLoaded)
      {
        percent = (_bytesLoaded * 100) / _memory;
        percent = Math.Min(percent, 99);
      }

      if (LogPercentLoadedEvent != null)
      {
        LogPercentLoadedEvent(percent);
      }

      if ((_rawLogBlock.Count == 0) && (data.Substring(0, 4) == "FFFF"))
      {
        _lastBlock = true;
      }

      _rawLogBlock.Add(data);
    }

    void HandleLogBlockComplete(bool ok)
    {
      _timer.Stop();
      // Until _bytesLoaded reaches a 64 KB boundary, the next request is trimmed so it does not
      // cross it; e.g. at 34,816 bytes only 30,720 are requested.
      if ((_bytesLoaded == 0) || ((_bytesLoaded % 65536) != 0))
      {
        // need to get next log block
        int readSize = LogChunkSize;
        int readableSize = 65536 - (_bytesLoaded % 65536);
        if (readableSize < readSize)
        {
          readSize = readableSize;
        }
        _device.SendGetLog(_bytesLoaded, readSize);
        _timer.Start();
        return;
      }

      if (_rawLogBlock.Count > 0)
      {
        LogBlock logBlock = new LogBlock(_rawLogBlock, _device);
        // The index carries across blocks, so record numbering continues.
        _index = logBlock.ExtractRecords(_index, NewRecord);
      }

      // _index still 0 after decoding means no record was accepted, which also ends the download.
      if (!_lastBlock && (_index != 0))
      {
        // get next block
        _rawLogBlock = new List<string>();
        _device.SendGetLog(_bytesLoaded, LogChunkSize);
        _timer.Start();
        return;
      }

      // finished download
      _device.SendLogStart();
      if (DownloadCompleteEvent != null)
      {
        DownloadCompleteEvent();
      }
    }

    private void NewRecord(LogRecord record, bool isOk)
    {
      if (isOk)
      {
        _logRecords.Add(record);
      }
    }
  }
}
