/*
 * Holds a window of GPS log records from FirstIndex to LastIndex inside a list that may span a
 * whole logging session, plus a playback cursor over that window. Leg boundaries set by SetLegs
 * and per-record tack totals let the navigation methods jump by point, tack, leg or time. Every
 * cursor move goes through Navigate or GotoTime, which update CurrentIndex and raise
 * NavigationEvent with the old and new leg and tack. A sub-sample interval kept with the cursor
 * lets the Current* properties interpolate between adjacent records.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    // A Track is a sequence of gps samples from Start to Finish,
    // Samples are 1 sec intervals from the start of the loggin period to the end,
    // regardless of whether the device was actually logging for that whole interval.
    public class Track
    {
        /// <summary>
        /// Once this many points of interest arrive in a cluster without a gap of five or more
        /// samples, the constructor stops scanning and clears every POI in the track.
        /// </summary>
        static int maxRepeatPois = 5;
        /// <summary>
        /// If more than this many POIs survive thinning, the constructor clears them all.
        /// </summary>
        static int maxPois = 30;
        
        /// <summary>
        /// The caller's list itself, not a copy, so the POI edits, IsStart flag and rebuilt records
        /// made here are visible through that list.
        /// </summary>
        private List<LogRecord> _records;  // Complete record set
        private Navigation _navigationHandler;
        private TrackEdited _trackEditedHandler;
        private string _eventName = string.Empty;
        
        // Segment
        private int _firstIndex;
        /// <summary>
        /// Inclusive; the LastIndex setter refuses changes once Complete has run.
        /// </summary>
        private int _lastIndex;
        private int _currentIndex;
        /// <summary>
        /// Record indices of the leg boundaries. The leg lookups stop at the first boundary at or
        /// past an index, so they depend on the indices being in ascending order.
        /// </summary>
        private LegData _legs = new LegData(0, 0, 0);
        /// <summary>
        /// Time past CurrentRecord that the display is showing; zero means the cursor sits exactly
        /// on a record.
        /// </summary>
        private TimeSpan _interval = TimeSpan.FromSeconds(0);
        /// <summary>
        /// Subtracted from record time for display and added back when converting a display time
        /// into record time.
        /// </summary>
        private TimeSpan _syncOffset = TimeSpan.FromSeconds(0);
        /// <summary>
        /// Captured once at construction, so Description keeps the original start even after
        /// BackDateTrack changes the first record.
        /// </summary>
        private string _metaDataString;
        private bool _complete;
        /// <summary>
        /// A cache filled by GetTrackBounds on its first call.
        /// </summary>
        private TrackBounds _bounds;
        private int _windEstimate;

        public event Navigation NavigationEvent
        {
            add
            {
                // The add and remove accessors update the handler with a compare-and-swap loop. If
                // another thread changes the handler between the read and the swap, the swap fails
                // and the combine is retried on the new value, so no subscription is lost without
                // a lock.
                Navigation prevHandler;
                Navigation newHandler = _navigationHandler;

                do
                {
                    prevHandler = newHandler;
                    Navigation combinedHandler = (Navigation)Delegate.Combine(prevHandler, value);
                    newHandler = Interlocked.CompareExchange<Navigation>(ref _navigationHandler, combinedHandler, prevHandler);
                }
                while (newHandler != prevHandler);
            }
            remove
            {
                Navigation prevHandler;
                Navigation newHandler = _navigationHandler;

                do
                {
                    prevHandler = newHandler;
                    Navigation combinedHandler = (Navigation)Delegate.Remove(prevHandler, value);
                    newHandler = Interlocked.CompareExchange<Navigation>(ref _navigationHandler, combinedHandler, prevHandler);
                }
                while (newHandler != prevHandler);
            }
        }

        public event TrackEdited TrackEditedEvent
        {
            add
            {
                TrackEdited prevHandler;
                TrackEdited newHandler = _trackEditedHandler;

                do
                {
                    prevHandler = newHandler;
                    TrackEdited combinedHandler = (TrackEdited)Delegate.Combine(prevHandler, value);
                    newHandler = Interlocked.CompareExchange<TrackEdited>(ref _trackEditedHandler, combinedHandler, prevHandler);
                }
                while (newHandler != prevHandler);
            }
            remove
            {
                TrackEdited prevHandler;
                TrackEdited newHandler = _trackEditedHandler;

                do
                {
                    prevHandler = newHandler;
                    TrackEdited combinedHandler = (TrackEdited)Delegate.Remove(prevHandler, value);
                    newHandler = Interlocked.CompareExchange<TrackEdited>(ref _trackEditedHandler, combinedHandler, prevHandler);
                }
                while (newHandler != prevHandler);
            }
        }
        
        /// <summary>
        /// Raised after every cursor move, with leg and tack values worked out before and after the
        /// index changes.
        /// </summary>
        public delegate void Navigation(Track track, // always the track object
                                        int oldIndex, // previous track.currentIndex
                                        int oldLeg, // courselegs.CurrentLeg
                                        int oldTack,  // track.CurrentTack
                                        int newLeg, // track.CurrentLeg
                                        int newTack); // track.CurrentTack

        /// <summary>
        /// Raised after SetLegs or ReAnalyse has reprocessed the track.
        /// </summary>
        public delegate void TrackEdited(Track track); // may not have valid leg/tack

        // The flat records array will be large, as it includes samples for the entire vessel logging
        // period, not just the race. Subarray() is used to select the period of interest from the start
        // line crossing to the finishing time. This period is called the "track" and is indexed by
        // FirstIndex and LastInex. The apparent race interval is selected as start and finish 
        // limits, and may be analysed to yield start and finish time and timing errors.
        public Track(List<LogRecord> records, int firstIndex, int lastIndex)
        {
            _records = records;
            _firstIndex = firstIndex;
            _currentIndex = firstIndex;
            _lastIndex = lastIndex;
            // The bounds cache starts empty, which makes the first GetTrackBounds call scan the
            // records.
            _bounds.Initialize();
            
            // Remember start date in case track is back dated during editing
            DateTime dt = records[firstIndex].utc.ToLocalTime();
            _metaDataString = dt.ToString("dd MMM yyyy  HH:mm:ss ");

            // Note start index to prevent track back dating
            _records[firstIndex].IsStart = true;

            // Check for excess Pois
            int index = 0;
            // Starts at FirstIndex, so a POI within the first four samples of the track is dropped
            // as if it repeated an earlier one.
            int lastPoi = firstIndex;
            int numRepeats = 0;
            int i;

            // A POI less than five samples after the previous POI is cleared; otherwise it keeps a
            // new number. For POIs at firstIndex+10 and +12, the first becomes 1 and the second
            // becomes 0. numRepeats counts POIs since the last gap of five or more empty samples,
            // so a zero record at +17 resets it.
            for (i = firstIndex; i <= _lastIndex && numRepeats < maxRepeatPois; i++)
            {
                if (_records[i].Poi != 0) // Legacy value of 0 indicates no poi
                {
                    if (i - lastPoi < 5)
                    {
                        _records[i].Poi = 0;
                    }
                    else
                    {
                        // Kept POIs are renumbered from 1, since 0 means no POI to later readers.
                        _records[i].Poi = ++index;
                    }

                    lastPoi = i;
                    numRepeats++;
                }
                else
                {
                    if (i - lastPoi > 4)
                    {
                        numRepeats = 0;
                    }
                }
            }

            // Either a dense burst of five POIs or more than thirty kept POIs is treated as noise,
            // and every POI in the track is cleared.
            if (numRepeats == maxRepeatPois || index > maxPois)
            {
                for (i = firstIndex; i <= _lastIndex; i++)
                {
                    _records[i].Poi = 0;
                }
            }
        }

        /// <summary>
        /// Only the first call runs the analysis. Any later call just keeps the track marked
        /// complete. A startIndex before FirstIndex is raised to FirstIndex.
        /// </summary>
        public void Complete(string fleet, int startIndex = 0)
        {
            if (!_complete)
            {
                // This calculates cumulative totals, as of the latest boat speed values
                TrackAnalyser adTmp = new TrackAnalyser(this, fleet,
                    startIndex < _firstIndex ? _firstIndex : startIndex, true); // Works even if racecourse is blank
            }

            _complete = true;
        }

        // Although not strictly part of clean track, create on demand
        public int WindEstimate
        {
            get { return _windEstimate; }
            set { _windEstimate = value; }
        }

        #region Properties
        public LegData Legs { get { return _legs; } }
        /// <summary>
        /// The index of the final leg boundary, or LastIndex when no legs are set.
        /// </summary>
        public int LastLeg { get { if (_legs.Count == 0) { return _lastIndex; } return _legs[_legs.Count - 1]; } }
        public int FirstIndex { get { return _firstIndex; } }
        public int LastIndex { get { return _lastIndex; } set { if (_complete) { throw new InvalidOperationException("Attempt to set LastIndex on a completed track"); } _lastIndex = value; } }
        /// <value>Selects the display position</value>
        public int CurrentIndex { get { return _currentIndex; } }
        /// <summary>
        /// Setting this moves the displayed time without moving CurrentIndex or raising a
        /// navigation event.
        /// </summary>
        public TimeSpan CurrentInterval { get { return _interval; } set { _interval = value; } }
        /// <returns>The interpolated time of the current position</returns>
        public DateTime CurrentUtc { get { return DateUtils.AddTimeSpan(CurrentRecord.utc, _interval - _syncOffset); } }
        /// <returns>The interpolated gps Latitude of the current position</returns>
        public double CurrentLat
        {
            get
            {
                LogRecord thisRecord = _records[_currentIndex];
                double lat = thisRecord.lat;

                // There is no later record to interpolate toward at LastIndex. Example: an
                // interval of 250 ms between records 1000 ms apart, with latitude 10.0 then 10.4,
                // gives 10.1.
                if (_interval.TotalMilliseconds > 0 && _currentIndex != _lastIndex)
                {
                    LogRecord nextRecord = _records[_currentIndex + 1];
                    // The fraction uses the actual gap between the two records, so uneven sample
                    // spacing is handled.
                    lat += _interval.TotalMilliseconds* (nextRecord.lat - lat) / (nextRecord.utc.Subtract(thisRecord.utc).TotalMilliseconds);
                }

                return lat;
            }
        }

        /// <returns>The interpolated gps Longitude of the current position</returns>
        public double CurrentLon
        {
            get
            {
                LogRecord thisRecord = _records[_currentIndex];
                double lon = thisRecord.lon;

                if (_interval.TotalMilliseconds > 0 && _currentIndex != _lastIndex)
                {
                    LogRecord nextRecord = _records[_currentIndex + 1];
                    lon += _interval.TotalMilliseconds * (nextRecord.lon - lon) / (nextRecord.utc.Subtract(thisRecord.utc).TotalMilliseconds);
                }

                return lon;
            }
        }
        
        /// <returns>The interpolated distance to the finish line</returns>
        public double CurrentDistanceToFinish
        {
            get
            {
                LogRecord thisRecord = _records[_currentIndex];
                double dist = thisRecord.DistanceToFinish;
                
                // Moves the distance toward the next record's value in proportion to the elapsed
                // fraction. Example: 100 then 80 with 500 ms of a 1000 ms gap gives 90.
                if (_interval.TotalMilliseconds > 0 && _currentIndex < _lastIndex)
                {
                    LogRecord nextRecord = _records[_currentIndex + 1];
                    double nextDist = nextRecord.DistanceToFinish;
                    dist -= (dist - nextDist) * _interval.TotalMilliseconds
                                / nextRecord.utc.Subtract(thisRecord.utc).TotalMilliseconds;
                }

                return dist;
            }
        }
        
        /// <returns>The interpolated distance to the current leg mark as at the CurrentIndex</returns>
        public double CurrentDistanceToMark
        {
            get
            {
                LogRecord thisRecord = _records[_currentIndex];
                double dist = thisRecord.DistanceToMark;
                int leg = CurrentLeg;

                // Leg 0 lies before the first boundary, so the raw record value is returned
                // without interpolation.
                if (leg == 0) // no mark
                {
                    return dist;
                }

                // CurrentLeg equals the boundary count only after the last boundary.
                if (leg == _legs.Count) // In post race
                {
                    return 0;
                }

                // GetLeg picked this leg because this boundary is at or after the cursor.
                // Interpolation runs only when the cursor is strictly before it, which also keeps
                // the read of the next record inside the leg.
                int legStart = _legs[leg];

                if (_interval.TotalMilliseconds > 0 && _currentIndex < legStart)
                {
                    LogRecord nextRecord = _records[_currentIndex + 1];
                    double nextDist = nextRecord.DistanceToMark;
                    dist -= (dist - nextDist) * _interval.TotalMilliseconds
                                / nextRecord.utc.Subtract(thisRecord.utc).TotalMilliseconds;
                }

                return dist;
            }
        }

        /// <returns>The LogrRecord referenced by the current position</returns>
        public LogRecord CurrentRecord { get { return _records[_currentIndex]; } }
        public LogRecord FirstRecord { get { return _records[_firstIndex]; } }
        public LogRecord LastRecord { get { return _records[_lastIndex]; } }

        /// <summary>
        /// Offset the track positions by this amount. Use this when the server clock -or- the boat clock
        /// are wrong. Changing this value does not change the actual track.
        /// </summary>
        public TimeSpan SyncOffset { get { return _syncOffset; } set { _syncOffset = value; } }
        public int CurrentLeg { get { return GetLeg(_currentIndex); } }
        
        /// <param name="index">An index to any LogRecord</param>
        /// <returns>The leg in which the given LogRecord lies</returns>
        public int GetLeg(int index)
        {
            if (_legs.Count == 0)
            {
                return 0;
            }
            
            for (int i = 0; i < _legs.Count; i++)
            {
                if (_legs[i] >= index)
                {
                    return i;
                }
            }
            
            return _legs.Count;
        }

        public bool InCourse
        {
            get
            {
                // Needs a start boundary and a distinct end boundary. The cursor must lie strictly
                // between them, so the boundary records themselves count as outside.
                if (_legs.Count < 2)
                {
                    return false;
                }

                return _currentIndex > _legs[0] && _currentIndex < _legs[_legs.Count - 1];
            }
        }

        public int CurrentTack // 1 based, 1 is first tack
        {
            get
            {
                // Counts the completed tack totals strictly between the leg start and the cursor,
                // each of which ends one tack. With two such records, the cursor is on tack 3.
                int legStart = LegStart;
                int tack = 1;

                for (int i = _currentIndex - 1; i > legStart; i--)
                {
                    LogTotals totals = _records[i].GetTotals(LogRecord.Total.TackTotal);

                    if (totals != null && totals.IsComplete)
                    {
                        tack++;
                    }
                }

                return tack;
            }
        }

        public DateTime StartTimeUtc
        {
            get
            {
                // With no legs there is no start-line crossing, so the first record's time is used
                // instead.
                if (_legs.Count == 0)
                {
                    // return the start of recording
                    return _records[_firstIndex].utc;
                }

                return _records[_legs[0]].utc;
            }
        }

        public void BackDateTrack(DateTime newStartUtc)
        {
            // Back date the start of the track if the new start time is earlier.
            // This allows the system to record zero second splits accurately
            LogRecord first = _records[_firstIndex];
            // dif is positive only when the new start is earlier than the current first record.
            TimeSpan dif = first.utc.Subtract(newStartUtc);

            // Sanity check: Track time de-synchronised, watch needs attention, or might skip to next min
            if (dif > TimeSpan.FromMinutes(0) && dif < TimeSpan.FromHours(6))
            {
                var builder = first.ToBuilder();
                builder.utc = newStartUtc;
                _records[_firstIndex] = builder.Build();
            }
        }

        public void ShiftTrackTime(TimeSpan offset)
        {
            // Every record from FirstIndex to LastIndex is rebuilt with its time moved by offset.
            // Records outside the window are left as they are.
            for (var i = _firstIndex; i <= _lastIndex; i++)
            {
                var record = _records[i].ToBuilder();
                record.utc = DateUtils.AddTimeSpan(_records[i].utc, offset);
                _records[i] = record.Build();
            }
        }

        /// <summary>
        /// The start is the last boundary strictly before the cursor, or FirstIndex. The end is the
        /// first boundary at or after the cursor, or LastIndex.
        /// </summary>
        public int LegStart { get { return GetLegStart(_currentIndex); } }
        public int LegEnd { get { return GetLegEnd(_currentIndex); } }

        public string LegName
        {
            get
            {
                return GetLegName(_legs.Count, CurrentLeg);
            }
        }

        public LogTotals GetLegTotals(int leg)
        {
            LogTotals totals;

            // A leg's totals are stored on its boundary record. The post-race leg has no boundary
            // of its own, so its totals come from the last record.
            if (leg < _legs.Count)
            {
                totals = _records[_legs[leg]].GetTotals(LogRecord.Total.LegTotal);
            }
            else
            {
                totals = _records[_lastIndex].GetTotals(LogRecord.Total.LegTotal);
            }

            return totals;
        }

        // Static version for web database reports
        public static string GetLegName(int numLegs, int currentLeg)
        {
            // Checked in this order, so with no legs any leg number gives "Track". Otherwise a leg
            // past the last boundary gives "Post Race", and numLegs 3 with leg 2 gives "Leg02".
            if (numLegs == 0)
            {
                return "Track";
            }

            if (currentLeg == 0)
            {
                return "Before Race";
            }

            if (currentLeg >= numLegs)
            {
                return "Post Race";
            }

            return "Leg" + currentLeg.ToString("00");
        }

        public int TackStart { get { return GetTackStart(_currentIndex); } }
        public int TackEnd { get { return GetTackEnd(_currentIndex); } }

        #endregion

        #region Navigation
        public void Reset() // reset navigation
        {
            Navigate(_firstIndex);
        }

        public int GotoTack(int tack) //1 based - go forwards or backwards depending on CurrentTack
        {
            // The target is reached by counting tack-end records away from the current tack within
            // the current leg only. If the target lies outside the leg, the cursor stays where it
            // is and the current index is returned.
            int ctack = CurrentTack;

            if (tack < ctack)
            {
                int legstart = LegStart;

                // Walking back, each completed tack total passed lowers the count, and the cursor
                // stops on the record where the count reaches the target.
                for (int i = _currentIndex - 1; i >= legstart; i--)
                {
                    LogTotals totals = _records[i].GetTotals(LogRecord.Total.TackTotal);

                    if (totals != null && totals.IsComplete)
                    {
                        ctack--;

                        if (ctack == tack)
                        {
                            Navigate(i);
                            break;
                        }
                    }
                }
            }
            else if (tack > ctack)
            {
                // next() to start of next tack, gives current tack, next again moves to next tack and increments currenttack
                int legend = LegEnd;

                // Walking forward, the leg-end record also counts as a tack end, as long as it
                // carries tack totals, so the last tack of the leg can be reached.
                for (int i = _currentIndex + 1; i <= legend; i++)
                {
                    LogTotals totals = _records[i].GetTotals(LogRecord.Total.TackTotal);

                    if (totals != null)
                    {
                        if (totals.IsComplete || i == legend)
                        {
                            ctack++;

                            if (ctack == tack)
                            {
                                Navigate(i);
                                break;
                            }
                        }
                    }
                }
            }

            return _currentIndex;
        }

        public int GotoLeg(int leg) // 0 to legs.Count
        {
            // With no legs every target goes to the track start. Leg 0 goes to the first boundary,
            // and any leg at or past Count goes to LastIndex.
            if (_legs.Count == 0)
            {
                Navigate(_firstIndex);
            }
            else if (leg < _legs.Count)
            {
                Navigate(_legs[leg]);
            }
            else
            {
                Navigate(_lastIndex);
            }

            return _currentIndex;
        }

        /// <summary>
        /// Go to the track point nearest the given time. Values are adjusted 
        /// to account for SyncOffset.
        /// </summary>
        /// <param name="utc">The point to navigate to and intepolate from</param>
        public int GotoTime(DateTime utc)
        {
            // The display time is turned into record time by adding SyncOffset, the reverse of
            // what CurrentUtc does.
            DateTime recordUtc = DateUtils.AddTimeSpan(utc, _syncOffset);
            int index = FindPointAtTime(recordUtc);
            // The remainder past the chosen record becomes the interpolation interval for the
            // Current* properties.
            _interval = recordUtc.Subtract(_records[index].utc);
            int oldIndex = _currentIndex;
            // The old leg and tack must be read before _currentIndex changes, because both are
            // derived from it.
            int oldLeg = CurrentLeg;
            int oldTack = CurrentTack;
            _currentIndex = index;
            int newLeg = CurrentLeg;
            int newTack = CurrentTack;

            // Unlike Navigate, this raises the event even when the index and interval do not
            // change.
            if (_navigationHandler != null)
            {
                // Event
                _navigationHandler(this, oldIndex, oldLeg, oldTack, newLeg, newTack);
            }

            return index;
        }

        /// <remarks>Changes display time to use given interval</remarks>
        public void PrevInterval(TimeSpan interval)
        {
            // Identical to NextInterval. The span is added, so stepping back takes a negative
            // span. The sum goes through GotoTime, which can carry the cursor across records: a
            // 0.8 s interval plus 0.5 s, with records 1 s apart, lands on the next record with an
            // interval of 0.3 s.
            _interval += interval;
            DateTime posTime = DateUtils.AddTimeSpan(_records[_currentIndex].utc, _interval - _syncOffset);
            GotoTime(posTime);
        }

        /// <remarks>Changes display time to use given interval</remarks>
        public void NextInterval(TimeSpan interval)
        {
            _interval += interval;
            DateTime posTime = DateUtils.AddTimeSpan(_records[_currentIndex].utc, _interval - _syncOffset);
            GotoTime(posTime);
        }
        
        public int NextPoint() //Time forward
        {
            // Stops at the end instead of wrapping. Navigate still resets any interval.
            if (_currentIndex != _lastIndex)
            {
                Navigate(_currentIndex + 1);
            }
            
            return _currentIndex;
        }
        
        /// <returns>The new Index</returns>
        public int NextTack()
        {
            // Wraps to the start after the last record. The cursor goes to the first completed
            // tack total at or after the next record, or to LastIndex if there is none.
            int i = _currentIndex + 1;
            
            if (i > _lastIndex) 
            {
                i = _firstIndex;
            }
            
            Navigate(GetTackEnd(i));
            return _currentIndex;
        }
        
        /// <returns>The new Index</returns>
        public int NextLeg()
        {
            int i = _currentIndex + 1;
            if (i > _lastIndex) 
            {
                i = _firstIndex;
            }
            // GetLegEnd picks the first boundary at or after the next record, or LastIndex, so
            // repeated calls step through the boundaries.
            Navigate(GetLegEnd(i));
            return _currentIndex;
        }
        
        /// <returns>The new Index</returns>
        public int PrevPoint() // Time reverse
        {
            if (_currentIndex != _firstIndex) 
            {
                Navigate(_currentIndex - 1);
            }
            return _currentIndex;
        }
        
        /// <returns>The new Index</returns>
        public int PrevTack()
        {
            int i = _currentIndex - 1;
            if (i < _firstIndex) 
            {
                // Wraps to the end before the first record.
                i = _lastIndex;
            }
            Navigate(GetTackStart(i));
            return _currentIndex;
        }
        
        /// <returns>The new Index</returns>
        public int PrevLeg()
        {
            int i = _currentIndex - 1;
            if (i < _firstIndex) 
            {
                i = _lastIndex;
            }
            Navigate(GetLegStart(i));
            return _currentIndex;
        }
        
        /// <returns>The new Index</returns>
        public int StartCourse()
        {
            int newIx = _firstIndex;
            
            // Don't change if in pre or post course
            if (_legs.Count != 0 && _currentIndex != _legs[0])
            {
                newIx = _legs[0];
            }
            
            Navigate(newIx);
            return _currentIndex;
        }
        
        /// <returns>The new Index</returns>
        public int EndCourse()
        {
            int newIx = _lastIndex;
            
            // Don't change if in pre or post course
            if (_legs.Count > 1 && _currentIndex != _legs[_legs.Count - 1])
            {
                newIx = _legs[_legs.Count - 1];
            }
            
            Navigate(newIx);
            return _currentIndex;
        }
        #endregion
        
        /// <returns>The LogrRecord reference at the given index</returns>
        public LogRecord this[int index] { get { return _records[index]; } }

        /// <returns>The number of records in the track</returns>
        public int Count { get { return 1 + _lastIndex - _firstIndex; } }

        /// <returns>A string describing the details of the track. Used for selection dialogues.</returns>
        public string Description
        {
            get
            {
                // Produces the captured start text followed by, for example, "301 records (100 to
                // 400)", plus the event name when one is set.
                var desc = new StringBuilder(_metaDataString);
                desc.Append(_lastIndex + 1 - _firstIndex);
                desc.Append(" records (");
                desc.Append(_firstIndex);
                desc.Append(" to ");
                desc.Append(_lastIndex);
                desc.Append(')');
                
                if (_eventName.Length != 0)
                {
                    desc.Append(" Saved to: ");
                    desc.Append(_eventName);
                }

                return desc.ToString();
            }
        }

        public string EventName { get { return _eventName; } set { _eventName = value; } }

        // Called by V3 course cal dialogue to complete a racecourse track
        public void SetLegs(LegData legs, EventData eventData, string fleet)
        {
            // The boundaries are replaced first because the analyser reads them. Leg totals are
            // then rebuilt before the legs are analysed.
            _legs = legs;
            TrackAnalyser analyser = new TrackAnalyser(this, fleet, false);
            analyser.CreateLegTotals();
            analyser.AnalyseLegs(eventData);

            if (_trackEditedHandler != null)
            {
                _trackEditedHandler(this);
            }
        }

        public void ReAnalyse(EventData eventData, string fleet)
        {
            // Unlike SetLegs, this keeps the existing leg totals and only repeats the leg
            // analysis.
            TrackAnalyser analyser = new TrackAnalyser(this, fleet, false);
            analyser.AnalyseLegs(eventData);

            if (_trackEditedHandler != null)
            {
                _trackEditedHandler(this);
            }
        }

        public TrackBounds GetTrackBounds()
        {
            // A non-empty cached box is returned without rescanning, so later edits to record
            // positions do not show here.
            if (!_bounds.IsEmpty)
            {
                return _bounds;
            }

            for (int i = _firstIndex; i <= _lastIndex; i++)
            {
                LogRecord record = _records[i];

                // Skip invalid locations
                if (record.IsValid && Math.Abs(record.lat) <= 90 && Math.Abs(record.lon) <= 180)
                {
                    if (i == 0)
                    {
                        _bounds.MinLat = _bounds.MaxLat = record.lat;
                        _bounds.MinLon = _bounds.MaxLon = record.lon;
                    }
                    else
                    {
                        // Else-if is used because one value cannot be both below the minimum and
                        // above the maximum.
                        if (record.lat < _bounds.MinLat)
                        {
                            _bounds.MinLat = record.lat;
                        }
                        else if (record.lat > _bounds.MaxLat)
                        {
                            _bounds.MaxLat = record.lat;
                        }

                        if (record.lon < _bounds.MinLon)
                        {
                            _bounds.MinLon = record.lon;
                        }
                        else if (record.lon > _bounds.MaxLon)
                        {
                            _bounds.MaxLon = record.lon;
                        }
                    }
                }
            }

            return _bounds;
        }

        public int LatMeters()
        {
            TrackBounds b = GetTrackBounds();
            // North-south extent measured along the western edge of the box, truncated to whole
            // metres.
            return (int)TtMath.ComputeDistance(b.MinLat, b.MinLon, b.MaxLat, b.MinLon);
        }

        public int LonMeters()
        {
            TrackBounds b = GetTrackBounds();
            // East-west extent measured along the southern edge, where a degree of longitude has a
            // different length than on the northern edge.
            return (int)TtMath.ComputeDistance(b.MinLat, b.MinLon, b.MinLat, b.MaxLon);
        }

        public double CenterLat()
        {
            TrackBounds b = GetTrackBounds();
            return b.MinLat + (b.MaxLat - b.MinLat) / 2;
        }

        public double CenterLon()
        {
            TrackBounds b = GetTrackBounds();
            return b.MinLon + (b.MaxLon - b.MinLon) / 2;
        }

        /// <summary>
        /// Returns the last record whose time is at or before utc, clamped to the track window.
        /// </summary>
        public int FindPointAtTime(DateTime utc)
        {
            DateTime first = FirstRecord.utc;
            if (utc <= first)
            {
                return _firstIndex;
            }

            DateTime last = LastRecord.utc;
            if (utc >= last)
            {
                return _lastIndex;
            }

            // Guesses the index from the time's share of the track duration, assuming even
            // sampling, then walks from the guess. Example: records 100 to 400 spanning 300 s,
            // with utc 150.5 s after the start, give 250 by truncation.
            var range = last.Subtract(first);
            var span = utc.Subtract(first);
            int index = _firstIndex + (int)((_lastIndex - _firstIndex) * span.Ticks / range.Ticks);

            // Clamps keep the guess inside the window before any record is read.
            if (index < _firstIndex)
            {
                index = _firstIndex;
            }
            else if (index > _lastIndex)
            {
                index = _lastIndex;
            }

            // Find the highest record before the date required
            if (_records[index].utc > utc)
            {
                
                while (index > _firstIndex && _records[index].utc > utc)
                {
                    index--;
                }
            }
            else
            {
                // Find the record closest (post) the location required
                while (index < _lastIndex && _records[index].utc < utc)
                {
                    index++;
                }

                index--;
            }

            return index;
        }

        /// <summary>
        /// Gets the estimated location at a given time.
        /// </summary>
        public LatLon InterpolatedLocationAtTime(DateTime utc)
        {
            // SyncOffset is not applied here, so utc is taken as record time.
            int index = FindPointAtTime(utc);

            if (index < _lastIndex)
            {
                LogRecord lastRecord = _records[index];
                LogRecord nextRecord = _records[index + 1];
                DateTime last = lastRecord.utc;
                DateTime next = nextRecord.utc;
                TimeSpan t1 = (utc.Subtract(last));
                TimeSpan t2 = (next.Subtract(last));
                // Fraction of the gap between the bracketing records. Example: 0.25 s into a 1 s
                // gap moves a quarter of the way to the next fix.
                double interpValue = t1.TotalSeconds / t2.TotalSeconds;

                double lat = lastRecord.lat + (nextRecord.lat - lastRecord.lat) * interpValue;
                double lon = lastRecord.lon + (nextRecord.lon - lastRecord.lon) * interpValue;
                return new LatLon(lat, lon);
            }
            else
            {
                return new LatLon(LastRecord.lat, LastRecord.lon);
            }
        }

        #region Internal methods
        // Set interval to zero initially
        public void Navigate(int index)
        {
            // Indices outside the window are ignored without any event.
            if (index >= _firstIndex && index <= _lastIndex)
            {
                // always reset interval, even in same place
                if (index != _currentIndex || _interval.TotalMilliseconds != 0)
                {
                    _interval = TimeSpan.FromSeconds(0);
                    int oldIndex = _currentIndex;
                    // Leg and tack are read before and after the index changes so that listeners
                    // can tell whether either one changed.
                    int oldLeg = CurrentLeg;
                    int oldTack = CurrentTack;
                    _currentIndex = index;
                    int newLeg = CurrentLeg;
                    int newTack = CurrentTack;

                    if (_navigationHandler != null)
                    {
                        // Event
                        _navigationHandler(this, oldIndex, oldLeg, oldTack, newLeg, newTack);
                    }
                }
            }
        }

        // Navigation Methods
        private int GetLegStart(int index)
        {
            int start = _firstIndex;

            for (int i = 0; i < _legs.Count; i++)
            {
                if (_legs[i] >= index)
                {
                    break;
                }
                start = _legs[i];
            }

            return start;
        }

        /// <summary>
        /// Scanning from the last boundary down leaves the smallest boundary at or after index.
        /// With [100, 400, 900], index 250 gives 400 and index 950 gives LastIndex.
        /// </summary>
        private int GetLegEnd(int index)
        {
            int end = _lastIndex;

            for (int i = _legs.Count - 1; i >= 0; i--)
            {
                if (_legs[i] < index)
                {
                    break;
                }

                end = _legs[i];
            }

            return end;
        }

        internal int GetTackStart(int index)
        {
            // The search starts from the leg start of the cursor, not of the index given. It
            // returns the last completed tack total before index, or the leg start if there is
            // none.
            int start = LegStart;

            for (int i = start; i < index; i++)
            {
                LogTotals totals = _records[i].GetTotals(LogRecord.Total.TackTotal);

                if (totals != null && totals.IsComplete)
                {
                    start = i;
                }
            }

            return start;
        }

        private int GetTackEnd(int index)
        {
            // Returns the first completed tack total from index onward, and otherwise LastIndex.
            for (int i = index; i < _lastIndex; i++)
            {
                LogTotals totals = _records[i].GetTotals(LogRecord.Total.TackTotal);
                
                if (totals != null && totals.IsComplete)
                {
                    return i;
                }
            }
            
            return _lastIndex;
        }
        #endregion   
    }
}
