/*
 * Builds and checks NMEA sentences: Encode wraps a body with the dollar sign and a two-digit
 * uppercase hex checksum, and Decode undoes it, splitting the body into the type and its fields.
 */
using System;

namespace SelnoRa.Framework
{
    // NMEA framing: "$body*HH" where HH is the XOR of the body's characters.
    public static class NmeaCoder
    {
        public static string Encode(string body)
        {
            return "$" + body + "*" + Checksum(body).ToString("X2");
        }

        public static string Encode(string type, string[] fields)
        {
            return Encode(type + "," + string.Join(",", fields));
        }

        // False for text that is not a sentence or whose checksum does not match.
        public static bool Decode(ref string sentence, out string type, out string[] fields)
        {
            type = null;
            fields = null;
            if (sentence == null)
                return false;
            sentence = sentence.Trim();
            // Text before the dollar sign is skipped, and exactly two characters must follow the
            // last star.
            int start = sentence.IndexOf('$');
            int star = sentence.LastIndexOf('*');
            if (start < 0 || star < start || star + 3 != sentence.Length)
                return false;
            string body = sentence.Substring(start + 1, star - start - 1);
            int checksum;
            // Hex digits of either case are accepted.
            if (!int.TryParse(sentence.Substring(star + 1), System.Globalization.NumberStyles.AllowHexSpecifier, TtMath.NumberFormat, out checksum)
                || checksum != Checksum(body))
                return false;
            string[] parts = body.Split(',');
            type = parts[0];
            fields = new string[parts.Length - 1];
            // A body with no comma gives an empty field array.
            Array.Copy(parts, 1, fields, 0, fields.Length);
            return true;
        }

        private static int Checksum(string body)
        {
            int sum = 0;
            foreach (char c in body)
                sum ^= c;
            // E.g. for the body AB, 0x41 XOR 0x42 is 0x03, encoded as $AB*03.
            return sum & 0xFF;
        }
    }
}
