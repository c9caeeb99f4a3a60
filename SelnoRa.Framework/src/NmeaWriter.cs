/*
 * Builds NMEA-style text lines from track data and hands each field array to NmeaCoder.Encode with
 * its sentence tag. Positions are written as degrees plus decimal minutes, with hemisphere letters
 * taken from the sign. Numbers use TtMath's number format, so the output does not depend on the
 * machine's culture, and custom stat values use round-trip formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SelnoRa.Framework
{
    // Writes the sentences NmeaReader reads: $PTTAC (track name, details, colour), $PTTCD (a custom
    // stat definition), $GPRMC and $PTTCS (the values of the stats sharing one tag).
    public static class NmeaWriter
    {
        public static string EncodeMetaData(string name, string details, string color)
        {
            // Null parts become empty fields, so the three fields keep their positions.
            return NmeaCoder.Encode("PTTAC", new[] { name ?? "", details ?? "", color ?? "" });
        }

        public static string EncodeGPRMC(LogRecord record)
        {
            NumberFormatInfo nf = TtMath.NumberFormat;
            // The field order follows RMC: time, status, latitude, N/S, longitude, E/W, speed over
            // ground in knots, course, date, then an empty magnetic variation and its direction,
            // and mode A.
            string[] fields = new[]
            {
                record.utc.ToString("HHmmss.fff", TtMath.DateTimeFormat),
                record.IsValid ? "A" : "V",
                FormatPosition(Math.Abs(record.lat), "00"), record.lat < 0 ? "S" : "N",
                FormatPosition(Math.Abs(record.lon), "000"), record.lon < 0 ? "W" : "E",
                TtMath.SpeedKnots(record.speed).ToString("F2", nf),
                record.Bearing.ToString("F1", nf),
                record.utc.ToString("ddMMyy", TtMath.DateTimeFormat),
                "", "", "A"
            };
            return NmeaCoder.Encode("GPRMC", fields);
        }

        private static string FormatPosition(double deg, string degFormat)
        {
            // Example: 12.99999999999 gives d 12 and m rounding to 60.000000, which carries into
            // 13 and 0, so the output is 1300.000000 rather than 1260.000000.
            int d = (int)deg;
            double m = Math.Round((deg - d) * 60.0, 6);
            if (m >= 60.0)
            {
                d++;
                m -= 60.0;
            }
            return d.ToString(degFormat, TtMath.NumberFormat) + m.ToString("00.000000", TtMath.NumberFormat);
        }

        public static string EncodeStatDef(StatDictionary.StatDef def)
        {
            NumberFormatInfo nf = TtMath.NumberFormat;
            return NmeaCoder.Encode("PTTCD", new[] { def.Key, def.Name, def.TagName, def.TagIndex.ToString(nf), def.DateIndex.ToString(nf),
                def.TimeIndex.ToString(nf), def.Units, def.Format, def.DefaultValue.ToString("R", nf) });
        }

        // Values in the order of sameTag; "" when the record holds none of them.
        public static string EncodeCustomStats(List<StatDictionary.StatDef> sameTag, LogRecord record)
        {
            // The first field is the tag of the first definition. With an empty list no value can
            // be present, so the method returns "".
            List<string> fields = new List<string> { sameTag.Count > 0 ? sameTag[0].TagName : "" };
            bool any = false;
            foreach (StatDictionary.StatDef def in sameTag)
            {
                bool has = record.HasValue(def.Key);
                any |= has;
                fields.Add(has ? record.value(def.Key).ToString("R", TtMath.NumberFormat) : "");
            }
            return any ? NmeaCoder.Encode("PTTCS", fields.ToArray()) : "";
        }
    }
}
