/*
 * Declares two device contracts: a serial driver that raises an event for each received sentence
 * and accepts outgoing ones, and a USB device whose log interval, name data and tracks can be read
 * or set.
 */
using System.Collections.Generic;
using SelnoRa.Framework;

namespace SelnoRa.Device
{
	public interface ISerialGpsDriver
	{
		event PacketDataDelegate PacketReceivedEvent;
		bool IsOpen { get; }
		bool Write(string sentence);
		void Close();
	}

	public interface IUsbDevice
	{
		bool CanConfigure { get; }
		string Model { get; }
		int GetLogCount();
		GpsDevice.LogInterval Interval { get; }
		string[] NameData { get; set; }
		void WriteConfig(GpsDevice.LogInterval interval);
		void Reset(GpsDevice.LogInterval interval);
		List<string> ListTracks();
		List<LogRecord> ReadTrack(string track);
	}

	/// <summary>
	/// The sentence is passed by ref, so any handler may replace it, and later handlers and the
	/// raiser then see the new string.
	/// </summary>
	public delegate void PacketDataDelegate(ref string sentence);
}
