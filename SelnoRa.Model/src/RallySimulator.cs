using System;
using System.Collections.Generic;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Builds straight-line tracks for each scheduled boat from its start offset and speed, for
    /// previewing a rally without real logs.
    /// </summary>
    public class RallySimulator
    {
        TrackDataList _tdList;

        public RallySimulator (TrackDataList tdList)
        {
            _tdList = tdList;
        }

        private bool HasRealTracks()
        {
            for (int n = 0; n < _tdList.Count; n++)
            {
                if (_tdList[n].Source != TrackData.GpsSource.Simulation)
                    return true;
            }
            return false;
        }

        // Create tracks based on expected results.  
        // Return: error string or empty string for success.  The string goes on the display.
        public String Simulate()
        {
            if (_tdList == null || _tdList.EventData == null || _tdList.EventData.Type != EventData.EventType.LogRally)
                return "A Rally event has not yet been created";
            if (_tdList.EventData.DefaultCourse.Length < 1)
                return "Rally course has not yet been defined";
            int playerCount = _tdList.EventData.RallySchedule.Count;
            if (playerCount == 0)
                return "Rally schedule is empty";
            // Refuses to run when any non-simulated track exists, because ClearTracks below would
            // discard it.
            if (HasRealTracks())
                return "Simulation not allowed as this event has real tracks in it";

            // All tracks are removed; any earlier simulated tracks are rebuilt from scratch.
            _tdList.ClearTracks();
            foreach (RallySchedule.BoatData boat in _tdList.EventData.RallySchedule.Boats)
            {
                // Boats with zero or negative speed get no track, though the message below still
                // counts every scheduled boat.
                if (boat.SpeedKnots > 0)
                    CreateSimulatedTrack(boat);
            }
            _tdList.AnalyseFull();
            return String.Format("Created {0} simulated tracks from the rally schedule.  Move the timeline to see if boat paths cross.  Simulated tracks will not be saved.", playerCount);
        }

        // Emulate a sub-clip of LogAnalyser output that represents movement along the rally course,
        // given a boat's StartOffset and speed. There is no backtracking beyond the start. 
        // When you manually enter a position and speed, the LogAnalyser will similarly create a 
        // track that starts from the rally's StartTime and ignores earlier gauntlet attempts.
        private void CreateSimulatedTrack(RallySchedule.BoatData boat)
        {
            List<LogRecord> records = new List<LogRecord>();

            // The simulated marks are close enough to real gates that they should qualify
            int rindex = 0;
            CourseMark m1 = _tdList.EventData.Start;
            // The first record sits on the start mark at the boat's own start offset.
            LogRecord rec = CreateSimulatedRecord(rindex++, TimeSpan.FromSeconds(boat.StartOffset), m1.Lat, m1.Lon);
            records.Add(rec);
            foreach (String cname in _tdList.EventData.DefaultCourse)
            {
                CourseMark m2 = _tdList.EventData.GetMark(cname);
                // Gate-centre marks are skipped entirely and m1 is not advanced, so the path runs
                // straight past them.
                if (m2.Type != CourseMark.MarkType.GateMarkCenter)       // don't simulate harbour exits unless you want to be tricky
                {
                    rindex = AddIntermediateRecords (records, rindex, 10, boat, m1, m2);
                    AddMarkRecord(records, rindex++, boat, m2);
                    m1 = m2;
                }
            }
            // The course always ends with a leg to the finish, even if DefaultCourse lists no
            // usable marks.
            rindex = AddIntermediateRecords(records, rindex, 10, boat, m1, _tdList.EventData.Finish);
            AddMarkRecord(records, rindex++, boat, _tdList.EventData.Finish);

            TrackData td = new TrackData (TrackData.GpsSource.Simulation, "", records, TrackSplitMode.NoSplit);         // Accept defaults for most params.  _tdList will not be correctly set up.
            td.Trackee = new Trackee (boat.BoatName, boat.SkipperName, Trackee.RandomColor(boat.BoatName));
            td.Trackee.CraftType = Trackee.Craft.MotorBoat;
            _tdList.Add(td);
        }

        // Create an un-wobbly marker, with exactly the right bearing / timing if the boat actually cut the corner
        private void AddMarkRecord(List<LogRecord> records, int index, RallySchedule.BoatData boat, CourseMark mark)
        {
            RallyResults sim = _tdList.EventData.RallyResults;
            // Mark time is the course-expected time at the boat's speed plus its start offset, so
            // a boat starting 60 s later reaches every mark 60 s later.
            TimeSpan timeOffset = sim.GetExpectedTime(mark, TtMath.SpeedKmh(boat.SpeedKnots)) + TimeSpan.FromSeconds(boat.StartOffset);
            LogRecord rec = CreateSimulatedRecord(index, timeOffset, mark.Lat, mark.Lon);
            records.Add (rec);
        }

        // Create a set of evenly-spaced records, used to smooth out the graph display from mark to mark
        // m2 has an expected time; m1 might not (start mark)
        private int AddIntermediateRecords(List<LogRecord> records, int index, int count, RallySchedule.BoatData boat, CourseMark m1, CourseMark m2)
        {
            RallyResults sim = _tdList.EventData.RallyResults;
            // count records split the leg into count+1 equal stages; with 10 records at 110 s and
            // 11 km, each step is 10 s and 1 km.
            double stages = count + 1;
            TimeSpan ts1 = TimeSpan.FromSeconds(boat.StartOffset);
            // The start mark contributes no expected time, only the start offset.
            if (m1.Type != CourseMark.MarkType.Start)
                ts1 += sim.GetExpectedTime(m1, TtMath.SpeedKmh(boat.SpeedKnots));
            TimeSpan ts2 = sim.GetExpectedTime(m2, TtMath.SpeedKmh(boat.SpeedKnots)) + TimeSpan.FromSeconds (boat.StartOffset);
            TimeSpan spread = ts2.Subtract(ts1);
            double seconds = spread.TotalSeconds / stages;
            double angle = TtMath.ComputeAngle (m1.Lat, m1.Lon, m2.Lat, m2.Lon);
            double totalDistance = TtMath.ComputeDistance(m1.Lat, m1.Lon, m2.Lat, m2.Lon);
            double distance = totalDistance / stages;

            // Only interior points are made; the endpoints come from the start record and
            // AddMarkRecord.
            for (int n = 1; n <= count; n++)
            {
                double lat, lon;
                TtMath.ComputeLatLon(m1.Lat, m1.Lon, distance * n, angle, out lat, out lon);
                LogRecord rec = CreateSimulatedRecord (index++, ts1.Add (TimeSpan.FromSeconds(n * seconds)), lat, lon);
                records.Add(rec);
            }
            return index;
        }

        private LogRecord CreateSimulatedRecord(int index, TimeSpan offset, double lat, double lon)
        {
            // Index 0 is flagged as the first record of the track.
            return new LogRecordBuilder(index, index == 0)
            {
                utc = DateUtils.AddTimeSpan(_tdList.EventData.StartTime, offset), lat = lat, lon = lon,
                ValidCode = LogRecord.Valid.Valid
            }.Build();
        }

}
}
