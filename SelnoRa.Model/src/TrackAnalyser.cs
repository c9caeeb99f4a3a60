using System;
using System.Collections.Generic;
using System.Linq;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Class to analyse the bearings and speeds in a track
    /// </summary>
    internal class TrackAnalyser
    {
        const double NOMINAL_TACKING_ANGLE = 40;

        private Track _track;
        private string _fleet;

        public TrackAnalyser(Track track, string fleet, bool analyse)
            : this(track, fleet, track.FirstIndex, analyse)
        {
        }

        public TrackAnalyser(Track track, string fleet, int startIndex, bool analyse)
        {
            _track = track;
            _fleet = fleet;
            if (analyse)
            {
                // Analysis runs here in the constructor, so passing false gives an analyser that
                // only does leg work on a track that is already analysed.
                Analyse(startIndex);
            }
        }

        private void Analyse(int startIndex)
        {
            // The order matters. Angles and tacks test distance for zero, and speeds sum the
            // distances, so distances must be computed first.
            ComputeDistances(startIndex);
            ComputeAngles(startIndex);
            ComputeSpeeds(startIndex);

            // Tack detection goes back up to 50 records before the restart point, so a tack that
            // straddles the old end of the track can be found again.
            FindTacks(Math.Max(_track.FirstIndex, startIndex-50));

            // The wind is always estimated over the whole track, even when analysis restarts part
            // way through.
            WindEstimate winEst = AnalyseWindDirection(_track.FirstIndex, _track.LastIndex);
            // This is -1 when no bucket of tack pairs had more than one entry.
            _track.WindEstimate = winEst.ValidatedBearing;
        }

        public void AnalyseLegs(EventData eventData)
        {
            // Compute the DistatanceToFinish for records outside the marks
            if (_track.Legs.Count > 1)
            {
                // Records after the last leg index get a DistanceToFinish of zero.
                for (int ix = _track.Legs.lastLeg + 1; ix <= _track.LastIndex; ix++)
                {
                    _track[ix].DistanceToFinish = 0.0;
                }
            }

            for (int lx = 0; lx < _track.Legs.Count; lx++)
            {
                AnalyseLeg(eventData, lx);
                // Once a leg ends on the last record, any later leg index would describe an empty
                // range, so the loop stops.
                if (_track.Legs[lx] == _track.LastIndex)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Insert a tack (port to stbd, or stbd to port) meaning that a tacking manoeuvre was missed somehow.
        /// </summary>
        /// <param name="tackIndex"></param>
        /// <returns>true if a tack was added, otherwise false</returns>
        public bool InsertTack(int tackIndex)
        {
            return InsertTotals(tackIndex, LogRecord.Total.Tack);
        }

        /// <summary>
        /// Splits the open total on the record at index into two totals, the first ending at index
        /// and the second running on to the next completed total or the last record. Returns false
        /// if the index is out of range or the record has no total of that kind.
        /// </summary>
        private bool InsertTotals(int index, LogRecord.Total total)
        {
            if (index < _track.FirstIndex || index > _track.LastIndex)
            {
                return false;
            }

            LogRecord record = _track[index];
            LogTotals existingTotal = record.GetTotals(total);
            if (existingTotal == null)
            {
                return false;
            }

            if (existingTotal.IsComplete)   // Should not be, but good to check
            {
                return true;
            }

            // This record is the start of the next tack, so complete the current one with this record

            existingTotal.Complete(record);

            // Now loop forward to find the next tacking point that needs to be split.
            // The loop will find an existing tack or the one before the end, else the last one

            LogTotals newTotal = new LogTotals(total, record);
            // If no later record has a completed total, the new total ends at the last record.
            for (int ix = index+1; ix <= _track.LastIndex; ix++)
            {
                LogRecord rec = _track[ix];
                LogTotals tt = rec.GetTotals(total);
                if ((tt != null && tt.IsComplete) || ix == _track.LastIndex)
                {
                    newTotal.Complete(rec);
                    break;
                }

                newTotal.Add(rec);
            }

            return true;
        }

        /// <summary>
        /// Find all the tacks and gybes within a track.
        /// </summary>
        private void FindTacks(int startIndex)
        {
            // Interval is the number of records on each side used to measure a turn. It is 3 by
            // default, 6 when records average under 2.2 s apart and 10 when they average under 1.2
            // s apart. For example, 600 s over 500 records gives an average of 1200 ms, so
            // Interval is 6.
            int Interval = 3;
            // Allow more finesse if less closely spaced
            TimeSpan span = _track[_track.LastIndex].utc.Subtract(_track[_track.FirstIndex].utc);
            // The 1+ in the divisor prevents division by zero on a one-record track. For long
            // tracks the int cast of the milliseconds could overflow.
            int Ave = ((int)span.TotalMilliseconds)/(1+_track.LastIndex - _track.FirstIndex);
            if ( Ave < 1200 ) Interval = 10;
            else if ( Ave < 2200 ) Interval = 6;
            bool starting = false;
            // The window holds 2*Interval+1 veer values, so the middle one is at index Interval.
            int[] cumVeerBuffer = new int[1+Interval+Interval];
            int cumVeerCount = 0;

            if (startIndex > _track.FirstIndex)
            {
                // When the track is re-analysed, the scan restarts at the start of the enclosing
                // tack. The early records are then treated as already moving, so it does not wait
                // for motion again.
                startIndex = _track.GetTackStart(startIndex);
                starting = true;
            }

            LogTotals accum = new LogTotals(LogRecord.Total.Tack, _track[startIndex]);

            // Ignore anything in the first or last few
            for (int Ix = startIndex; Ix <= _track.LastIndex; Ix++)
            {
                LogRecord recx = _track[Ix];
                accum.Add(recx);
                // This compares Ix with Interval directly rather than relative to FirstIndex. It
                // keeps CumVeer from reading before index Interval.
                if (Ix < Interval)
                {
                    continue;
                }
                // The last 2*Interval records are skipped because the window and CumVeer read up
                // to Ix+2*Interval.
                if (Ix >= _track.LastIndex-(Interval+Interval))
                {
                    continue;
                }

                // wait for movement
                if (!starting && recx.distance == 0)
                {
                    continue;
                }
                starting = true;

                // Pre-load up to Interval values, then load the rest
                if (cumVeerCount <= Interval)
                {
                    cumVeerBuffer[cumVeerCount] = CumVeer(_track, Ix, Interval);
                    cumVeerCount++;
                }
                else if ( cumVeerCount < cumVeerBuffer.Length )
                {
                    // The remaining Interval+1 slots are filled in one pass from records ahead of
                    // Ix.
                    for (int i = 0; i < (1+Interval); i++)
                    {
                        cumVeerBuffer[Interval + i] = CumVeer(_track, Ix+i, Interval);
                    }

                    cumVeerCount = cumVeerBuffer.Length;
                }
                else
                {
                    // Only process when we have enough
                    // - the max is the middle one
                    int max = 0;
                    int where = 0;

                    for (int i = 0; i < cumVeerBuffer.Length; i++)
                    {
                        int v = 0;   // at the end there's no more
                        if (i+1 == cumVeerBuffer.Length)
                        {
                            // The newest slot takes the veer centred Interval records ahead, which
                            // keeps the window centred on Ix.
                            v = CumVeer(_track, Ix+Interval, Interval);
                        }
                        else
                        {
                            // Shift one
                            v = cumVeerBuffer[i+1];
                        }

                        cumVeerBuffer[i] = v;
                        if (v > max)
                        {
                            max = v;
                            where = i;
                        }
                    }

                    // Max in the middle meaning a minimum is in the middle
                    if (where == Interval && cumVeerBuffer[Interval] > NOMINAL_TACKING_ANGLE-5)
                    {
                        // The current tack ends at recx and a new tack total starts there.
                        accum.Complete(recx);
                        accum = new LogTotals(LogRecord.Total.Tack, recx);

                        // Avoid just moving one over
                        cumVeerCount = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the absolute change in bearing, in degrees, between the course over the interval
        /// records before index and the course over the interval records after it. Callers must
        /// keep index±interval inside the track.
        /// </summary>
        private int CumVeer(Track track, int index, int interval)
        {
            LogRecord recm = track[index-interval];
            LogRecord recx = track[index];
            LogRecord recp = track[index+interval];

            double brm = TtMath.ComputeAngle(recm.lat, recm.lon, recx.lat, recx.lon);
            double brp = TtMath.ComputeAngle(recx.lat, recx.lon, recp.lat, recp.lon);
            // The bearings are truncated to int before the veer is computed.
            int veer = Math.Abs(TtMath.Veer((int)brm, (int)brp));
                    
            return veer;
        }

        /// <summary>
        /// Compute distances between everything in the raw track.
        /// </summary>
        private void ComputeDistances(int startIndex)
        {
            double latPrev, lonPrev;

            // Initialisation - move first block off 0 if possible
            if (startIndex == _track.FirstIndex)
            {
                LogRecord rec0 = _track[startIndex];
                // The first record has no predecessor, so its distance is zero and the loop starts
                // one record later.
                rec0.distance = 0;
                latPrev = rec0.lat;
                lonPrev = rec0.lon;
                startIndex++;
            }
            else
            {
                // On a restart, distances continue from the record just before startIndex.
                LogRecord recB = _track[startIndex-1];
                latPrev = recB.lat;
                lonPrev = recB.lon;
            }

            for (int Ix = startIndex; Ix <= _track.LastIndex; Ix++)
            {
                LogRecord recx = _track[Ix];

                recx.distance = TtMath.ComputeDistance(latPrev, lonPrev, recx.lat, recx.lon);
                latPrev = recx.lat;
                lonPrev = recx.lon;
            }
        }

        /// <summary>
        /// Compute speeds between everything in the raw track.
        /// </summary>
        private void ComputeSpeeds(int startIndex)
        {
            // Compute speeds
            //  - in some places like at the start line, speeds may not be computable
            //  - one each side is ideal, expand to two each side and three each side until a valid one is found
            LogRecord[] Records = new LogRecord[9];

            for (int Ix = startIndex; Ix <= _track.LastIndex; Ix++)
            {
                for (int k = 0; k < 9; k++)
                {
                    int r = Ix + k - 4;
                    if (r < _track.FirstIndex || r > _track.LastIndex)
                    {
                        Records[k] = null;
                    }
                    else
                    {
                        Records[k] = _track[r];
                    }
                }

                LogRecord recx = Records[4];

                // Check there is someting to compute speed from and to
                LogRecord previousRecord = Records[3];
                int ix = 3;
                int iz = 5;
                if (Records[ix] == null)
                {
                    // This will be the start anyway, but could be weird data
                    recx.speed = 0;
                    continue;
                }

                if (Records[iz] == null)
                {
                    // Could be the end, so reuse the previous one
                    recx.speed = Records[3].speed;
                    continue;
                }

                // Refine
                TimeSpan span = Records[iz].utc.Subtract(Records[ix].utc);
                // ave is the average seconds between records. The window is widened to 4, 3 or 2
                // records each side only when records are closely spaced enough and the wider
                // neighbours exist.
                double ave = span.TotalSeconds/(iz-ix);
                // rate weights the new speed against the previous record's speed. Wider windows
                // get lighter weights: 0.2, 0.4 or 0.6, against 0.8 for one record each side. For
                // example, with a previous speed of 10, a new value of 20 and a rate of 0.2, the
                // result is 12.
                double rate = 0.8;
                if (ave < 5 && Records[0] != null && Records[8] != null)
                {
                    ix = 0;
                    iz = 8;
                    rate = 0.2;
                }
                else if (ave < 9 && Records[1] != null && Records[7] != null)
                {
                    ix = 1;
                    iz = 7;
                    rate = 0.4;
                }
                else if (ave < 15 && Records[2] != null && Records[6] != null)
                {
                    ix = 2;
                    iz = 6;
                    rate = 0.6;
                }

                // Compute speed - not just average so this works
                span = Records[iz].utc.Subtract(Records[ix].utc);
                double dist = 0;
                // This sums the per-record distances rather than the straight line, so a path that
                // turns inside the window is counted in full.
                for (int i = ix+1; i <= iz; i++)
                {
                    dist += Records[i].distance;
                }

                double speed = (dist == 0) ? 0 : TtMath.SpeedKmh(dist, span);
                if (previousRecord == null)
                {
                    recx.speed = speed;
                }
                else
                {
                    // previousRecord is never null at this point, because the null case continued
                    // above. The smoothing therefore always applies.
                    recx.speed = previousRecord.speed + ((speed - previousRecord.speed)*rate);
                }
            }
        }

        /// <summary>
        /// Compute bearings and veerBearings in the list from lat+lon.
        /// </summary>
        private void ComputeAngles(int firstMoveIndex)
        {
            int startIndex = firstMoveIndex;
            double lastBearing = 0;
            double lastVeer = 0;

            // First determine the opening bearing
            if (startIndex <= _track.FirstIndex)
            {
                startIndex = _track.FirstIndex+1;
                for (int i = startIndex; i <= _track.LastIndex; i++)
                {
                    LogRecord lrPrev = _track[i-1];
                    LogRecord lrNext = _track[i];
                    if (_track[i].distance != 0)
                    {
                        startIndex = i+1;
                        lastBearing = TtMath.ComputeAngle(
                            lrPrev.lat, lrPrev.lon, lrNext.lat, lrNext.lon);
                        lrPrev.Bearing = lastBearing;
                        lrNext.Bearing = lastBearing;
                        for (int j = i-2; j >= _track.FirstIndex; j--)
                        {
                            _track[j].Bearing = lastBearing;
                        }
                        break;
                    }
                }
            }
            else
            {
                // Re-analysed after a new leg was added. Start where previous analysis terminated
                for (int i = startIndex; i >= _track.FirstIndex; i--)
                {
                    // A bearing of 0 is taken to mean not yet set, so a true north heading is
                    // skipped when searching backwards.
                    if (_track[i].Bearing != 0)
                    {
                        lastBearing = _track[i].Bearing;
                        break;
                    }
                }
            }

            // Now the rest
            for (int i = startIndex; i <= _track.LastIndex; i++)
            {
                LogRecord lrPrev = _track[i-1];
                LogRecord lrNext = _track[i];
                // A record with zero distance keeps the last bearing and veer, because a bearing
                // between identical points has no meaning.
                if (lrNext.distance != 0)
                {
                    lastBearing = TtMath.ComputeAngle(
                        lrPrev.lat, lrPrev.lon, lrNext.lat, lrNext.lon);
                    lastVeer = TtMath.Veer(lrPrev.Bearing, lastBearing);
                }
                        
                lrNext.Bearing = lastBearing;
                // The veer is stored on the previous record, the one where the turn happens.
                lrPrev.Veer = (int)lastVeer;
            }
        }
        
        /// <summary>
        /// Create totals for the leg
        /// </summary>
        public void CreateLegTotals()
        {
            // Determine the first and last of this leg if there are any legs
            int firstIndex = _track.FirstIndex;
            int lastIndex = _track.LastIndex;
            int numLegs = _track.Legs.Count;
            int legNo = 0;
            // With any legs, the first leg index marks the start. With more than one, the last leg
            // index ends the sailed legs.
            if (numLegs == 1)
            {
                legNo = 1;
                firstIndex = _track.Legs[0];
            }
            else if (numLegs > 1)
            {
                legNo = 1;
                firstIndex = _track.Legs[0];
                lastIndex = _track.Legs[numLegs-1];
            }

            // Start/sailing - cumulative values are required because legs include some sailing or waiting.
            // Sail to the first mark
            LogTotals totals4 = new LogTotals(LogRecord.Total.Leg, _track[_track.FirstIndex]);
            int Ix = _track.FirstIndex;
            for ( ; Ix <= firstIndex; Ix++)
            {
                LogRecord rec = _track[Ix];
                // Records before the start have no cumulative or leg totals.
                rec.SetTotals(LogRecord.Total.Cumulative, null);
                rec.SetTotals(LogRecord.Total.Leg, null);
                
                if (Ix < firstIndex)
                {
                    // Keep adding - it will get reset when Ix == _firstIndex
                    totals4.Add(rec);
                }
                else
                {
                    totals4.Complete(rec);
                    // Each leg boundary must also be a tack boundary, so a tack is forced here if
                    // there is not one already.
                    if (!rec.GetTotals(LogRecord.Total.Tack).IsComplete)
                    {
                        InsertTack(Ix);
                    }
                }
            }

            // Then any legs - all sailing
            LogTotals totals3 = new LogTotals(LogRecord.Total.Cumulative, _track[firstIndex]);
            LogTotals totals5 = new LogTotals(LogRecord.Total.Leg, _track[firstIndex]);
            for (int Jx = firstIndex+1; Jx <= lastIndex; Jx++)
            {
                LogRecord recy = _track[Jx];
                // This is read before InsertTack changes the record's tack total.
                bool completed = recy.GetTotals(LogRecord.Total.Tack).IsComplete;
                if (Jx == lastIndex)
                {
                    totals3.Complete(recy);
                }
                else
                {
                    totals3.Add(recy);
                }

                // totals5 - end of a leg when we have run out of finished legs or are at the end
                if (legNo < numLegs && Jx == _track.Legs[legNo])
                {
                    totals5.Complete(recy);
                    if (!completed)
                    {
                        InsertTack(Jx);
                    }
                    totals5 = new LogTotals(LogRecord.Total.Leg, recy);
                    legNo++;
                }
                else if (Jx == lastIndex)
                {
                    totals5.Complete(recy);
                    if (!completed)
                    {
                        InsertTack(Jx);
                    }
                }
                else
                {
                    totals5.Add(recy);
                }
            }
            
            if (lastIndex < _track.LastIndex)
            {
                // Sail from the last mark
                LogTotals totals6 = new LogTotals(LogRecord.Total.Leg, _track[lastIndex]);
                // Records after the last mark also lose their cumulative totals. The final record
                // is handled on its own so that it closes totals6.
                for (int Kx = lastIndex+1; Kx < _track.LastIndex; Kx++)
                {
                    LogRecord recKx = _track[Kx];
                    recKx.SetTotals(LogRecord.Total.Cumulative, null);
                    totals6.Add(recKx);
                }

                LogRecord recz = _track[_track.LastIndex];
                recz.SetTotals(LogRecord.Total.Cumulative, null);
                totals6.Complete(recz);
            }
        }

        //---------------------------------------------------------------------

        /// <summary>
        /// Class to find the best estimate of wind direction based on upwind tacks
        /// </summary>
        private class WindEstimate
        {
            // Better is the one with more buckets
            private int _bestBucketCount;

            /// <summary>
            /// Add a cumulative bearing and a count to this estimate
            /// </summary>
            /// <param name="cumBearings"></param>
            /// <param name="count"></param>
            public void Add(int cumBearings, int count)
            {
                if (count > _bestBucketCount)
                {
                    _bestBucketCount = count;
                    // Integer division gives the mean bearing of the bucket. When two buckets have
                    // the same count, the first one keeps the place.
                    _bearing = cumBearings/count;
                }
            }

            /// <summary>
            /// True if there is a good estimate
            /// </summary>
            public bool Valid
            {
                get
                {
                    // A single tack pair is not enough to give a valid estimate.
                    return (_bestBucketCount > 1);
                }
            }

            /// <summary>
            /// Get the bearing of this estiamte or -1 if not valid
            /// </summary>
            public int ValidatedBearing
            {
                get
                {
                    if (!Valid)
                    {
                        return -1;
                    }

                    return _bearing;
                }
            }

            // Computed wind direction; -1 means not known
            private int _bearing = -1;
        }

        /// <summary>
        /// Analyse the wind direction during a track
        /// </summary>
        /// <param name="start">Start index for the analysis</param>
        /// <param name="end">End index for the analysis</param>
        /// <returns>The wind direction</returns>
        private WindEstimate AnalyseWindDirection(int start, int end)
        {
            // Find the best average direction for upwind parts
            int[,] buckets = new int[18,2];
            int bearing2 = 0;
            // 999 is a sentinel meaning no completed tack has been seen yet.
            int bearing1 = 999;

            for (int index = start; index <= end; index++ )
            {
                LogTotals totals = _track[index].GetTotals(LogRecord.Total.Tack);
                if (!totals.IsComplete)
                {
                    continue;
                }

                if (bearing1 == 999)
                {
                    bearing1 = (int)totals.Bearing;
                    continue;
                }

                // Add this bearing to the array
                bearing2 = (int)totals.Bearing;
                int veer = Math.Abs(TtMath.Veer(bearing1, bearing2));
                // Only consecutive tacks between 60 and 120 degrees apart count as upwind tacking.
                // The wind is taken as the mean of their bearings.
                if (veer > 60 && veer < 120)
                {
                    int mean = TtMath.MeanBearing(bearing1, bearing2);
                    // There are 18 buckets of 20 degrees each. For example, a mean of 95 goes into
                    // division 4. A mean of 360 would give 18, which wraps to 0.
                    int division = (mean*18)/360;
                    if (division == 18)
                    {
                        division = 0;
                    }

                    buckets[division,0] += mean;
                    buckets[division,1]++;
                }

                bearing1 = bearing2;
            }            

            // Find the best average
            WindEstimate winEst = new WindEstimate();
            for (int i = 0; i < 18; i++)
            {
                if (buckets[i,1] != 0)
                {
                    winEst.Add(buckets[i,0], buckets[i,1]);
                }
            }

            return winEst;
        }

        /// <summary>
        /// Create the leg totals for this track
        /// </summary>
        /// <param name="legIx"></param>
        /// <param name="eventData"></param>
        private void AnalyseLeg(EventData eventData, int legIx)
        {
            // Determine the first and last of this leg if there are any legs
            int firstIndex = _track.FirstIndex;
            int lastIndex = _track.LastIndex;
            int numLegs = _track.Legs.Count;
            if (legIx > 0)
            {
                // Each leg starts on the record after the previous mark.
                firstIndex = 1+_track.Legs[legIx-1];
            }

            if (legIx < numLegs)
            {
                lastIndex = _track.Legs[legIx];
            }

            if (firstIndex > lastIndex)
            {
                return;
            }

            LogRecord lrEnd = _track[lastIndex];
            // nc is the fixed distance from the end of this leg to the finish.
            double nc = eventData.ComputeDistanceToFinishFromEndOfLeg(_fleet, legIx, _track);
            LogTotals lt = lrEnd.GetTotals(LogRecord.Total.Leg);

            // Only the legs between the first and last leg index lie between marks. Leg 0 and the
            // leg at numLegs are the approach to the start and the run after the finish.
            bool legControls = ((legIx > 0) && (legIx < numLegs));
            List<LogTotals> tacks = new List<LogTotals>();
            for (int ix = firstIndex; ix <= lastIndex; ix++)
            {
                LogRecord lr = _track[ix];

                // Compute distances to go
                if (legIx == 0)
                {
                    // Sailing to the start; no DistanceToMark of leg bearing, but DistanceToFinish is fixed
                    LatLon ss0 = eventData.StartLocation;
                    LatLon ss1 = eventData.GetMarkLocation(_fleet, _track, 0, lrEnd.utc);
                    lr.DistanceToMark = TtMath.ComputeDistance(ss0.Lat, ss0.Lon, ss1.Lat, ss1.Lon);
                    lr.DistanceToFinish = nc;

                    // But to simplify graphs that use this, the bearing is the next one
                    lr.ClearLegBearing();
                }
                else if (legControls)
                {
                    // Sailing between marks
                    LatLon ss2 = (legIx+1 < numLegs) ? eventData.GetMarkLocation(_fleet, _track, legIx-1, lrEnd.utc) : eventData.FinishLocation;
                    lr.DistanceToMark = TtMath.ComputeDistance(lr.lat, lr.lon, ss2.Lat, ss2.Lon);
                    lr.DistanceToFinish = lr.DistanceToMark+nc;
                    lr.LegBearing = (int)lt.Bearing;
                }
                else
                {
                    // Sailing to the end; no DistanceToMark or leg bearing, but DistanceToFinish is zero
                    lr.DistanceToMark = 0;
                    lr.DistanceToFinish = 0;

                    lr.ClearLegBearing();
                }

                // Compute leg deviation
                LogTotals tt = lr.GetTotals(LogRecord.Total.Tack);
                if (tt == null)
                {
                    continue;   // at the end, probably
                }

                // Between marks, the deviation is measured against the leg's bearing. Elsewhere it
                // is measured against the tack's own bearing.
                double ldev = legControls ? lt.Bearing : tt.Bearing;
                WindData.WindEntry wind = eventData.Wind.GetWind(lr.utc);
                tt.SetTackDeviation((int)ldev, wind.Bearing);
                if (tt.IsComplete)
                {
                    tacks.Add(tt);
                }
            }

            // Compute leg deviation to go on the "leg" record
            // deviation is positive if it rpogress along the line to the destination takes longer
            if (!legControls)
            {
                // Sailing to the start or finish, wind is at time of first record
                WindData.WindEntry wind = eventData.Wind.GetWind(_track[firstIndex].utc);
                lt.SetLegDeviation(0.0, 0.0, wind.Bearing);
            }
            else
            {
                // Sailing in a leg - use a vector of distance in direction of new leg
                // Such a vector would be the way a catamaran would do a wide tack
                double PortDerivAlongNew = 0;
                double PortDerivAcrossNew = 0;
                double StbdDerivAlongNew = 0;
                double StbdDerivAcrossNew = 0;

                foreach (LogTotals tt in tacks)
                {
                    // Compute the component of each tack along the direction of the leg, and across
                    if (tt.SailingTack == LogTotals.Tack.Port)
                    {
                        // Each completed tack is resolved into parts along and across the leg
                        // direction. Port deviation is negated so that both sides are measured the
                        // same way.
                        double along = tt.Distance*Math.Cos(TtMath.DegreesToRadians(-tt.PortDeviation));
                        double across = tt.Distance*Math.Sin(TtMath.DegreesToRadians(-tt.PortDeviation));
                        PortDerivAlongNew += along;
                        PortDerivAcrossNew += across;
                    }
                    else
                    {
                        double along = tt.Distance*Math.Cos(TtMath.DegreesToRadians(tt.StbdDeviation));
                        double across = tt.Distance*Math.Sin(TtMath.DegreesToRadians(tt.StbdDeviation));
                        StbdDerivAlongNew += along;
                        StbdDerivAcrossNew += across;
                    }
                }

                // Ignore the across component and get the angle from the port distances first
                double legPort = 0;
                double legStbd = 0;

                // Atan2 of the absolute summed components gives the net angle off the leg for each
                // tack side. For example, 3 along and 3 across gives 45 degrees, negative for
                // port. A side with either component zero keeps a deviation of 0.
                if (PortDerivAlongNew != 0 && PortDerivAcrossNew != 0)
                {
                    PortDerivAlongNew = Math.Abs(PortDerivAlongNew);
                    PortDerivAcrossNew = Math.Abs(PortDerivAcrossNew);
                    legPort = -TtMath.RadiansToDegrees(Math.Atan2(PortDerivAcrossNew, PortDerivAlongNew));
                    if (legPort < -180)
                    {
                        legPort = -360 - legPort;
                    }
                }

                if (StbdDerivAlongNew != 0 && StbdDerivAcrossNew != 0)
                {
                    StbdDerivAlongNew = Math.Abs(StbdDerivAlongNew);
                    StbdDerivAcrossNew = Math.Abs(StbdDerivAcrossNew);
                    legStbd = TtMath.RadiansToDegrees(Math.Atan2(StbdDerivAcrossNew, StbdDerivAlongNew));
                    if (legStbd > 180)
                    {
                        legStbd = 360 - legStbd;
                    }
                }

                lt.SetLegDeviation(legPort, legStbd, eventData.Wind.GetWind(_track[firstIndex].utc).Bearing);
            }
        }
    }
}
