using System;
using SelnoRa.Device;
using Microsoft.Win32.SafeHandles;
using System.IO.Ports;
using System.Drawing;
using System.Threading;
using SelnoRa.View.Properties;

namespace SelnoRa.View
{
	/// <summary>
	/// Wraps an API that supports G99 GPS and serial-port GPS.
	/// Provides functionality to '(re)load' (or find) the device and awaiting completion.
	/// Whoever (event subscribers and main) detect loading is complete, query the resultant DeviceManager and proceed accordingly.
	/// </summary>
	public class GPSDriver :IDisposable
	{
		public event DeviceManager.SettingChanged SettingChangedEvent;
		public event LogData.LogPercentLoaded LogPercentLoadedEvent;
		public event MtkDevice.EraseComplete EraseCompleteEvent;
		public event GpsDevice.PositionReceived PositionReceivedEvent;
		private int _timeout = 10000;
		/// <summary>
		/// Device configuration  (MTK serial driver only).
		/// </summary>
		private GpsDevice.LogInterval _timeInterval = GpsDevice.LogInterval.Once_Second;
		private bool _stopOnFull = true;

		/// <summary>
		/// Captured when the object is built, so it must be constructed on the GUI thread.
		/// Elsewhere Current is normally null and every Post below would throw.
		/// </summary>
		private SynchronizationContext _sync = SynchronizationContext.Current;

		/// <summary>
		/// Constructor - selects the location of the underlying device.
		/// </summary>
		/// <param name="comPort">a COM port, or a USB drive, if known</param>
		/// <param name="timeInterval">the log interval</param>
		public GPSDriver(string comPort, int timeInterval)
		{
			// The int is cast straight to the enum with no range check, so the caller must pass a
			// defined LogInterval value.
			_timeInterval = (GpsDevice.LogInterval)timeInterval;
			// The Location setter below recomputes Selected whenever the target differs from the
			// current location.
			Selected = false;  // to avoid redetect
			Location = comPort;
		}

		/// <summary>
		/// Device configuration from the main form 
		/// </summary>
		public GpsDevice.LogInterval TimeInterval
		{
			get { return _timeInterval; }
			set { _timeInterval = value; }
		}

		/// <summary>
		/// Whether to stop download on full. 
		/// </summary>
		public bool StopOnFull
		{
			get { return _stopOnFull; }
			set { _stopOnFull = value; }
		}

		/// <summary>
		/// whether a supported location is selected.
		/// </summary>
		public bool Selected { get; set; }

		/// <summary>
		/// Available connections. Serial ports (eg: may be used by the MTK PC utility), and G99 drives.
		/// </summary>
		public static string[] ListLocations()
		{
			string[] comPorts = SerialGpsDriver.ListPorts();
			string[] drives = UsbGpsDriver.ListDrives();
			// Drives are listed first and ports last. The Location setter's default picks the last
			// entry, which is a COM port whenever one exists.
			string[] list = new string[comPorts.Length + drives.Length];
			int i = 0;
			foreach (string drive in drives)
			{
				list[i++] = drive;
			}
			foreach (string comPort in comPorts)
			{
				list[i++] = comPort.Trim();
			}
			return list;
		}

		/// <summary>
		/// normalised selection (by the user)
		/// </summary>
		public string Location
		{
			get { return _location; }
			set 
			{
				// convert display-item back to name ("..(what)")
				var target = string.Empty;
				var locations = ListLocations();
				// An empty value picks the default. A value not in the list leaves target as
				// string.Empty, so the location is cleared and Selected becomes false.
				if (locations.Length > 0 && string.IsNullOrEmpty(value))
				{
					target = locations[locations.Length - 1]; // default to the last element
				}
				else
				{
					for (var i = 0; i < locations.Length; i++) // match the given value
					{
						if (locations[i] == value)
						{
							target = value;
							break;
						}
					}
				}
				// An unchanged location keeps the open connection. Any change drops the manager,
				// so the next DeviceManager read reconnects.
				if (target == _location) return;  // if connection already set
				
				_location = target;
				Selected = IsComLocation(_location) || isQstarzLocation(_location);
				Disconnect();
			}
		}

		/// <summary>
		/// Determine com port location
		/// </summary>
		public static bool IsComLocation(string location)
		{
			return location.StartsWith("COM");
		}

		/// <summary>
		/// Determine G99 location
		/// </summary>
		public static bool isQstarzLocation(string location)
		{
			return location.Contains("QSTARZ");
		}

		/// <summary>
		/// Disconnect from the underlying DeviceManager.
		/// </summary>
		public void Disconnect()
		{
			// Clearing the manager makes the next DeviceManager read open the device again.
			_deviceManager = null;
			if (_serialDriver != null)
			{
				_serialDriver.Dispose();
				_serialDriver = null;
			}
		}

		/// <summary>
		/// Load the device (this may be a lengthy process in the case of G99-type devices.)
		/// Upon completion, call this property again (blocking) to see if the device was loaded.
		/// </summary>
		public DeviceManager DeviceManager
		{
			get
			{
				// A failed open leaves this null, so every later read retries the whole, possibly
				// slow, load.
				if (_deviceManager == null) // on first call
				{
					if (SerialGpsDriver.IsComPort(_location)) // a COM port
					{
						_serialDriver = new SerialGpsDriver(_location, _timeout);
						if (_serialDriver.IsOpen)
						{
							var mtkManager = new MtkDeviceManager(_serialDriver);
							mtkManager.LogPercentLoadedEvent += DeviceManager_LogPercentLoadedEvent;
							mtkManager.SettingChangedEvent += DeviceManager_SettingChangedEvent;
							mtkManager.EraseCompleteEvent += DeviceManager_EraseCompleteEvent;
							// Position events are wired only for COM devices, so
							// PositionReceivedEvent never fires for a USB drive.
							mtkManager.PositionReceivedEvent += DeviceManager_PositionReceivedEvent;
							_deviceManager = mtkManager;

						}
						else
						{
							// Keeps _serialDriver null unless a manager holds it, which Disconnect
							// and Dispose rely on.
							_serialDriver.Dispose();
							_serialDriver = null;
						}
					}
					else // a MTP device
					{
						var usbDriver = new UsbGpsDriver(_location);
						if (usbDriver.IsOpen)
						{
							var usbManager = new UsbDeviceManager(usbDriver);
							if (usbManager.ValidDevice)
							{
								usbManager.LogPercentLoadedEvent += DeviceManager_LogPercentLoadedEvent;
								usbManager.SettingChangedEvent += DeviceManager_SettingChangedEvent;
								usbManager.EraseCompleteEvent += DeviceManager_EraseCompleteEvent;
								_deviceManager = usbManager;
							}
						}
					}
				}
				return _deviceManager;
			}
		}

		//  Dispatch TO the GUI thread
		void DeviceManager_SettingChangedEvent()
		{
			// Post requires a state object; this one carries nothing and the dispatcher ignores
			// it.
			_sync.Post(DispatchSettingChanged, new object());
		}

		void DispatchSettingChanged(object obj)
		{
			if (SettingChangedEvent != null)
				SettingChangedEvent();
		}

		void DeviceManager_LogPercentLoadedEvent(int percentArg)
		{
			// Boxed as int? so the dispatcher can unbox it with a nullable cast and check
			// HasValue.
			int? value = percentArg;
			_sync.Post(DispatchLogPercentLoaded, value);
		}

		void DispatchLogPercentLoaded(object obj)
		{
			int? percent = (int?)obj;
			if ((LogPercentLoadedEvent != null) && (percent.HasValue))
			{
				LogPercentLoadedEvent(percent.Value);
				// Settings are refreshed after every progress step, but only while someone listens
				// for progress.
				if (SettingChangedEvent != null)
					SettingChangedEvent();
			}
		}

		void DeviceManager_EraseCompleteEvent()
		{
			_sync.Post(DispatchEraseComplete, new object());
		}

		void DispatchEraseComplete(object obj)
		{
			if (EraseCompleteEvent != null)
				EraseCompleteEvent();
		}

		void DeviceManager_PositionReceivedEvent(string latitude, string longitude)
		{
			// Post takes a single state object, so both coordinates travel in one array: latitude
			// first, then longitude.
			string[] degrees = { latitude, longitude };
			_sync.Post(DispatchPositionReceived, degrees);
		}

		void DispatchPositionReceived(object obj)
		{
			// The manager may not be constructed if no response received
			if ((_deviceManager != null) && (_deviceManager.DeviceType.Length == 0))
			{
				_deviceManager.Refresh();
			}

			string[] degrees = (string[])obj;
			if (PositionReceivedEvent != null)
				PositionReceivedEvent(degrees[0], degrees[1]);
		}

		/// <summary>
		/// A depiction of the device
		/// </summary>
		public Image GetDeviceImage()
		{
			// Reading DeviceManager here can start a lengthy load and blocks until it ends.
			DeviceManager man = DeviceManager;
			if (man == null || !man.ValidDevice)
				return null;

			// The first match wins, so keep the more specific names ahead of broader ones. An
			// unrecognised type falls back to the last image.
			if (man.DeviceType.Contains("BT-Q2000"))
				return Resources.btq2000;
			if (man.DeviceType.Contains("AMOD"))
				return Resources.amod3080;
			if (man.DeviceType.Contains("1300S"))
				return Resources.btq1300st;
			if (man.DeviceType.Contains("Q1100"))
				return Resources.Q1100P55; // bit dirty to do this here, given the class location...
			if (man.DeviceType.Contains("BL-1000"))
				return Resources.bl1000st; 
			return Resources.btq1000x;
		}

		/// <summary>
		/// Whether this device can store a name in identifier. 
		/// </summary>
		public bool CanStoreTrackee
		{
			get
			{
				DeviceManager man = DeviceManager;
				return man != null && man.CanStoreTrackee;
			}
		}

		~GPSDriver()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			_deviceManager = null;
			if (_serialDriver != null)
			{
				// The finalizer passes false and Dispose passes true, so the serial driver sees
				// the same distinction.
				_serialDriver.Dispose(disposing);
				_serialDriver = null;
				GC.SuppressFinalize(this);
			}
		}

		private SerialGpsDriver _serialDriver;
		private DeviceManager _deviceManager;

		/// <summary>
		/// for combobox entries
		/// </summary>
		private string _location;
	}
}
