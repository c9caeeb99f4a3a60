using System;
using System.Collections.Generic;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Line crossings of a track over a start, finish or gate line (whose ends may move), and start
    /// judging. Sides are taken on the line directed from end1 to end2: +1 left, -1 right.
    /// </summary>
    public static class CourseAnalysis
    {
        const double MeterPerDegree = 111194.93;

        public static LineCrossing CrossingNotFound { get { return new LineCrossing { Index = -1 }; } }

        // First crossing within the line ends (± tolerance); else the nearest one outside them.
        public static LineCrossing FindLineCrossing(List<LogRecord> recs, int from, int to, CourseMark end1, CourseMark end2, double lineEndToleranceMeter)
        {
            LineCrossing nearest = CrossingNotFound;
            double nearestMeter = double.MaxValue;
            foreach (LineCrossing c in Crossings(recs, from, to, end1, end2, lineEndToleranceMeter))
            {
                if (c.WithinBounds)
                    return c;
                double meter = OutsideMeter(c, end1, end2);
                if (meter < nearestMeter)
                {
                    nearestMeter = meter;
                    nearest = c;
                }
            }
            return nearest;
        }

        public static List<LineCrossing> FindLineCrossings(List<LogRecord> recs, int from, int to, CourseMark end1, CourseMark end2, double lineEndToleranceMeter)
        {
            return new List<LineCrossing>(Crossings(recs, from, to, end1, end2, lineEndToleranceMeter));
        }

        // The side of the line on which the first mark lies at the start; 0 when unknown.
        public static int CourseSide(CourseMark end1, CourseMark end2, CourseMark firstMark, DateTime startUtc)
        {
            if (end1 == null || end2 == null || firstMark == null)
                return 0;
            LatLon mark = firstMark.GetPositionAtTime(startUtc);
            return Math.Sign(SideMeter(end1.GetPositionAtTime(startUtc), end2.GetPositionAtTime(startUtc), mark.Lat, mark.Lon));
        }

        // The last crossing between the ends towards the course side (any side when unknown) up to the expiry.
        public static LineCrossing LastStartCrossing(List<LineCrossing> crossings, int courseSide, DateTime expiryUtc)
        {
            LineCrossing last = CrossingNotFound;
            foreach (LineCrossing c in crossings)
            {
                if (c.WithinBounds && c.Utc <= expiryUtc && (courseSide == 0 || courseSide == (c.ToLeft ? 1 : -1)))
                    last = c;
            }
            return last;
        }

        // A boat starts when, her hull having been wholly on the pre-start side at or after the gun,
        // she crosses towards the course side. One over the line at the gun that never starts is OCS;
        // one that never was over and never starts is DNS.
        public static ResultCode JudgeStart(List<LogRecord> recs, int from, int to, List<LineCrossing> crossings, LineCrossing first,
            CourseMark end1, CourseMark end2, CourseMark firstMark, int courseSide, DateTime startUtc, TimeSpan preparatorySignal, double hullRadiusMeter)
        {
            LatLon e1 = end1.GetPositionAtTime(startUtc), e2 = end2.GetPositionAtTime(startUtc);
            int gun = from;
            while (gun < to && recs[gun + 1].utc <= startUtc)
                gun++;
            bool overAtGun = courseSide * SideMeter(e1, e2, recs[gun].lat, recs[gun].lon) > -hullRadiusMeter;
            if (!first.Valid || first.Utc <= startUtc)
                return overAtGun ? ResultCode.OCS : ResultCode.DNS;
            for (int i = gun; i <= first.Index; i++)
            {
                if (recs[i].utc >= startUtc && courseSide * SideMeter(e1, e2, recs[i].lat, recs[i].lon) <= -hullRadiusMeter)
                    return ResultCode.None;
            }
            return overAtGun ? ResultCode.OCS : ResultCode.None;
        }

        static IEnumerable<LineCrossing> Crossings(List<LogRecord> recs, int from, int to, CourseMark end1, CourseMark end2, double toleranceMeter)
        {
            if (end1 == null || end2 == null)
                yield break;
            for (int i = Math.Max(from, 0); i < to && i + 1 < recs.Count; i++)
            {
                LogRecord r0 = recs[i], r1 = recs[i + 1];
                LatLon e1 = end1.GetPositionAtTime(r0.utc), e2 = end2.GetPositionAtTime(r0.utc);
                double s0 = SideMeter(e1, e2, r0.lat, r0.lon), s1 = SideMeter(e1, e2, r1.lat, r1.lon);
                if (s0 == 0 || (s0 < 0) == (s1 < 0) && s1 != 0)
                    continue;
                double t = s0 / (s0 - s1);
                double lat = r0.lat + t * (r1.lat - r0.lat), lon = r0.lon + t * (r1.lon - r0.lon);
                double length = LengthMeter(e1, e2), along = AlongMeter(e1, e2, lat, lon);
                yield return new LineCrossing
                {
                    Valid = true,
                    WithinBounds = along >= -toleranceMeter && along <= length + toleranceMeter,
                    Index = i,
                    Utc = r0.utc.AddTicks((long)(t * (r1.utc - r0.utc).Ticks)),
                    Lat = lat,
                    Lon = lon,
                    ToLeft = s1 > s0,
                };
            }
        }

        static double OutsideMeter(LineCrossing c, CourseMark end1, CourseMark end2)
        {
            LatLon e1 = end1.GetPositionAtTime(c.Utc), e2 = end2.GetPositionAtTime(c.Utc);
            double along = AlongMeter(e1, e2, c.Lat, c.Lon);
            return along < 0 ? -along : along - LengthMeter(e1, e2);
        }

        // Flat metres east (x) and north (y) of e1.
        static void ToXY(LatLon e1, double lat, double lon, out double x, out double y)
        {
            x = (lon - e1.Lon) * MeterPerDegree * Math.Cos(e1.Lat * Math.PI / 180.0);
            y = (lat - e1.Lat) * MeterPerDegree;
        }

        static double LengthMeter(LatLon e1, LatLon e2)
        {
            double dx, dy;
            ToXY(e1, e2.Lat, e2.Lon, out dx, out dy);
            return Math.Sqrt(dx * dx + dy * dy);
        }

        // Signed distance of the point from the line: positive on the left of e1 -> e2.
        static double SideMeter(LatLon e1, LatLon e2, double lat, double lon)
        {
            double dx, dy, px, py, length = LengthMeter(e1, e2);
            if (length == 0)
                return 0;
            ToXY(e1, e2.Lat, e2.Lon, out dx, out dy);
            ToXY(e1, lat, lon, out px, out py);
            return (dx * py - dy * px) / length;
        }

        // Distance along the line from e1 of the point's foot.
        static double AlongMeter(LatLon e1, LatLon e2, double lat, double lon)
        {
            double dx, dy, px, py, length = LengthMeter(e1, e2);
            if (length == 0)
                return 0;
            ToXY(e1, e2.Lat, e2.Lon, out dx, out dy);
            ToXY(e1, lat, lon, out px, out py);
            return (dx * px + dy * py) / length;
        }
    }
}
