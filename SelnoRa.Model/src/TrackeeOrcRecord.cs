/*
 * Reads one row of an ORC rating table, looking up cells by header name and parsing them with
 * TtMath.NumberFormat. The course-type getters pick an inshore or offshore column. They fall back
 * to a default when the course type is neither or the cell is missing or unparsable: 1 for the
 * Tcc, Plt and TccLow/Med/High getters, 0 for Tod and Pld. GetPredictedSpeedKmh builds polar
 * column names from a prefix, a bearing and a wind speed in knots. It averages between tabulated
 * wind speeds, interpolates between tabulated bearings, and converts the time-per-distance values
 * to km/h.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SelnoRa.Framework;


namespace SelnoRa.Model
{
    public  class TrackeeOrcRecord
    {
        #region Private Members
        /// <summary>
        /// The two lists are kept by reference and read as parallel: a header's position gives its
        /// cell's position in the row.
        /// </summary>
        private List<string> _headers;
        private List<string> _row;
        #endregion

        #region Creation
        public TrackeeOrcRecord(List<string> headers, List<string> row)
        {
            _headers = headers;
            _row = row;
        }
        #endregion
        #region Public Properties
        public string StringValue(string header)
        {
            // IndexOf returns the first match, so a duplicated header always reads its first
            // column; the row must be long enough to hold that index.
            int index = _headers.IndexOf(header);
            if (index != -1)
            {
                return _row[index];
            }
            // An absent header reads as empty, which the parsers below turn into their defaults.
            return string.Empty;
        }

        public double DoubleValue(string header)
        {
            double value = 0;
            string strVal = StringValue(header);
            // TryParse leaves 0 in value on failure, so missing or unparsable cells read as 0.
            Double.TryParse(strVal, NumberStyles.Float, TtMath.NumberFormat, out value);
            return value;
        }
        #endregion

        #region core numbers
        public double GetTcc(EventData.CourseType courseType)
        {
            string s;
            switch (courseType)
            {
                case EventData.CourseType.Inshore:
                    s = StringValue("TMF");
                    break;
                case EventData.CourseType.Offshore:
                    s = StringValue("TMF-OF");
                    break;
                default:
                    return 1;
            }
            // The initial 1 alone would not survive a failed parse, because TryParse writes 0 to
            // d; the check below restores it.
            double d = 1;
            // A missing or unparsable value gives the default of 1, as other course types do.
            if (!Double.TryParse(s, NumberStyles.Float, TtMath.NumberFormat, out d))
                d = 1;
            return d;
        }
        public double GetTod(EventData.CourseType courseType)
        {
            string s;
            switch (courseType)
            {
                case EventData.CourseType.Inshore:
                    s = StringValue("ILCGA");
                    break;
                case EventData.CourseType.Offshore:
                    s = StringValue("OSN");
                    break;
                default:
                    return 0;
            }
            double d = 0;
            // Here a failed parse leaves TryParse's 0, which matches this getter's default.
            Double.TryParse(s, NumberStyles.Float, TtMath.NumberFormat, out d);
            return d;
        }
        #endregion

        #region Distance + Time Numbers
        public double GetPlt(EventData.CourseType courseType)
        {
            string s;
            switch (courseType)
            {
                case EventData.CourseType.Inshore:
                    s = StringValue("PLT-I");
                    break;
                case EventData.CourseType.Offshore:
                    s = StringValue("PLT-O");
                    break;
                default:
                    return 1;
            }
            double d = 1;
            if (!Double.TryParse(s, NumberStyles.Float, TtMath.NumberFormat, out d))
                d = 1;
            return d;
        }

        public double GetPld(EventData.CourseType courseType)
        {
            string s;
            switch (courseType)
            {
                case EventData.CourseType.Inshore:
                    s = StringValue("PLD-I");
                    break;
                case EventData.CourseType.Offshore:
                    s = StringValue("PLD-O");
                    break;
                default:
                    return 0;
            }
            double d = 0;
            Double.TryParse(s, NumberStyles.Float, TtMath.NumberFormat, out d);
            return d;
        }
        #endregion
        #region Allowances @ Average velocity
        public double GetTccLow(EventData.CourseType courseType)
        {
            string s;
            switch (courseType)
            {
                case EventData.CourseType.Inshore:
                    s = StringValue("ITNLOW");
                    break;
                case EventData.CourseType.Offshore:
                    s = StringValue("OTNLOW");
                    break;
                default:
                    return 1;
            }
            double d = 1;
            if (!Double.TryParse(s, NumberStyles.Float, TtMath.NumberFormat, out d))
                d = 1;
            return d;
        }
        public double GetTccMed(EventData.CourseType courseType)
        {
            string s;
            switch (courseType)
            {
                case EventData.CourseType.Inshore:
                    s = StringValue("ITNMED");
                    break;
                case EventData.CourseType.Offshore:
                    s = StringValue("OTNMED");
                    break;
                default:
                    return 1;
            }
            double d = 1;
            if (!Double.TryParse(s, NumberStyles.Float, TtMath.NumberFormat, out d))
                d = 1;
            return d;
        }
        public double GetTccHigh(EventData.CourseType courseType)
        {
            string s;
            switch (courseType)
            {
                case EventData.CourseType.Inshore:
                    s = StringValue("ITNHIG");
                    break;
                case EventData.CourseType.Offshore:
                    s = StringValue("OTNHIG");
                    break;
                default:
                    return 1;
            }
            double d = 1;
            if (!Double.TryParse(s, NumberStyles.Float, TtMath.NumberFormat, out d))
                d = 1;
            return d;
        }
        #endregion
        #region Boat Speed Prediction
        /// <summary>
        /// Measured speed at 6, 8, 10, 12, 14, 16, & 20 knots
        /// </summary>
        private int LowerWindSpeed(int speed)
        {
            // Picks the tabulated wind speed at or below speed, clamped to 6 and 20: 9 gives 8, 8
            // gives 8, 3 gives 6 and 25 gives 20.
            if (speed < 8) return 6;
            if (speed < 10) return 8;
            if (speed < 12) return 10;
            if (speed < 14) return 12;
            if (speed < 16) return 14;
            if (speed < 20) return 16;
            return 20;
        }

        private int UpperWindSpeed(int speed)
        {
            // Picks the tabulated wind speed at or above speed, clamped the same way: 9 gives 10,
            // 17 gives 20 and 25 gives 20.
            if (speed <= 6) return 6;
            if (speed <= 8) return 8;
            if (speed <= 10) return 10;
            if (speed <= 12) return 12;
            if (speed <= 14) return 14;
            if (speed <= 16) return 16;
            return 20;
        }

        /// <summary>
        /// Measured bearing at 52, 60, 75, 90, 110, 120, 135, and 150 degrees
        /// </summary>
        private int LowerBearing(int bearing)
        {
            // Below 52, the lower column stays 52 while the upper is 60, so bearing 40 gives a
            // fraction of (40-52)/8 = -1.5 in the interpolation below.
            if (bearing < 60) return 52; // there's no 50
            if (bearing < 75) return 60;
            if (bearing < 90) return 75;
            if (bearing < 110) return 90;
            if (bearing < 120) return 110;
            if (bearing < 135) return 120;
            if (bearing < 150) return 135;
            return 150;
        }

        private int UpperBearing(int bearing)
        {
            // Bearings above 135 all map to 150, so 160 has both neighbours at 150 and reads that
            // column alone.
            if (bearing <= 60) return 60; // There's no 50
            if (bearing <= 75) return 75;
            if (bearing <= 90) return 90;
            if (bearing <= 110) return 110;
            if (bearing <= 120) return 120;
            if (bearing <= 135) return 135;
            return 150;
        }

        private double DoubleValueAverage(string prefix, int knots)
        {
            int lower = LowerWindSpeed(knots);
            int upper = UpperWindSpeed(knots);
            // An exact tabulated speed reads one column. Outside 6 to 20, both neighbours are the
            // same clamp, and that column is read. Otherwise the two neighbours are averaged
            // evenly, not weighted, so "UP" at 9 knots is the mean of UP8 and UP10.
            if (lower == knots || upper == knots)
            {
                return DoubleValue(prefix + knots);
            }
            else if (lower == upper)
            {
                return DoubleValue(prefix + lower);
            }
            return (DoubleValue(prefix + lower) + DoubleValue(prefix + upper)) / 2;
        }

        private double DoubleValueAverage(string prefix, int bearing, int knots)
        {
            // The bearing is appended to the prefix before the wind speed, so prefix "R", bearing
            // 90 and 10 knots read column R9010.
            int lower = LowerBearing(bearing);
            int upper = UpperBearing(bearing);
            if (lower == bearing || upper == bearing)
            {
                return DoubleValueAverage(prefix + bearing, knots);
            }
            else if (upper == lower)
            {
                return DoubleValueAverage(prefix + lower, knots);
            }

            double x1 = DoubleValueAverage(prefix + lower, knots);
            double x2 = DoubleValueAverage(prefix + upper, knots);
            // Unlike wind speed, bearing is weighted linearly: bearing 100, between 90 and 110,
            // gives frac 0.5, halfway between the two columns' values.
            double frac = ((double)bearing - lower) / ((double)upper - lower);
            return x1 + frac * (x2 - x1);
        }
        /// <summary>
        /// Elements are: UA (upwind-angle; degrees), UP (Upwind-Polar; sec/NM),
        /// DA (downwind-angle; degrees), D (downwind; sec/NM), R (reach; sec/NM)
        /// </summary>
        public double OrcUnitsToKmh(double orcVal)
        {
            // returns kmh
            if (orcVal == 0) return 0;
            // Taking LengthMeterFromNM(1) as 1852 metres, the result is 3.6 × 1852 / orcVal, so
            // 600 seconds per mile gives 6667.2 / 600 = 11.112 km/h.
            double knmh = orcVal / (3.6 * TtMath.LengthMeterFromNM(1)); // konvert from seconds to hours
            return 1.0 / knmh; // convert from inverse to speed
        }

        public double GetPredictedSpeedKmh(double windKmh, int courseBearingToWind)
        {
            // The cast truncates the knot value toward zero, so 9.9 knots of wind reads the 9-knot
            // averages.
            int knots = (int)TtMath.SpeedKnots(windKmh);

            double uaDegrees = DoubleValueAverage("UA", knots);
            double daDegrees = DoubleValueAverage("DA", knots);
            double ua = TtMath.DegreesToRadians(uaDegrees);
            double da = TtMath.DegreesToRadians(daDegrees);
            
            // The upwind test comes first, so a bearing within 5 degrees of both angles counts as
            // upwind. Its speed is the UP value divided by |cos(ua)|: 6 km/h at an upwind angle of
            // 45 degrees gives about 8.49 km/h.
            if (courseBearingToWind <= uaDegrees + 5)
            {
                double up = OrcUnitsToKmh(DoubleValueAverage("UP", knots));
                double up1 = up / Math.Abs(Math.Cos(ua));
                return up1;
            }
            // From 5 degrees short of the downwind angle onward, D is scaled by |cos(da)| in the
            // same way.
            if (courseBearingToWind >= daDegrees - 5)
            {
                double d = OrcUnitsToKmh(DoubleValueAverage("D", knots));
                double d1 = d / Math.Abs(Math.Cos(da));
                return d1;
            }

            // Bearings between the two zones use the reach columns, interpolated on bearing as
            // well as wind speed.
            double r = OrcUnitsToKmh(DoubleValueAverage("R", courseBearingToWind,knots));
            return r;
        }
        #endregion
    }
}
