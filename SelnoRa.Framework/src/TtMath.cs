/*
 * Static navigation helpers. They parse and format latitude and longitude, and compute distance,
 * bearing and destination point on a sphere of mean Earth radius. They also do angle arithmetic in
 * degrees and unit conversions. Distance, bearing and destination read the global distance setting
 * on every call and switch between great-circle and rhumb-line formulas, so changing that setting
 * changes their results. All number text goes through the invariant culture, so a point is the
 * decimal separator in any locale.
 */
using System;
using System.Globalization;

namespace SelnoRa.Framework
{
    public static class TtMath
    {
        private const double EarthRadiusMeter = 6371000.0;
        private static readonly string[] _bearingNames = { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW" };

        public static NumberFormatInfo NumberFormat { get; } = CultureInfo.InvariantCulture.NumberFormat;
        public static DateTimeFormatInfo DateTimeFormat { get; } = CultureInfo.InvariantCulture.DateTimeFormat;

        // Invalid text gives 0, which the forms read as "nothing entered".
        public static double ParseDouble(string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, NumberFormat, out value) ? value : 0.0;
        }

        public static double ParseLat(string text)
        {
            return ParseAngle(text, 'N', 'S', 90);
        }

        public static double ParseLon(string text)
        {
            return ParseAngle(text, 'E', 'W', 180);
        }

        // Accepts decimal degrees, "deg min" or "deg min sec", with a sign or a hemisphere letter; NaN if unreadable.
        private static double ParseAngle(string text, char positive, char negative, double limit)
        {
            if (string.IsNullOrWhiteSpace(text))
                return double.NaN;
            string s = text.Trim().ToUpperInvariant();
            double sign = 1;
            // Any negative hemisphere letter, or a leading minus, makes the value negative. The
            // letters and signs are then blanked, so only numbers and separators remain to split.
            if (s.IndexOf(negative) >= 0 || s.StartsWith("-"))
                sign = -1;
            s = s.Replace(positive, ' ').Replace(negative, ' ').Replace('-', ' ').Replace('+', ' ');
            string[] parts = s.Split(new[] { ' ', '\u00b0', '\'', '"', ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts.Length > 3)
                return double.NaN;
            // Each part counts 60 times less than the one before. Example for the latitude "33
            // 51.5 S": the S sets the sign to -1 and is blanked, the split gives 33 and 51.5, and
            // the loop sums 33 + 51.5/60 = 33.858333, returned as -33.858333.
            double value = 0, scale = 1;
            foreach (string part in parts)
            {
                double v;
                if (!double.TryParse(part, NumberStyles.Float, NumberFormat, out v))
                    return double.NaN;
                value += v / scale;
                scale *= 60;
            }
            value *= sign;
            // Out-of-range results give NaN just as unreadable text does: beyond ±90 for latitude,
            // beyond ±180 for longitude.
            return Math.Abs(value) <= limit ? value : double.NaN;
        }

        public static string FormatLatitude(double deg)
        {
            return FormatAngle(deg, 'N', 'S', "00");
        }

        public static string FormatLongitude(double deg)
        {
            return FormatAngle(deg, 'E', 'W', "000");
        }

        private static string FormatAngle(double deg, char positive, char negative, string degFormat)
        {
            double a = Math.Abs(deg);
            int d = (int)a;
            double m = (a - d) * 60.0;
            // Rounding the minutes to the four decimals shown stops a value from printing as 60
            // minutes. Example: -33.99999999 gives d = 33 and m ≈ 59.9999994, which rounds to 60,
            // so the text becomes "S 34 00.0000".
            if (Math.Round(m, 4) >= 60.0)
            {
                d++;
                m = 0;
            }
            return (deg < 0 ? negative : positive) + " " + d.ToString(degFormat, NumberFormat) + " " + m.ToString("00.0000", NumberFormat);
        }

        // Along the rhumb line or the great circle, as Settings.DistanceCalculationMethod says.
        private static bool Rhumb { get { return Settings.DistanceCalculationMethod == Settings.DistCalculationMethod.Rhumb; } }

        // Stretch of latitude on a Mercator chart, with the factor that turns longitude into distance.
        private static double RhumbScale(double p1, double p2, out double dpsi)
        {
            dpsi = Math.Log(Math.Tan(Math.PI / 4 + p2 / 2) / Math.Tan(Math.PI / 4 + p1 / 2));
            // On an east-west course dpsi goes to zero and the ratio becomes 0/0, so its limit,
            // the cosine of the start latitude, is used instead.
            return Math.Abs(dpsi) > 1e-12 ? (p2 - p1) / dpsi : Math.Cos(p1);
        }

        private static double LongitudeDifference(double lon1, double lon2)
        {
            // Wraps the difference into -180..180 so the short way round is taken. Example: from
            // 170 to -170 gives (-340 + 540) % 360 - 180 = 20 degrees, not -340.
            return DegreesToRadians((lon2 - lon1 + 540.0) % 360.0 - 180.0);
        }

        public static double ComputeDistance(double lat1, double lon1, double lat2, double lon2)
        {
            double p1 = DegreesToRadians(lat1), p2 = DegreesToRadians(lat2);
            double dp = p2 - p1, dl = LongitudeDifference(lon1, lon2), dpsi;
            if (Rhumb)
            {
                double q = RhumbScale(p1, p2, out dpsi);
                return Math.Sqrt(dp * dp + q * q * dl * dl) * EarthRadiusMeter;
            }
            double a = Math.Sin(dp / 2) * Math.Sin(dp / 2) + Math.Cos(p1) * Math.Cos(p2) * Math.Sin(dl / 2) * Math.Sin(dl / 2);
            return 2 * EarthRadiusMeter * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        public static double ComputeAngle(double lat1, double lon1, double lat2, double lon2)
        {
            double p1 = DegreesToRadians(lat1), p2 = DegreesToRadians(lat2);
            double dl = LongitudeDifference(lon1, lon2), dpsi;
            double y = Math.Sin(dl) * Math.Cos(p2);
            double x = Math.Cos(p1) * Math.Sin(p2) - Math.Sin(p1) * Math.Cos(p2) * Math.Cos(dl);
            if (Rhumb)
            {
                RhumbScale(p1, p2, out dpsi);
                // The rhumb bearing is the angle of the straight line on a Mercator chart:
                // longitude change against stretched latitude change.
                y = dl;
                x = dpsi;
            }
            // Atan2 gives -180..180; adding 360 and taking the remainder maps that to 0..360, so
            // -90 becomes 270.
            return (RadiansToDegrees(Math.Atan2(y, x)) + 360.0) % 360.0;
        }

        public static void ComputeLatLon(double lat, double lon, double distanceMeter, double bearing, out double latOut, out double lonOut)
        {
            double p1 = DegreesToRadians(lat), l1 = DegreesToRadians(lon);
            double d = distanceMeter / EarthRadiusMeter, b = DegreesToRadians(bearing), p2, l2, dpsi;
            if (Rhumb)
            {
                p2 = p1 + d * Math.Cos(b);
                // The latitude moves by the north part of the arc. The longitude moves by the east
                // part divided by the Mercator scale between the two latitudes.
                l2 = l1 + d * Math.Sin(b) / RhumbScale(p1, p2, out dpsi);
            }
            else
            {
                p2 = Math.Asin(Math.Sin(p1) * Math.Cos(d) + Math.Cos(p1) * Math.Sin(d) * Math.Cos(b));
                l2 = l1 + Math.Atan2(Math.Sin(b) * Math.Sin(d) * Math.Cos(p1), Math.Cos(d) - Math.Sin(p1) * Math.Sin(p2));
            }
            latOut = RadiansToDegrees(p2);
            lonOut = (RadiansToDegrees(l2) + 540.0) % 360.0 - 180.0;
        }

        public static int Veer(int from, int to)
        {
            // The double remainder maps any difference to 0..359 before folding it to -179..180.
            // From 350 to 10 gives 20 (turn right); from 10 to 350 gives -20.
            int v = ((to - from) % 360 + 360) % 360;
            return v > 180 ? v - 360 : v;
        }

        public static double Veer(double from, double to)
        {
            double v = ((to - from) % 360.0 + 360.0) % 360.0;
            return v > 180.0 ? v - 360.0 : v;
        }

        public static int MeanBearing(int bearing1, int bearing2)
        {
            // Halves the signed turn so the mean lies on the short arc: 350 and 10 give 350 + 10 =
            // 0. Integer division truncates toward zero, so a turn of -15 moves by -7.
            return AddAngles(bearing1, Veer(bearing1, bearing2) / 2);
        }

        public static int AddAngles(int a, int b)
        {
            return ((a + b) % 360 + 360) % 360;
        }

        public static string BearingName(int bearing)
        {
            // Sectors are 22.5 degrees wide and centred on each name. Example: 350 / 22.5 = 15.56
            // rounds to 16, and the remainder by 16 wraps it back to "N".
            return _bearingNames[(int)Math.Round(AddAngles(bearing, 0) / 22.5) % _bearingNames.Length];
        }

        public static double Vmg(double speed, double veer)
        {
            return speed * Math.Cos(DegreesToRadians(veer));
        }

        public static double DegreesToRadians(double deg)
        {
            return deg * Math.PI / 180.0;
        }

        public static double RadiansToDegrees(double rad)
        {
            return rad * 180.0 / Math.PI;
        }

        public static double SpeedKmh(double knots)
        {
            return knots * 1.852;
        }

        public static double SpeedKmh(double distanceMeter, TimeSpan span)
        {
            // Metres per second times 3.6: 1000 m in 200 s gives 18 km/h. A zero or negative span
            // gives 0 instead of dividing.
            return span.TotalSeconds > 0 ? distanceMeter / span.TotalSeconds * 3.6 : 0.0;
        }

        public static double SpeedKnots(double kmh)
        {
            return kmh / 1.852;
        }

        public static double LengthFeet(double meter)
        {
            return meter / 0.3048;
        }

        public static double LengthMeter(double feet)
        {
            return feet * 0.3048;
        }

        public static double LengthNMFromMeter(double meter)
        {
            return meter / 1852.0;
        }

        public static double LengthMeterFromNM(double nm)
        {
            return nm * 1852.0;
        }
    }
}
