/*
 * Builds a fixed-width TT2 text message from a log record, made of a device-ID width flag, the
 * padded device ID, latitude, longitude and UTC time.
 */
using System.Linq;
using System.Text;

using SelnoRa.Framework;


namespace SelnoRa.Model
{
    public class MessageGeneratorTt2 : IMessageGenerator
    {
        //---------------------------------------------------------------------
        // guts
        //---------------------------------------------------------------------

        public string CreateMessage(LogRecord record, string deviceId, uint raceId, uint userId, uint privacy, string trackee)
        {
            StringBuilder sb = new StringBuilder("TT2");

            // deviceId - either 16 or 32 chars
            if (deviceId.Length <= 16)
            {
                deviceId = deviceId.PadRight(16);
                sb.Append("1");
            }
            else if (deviceId.Length <= 32)
            {
                deviceId = deviceId.PadRight(32);
                sb.Append("2");
            }
            else
            {
                deviceId = deviceId.Substring(0, 32);
                sb.Append("2");
            }

            sb.Append("01");
            sb.Append(deviceId);
            sb.Append("00");

            // Both coordinates are padded to 10 characters: 52.5 gives "52.500000" plus one space,
            // and -33.9 already fills "-33.900000".
            string x = string.Format(TtMath.NumberFormat, "{0:00.000000}", record.lat).PadRight(10);
            sb.Append(x);

            // Three integer digits and five decimals, so a western (negative) longitude still
            // fits the 10 characters.
            string y = string.Format(TtMath.NumberFormat, "{0:000.00000}", record.lon).PadRight(10);
            sb.Append(y);

            sb.Append(record.utc.ToString("yyyy-MM-ddTHH:mm:ssZ", TtMath.DateTimeFormat));

            return sb.ToString();
        }
    }
}
