/*
 * Tests course analysis, tack counting, handicap placings, line crossing, start judging, rally
 * scoring, expected times, chart scaling and map tile positions against synthetic tracks. Tracks
 * are laid out on a flat local grid in metres, converted to latitude and longitude around a fixed
 * origin, and sampled by Path every 10 s. Events are loaded from temporary XML built by LoadEvent
 * and MarkXml. Race assembles and analyses a two-boat race that two tests share and that is also
 * reachable from other code in the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelnoRa.Framework;
using SelnoRa.Model;
using SelnoRa.Model.MapServer;
using Xunit;

namespace SelnoRa.Tests
{
    public class ModelAnalysisTests
    {
        /// <summary>
        /// The gun time; the StartTime written by LoadEvent is this same instant.
        /// </summary>
        static readonly DateTime Gun = new DateTime(2024, 6, 1, 10, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Origin of the local grid and metres per degree of latitude.
        /// </summary>
        const double Lat0 = 50.0, Lon0 = -1.0, MPerDeg = 111195.0;

        /// <summary>
        /// y metres north becomes degrees of latitude, e.g. y = 1000 gives 50 + 1000 / 111195 ≈
        /// 50.00899.
        /// </summary>
        static double Lat(double y) { return Lat0 + y / MPerDeg; }
        /// <summary>
        /// A degree of longitude shrinks by cos(latitude) at the origin (about 0.643 at 50°), so
        /// 100 m east is about 0.0014 degrees.
        /// </summary>
        static double Lon(double x) { return Lon0 + x / (MPerDeg * Math.Cos(Lat0 * Math.PI / 180)); }

        static CourseMark Mark(string name, double x, double y, CourseMark.MarkType type = CourseMark.MarkType.Rounding)
        {
            return new CourseMark(Gun, name, Lat(y), Lon(x), "Blue", type);
        }

        // Records every 10 s from 'from' along straight legs between (x, y) waypoints at a steady speed.
        static List<LogRecord> Path(DateTime from, double speedMps, params double[] xy)
        {
            // t counts seconds from 'from' across all legs; legStart is the time at which the
            // current leg began.
            var recs = new List<LogRecord>();
            double t = 0, legStart = 0;
            // Needs two more coordinates than the current pair, so fewer than two waypoints give
            // an empty list and an odd trailing value is ignored.
            for (int i = 0; i + 3 < xy.Length; i += 2)
            {
                double dx = xy[i + 2] - xy[i], dy = xy[i + 3] - xy[i + 1], len = Math.Sqrt(dx * dx + dy * dy);
                // t carries over between legs, keeping every record on the 10 s grid; e.g. a 100 m
                // leg at 1 m/s records t = 0 to 100, and the next leg starts at t = 110, already
                // 10 m along.
                for (; (t - legStart) * speedMps <= len; t += 10)
                {
                    double f = (t - legStart) * speedMps / len;
                    // The builder gets the running record index and a flag set only for the first
                    // record.
                    recs.Add(new LogRecordBuilder(recs.Count, recs.Count == 0)
                        { utc = from.AddSeconds(t), lat = Lat(xy[i + 1] + f * dy), lon = Lon(xy[i] + f * dx) }.Build());
                }
                legStart += len / speedMps;
            }
            return recs;
        }

        static EventData LoadEvent(string xml)
        {
            // A GUID in the name keeps concurrently running tests from sharing a file.
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ma-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, "<EventData><StartTime>2024-06-01T10:00:00Z</StartTime><Span>7200</Span>" + xml + "</EventData>");
            // The file is deleted straight after construction, even if parsing throws, so
            // EventData must read everything it needs in its constructor.
            try { return new EventData(path); } finally { File.Delete(path); }
        }

        static string MarkXml(string name, double x, double y, string type)
        {
            // Invariant culture keeps a dot as the decimal separator on any locale; eight decimals
            // of latitude are about 1 mm.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "<Mark><Name>{0}</Name><Lat>{1:F8}</Lat><Lon>{2:F8}</Lon><Color>Blue</Color><Type>{3}</Type></Mark>", name, Lat(y), Lon(x), type);
        }

        static TrackData Boat(string trackee, List<LogRecord> recs)
        {
            // NoSplit keeps all records as one track; the trackee name comes from the given
            // string.
            return new TrackData(TrackData.GpsSource.File, "", recs, TrackSplitMode.NoSplit) { Trackee = new Trackee(trackee) };
        }

        // Start line y=0, A north, B to the east, finish line y=100 to the east; both boats sail it, Fast at 5 m/s, Slow at 4 m/s.
        // Into the given list (e.g. the main window's), else a new one.
        internal static TrackDataList Race(TrackDataList tdl = null)
        {
            // Start line runs x = -100 to 100 at y = 0, finish line x = 450 to 650 at y = 100, and
            // the course is A then B.
            EventData ed = LoadEvent("<Type>YachtRace</Type><Course>A B</Course>" +
                MarkXml("StartBoat", 100, 0, "StartBoat") + MarkXml("StartPin", -100, 0, "StartPin") +
                MarkXml("FinishBoat", 450, 100, "FinishBoat") + MarkXml("FinishPin", 650, 100, "FinishPin") +
                MarkXml("A", 0, 1000, "Rounding") + MarkXml("B", 500, 500, "Rounding"));
            // Filling the caller's list attaches the event and boats to it rather than to a copy.
            tdl = tdl ?? new TrackDataList();
            tdl.EventData = ed;
            // Waypoints run from 400 m south of the start, past A and B, to (550, 0); the last leg
            // crosses y = 100 at x = 542, between the finish ends.
            double[] course = { 0, -400, 10, 1000, 510, 500, 550, 0 };
            // Fast sails 400 m in 80 s, crossing the start 20 s after the gun; Slow below needs
            // 100 s and crosses 30 s after it.
            tdl.Add(Boat("Fast", Path(Gun.AddSeconds(-60), 5, course)));
            tdl.Add(Boat("Slow-x-Red-0-0-0.7", Path(Gun.AddSeconds(-70), 4, course)));
            // Runs after the event and both boats are in place, since analysis reads both.
            tdl.AnalyseFull();
            return tdl;
        }

        [Fact]
        public void RaceAnalysis_FindsLegsFinishesAndPlacings()
        {
            TrackDataList tdl = Race();
            foreach (TrackData td in tdl)
            {
                Assert.Equal(ResultCode.None, td.ResultCode);
                Assert.Equal(4, td.CurrentTrack.Legs.NextLeg);     // start, A, B, finish
            }
            TrackData fast = tdl[0], slow = tdl[1];
            // Fast sails about 1000 + 707 + 401 = 2108 m from the start line, roughly 422 s at 5
            // m/s, so it finishes about 442 s after the gun.
            Assert.InRange(fast.FinishTime.TotalSeconds, 400, 800);
            Assert.True(slow.FinishTime > fast.FinishTime);

            // At the last record both boats have finished, so placings are final.
            tdl.GotoLast();
            IList<PlaceRank> ranks = tdl.GetPlacings("").Rankings;
            // Index is the position in the list, so Fast (0) is first and Slow (1) second.
            Assert.Equal(new[] { 0, 1 }, ranks.Select(r => r.Index));
            Assert.Equal(new[] { 1, 2 }, ranks.Select(r => r.Place));

            // Selecting the leader goes back to the first record, where nobody has finished yet.
            tdl.SelectFirst();
            Assert.Equal(0, tdl.CurrentIndex);
            Assert.False(tdl.GetPlacings("").Rankings[0].Finished);
        }

        // Kea beats to A in three tacks of 550, 500 and 400 m at 5 m/s: a tack row each, counted as the replay moves.
        [Fact]
        public void Tacks_OneCompleteTotalPerTackAndTheReplayCountsThem()
        {
            // Finish line at y = 700 from x = -100 to -450; the course is A alone.
            EventData ed = LoadEvent("<Type>YachtRace</Type><Course>A</Course>" +
                MarkXml("StartBoat", 100, 0, "StartBoat") + MarkXml("StartPin", -100, 0, "StartPin") +
                MarkXml("FinishBoat", -100, 700, "FinishBoat") + MarkXml("FinishPin", -450, 700, "FinishPin") + MarkXml("A", -271, 1157, "Rounding"));
            var tdl = new TrackDataList { EventData = ed };
            // Tack legs are about 549.8, 499.8 and 399.8 m long; the leg back south from A crosses
            // the finish at x = -271.
            tdl.Add(Boat("Kea", Path(Gun.AddSeconds(-60), 5, 0, -300, 0, 0, -331, 439, -30, 838, -271, 1157, -271, 500)));
            tdl.AnalyseFull();
            Track track = tdl[0].CurrentTrack;
            // One step past the leg start puts the replay in tack 1.
            track.GotoLeg(0);
            track.NextPoint();
            // Takes the records after the leg start through LegEnd inclusive and keeps only those
            // whose tack totals are complete.
            List<LogTotals> tacks = Enumerable.Range(track.LegStart + 1, track.LegEnd - track.LegStart)
                .Select(i => track[i].GetTotals(LogRecord.Total.Tack)).Where(t => t.IsComplete).ToList();
            Assert.Equal(3, tacks.Count);
            foreach (var tack in tacks.Zip(new[] { 550.0, 500, 400 }, (t, d) => new { t.Distance, d }))
                Assert.InRange(tack.Distance, tack.d - 50, tack.d + 50);      // within a fix
            Assert.Equal(1, track.CurrentTack);
            track.NextTack();
            // NextTack lands on the record that closes tack 1, so its running total equals the
            // first complete tack.
            Assert.Equal(tacks[0].Distance, track.CurrentRecord.GetTotals(LogRecord.Total.Tack).Distance);
            track.NextPoint();
            Assert.Equal(2, track.CurrentTack);
            // One 10 s fix at 5 m/s is 50 m, so the new tack's running distance lies well below
            // 100 m.
            Assert.InRange(track.CurrentRecord.GetTotals(LogRecord.Total.Tack).Distance, 1, 100);
            // A boat synced by 30 s steps by the step alone.
            track.SyncOffset = TimeSpan.FromSeconds(30);
            track.GotoTime(Gun);
            track.NextInterval(TimeSpan.FromSeconds(1));
            // The 30 s sync offset must not be added to the 1 s step.
            Assert.Equal(Gun.AddSeconds(1), track.CurrentUtc);

            // Wind estimates either side of north average to north.
            WindData wind = new WindData(Gun);
            wind.EstimatedBearing = 350;
            wind.EstimatedBearing = 10;
            // A plain mean of 350 and 10 would be 180; this requires the estimates to be averaged
            // as directions.
            Assert.Equal(0, wind.EstimatedBearing);
        }

        [Fact]
        public void HandicapPlacings_CorrectSlowBoatAhead()
        {
            TrackDataList tdl = Race();
            // Set after analysis; GetPlacings applies the mode when ranking.
            tdl.EventData.HandicapMode = Settings.Handicap.TCF;
            tdl.GotoLast();
            Placings p = tdl.GetPlacings("");
            Assert.Equal(0, p.Rankings[0].Index);
            Assert.Equal(1, p.CorrectedRankings[0].Index);
            // Slow's corrected score is its finish seconds times 0.7, rounded, which must rank
            // below Fast's score for Slow to lead the corrected list.
            Assert.Equal(Math.Round(tdl[1].FinishTime.TotalSeconds * 0.7), p.CorrectedRankings[0].RawScore);

            // A boat with an offshore TCC only is corrected by it on an inshore course as well.
            Trackee offshoreOnly = new Trackee("Slow");
            offshoreOnly.SetTcc(EventData.CourseType.Offshore, 0.7);
            tdl[1].Trackee = offshoreOnly;
            tdl.EventData.HandicapCourseType = EventData.CourseType.Inshore;
            // Re-analysed because the trackee and course type changed after the first analysis.
            tdl.AnalyseFull();
            tdl.GotoLast();
            p = tdl.GetPlacings("");
            Assert.Equal(Math.Round(tdl[1].FinishTime.TotalSeconds * 0.7), p.CorrectedRankings[0].RawScore);

            // An ORC row without the inshore TMF corrects by 1, not 0.
            Trackee orc = new Trackee("Orc");
            // The ORC text holds a header row and one data row with only the reference number and
            // the offshore TMF.
            orc.ApplyOrcRecord(new TrackeeOrcData("ReferenceNo TMF-OF\nGBR1 0.9\n").FirstRecord);
            // 600 s comes back unchanged; a factor of 0 would give zero.
            Assert.Equal(TimeSpan.FromSeconds(600), orc.CorrectedTime(tdl.EventData, TimeSpan.FromSeconds(600), 0));
        }

        [Fact]
        public void LineCrossing_DirectionBoundsAndTime()
        {
            CourseMark e1 = Mark("1", 0, 0), e2 = Mark("2", 100, 0);
            // The line runs from (0, 0) to (100, 0); at 1 m/s, records fall 10 m apart.
            Func<double, double, double, double, LineCrossing> cross = (x0, y0, x1, y1) =>
                CourseAnalysis.FindLineCrossing(Path(Gun, 1, x0, y0, x1, y1), 0, 200, e1, e2, 10);

            LineCrossing north = cross(50, -50, 50, 50), south = cross(50, 50, 50, -50);
            Assert.True(north.Valid && north.WithinBounds && north.ToLeft);
            Assert.False(south.ToLeft);
            // The record at 50 s lies exactly on the line.
            Assert.Equal(Gun.AddSeconds(50), north.Utc);
            Assert.Equal(Lat(0), north.Lat, 7);
            // x = 105 is 5 m beyond the end, within the tolerance of 10.
            Assert.True(cross(105, -50, 105, 50).WithinBounds);           // within the end tolerance

            LineCrossing outside = cross(200, -50, 200, 50);
            Assert.True(outside.Valid && !outside.WithinBounds);
            // Stops at y = -10, 10 m short of the line.
            Assert.False(cross(50, -50, 50, -10).Valid);                  // never reaches the line

            // Over the extension and back, then through the line: the crossing between the ends wins.
            List<LogRecord> recs = Path(Gun, 1, 200, -20, 200, 20, 50, 20, 50, -20);
            Assert.Equal(2, CourseAnalysis.FindLineCrossings(recs, 0, recs.Count - 1, e1, e2, 10).Count);
            // The extension crossing comes first in time, but the crossing between the ends is
            // chosen; it is southbound, so not to the left.
            LineCrossing first = CourseAnalysis.FindLineCrossing(recs, 0, recs.Count - 1, e1, e2, 10);
            Assert.True(first.WithinBounds);
            Assert.False(first.ToLeft);
        }

        [Fact]
        public void StartJudging_CleanOcsReturnedAndBowOver()
        {
            // Start line x = -100 to 100 at y = 0, with A to the north.
            CourseMark boat = Mark("StartBoat", 100, 0), pin = Mark("StartPin", -100, 0), first = Mark("A", 0, 1000);
            // Sign of the course side of the line, used to tell a start crossing from a return.
            int side = CourseAnalysis.CourseSide(boat, pin, first, Gun);
            Assert.NotEqual(0, side);
            Func<double[], ResultCode> judge = ys =>
            {
                // Each y becomes a waypoint at x = 0, so every track runs straight north or south.
                double[] xy = ys.SelectMany(y => new[] { 0.0, y }).ToArray();
                // Starting 60 s early at 1 m/s, the boat is 60 m on from ys[0] at the gun, e.g.
                // -80 gives y = -20 then.
                List<LogRecord> recs = Path(Gun.AddSeconds(-60), 1, xy);
                List<LineCrossing> crossings = CourseAnalysis.FindLineCrossings(recs, 0, recs.Count - 1, boat, pin, 10);
                LineCrossing start = CourseAnalysis.LastStartCrossing(crossings, side, Gun.AddMinutes(5));
                // The remaining arguments are the gun, a 4 minute window and 2.0.
                return CourseAnalysis.JudgeStart(recs, 0, recs.Count - 1, crossings, start, boat, pin, first, side, Gun, TimeSpan.FromMinutes(4), 2.0);
            };
            Assert.Equal(ResultCode.None, judge(new[] { -80.0, 100 }));         // behind at the gun, crosses 20 s later
            Assert.Equal(ResultCode.OCS, judge(new[] { -40.0, 100 }));          // 20 m over at the gun
            Assert.Equal(ResultCode.None, judge(new[] { -40.0, 20, -30, 100 }));  // over, dips back fully, restarts
            // The fix is 1 m short of the line at the gun, less than the 2.0 passed last, yet
            // still judged OCS.
            Assert.Equal(ResultCode.OCS, judge(new[] { -61.0, 100 }));          // bow over the line at the gun
            Assert.Equal(ResultCode.DNS, judge(new[] { -100.0, -50 }));         // never crosses
        }

        [Fact]
        public void RallyScore_SecondsOffGatesMissesRulesAndJudges()
        {
            TrackData td = Boat("Rally", Path(Gun, 5, 0, 0, 0, 100));
            GateMark a = new GateMark(Gun, "a1-a2", Lat(0), Lon(0), "Yellow"), b = new GateMark(Gun, "b1-b2", Lat(1000), Lon(0), "Yellow");
            // A judged result of 5 points.
            var judged = new List<RallyJudgedResult> { new RallyJudgedResult(5, "late entry") };

            RallyResult rr = new RallyResult(td, judged, null);
            rr.AddResult(a, 0, 0, Gun, TimeSpan.FromSeconds(100), Gun.AddSeconds(120), 10);   // 20 s late
            rr.AddResult(b, 0, 0, Gun, TimeSpan.FromSeconds(400), Gun.AddSeconds(390), 20);   // 10 s early
            rr.RecordGateMiss(null, b, Gun, TimeSpan.FromSeconds(600), 30);
            // Only the judged result counts up to point 5.
            Assert.Equal(5, rr.ScoreAtPoint(5));
            // At point 25: 5 judged + 20 s late at a + 10 s early at b = 35.
            Assert.Equal(35, rr.ScoreAtPoint(25));
            // The miss at point 30 adds 300.
            Assert.Equal(335, rr.ScoreAtPoint(30));

            // 1000 m in 270 s is 13.3 km/h, over b's 9.26 km/h max speed rule: scored as a miss.
            b.RallyRules = new[] { RallyRule.MaxLegSpeedRule() };
            // No judged results here, so the score is a's 20 s plus 300 for b scored as a miss.
            RallyResult fast = new RallyResult(td, null, new RallyPenalties());
            fast.AddResult(a, 0, 0, Gun, TimeSpan.FromSeconds(100), Gun.AddSeconds(120), 10);
            fast.AddResult(b, 0, 0, Gun, TimeSpan.FromSeconds(400), Gun.AddSeconds(390), 20);
            Assert.Equal(320, fast.ScoreAtPoint(20));
        }

        [Fact]
        public void RallyExpectedTimes_FollowTheCourseDistance()
        {
            EventData ed = LoadEvent("<Type>LogRally</Type><Course>M1</Course>" + MarkXml("M1", 0, 1852, "Rounding"));
            CourseMark m1 = ed.GetMark("M1");
            // Start is laid 1852 m south of M1, at the grid origin.
            ed.Start.Lay(m1.Lat - 1852 / MPerDeg, m1.Lon);
            ed.Finish.Lay(ed.Start.Lat, ed.Start.Lon);
            // Leg distances must be computed before any expected time is read.
            ed.RallyResults.ComputeDistances();
            // 1.852 km at 18.52 km/h is 0.1 h, i.e. 360 s; the finish, back at the start, is twice
            // as far: 720 s.
            Assert.Equal(360, ed.RallyResults.GetExpectedTime(m1, 18.52).TotalSeconds, 0);
            Assert.Equal(720, ed.RallyResults.GetExpectedTime(ed.Finish, 18.52).TotalSeconds, 0);
        }

        // A chart's top value is drawn inside the chart, also when the scale is not a whole number.
        [Fact]
        public void ChartAxis_ValuesStayInsideTheChart()
        {
            // The top of each value range, and for the signed axis the bottom as well, must map to
            // a Y within 0 to 100.
            var positive = new ChartYAxis("Speed", 400, 100, 0, 150, 1);
            Assert.InRange(positive.GetY(150), 0, 100);
            var signed = new ChartYAxis("Deviation", 400, 100, -75, 75, 1);
            Assert.InRange(signed.GetY(75), 0, 100);
            Assert.InRange(signed.GetY(-75), 0, 100);
        }

        [Fact]
        public void TilePos_KnownPointAndNeighbours()
        {
            // Web Mercator tiles: x = (lon + 180) / 360 × 2^10 = 511.6365, so index 511 with
            // 0.6365 of a tile as offset.
            TilePos london = TilePos.CreateFromLatLon(51.5074, -0.1278, 10);
            Assert.Equal(511, london.XIndex);
            Assert.Equal(340, london.YIndex);
            Assert.Equal(0.63648 * TilePos.TileWidth, london.XOffset, 2);
            TilePos sydney = TilePos.CreateFromLatLon(-33.8568, 151.2153, 15);
            Assert.Equal(new long[] { 30147, 19662 }, new[] { sydney.XIndex, sydney.YIndex });
            // The bottom-right child at zoom 11 is (2x + 1, 2y + 1) = (1023, 681).
            TilePos child = london.GetSubTileBottomRight();
            Assert.Equal(new long[] { 1023, 681, 11 }, new[] { child.XIndex, child.YIndex, child.Zoom });
            Assert.Equal(339, london.GetAboveTile().YIndex);
            // Neighbouring tiles must hash differently.
            Assert.NotEqual(london.Hash, london.GetRightTile().Hash);
        }
    }
}
