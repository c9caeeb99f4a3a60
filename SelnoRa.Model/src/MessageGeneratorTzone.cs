/*
 * Formats a log record as a pipe-separated text message holding the device id, a data type with
 * the record encoded as an NMEA GPRMC sentence, and fixed filler fields.
 */
using System;
using SelnoRa.Framework;

namespace SelnoRa.Model {

    public class MessageGeneratorTzone : IMessageGenerator {

        public string CreateMessage(LogRecord record, string deviceId,
                                    uint raceId, uint userId, uint privacy, string trackee) {
            // |deviceid|GPSData|Battery|Signal|DevTemp|DevVoltage|XXXXXXXXXXXXLL|Reserve|
            string gpsStr = NmeaWriter.EncodeGPRMC(record);

            // "AA" for ordinary records, "01" when Poi is non-zero.
            string dataType = (record.Poi == 0) ? "AA" : "01";

            string msgBody = deviceId + "|" + dataType + gpsStr + "|1.0|1.0|1.0|000000000000|";

            // The prefix is $$ plus the length in hex, counting the four prefix characters, so a
            // 100-character body gives "$$68".
            return String.Format("$${0:X2}{1}", msgBody.Length + 4, msgBody);
        }
    }
}
