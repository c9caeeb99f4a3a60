using System;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;
using SelnoRa.Framework;

namespace SelnoRa.Device
{
	public class MtkDevice : GpsDevice
	{
		//
		// MTK/NMEA0183 protocol decoder and command interface
		//
		#region Enums

		///<summary>Log Status codes</summary>
		///<remarks>
		///<pre>
		///		BIT0 = '0' Logging disabled or log full
		///		BIT0 = '1' Logging enabled and log not full
		///
		///		BIT1 = '0' Low Power Sleep mode disable
		///		BIT1 = '1' Low Power Sleep mode enable
		///
		///		BIT2 = '0' Below Threshold Power mode disable
		///		BIT2 = '1' Below Threshold Power mode enable
		/// </pre>
		/// </remarks>
		public enum LogStatusCode : int
		{
			LOG_ON = 0x002,
			STOP_ON_FULL = 0x004,
			UNKNOWN = 0x100,
		}

		///<summary>PMTK182 Query Codes</summary>
		public enum QueryCode : int
		{
			LOG_FORMAT = 2,
			TIME_INTERVAL = 3,
			DISTANCE_INTERVAL = 4,
			SPEED_INTERVAL = 5,
			RECORDING_METHOD = 6,
			LOG_STATUS = 7,
			MEMORY_USED = 8,
			LOG_COUNT = 10,
		};

		///<summary>Log values, have all 5 octal values sent by device</summary>
		public enum LogValue : int
		{
			UTC =		0x00001,	//  2.  4-time,      Format is hhmmss.s (same as used is GPRMC data string).
			VALID =		0x00002,	//  3.  2-boolean,   true(V) in active track, false (I) otherwise.
			LATITUDE =	0x00004,	//  4.  8-latitude,  ex: 255959999N
			LONGITUDE =	0x00008,	//  5.  8-longitude, ex: 255959999E
			HEIGHT =	0x00010,	//  6.  4-integer,   m, signed, in meters.
			SPEED =		0x00020,	//  7.  4-units,     cm/s.
			HEADING =	0x00040,	//  8.  4-units,     Format is tttttt(0-360 degrees).
			DSTA =		0x00080,	//  9.  2-integer,   0 means no GPS position fixed.
			DAGE =		0x00100,	//  10. 4-seconds,   Empty when DSTA is 0.
			PDOP =		0x00200,	//  11. 2-float,     Positional Dilution of Precision, *10.
			HDOP =		0x00400,	//  12. 2-float,     Horizontal Dilution of Precision, *10.
			VDOP =		0x00800,	//  13. 2-float,     Vertical Dilution of Precision, *10.
			NSAT =		0x01000,	//  14. 2-integer,   Satellites being tracked.
			SID =		0x02000,	//  15. 4-id sum,    Sum of signal id for all tracked satellites, negative when not fixed.
			ELEVATION =	0x04000,	//  16. 2-degrees,   Satellite elevation for single satellite, only if UTC==hhmmss.00, otherwise empty, Note that the duration in track is max 255 secs!
			AZIMUTH =	0x08000,	//  17. 2-degrees,   Saatellite azimuth for single satellite, - " -
			SNR =		0x010000,	//  18. 2-integer,   Signal-to-noise ratio for single satellite, - " -
			RCR =		0x020000,	//  19. 2-integer,   Record reason|type mask, recording reason where =1 is timer, =2 is distance, =4 is speed, =8 is button, =16 is power (event) and =32 is fix; recording type where =64 start log, =128 stop log and =256 pause log.
			MILLISECOND = 0x040000,	//  20. 2-thousandths of second, milliseconds.
			DISTANCE =	0x080000,	//  21. 8-units,     Distance from start.
		};

		#endregion

		#region Events
		public event DateTimeChanged DateTimeChangedEvent;
		public event FirmwareVersion FirmwareVersionEvent;
		public event FirmwareRelease FirmwareReleaseEvent;
		public event LogFormat LogFormatEvent;
		public event TimeInterval TimeIntervalEvent;
		public event DistanceInterval DistanceIntervalEvent;
		public event SpeedInterval SpeedIntervalEvent;
		public event RecordingMethod RecordingMethodEvent;
		public event MemoryUsed MemoryUsedEvent;
		public event LogCount LogCountEvent;
		public event LogState LogStateEvent;
		public event LogData LogDataEvent;
		public event LogBlockComplete LogBlockCompleteEvent;
		public event EraseComplete EraseCompleteEvent;
		public event ValidDevice ValidDeviceEvent;
		public event NameData NameDataEvent;

		#endregion

		#region Properties

		///<summary>Total log capacity (bytes)</summary>
		public Int32 Capacity
		{
			get
			{
				return _capacity;
			}
		}

		///<summary>Type of GPS device</summary>
		public string DeviceType
		{
			get
			{
				return _deviceType;
			}
		}

		///<summary>String Length Limit</summary>
		public int NameDataLimit
		{
			get
			{
				return _nameDataLimit;
			}
		}
		#endregion

		#region Private helper variables
		private ISerialGpsDriver _gpsDevice;
		private bool _receivedValid;
		private int _capacity;

		/// <summary>
		/// 2 MB is assumed until a PMTK705 reply identifies a model with more memory.
		/// </summary>
		private readonly int _defaultCapacity = 2 * 1024 * 1024;
		private string _deviceType = String.Empty;
		private int _nameDataLimit = 31;

		///<summary>Logvalues are in this order in returned datastructure</summary>
		private readonly LogValue[] LogValues = new LogValue[] {
			LogValue.UTC,MtkDevice.LogValue.VALID,MtkDevice.LogValue.LATITUDE,MtkDevice.LogValue.LONGITUDE,
			LogValue.HEIGHT,LogValue.SPEED,LogValue.HEADING,LogValue.DSTA,LogValue.DAGE,LogValue.PDOP,
			LogValue.HDOP,LogValue.VDOP,LogValue.NSAT,LogValue.SID,LogValue.ELEVATION,LogValue.AZIMUTH,
			LogValue.SNR,LogValue.RCR,LogValue.MILLISECOND,LogValue.DISTANCE
		};

		private Dictionary<LogValue, int> _sizes = new Dictionary<LogValue, int>();

		#endregion

		/// <summary>Constructor</summary>
		/// <param name="gpsDevice">Driver used for communication with GPS device</param>
		public MtkDevice(ISerialGpsDriver gpsDevice)
		{
			_gpsDevice = gpsDevice;
			_gpsDevice.PacketReceivedEvent += new PacketDataDelegate(RxSentence);

			//Set default capacity
			_capacity = _defaultCapacity;
			
			//Fix for wrong formatting of strings: i.e 17,6667 should be 17.6667 (result from atof() ).
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-us");

			//Populate the sizes table. size for each value type in bytes
			_sizes.Add(LogValue.UTC, 4); //sizeof(tracklog_time)
			_sizes.Add(LogValue.VALID, 2); //sizeof(unsigned short)
			_sizes.Add(LogValue.LATITUDE, 8); //sizeof(double)
			_sizes.Add(LogValue.LONGITUDE, 8); //sizeof(double)
			_sizes.Add(LogValue.HEIGHT, 4); //sizeof(int)
			_sizes.Add(LogValue.SPEED, 4); //sizeof(int)
			_sizes.Add(LogValue.HEADING, 4); //sizeof(int)
			_sizes.Add(LogValue.DSTA, 2); //sizeof(unsigned short)
			_sizes.Add(LogValue.DAGE, 4); //sizeof(uint32_t)
			_sizes.Add(LogValue.PDOP, 2); //sizeof(unsigned short)
			_sizes.Add(LogValue.HDOP, 2); //sizeof(unsigned short)
			_sizes.Add(LogValue.VDOP, 2); //sizeof(unsigned short)
			_sizes.Add(LogValue.NSAT, 2); //sizeof(unsigned short)
			_sizes.Add(LogValue.SID, 4); //sizeof(unsigned int)
			_sizes.Add(LogValue.ELEVATION, 2); //sizeof(unsigned short);
			_sizes.Add(LogValue.AZIMUTH, 2); //sizeof(unsigned short);
			_sizes.Add(LogValue.SNR, 2); //sizeof(unsigned short);
			_sizes.Add(LogValue.RCR, 2); //sizeof(unsigned short)
			_sizes.Add(LogValue.MILLISECOND, 2); //sizeof(unsigned short)
			_sizes.Add(LogValue.DISTANCE, 8); //sizeof(double)
		}

		#region Public Properties



		///<summary>Valid status received from GPS</summary>
		public Boolean ReceivedValid
		{
			get
			{
				return _receivedValid;
			}

		}

		#endregion

		#region Public Methods
		///<summary>Send Hot start</summary>
		public Boolean SendHotStart()
		{
			return _gpsDevice.Write(NmeaCoder.Encode("PMTK101"));
		}

		///<summary>Send Warm start</summary>
		public Boolean SendWarmStart()
		{
			return _gpsDevice.Write(NmeaCoder.Encode("PMTK102"));
		}

		///<summary>Send Cold start</summary>
		public Boolean SendColdStart()
		{
			return _gpsDevice.Write(NmeaCoder.Encode("PMTK103"));
		}

		///<summary>Send Restart to factory defaults</summary>
		public Boolean SendResetToFactoryDefaults()
		{
			return _gpsDevice.Write(NmeaCoder.Encode("PMTK104"));
		}

		///<summary>Query software version</summary>
		public Boolean SendQueryFirmwareVersion()
		{
			return _gpsDevice.Write(NmeaCoder.Encode("PMTK604"));
		}

		///<summary>Query firmware release info of device, the response is model info and release date apparently</summary>
		public Boolean SendQueryFirmwareRelease()
		{
			return _gpsDevice.Write(NmeaCoder.Encode("PMTK605"));
		}

		///<summary>Set next log scheme to log</summary>
		public Boolean SendSetLogFormat(List<LogValue> selectedValues)
		{
			int format = 0;
			// The flags are ORed together, so duplicate entries are harmless. The result is sent
			// as eight hex digits, e.g. UTC|LATITUDE|LONGITUDE = "0000000D".
			foreach (LogValue value in selectedValues)
			{
				format |= (int)value;
			}
			string[] data = new string[]
			{
				"1",
				((int)QueryCode.LOG_FORMAT).ToString(),
				format.ToString("X8")
			};
			return _gpsDevice.Write(NmeaCoder.Encode("PMTK182", data));

		}

		///<summary>Set time_interval = time_interval | time_interval*10 is sent</summary>
		public Boolean SendSetLogTimeInterval(int timeIntervalSec)
		{
			// The device takes tenths of a second, so 5 seconds is sent as 50. Large inputs
			// overflow int before sending.
			int timeval = timeIntervalSec*10;
			return _gpsDevice.Write(NmeaCoder.Encode("PMTK182,1,3,"+timeval.ToString()));
		}

		///<summary>Set log distance interval in meters</summary>
		public Boolean SendSetLogDistanceInterval(int distanceIntervalm)
		{
			// The distance is sent in tenths of a meter, so 100 m is sent as 1000.
			int distvalue = distanceIntervalm * 10;
			return _gpsDevice.Write(NmeaCoder.Encode("PMTK182,1,4," + distvalue.ToString()));
		}

		///<summary>Set log speed interval in kmh</summary>
		public Boolean SendSetLogSpeedInterval(int speedIntervalKmh)
		{
			// The speed is sent in tenths of km/h, so 30 km/h is sent as 300.
			int speedvalue = speedIntervalKmh * 10;
			return _gpsDevice.Write(NmeaCoder.Encode("PMTK182,1,5," + speedvalue.ToString()));

		}

		///<summary>Set recording method, either stop on memory full or overwrite memory</summary>
		public Boolean SendSetRecordingMethod(bool stopOnFull)
		{
			if (stopOnFull)
			{
				return _gpsDevice.Write(NmeaCoder.Encode("PMTK182,1,6,2"));
			}
			else
			{
				return _gpsDevice.Write(NmeaCoder.Encode("PMTK182,1,6,1"));
			}
		}

		///<summary>Query dpgs mode</summary>
		public Boolean SendQueryDgpsMode()
		{
			// PMTK602 is sent only if the PMTK401 write succeeded.
			Boolean result = _gpsDevice.Write(NmeaCoder.Encode("PMTK401"));
			if (result)
			{
				result = _gpsDevice.Write(NmeaCoder.Encode("PMTK602"));
			}
			return result;
		}

		///<summary>Set Dgps mode</summary>
		public Boolean SendSetDpgsMode(bool on)
		{
			if (on)
			{
				return _gpsDevice.Write(NmeaCoder.Encode("PMTK301,2"));
			}
			else
			{
				return _gpsDevice.Write(NmeaCoder.Encode("PMTK301,0"));
			}
		}

		///<summary>Set global name data used with track</summary>
		public Boolean SendSetNameData(string nameData)
		{
			// Names are cut to the model's limit before spaces become underscores. ParsePTSI002
			// turns underscores back into spaces, so underscores typed by the user come back as
			// spaces.
			if (nameData.Length > _nameDataLimit)
				nameData = nameData.Substring(0, _nameDataLimit);

			nameData = nameData.Replace(' ', '_');

			return _gpsDevice.Write(NmeaCoder.Encode("PTSI002,1," + nameData));
		}

		///<summary>Query name data status</summary>
		public Boolean SendNameDataQuery()
		{
			return _gpsDevice.Write(NmeaCoder.Encode("PTSI002,2"));
		}

		///<summary>Devices might have a buzzer that beeps regularly when tracking is started. This is disabled by this command</summary>
		public Boolean SwitchOffBuzzer()
		{
			return _gpsDevice.Write(NmeaCoder.Encode("PTSI003,2,0"));
		}

		///<summary>Tracking is started when PTSI004,1,2 is sent. use PTSI004,2,0 first to switch off</summary>
		public Boolean SwitchOffVibrationSensor()
		{
			return _gpsDevice.Write(NmeaCoder.Encode("PTSI004,2,0"));
		}

		///<summary>Send a query command for a status that is available in this implementation</summary>
		public Boolean SendLogQuery(QueryCode code)
		{
			return _gpsDevice.Write(NmeaCoder.Encode("PMTK182,2," + ((int)code).ToString()));
		}

		#region Log methods
		///<summary>Start logging</summary>
		public Boolean SendLogStart()
		{
			// The PTSI182 follow-ups are sent only if the PMTK182 write succeeded. They are
			// repeated three times, 500 ms apart, and their results are ignored, so this blocks
			// the caller for about one second.
			bool result = _gpsDevice.Write(NmeaCoder.Encode("PMTK182,4"));
			if (result)
			{
				_gpsDevice.Write(NmeaCoder.Encode("PTSI182,LOG,1,1"));
				Thread.Sleep(500);
				_gpsDevice.Write(NmeaCoder.Encode("PTSI182,LOG,1,1"));
				Thread.Sleep(500);
				_gpsDevice.Write(NmeaCoder.Encode("PTSI182,LOG,1,1"));
			}
			return result;
		}

		///<summary>Stop logging</summary>
		public Boolean SendLogStop()
		{
			// Same pattern as start, but with a trailing sleep, so the caller blocks for about 1.5
			// seconds before an erase can follow.
			Boolean result = _gpsDevice.Write(NmeaCoder.Encode("PMTK182,5"));
			if (result)
			{
				_gpsDevice.Write(NmeaCoder.Encode("PTSI182,LOG,1,0"));
				Thread.Sleep(500);
				_gpsDevice.Write(NmeaCoder.Encode("PTSI182,LOG,1,0"));
				Thread.Sleep(500);
				_gpsDevice.Write(NmeaCoder.Encode("PTSI182,LOG,1,0"));
				Thread.Sleep(500);
			}
			return result;
		}

		///<summary>Erase all log data, note, logging will be stopped because device can't erase if it is logging (?)</summary>
		public Boolean SendLogErase()
		{
			// Erase is sent only after the stop command succeeds.
			if (!SendLogStop())
				return false;

			return _gpsDevice.Write(NmeaCoder.Encode("PMTK182,6,1"));
		}

		///<summary>Get a log block (1 block = 1kbyte, 512 max numBytes)</summary>
		public Boolean SendGetLog(int address, int numBytes)
		{
			string[] data = new string[]
			{
				"7",
				address.ToString("X5"),
				numBytes.ToString("X5")
			};

			return _gpsDevice.Write(NmeaCoder.Encode("PMTK182", data));
		}

		///<summary>convert the 20 bit flags of values in a LogFormat to a List of LogValues</summary>
		public List<LogValue> ExtractFormat(int logFormat)
		{
			List<LogValue> valuelist = new List<LogValue>();
			// Values are taken in LogValues order, which is the order they appear in each record.
			// GetDataLength relies on this order.
			foreach (LogValue value in LogValues)
			{
				if ((logFormat & (int)value) != 0)
				{
					valuelist.Add(value);
				}
			}
			return valuelist;
		}

		///<summary>get the number of data bytes of a log packet with a specified LogFormat</summary>
		public int GetDataLength(List<LogValue> valuelist)
		{
			// Each record starts with a 2-byte valid flag. For example, UTC + LATITUDE + LONGITUDE
			// gives 2 + 4 + 8 + 8 = 22 bytes.
			int length = 2; //sizeof(unsigned short) (valid_flag)
			foreach (LogValue value in valuelist)
			{
				length += _sizes[value]; //guaranteed to not throw exception since all keys exist in both
			}
			return length;
		}
		#endregion
		#endregion

		#region Private methods
		///<summary>Decode NMEA string</summary>
		private void RxSentence(ref string sentence)
		{
			string parsedPacketDefinition;
			string[] parsedData;
			if (NmeaCoder.Decode(ref sentence, out parsedPacketDefinition, out parsedData))
			{
				switch (parsedPacketDefinition)
				{
					case "PMTK001":
						ParsePMTK001(parsedData);
						break;
					case "PMTK704":
						ParsePMTK704(parsedData);
						break;
					case "PMTK705":
						ParsePMTK705(parsedData);
						break;
					case "PMTK182":
						// Only the subcommands 3 (query reply) and 8 (log data) are handled; other
						// PMTK182 replies are dropped.
						switch (parsedData.Length > 0?parsedData[0]:"")
						{
							case "3":
								ParsePMTK182_3(parsedData);
								break;
							case "8":
								ParsePMTK182_8(parsedData);
								break;
							default:
								break;
						}
						break;
					case "PTSI002":	//Name data message
						ParsePTSI002(parsedData);
						break;
					case "GPRMC":	//DateTime
						ParseGPRMC(parsedData);
						break;
					case "GPGSV":
					case "GPGSA":
					{
						break;
					}
					default:
						break;
				}

			}
		}

		private void ParsePMTK001(string[] parms)
		{
			if (parms.Length == 3 && parms[0] == "182")
			{
				if (parms[1] == "6")
				{
					if (EraseCompleteEvent != null)
						EraseCompleteEvent();
				}
				else if (parms[1] == "7")
				{
					if (LogBlockCompleteEvent != null)
						LogBlockCompleteEvent(parms[2] == "3");
				}
			}
		}

		private void ParsePMTK704(string[] parms)
		{
			if (FirmwareVersionEvent != null)
				FirmwareVersionEvent(parms);
		}

		private void ParsePMTK705(string[] parms)
		{
			// Replies with fewer than four fields fall back to the default 2 MB capacity.
			// Four-field replies keep the previous capacity unless a branch below matches. Either
			// way FirmwareReleaseEvent is raised afterwards.
			if (parms.Length < 4)
			{
				//for most device... but some seem not to follow this rule (i.e. Dopod 838Pro and Holux M2000)
				_capacity = _defaultCapacity;

				if (parms.Length == 2 && parms[0] == "M-core_1.94")
				{
					_deviceType = "QStarz BT-Q1000";
				}
			}
			else if (parms.Length == 4)
			{
				if (parms[2] == "QST1000P")
				{
					_capacity = _defaultCapacity * 2;
					_deviceType = "QStarz BT-Q1000P";
				}
				else if (parms[0].Substring(0, 3) == "AXN")
				{
					if (parms[2] == "QST1000" || parms[2] == "QST1000X" || parms[2] == "QST_1000X")
					{
						_capacity = _defaultCapacity * 2;	//they deviate (4M)
						_deviceType = "QStarz BT-Q1000X";
					}
					else if (parms[2].Contains("Q1300S"))
					{
						_capacity = _defaultCapacity * 2;
						_deviceType = "QStarz BT-Q1300ST";
					}
					else if (parms[2].Contains("CR-Q1100P"))
					{
						// This model gets 4 x 2 MB = 8 MB, and its name data is limited to 16
						// characters instead of 31.
						_capacity = _defaultCapacity * 4;
						_deviceType = "QStarz " + parms[2].Trim();
						_nameDataLimit = 16;
					}
					else
					{
						_capacity = _defaultCapacity * 4;
						_deviceType = "QStarz " + parms[2].Trim();
					}
				}
			}

			if (FirmwareReleaseEvent != null)
				FirmwareReleaseEvent(parms);
		}

		private void ParsePMTK182_3(string[] parms)
		{
			if (parms.Length < 3) return;

			Boolean validMessage = true;

			// parms[1] is parsed as decimal and cast straight to QueryCode; a value outside the
			// enum reaches the default case and leaves _receivedValid unchanged. A non-numeric
			// field throws FormatException.
			QueryCode code = (QueryCode)int.Parse(parms[1]);
			switch (code)
			{
				case QueryCode.LOG_FORMAT:
				{
					// The log format, memory used and log count replies are hex. The interval and
					// status replies are parsed as decimal.
					int logformat = int.Parse(parms[2], NumberStyles.AllowHexSpecifier);
					List<LogValue> logvalues = ExtractFormat(logformat);
					if (LogFormatEvent != null)
						LogFormatEvent(logvalues);
					break;
				}
				case QueryCode.TIME_INTERVAL:
				{
					// The device reports intervals in tenths, so the division truncates: a reply
					// of 55 yields 5 seconds. This is the inverse of the *10 in the setters.
					int timeSec = int.Parse(parms[2]) / 10;
					if (TimeIntervalEvent != null)
						TimeIntervalEvent(timeSec);
					break;
				}
				case QueryCode.DISTANCE_INTERVAL:
				{
					int distanceMeter = int.Parse(parms[2]) / 10;
					if (DistanceIntervalEvent != null)
						DistanceIntervalEvent(distanceMeter);
					break;
				}
				case QueryCode.SPEED_INTERVAL:
				{
					int speedKmh = int.Parse(parms[2]) / 10;
					if (SpeedIntervalEvent != null)
						SpeedIntervalEvent(speedKmh);
					break;
				}
				case QueryCode.RECORDING_METHOD:
				{
					// Only 2 means stop on full; any other value reports overwrite. This matches
					// the 2 or 1 written by SendSetRecordingMethod.
					int map = int.Parse(parms[2]);
					if (RecordingMethodEvent != null)
					{
						if (map == 2)
							RecordingMethodEvent(true);
						else
							RecordingMethodEvent(false);
					}
					break;
				}
				case QueryCode.LOG_STATUS:
				{
					int logStatus = int.Parse(parms[2]);
					if (LogStateEvent != null)
					{
						// Bits are tested against LogStatusCode, not against the BIT0 to BIT2
						// layout described on the enum. Status 6 (binary 110) reports logging on
						// and stop-on-full.
						if ((logStatus & (int)LogStatusCode.LOG_ON) != 0)
							LogStateEvent(true);
						else
							LogStateEvent(false);
					}
					if (RecordingMethodEvent != null)
					{
						if ((logStatus & (int)LogStatusCode.STOP_ON_FULL) != 0)
							RecordingMethodEvent(true);
						else
							RecordingMethodEvent(false);
					}
					break;
				}
				case QueryCode.MEMORY_USED:
				{
					int memused = int.Parse(parms[2], NumberStyles.AllowHexSpecifier);
					if (MemoryUsedEvent != null)
						MemoryUsedEvent(memused);
					break;
				}
				case QueryCode.LOG_COUNT:
				{
					int logcount = int.Parse(parms[2], NumberStyles.AllowHexSpecifier);
					if (LogCountEvent != null)
						LogCountEvent(logcount);
					break;
				}
				default:
					validMessage = false;
					break;
			}

			// The first recognised PMTK182,3 reply marks the device as valid and raises
			// ValidDeviceEvent once; later replies never raise it again.
			if (validMessage && !_receivedValid)
			{
				_receivedValid = true;
				if(ValidDeviceEvent != null)
					ValidDeviceEvent(true);
			}
		}

		private void ParsePMTK182_8(string[] parms)
		{
			// This assumes at least three fields; a shorter reply throws IndexOutOfRangeException.
			int blockStart = int.Parse(parms[1], NumberStyles.AllowHexSpecifier);
			if (LogDataEvent != null)
				LogDataEvent(blockStart, parms[2]);
		}

		private void ParsePTSI002(string[] parms)
		{
			if (parms.Length == 2 && parms[0] == "0")
			{
				string nameData = parms[1].Replace('_', ' ');
				if (NameDataEvent != null)
					NameDataEvent(nameData);
			}
		}

		private void ParseGPRMC(string[] parms)
		{
			//Positions
			if (parms[2] != String.Empty && parms[3] != String.Empty && parms[4] != String.Empty && parms[5] != String.Empty)
			{
				string lat = Dms2Dec(parms[2]);
				lat += parms[3];
				string lon = Dms2Dec(parms[4]);
				lon += parms[5];
				NotifyPositionReceived(lat, lon);
			}
			//DateTime		
			if (parms[0].Length > 5)
			{
				int h = int.Parse(parms[0].Substring(0, 2));
				int m = int.Parse(parms[0].Substring(2, 2));
				int s = int.Parse(parms[0].Substring(4, 2));

				int millis = 0;

				if (parms[0].Length > 7)
				{
					// Everything after "hhmmss." is read as milliseconds, so "123456.250" gives
					// 250 but "123456.5" gives 5.
					millis = int.Parse(parms[0].Substring(7));
				}

				DateTime now = DateTime.UtcNow;

				// Only the time of day comes from the sentence; the date is today's UTC date on
				// the host. Millis above 999 make the DateTime constructor throw.
				DateTime utctime = new DateTime(now.Year, now.Month, now.Day, h, m, s,millis);

				if (DateTimeChangedEvent != null)
					DateTimeChangedEvent(utctime.ToLocalTime());
			}
		}

		private string Dms2Dec(string dms)
		{
			string deg = dms;
			// NMEA values are dddmm.mmmm, so the two digits before the point start the minutes.
			// For example, "4807.038" becomes "48" + (7.038/60 formatted ".####") = "48.1173".
			// Strings without a point, or with two or fewer digits before it, are returned
			// unchanged.
			int idx = dms.IndexOf('.');
			if (idx > 2)
			{
				deg = dms.Substring(0, idx - 2);
				double min = double.Parse(dms.Substring(idx - 2),TtMath.NumberFormat);
				min /= 60;
				// The ".####" format drops the leading zero and rounds to four decimals. A value
				// of exactly whole degrees appends an empty string.
				deg += min.ToString(".####");
			}
			return deg;
		}
		#endregion

		#region Event Delegates
		public delegate void DateTimeChanged(DateTime dateTime);
		public delegate void FirmwareVersion(string[] versionStrings);
		public delegate void FirmwareRelease(string[] releaseStrings);
		public delegate void LogFormat(List<LogValue> logValues);
		public delegate void TimeInterval(int timeSec);
		public delegate void DistanceInterval(int distanceMeter);
		public delegate void SpeedInterval(int speedKmh);
		public delegate void RecordingMethod(bool stopOnFull);
		public delegate void MemoryUsed(int bytes);
		public delegate void LogCount(int count);
		public delegate void LogState(bool isOn);
		public delegate void LogData(int start, string data);
		public delegate void LogBlockComplete(bool ok);
		public delegate void EraseComplete();
		public delegate void ValidDevice(bool isValid);
		public delegate void NameData(string nameData);

		#endregion
	}
}
