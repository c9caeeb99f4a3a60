namespace SelnoRa.Device
{
	/// <summary>Base of the GPS logger protocols; passes on the positions a device reports.</summary>
	public class GpsDevice
	{
		///<summary>Logging interval in seconds, as sent to the device</summary>
		public enum LogInterval
		{
			OneSec = 1,
			Once_Second = OneSec,
			TwoSec = 2,
			FourSec = 4,
			TwentySec = 20
		}

		public delegate void PositionReceived(string latitude, string longitude);

		public event PositionReceived PositionReceivedEvent;

		protected void NotifyPositionReceived(string latitude, string longitude)
		{
			if (PositionReceivedEvent != null)
			{
				PositionReceivedEvent(latitude, longitude);
			}
		}
	}
}
