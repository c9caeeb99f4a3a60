/*
 * Decodes one downloaded block of the device log into LogRecord objects. The block is held as a
 * list of hex-text sectors, two characters per byte. The constructor reads the record layout code
 * from the block header. ExtractRecords then walks the text from the first record position,
 * skipping 16-byte tag entries marked by AAAAAAAA, which can switch the layout, and stops at
 * FFFFFFFF or when the data runs out. ExtractRecord decodes each record field by field through a
 * sector/cursor position that GetString advances across sector boundaries and ReturnString moves
 * back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using SelnoRa.Framework;

namespace SelnoRa.Device
{
  public class LogBlock
  {
    // DSP times are in WRNO (UNIX - 619,315,200) so they can be negative
    // the offset has to be added to get a wrap around of 0 not 2*LONG_MAX
    private static readonly  long startTicks1970 = new DateTime(1970, 1, 1).Ticks;
    private static readonly uint wrnoOffset = 619315200; // 619,315,200

    /// <summary>
    /// Receives each decoded record with a flag telling whether it passed the time and position
    /// checks.
    /// </summary>
    public delegate void NewLogRecord(LogRecord record, bool isOk);
   
    /// <summary>
    /// The caller's own list of sector texts, in device order.
    /// </summary>
    private List<string> _rawBlock;
    /// <summary>
    /// Field layout of the current records; it is replaced when a format-change tag is met.
    /// </summary>
    private List<MtkDevice.LogValue> _logFormat;
    private MtkDevice _device;
    /// <summary>
    /// Character offset into the current sector; it may exceed the sector length, and GetString
    /// then carries the excess into the following sectors.
    /// </summary>
    private int _cursor;
    private int _sector;

    /// <summary>
    /// Record length in bytes for the current layout, compared as _dataLen * 2 hex characters.
    /// </summary>
    private int _dataLen;

    public LogBlock(List<string> rawBlock, MtkDevice device)
    {
      _rawBlock = rawBlock;
      _device = device;
 
      // The layout code sits in characters 4 to 11 of the first sector, least significant byte
      // first; e.g. "78563412" is reversed to "12345678" and parsed as 0x12345678.
      string format = ReverseBytes(_rawBlock[0].Substring(4, 8));
      int formatCode = Int32.Parse(format, NumberStyles.AllowHexSpecifier);
      _logFormat = _device.ExtractFormat(formatCode);
      _dataLen = _device.GetDataLength(_logFormat);
    }

    /// <summary>
    /// Numbers records from index; index grows only for records that pass the checks, and the new
    /// value is returned so numbering can continue in the next block. An index of 0 marks the first
    /// record as a start record.
    /// </summary>
    public int ExtractRecords(int index, NewLogRecord newRecordDelegate)
    {
      _sector = 0;
      // Records begin at character 1024, i.e. byte 512 of the block.
      _cursor = 4 * 256;
      bool isStartRecord = (index == 0);

      while (true)
      {
        string nextValue = GetString(8);
        // An empty result means fewer than 8 characters remained.
        if ((nextValue.Length == 0) || (nextValue == "FFFFFFFF"))
        {
          break;
        }
        else if (nextValue == "AAAAAAAA")
        {
          // A tag is 16 bytes: the marker, three skipped bytes, a one-byte code and eight more
          // bytes; for code 02 the first four of those hold the new layout code.
          GetString(6);
          string alarm = GetString(2);
          if (alarm == "02")
          {
            // format change
            int formatCode = GetInt32();
            _logFormat = _device.ExtractFormat(formatCode);
            _dataLen = _device.GetDataLength(_logFormat);
            GetString(8);
          }
          else
          {
            GetString(8);
            GetString(8);
          }
          // The record after any tag is flagged as a start record.
          isStartRecord = true;
          continue;
        }
        else
        {
          // Not a tag: step back so the 8 characters just read belong to the record.
          ReturnString(8);
          int startSector = _sector;
          int startCursor = _cursor;
          // The whole record is read ahead only to check that it is complete and holds no tag; the
          // position is restored before decoding.
          string data = GetString(_dataLen * 2);
          if (data.Length != _dataLen * 2)
          {
            break;
          }

          int nextTag = data.IndexOf("AAAAAAAA");
          if (nextTag == -1)
          {
            _sector = startSector;
            _cursor = startCursor;
            // Every record reaches the delegate, but only records reported ok use up an index
            // number.
            if (ExtractRecord(index, isStartRecord, newRecordDelegate))
            {
              index++;
            }
            isStartRecord = false;
            continue;
          }
          else
          {
            // A tag inside the record's span means the bytes before it are skipped; rewinding to
            // the tag start lets the next pass handle it as a tag. E.g. with a 40-character read
            // and the tag at 24, the cursor moves back 16 characters.
            ReturnString(data.Length - nextTag);
            continue;
          }
        }
      }

      return index;
    }

    /// <summary>
    /// Reads each field in _logFormat order, so the read order must match the layout exactly. The
    /// record is ok only if a UTC time, an in-range latitude and an in-range longitude were all
    /// read (needed == 3) and no coordinate was out of range. The built record goes to the delegate
    /// either way and the flag is returned.
    /// </summary>
    private bool ExtractRecord(int index, bool isStartRecord, NewLogRecord newRecordDelegate)
    {
      LogRecordBuilder builder = new LogRecordBuilder(index, isStartRecord);
      int needed = 0;
      bool ok = true;
      int iValue;

      // Window for interpreting the 32-bit time. With now at 1,700,000,000 Unix seconds, upper is
      // 1,700,086,400 and mid is 1,080,771,200.
      long lower = DateUtils.ToUxTimeUtc(DateTime.UtcNow);
      long upper = lower + (24 * 60 * 60);
      long mid = upper - wrnoOffset;

      foreach (MtkDevice.LogValue item in _logFormat)
      {
        switch (item)
        {
          case MtkDevice.LogValue.UTC:
            uint valUtc = (uint)GetInt32();
            // In that example, 1,080,000,000 lies below mid and becomes 1,699,315,200. Values
            // beyond upper are shifted down by the offset, and the rest are used as Unix seconds.
            if (valUtc < mid)
            {
              valUtc = valUtc + wrnoOffset;
            }
            else if (valUtc > upper)
            {
              valUtc = valUtc - wrnoOffset;
            }
            builder.utc = new DateTime(startTicks1970 + valUtc * TimeSpan.TicksPerSecond);
            needed++;
            break;
          case MtkDevice.LogValue.VALID:
            iValue = GetInt16();
            switch (iValue)
            {
              case (int)LogRecord.Valid.SPS:
              case (int)LogRecord.Valid.DGPS:
              case (int)LogRecord.Valid.PPS:
              case (int)LogRecord.Valid.PPSS:
              case (int)LogRecord.Valid.RTK:
                builder.ValidCode = (LogRecord.Valid)iValue;
                break;

              // Setting needed to -3 fails the final check: with each field listed once, at most
              // three increments can follow, so the count ends at 0 or below.
              case (int)LogRecord.Valid.NO_GPS_NO_FIX:
                builder.ValidCode = LogRecord.Valid.NO_GPS_NO_FIX;
                needed = -3;
                break;

              // Unrecognised codes are stored as no-fix but leave needed alone, so such a record
              // can still pass.
              default:
                builder.ValidCode = LogRecord.Valid.NO_GPS_NO_FIX;
                break;
            }
            break;

          case MtkDevice.LogValue.LATITUDE:
            builder.lat = GetDouble();
            if ((builder.lat >= -90) && (builder.lat <= 90))
            {
              needed++;
            }
            else
            {
              ok = false;
            }
            break;

          case MtkDevice.LogValue.LONGITUDE:
            builder.lon = GetDouble();
            if ((builder.lon >= -180) && (builder.lon <= 180))
            {
              needed++;
            }
            else
            {
              ok = false;
            }
            break;

          case MtkDevice.LogValue.HEIGHT:
            // Each optional field defines its stat entry before storing the value under the same
            // key.
            StatDictionary.DefineStat("HEIGHT", "Height", "m", "F1", 0.0);
            builder.SetValue("HEIGHT", (double)GetFloat());
            break;

          case MtkDevice.LogValue.SPEED:
            builder.speed = (double)GetFloat();
            break;

          case MtkDevice.LogValue.HEADING:
            StatDictionary.DefineStat("HEADING", "Heading", "deg", "F0", 0.0);
            builder.SetValue("HEADING", (double)GetFloat());
            break;

          case MtkDevice.LogValue.DSTA:
            StatDictionary.DefineStat("DSTA", "DSTA", "", "F0", 0.0);
            builder.SetValue("DSTA", (int)GetInt16());
            break;

          case MtkDevice.LogValue.DAGE:
            StatDictionary.DefineStat("DAGE", "DAGE", "", "F0", 0.0);
            builder.SetValue("DAGE", (double)GetFloat());
            break;

          case MtkDevice.LogValue.PDOP:
            StatDictionary.DefineStat("PDOP", "PDOP", "", "F0", 0.0);
            builder.SetValue("PDOP", (int)GetInt16());
            break;

          case MtkDevice.LogValue.HDOP:
            StatDictionary.DefineStat("HDOP", "HDOP", "", "F0", 0.0);
            builder.SetValue("HDOP", (int)GetInt16());
            break;

          case MtkDevice.LogValue.VDOP:
            StatDictionary.DefineStat("VDOP", "VDOP", "", "F0", 0.0);
            builder.SetValue("VDOP", (int)GetInt16());
            break;

          case MtkDevice.LogValue.NSAT:
            // The two bytes hold the used and in-view counts. E.g. stream bytes 0A 0C parse to
            // 0x0C0A; on a little-endian host bytes[0] is 0x0A (10 used) and bytes[1] is 0x0C (12
            // in view).
            Int16 val = GetInt16();
            byte[] bytes = BitConverter.GetBytes(val);
            int satellitesUsed = bytes[0];
            int satellitesInView = bytes[1];

            StatDictionary.DefineStat("NSAT USED", "Satellites Used", "", "F0", 0.0);
            builder.SetValue("NSAT USED", satellitesUsed);

            StatDictionary.DefineStat("NSAT VIEW", "Satellites in View", "", "F0", 0.0);
            builder.SetValue("NSAT VIEW", satellitesInView);
            break;

          case MtkDevice.LogValue.SID:
            GetByte(); // not sure
            GetByte(); // not sure
            Int16 satCount = GetInt16();

            // Satellite entries are skipped, not stored. Each entry after the first has two extra
            // leading bytes, then one byte each for elevation, azimuth and SNR when the layout has
            // them. A count of zero or less skips nothing.
            for (int i = 0; i < satCount; i++)
            {
              if (i != 0)
              {
                GetString(4); // not sure
              }
              if (_logFormat.Contains(MtkDevice.LogValue.ELEVATION))
              {
                GetString(2);
              }
              if (_logFormat.Contains(MtkDevice.LogValue.AZIMUTH))
              {
                GetString(2);
              }
              if (_logFormat.Contains(MtkDevice.LogValue.SNR))
              {
                GetString(2);
              }
            }
            break;

          case MtkDevice.LogValue.RCR:
            builder.RcrCode = (LogRecord.RCR)GetInt16();
            break;

          case MtkDevice.LogValue.MILLISECOND:
            iValue = GetUInt16();
            builder.Millisecond = iValue;
            break;

          case MtkDevice.LogValue.DISTANCE:
            builder.distance = GetDouble();
            break;
        }
      }

      // Two bytes after the fields are skipped before the next record.
      GetString(4); // not sure
      ok = ok && (needed == 3);

      newRecordDelegate(builder.Build(), ok);
      return ok;
    }

    /// <summary>
    /// Returns exactly length characters from the current position, joining text across sectors,
    /// and advances the position. If the data ends first, it returns an empty string and leaves the
    /// position past the last sector. E.g. with 4096-character sectors, cursor 4092 and length 8,
    /// four characters come from each sector and the cursor ends at 4.
    /// </summary>
    private string GetString(int length)
    {
      string val = string.Empty;

      while (_sector < _rawBlock.Count)
      {
        int sectorSize = _rawBlock[_sector].Length;
        if (_cursor >= sectorSize)
        {
          _sector++;
          // The excess is carried over rather than reset, keeping the absolute position.
          _cursor -= sectorSize;
        }
        else
        {
          if (val.Length + (sectorSize - _cursor) < length)
          {
            // insufficient data in this sector
            val += _rawBlock[_sector].Substring(_cursor);
            _sector++;
            _cursor = 0;
          }
          else
          {
            // this sector has all we need
            int required = (length - val.Length);
            val += _rawBlock[_sector].Substring(_cursor, required);
            _cursor += required;
            break;
          }
        }
      }

      if (val.Length != length)
      {
        val = string.Empty;
      }

      return val;
    }

    /// <summary>
    /// Moves the position back by length characters, crossing at most one sector boundary. Length
    /// must not exceed the cursor plus the previous sector's length, or just the cursor at sector
    /// 0.
    /// </summary>
    private void ReturnString(int length)
    {
      if (_cursor >= length)
      {
        _cursor -= length;
      }
      else
      {
        _sector--;
        _cursor = _rawBlock[_sector].Length - (length - _cursor);
      }
    }

    private byte GetByte()
    {
      int val = 0;
      string bytes = GetString(2);
      if (bytes.Length != 0)
      {
        val = int.Parse(bytes, NumberStyles.AllowHexSpecifier);
      }

      return Convert.ToByte(val);
    }

    /// <summary>
    /// Two bytes, least significant first; hex parsing into a signed type reads FFFF as -1. An
    /// empty read yields 0.
    /// </summary>
    private Int16 GetInt16()
    {
      Int16 val = 0;
      string bytes = GetString(4);
      if (bytes.Length != 0)
      {
        val = Int16.Parse(ReverseBytes(bytes), NumberStyles.AllowHexSpecifier);
      }

      return val;
    }

    private UInt16 GetUInt16()
    {
      UInt16 val = 0;
      string bytes = GetString(4);
      if (bytes.Length != 0)
      {
        val = UInt16.Parse(ReverseBytes(bytes), NumberStyles.AllowHexSpecifier);
      }

      return val;
    }

    private Int32 GetInt32()
    {
      Int32 val = 0;
      string bytes = GetString(8);
      if (bytes.Length != 0)
      {
        val = Int32.Parse(ReverseBytes(bytes), NumberStyles.AllowHexSpecifier);
      }

      return val;
    }

    private Int64 GetInt64()
    {
      Int64 val = 0;
      string bytes = GetString(16);
      if (bytes.Length != 0)
      {
        val = Int64.Parse(ReverseBytes(bytes), NumberStyles.AllowHexSpecifier);
      }

      return val;
    }

    /// <summary>
    /// Reinterprets the eight bytes as an IEEE double; an empty read gives 0.0.
    /// </summary>
    private double GetDouble()
    {
      double val = 0.0;
      Int64 bits = GetInt64();
      if (bits != 0)
      {
        val = BitConverter.Int64BitsToDouble(bits);
      }

      return val;
    }

    /// <summary>
    /// Reinterprets the 32 bits as a float using the host byte order, the same order GetBytes
    /// produced.
    /// </summary>
    private float GetFloat()
    {
      float val = 0.0f;
      Int32 bits = GetInt32();
      if (bits != 0)
      {
        byte[] bytes = BitConverter.GetBytes(bits);
        val = BitConverter.ToSingle(bytes, 0);
      }

      return val;
    }

    /// <summary>
    /// Swaps the order of two-character byte pairs, e.g. "A1B2" becomes "B2A1". Any other length,
    /// including empty, is returned unchanged.
    /// </summary>
    private string ReverseBytes(string str)
    {
      StringBuilder sb;

      switch (str.Length)
      {
        case 4:
          return str.Substring(2, 2) + str.Substring(0, 2);

        case 8:
          sb = new StringBuilder(8);
          sb.Append(str, 6, 2);
          sb.Append(str, 4, 2);
          sb.Append(str, 2, 2);
          sb.Append(str, 0, 2);
          return sb.ToString();

        case 16:
          sb = new StringBuilder(16);
          sb.Append(str, 14, 2);
          sb.Append(str, 12, 2);
          sb.Append(str, 10, 2);
          sb.Append(str, 8, 2);
          sb.Append(str, 6, 2);
          sb.Append(str, 4, 2);
          sb.Append(str, 2, 2);
          sb.Append(str, 0, 2);
          return sb.ToString();

        default:
          return str;
      }
    }
  }
}
