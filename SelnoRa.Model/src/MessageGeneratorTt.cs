/*
 * Builds a text message from three sections: a WTRK header carrying device, race, user, privacy
 * and trackee fields, a TRCD section with latitude, longitude, UTC time and Poi from the record,
 * and a fixed ENDT0000 terminator.
 */
namespace SelnoRa.Model
{
   using System.Text;
   using SelnoRa.Framework;

   public class MessageGeneratorTt : IMessageGenerator
   {
      public string CreateMessage (LogRecord record, string deviceId, uint raceId, uint userId, uint privacy, string trackee)
      {
         var stringBuilder = new StringBuilder();
         stringBuilder.Append(deviceId);
         stringBuilder.Append(_sep);
         if (raceId != 0)
         {
            stringBuilder.Append(raceId.ToString());
         }
         stringBuilder.Append(_sep);
         if (userId != 0)
         {
            stringBuilder.Append(userId.ToString());
         }
         stringBuilder.Append(_sep);
         stringBuilder.Append(privacy.ToString());
         stringBuilder.Append(_sep);
         stringBuilder.Append(trackee);

         string data = stringBuilder.ToString();
         // Each section is a tag, then the body length as at least four digits, then the body. For
         // example, "D1", race 0, user 5, privacy 1 and "X" give the 17-character body
         // "D1<|><|>5<|>1<|>X" and the prefix "WTRK0017". A zero race or user id leaves its slot
         // empty.
         string prefix = string.Format("WTRK{0:D4}{1}", data.Length, data);

         // Append the record blob; fixed length

         data = string.Format(TtMath.NumberFormat, "{1:F6}{0}{2:F6}{0}{3}{0}{4}",
             _sep, record.lat, record.lon, record.utc.ToString("yyyy-MM-ddTHH:mm:ssZ", TtMath.DateTimeFormat), record.Poi);
         string trcd = string.Format("TRCD{0:D4}{1}", data.Length, data);

         const string end = "ENDT0000";

         string msg = prefix + trcd + end;
         return msg;
      }

      private static string _sep = "<|>";
   }
}
