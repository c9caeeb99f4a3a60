/*
 * Date and time helpers: clamped DateTime arithmetic, ISO-style UTC text, Unix seconds, and short
 * hour:minute text for intervals. The UTC formatters and ToUxTimeUtc all go through ToUtc, which
 * converts only Local values and takes Unspecified ones as already UTC.
 */
using System;
using System.Globalization;

namespace SelnoRa.Framework
{
    public static class DateUtils
    {
        /// <summary>
        /// The Unix epoch, marked UTC.
        /// </summary>
        private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // Clamps at DateTime.MinValue/MaxValue and keeps the Kind.
        public static DateTime AddTimeSpan(DateTime date, TimeSpan span)
        {
            // Checks in ticks before adding, so date.Add never overflows; e.g. MaxValue less one
            // tick plus two ticks gives MaxValue.
            if (span.Ticks > 0 && DateTime.MaxValue.Ticks - date.Ticks < span.Ticks)
                return new DateTime(DateTime.MaxValue.Ticks, date.Kind);
            if (span.Ticks < 0 && date.Ticks < -span.Ticks)
                return new DateTime(DateTime.MinValue.Ticks, date.Kind);
            return date.Add(span);
        }

        public static DateTime SubtractTimeSpan(DateTime date, TimeSpan span)
        {
            return AddTimeSpan(date, span.Negate());
        }

        public static TimeSpan Subtract(DateTime a, DateTime b)
        {
            return a.Subtract(b);
        }

        public static string UtcToStringNoMs(DateTime utc)
        {
            return ToUtc(utc).ToString("yyyy-MM-ddTHH:mm:ssZ", TtMath.DateTimeFormat);
        }

        public static string UtcToStringWithMs(DateTime utc)
        {
            return ToUtc(utc).ToString("yyyy-MM-ddTHH:mm:ss.fffZ", TtMath.DateTimeFormat);
        }

        private static DateTime ToUtc(DateTime date)
        {
            return date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date;
        }

        public static DateTime DateFromDateTimeString(string text)
        {
            // Text without an offset is read as UTC; text with one is converted to UTC.
            return DateTime.Parse(text, TtMath.DateTimeFormat, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        public static long ToUxTimeUtc(DateTime utc)
        {
            // Floors, so half a second before the epoch gives -1, not 0.
            return (long)Math.Floor((ToUtc(utc) - _epoch).TotalSeconds);
        }

        public static DateTime FromUxTimeUtc(this long seconds)
        {
            return _epoch.AddSeconds(seconds);
        }

        // e.g. "1:02:03", "-0:04:05"; withSeconds false gives hours and minutes only.
        public static string ShortStringFromInterval(TimeSpan span, bool withSeconds)
        {
            string sign = span < TimeSpan.Zero ? "-" : "";
            TimeSpan a = span.Duration();
            // Hours are whole total hours, so 25.5 hours reads 25:30; the sign comes from the
            // original span, as Duration drops it.
            string text = sign + ((int)a.TotalHours).ToString(TtMath.NumberFormat) + ":" + a.Minutes.ToString("00");
            return withSeconds ? text + ":" + a.Seconds.ToString("00") : text;
        }

        public static TimeSpan RefIntervalFromTimeString(string text)
        {
            // Only the two-part form h:mm parses, e.g. 1:30 gives 1 hour 30 minutes; null, 1:30:00
            // or non-numbers give zero.
            string[] parts = (text ?? "").Split(':');
            int hours, minutes;
            if (parts.Length == 2 && int.TryParse(parts[0], NumberStyles.Integer, TtMath.NumberFormat, out hours)
                && int.TryParse(parts[1], NumberStyles.Integer, TtMath.NumberFormat, out minutes))
                return new TimeSpan(hours, minutes, 0);
            return TimeSpan.Zero;
        }
    }
}
