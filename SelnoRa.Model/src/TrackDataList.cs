/*
 * Keeps the tracked competitors of one event together with the event's EventData, its flag events,
 * landmarks and player settings, and passes changes on to views through its own events. Tracks
 * come in through Add, which also sends course-mark tracks to the event and folds in wind
 * estimates, and leave through Remove, Delete or ClearTracks. Each added track's navigation, edit
 * and trackee events are subscribed and forwarded, and moving the current track moves the others
 * to the same time. Live races are polled by RequestLiveUpdate, and UpdateRace and ApplyUpdate
 * merge the returned deltas and reanalyse. The _notify flag gates most outgoing events so that
 * batch work can run silently.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.ComponentModel;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Enumeration goes straight to the inner list in insertion order. The index held in _currentIx
    /// and the IsActive flag on each track, counted in _activeCount, together drive selection,
    /// comparison and the active-track arrays.
    /// </summary>
    public class TrackDataList : IEnumerable<TrackData>
    {
        /// <summary>
        /// Handlers get no arguments, so they must read the state they need back from this list.
        /// </summary>
        public delegate void TrackDataChanged();

        /// <summary>
        /// Raised when tracks are added, removed or cleared, when the landmark changes, when a
        /// track swaps its current track, when a trackee changes, and on ResumeNotifications.
        /// </summary>
        public event TrackDataChanged TrackDataChangedEvent;
        /// <summary>
        /// Raised by SetActive, SetAllActive, StartCompare and EndCompare when notifications are
        /// on.
        /// </summary>
        public event TrackDataChanged ActiveTrackDataChangedEvent;
        /// <summary>
        /// Raised only by the CurrentIndex setter, and only when the index actually changes.
        /// </summary>
        public event TrackDataChanged CurrentTrackDataChangedEvent;
        /// <summary>
        /// Raised when EventData is replaced or cleared, on ResumeNotifications, from
        /// NotifyEventDataChanged, and after ApplyUpdate takes a new event.
        /// </summary>
        public event TrackDataChanged EventDataChangedEvent;
        /// <summary>
        /// Forwarded from the current EventData's own CourseMarkMovedEvent through
        /// HandleCourseMarkMoved.
        /// </summary>
        public event Model.CourseMark.CourseMarkMoved CourseMarkMovedEvent;
        /// <summary>
        /// Forwarded only for navigation of the current track, after the other tracks have been
        /// moved to its time.
        /// </summary>
        public event TrackData.TrackNavigation TrackNavigationEvent;
        /// <summary>
        /// Raised for edits of the current track, and by ApplyUpdate after every merge.
        /// </summary>
        public event TrackData.TrackDataEdited TrackDataEditedEvent;

        private List<TrackData> _listTrackData = new List<TrackData>();
        private List<StatDictionary.StatDef> _customStats = new List<StatDictionary.StatDef>();
        /// <summary>
        /// Set to -1 when the list empties and reset to 0 by each Add, so Current may index the
        /// list directly whenever it has tracks.
        /// </summary>
        private int _currentIx = -1;
        /// <summary>
        /// ActiveTracks and ActiveTrackees size their arrays from this, so it has to match the
        /// number of tracks with IsActive set.
        /// </summary>
        private int _activeCount = 0;
        /// <summary>
        /// While false, most of the events above are held back; ClearDontNotify and SelectFirst
        /// save and restore it around their work.
        /// </summary>
        private bool _notify = true;
        private bool _readOnly = false;
        private bool _isCompare = false;
        /// <summary>
        /// Compared with the version of an incoming update in ApplyUpdate; 0 means the update
        /// carries no usable version.
        /// </summary>
        private int _evtDataVersion = 0;
        /// <summary>
        /// Leg number on which the tracks were synchronised, or -1 when synchronisation is off.
        /// </summary>
        private int _syncLeg = -1;
        /// <summary>
        /// Id of the outstanding cloud request, 0 when none; UpdateRace ignores replies whose
        /// connection id differs.
        /// </summary>
        private int _updateRequest = 0;
        /// <summary>
        /// 0 means no race is loaded; a non-zero value lets RequestLiveUpdate ask for race updates.
        /// </summary>
        private int _raceId = 0;
        /// <summary>
        /// Non-empty while following a device; Status then always reports Live.
        /// </summary>
        private string _deviceId = string.Empty;
        /// <summary>
        /// Cache of placings, one per fleet in the order GetFleetsIfInUse returns them; null means
        /// rebuild on the next GetPlacings.
        /// </summary>
        private Placings[] _placings = null;
        private EventData _eventData = null;
        private List<RaceEvent> _raceEvents = new List<RaceEvent>();
        private LandMarks _landMarks = new LandMarks();
        private ILandMark _currentLandMark = null;
        private PlayerSettings _playerSettings = new PlayerSettings();

        /// <summary>
        /// The custom stat list is filled here so CustomStats has contents before any track is
        /// added.
        /// </summary>
        public TrackDataList()
        {
            CreateCustomStats();
        }

        public int MaxTtxBytes
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// The setter ignores null, so the getter never returns null.
        /// </summary>
        public LandMarks LandMarks
        {
            get
            {
                return _landMarks;
            }
            set
            {
                if (value != null)
                {
                    _landMarks = value;
                }
            }
        }

        /// <summary>
        /// Returns the live list; entries added here directly skip the time ordering that
        /// AddRaceEvent keeps.
        /// </summary>
        public List<RaceEvent> RaceEvents
        {
            get
            {
                return _raceEvents;
            }
        }

        /// <summary>
        /// Inserts by time, walking back from the end while the earlier entry is later. Example:
        /// times 10, 20, 30 and a new 20 stop at index 2, so the new entry goes after the existing
        /// 20 and equal times keep their arrival order.
        /// </summary>
        public void AddRaceEvent(RaceEvent raceEvent)
        {
            int ix = _raceEvents.Count;
            while (ix > 0 && _raceEvents[ix-1].Utc > raceEvent.Utc)
            {
                ix--;
            }
            _raceEvents.Insert(ix, raceEvent);
        }

        /// <summary>
        /// Replays the time-ordered flag events up to utc, keeping only raised signals, then groups
        /// the result by fleet. Example: Raise A/1 at 10, Raise B/1 at 12 and Lower A/1 at 15 give
        /// [B/1] for a utc of 16.
        /// </summary>
        public List<RaceEvent> GetCurrentRaceEvents(DateTime utc)
        {
            /*
             * Current race events are combination of: 
             *  Raise without preceding Lower
             *  Raise with preceding lower for different fleet
             *  
             *  For each fleet, only most recent event is of interest 
             */

            List<RaceEvent> raceEvents = new List<RaceEvent>();
            foreach (RaceEvent evt in _raceEvents)
            {
                // The early break relies on _raceEvents being sorted by Utc, as AddRaceEvent keeps
                // it.
                if (evt.Utc > utc)
                {
                    break;
                }

                // Actions other than Raise and Lower are skipped entirely.
                bool r = evt.Action == "Raise";
                if (r || evt.Action == "Lower")
                {
                    // Each Raise or Lower drops the earlier entry with the same fleet and signal,
                    // so at most one entry per pair is kept and one removal is enough.
                    for (int ix = 0; ix < raceEvents.Count; ix++)
                    {
                        if (raceEvents[ix].Fleet == evt.Fleet &&
                            raceEvents[ix].Signal == evt.Signal)
                        {
                            raceEvents.RemoveAt(ix);
                            break;
                        }
                    }
                    if (r)
                    {
                        raceEvents.Add(evt);
                    }
                }
            }

            // Sort by fleet order
            List<RaceEvent> fleetSorted = new List<RaceEvent>(raceEvents.Count);
            // Fleets are ordered by the first entry seen for each. Example: [A/1, B/2, A/3]
            // becomes [A/1, A/3, B/2].
            List<string> fleetsSort = new List<string>();
            foreach (RaceEvent evt in raceEvents)
            {
                if (!fleetsSort.Contains(evt.Fleet))
                {
                    fleetsSort.Add(evt.Fleet);
                    foreach (RaceEvent e in raceEvents)
                    {
                        if (e.Fleet == evt.Fleet)
                        {
                            fleetSorted.Add(e);
                        }
                    }
                }
            }
            return fleetSorted;
        }

        /// <summary>
        /// Fires TrackDataChangedEvent only when the landmark reference actually changes.
        /// </summary>
        public ILandMark CurrentLandMark
        {
            get
            {
                return _currentLandMark;
            }
            set
            {
                if (_currentLandMark != value)
                {
                    _currentLandMark = value;
                    if (_notify && TrackDataChangedEvent != null)
                    {
                        TrackDataChangedEvent();
                    }
                }
            }
        }

        /// <summary>
        /// The setter ignores null, so the getter never returns null.
        /// </summary>
        public PlayerSettings PlayerSettings
        {
            get
            {
                return _playerSettings;
            }
            set
            {
                if (value != null)
                {
                    _playerSettings = value;
                }
            }
        }

        /// <summary>
        /// ApplyUpdate reads and writes this; Clear resets it to 0.
        /// </summary>
        public int EventDataVersion
        {
            get
            {
                return _evtDataVersion;
            }
            set
            {
                _evtDataVersion = value;
            }
        }

        /// <summary>
        /// Only stored here; ClearTracks resets it to false.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return _readOnly;
            }
            set
            {
                _readOnly = value;
            }
        }

        public int RaceId
        {
            get
            {
                return _raceId;
            }
        }

        public string DeviceId
        {
            get
            {
                return _deviceId;
            }
        }

        public bool AreNotificationsActive
        {
            get
            {
                return _notify;
            }
        }

        /// <summary>
        /// The extra names are aliases that share the three values, so parsing "En_Route" or
        /// "Active" gives Live, and ToString on a value with several names may return any of them.
        /// </summary>
        public enum LiveStatus
        {
            NotStarted,
            Live,
            Ended,
            Not_Started = NotStarted, En_Route = Live, Active = Live,
        }

        /// <summary>
        /// Checks run in order: device follow, no event, postponed upload, no race id, then the
        /// local clock against the event window. Example: a start at 14:00 with 10 trim minutes and
        /// a 2 hour Span is NotStarted before 13:50, Live from 13:50 to 16:00, and Ended after.
        /// </summary>
        public LiveStatus Status
        {
            get
            {
                if (!string.IsNullOrEmpty(_deviceId))
                {
                    return LiveStatus.Live;
                }
                if (_eventData == null)
                {
                    return LiveStatus.Ended;
                }
                if (_eventData.UploadParms != null &&
                    _eventData.UploadParms.State == PublishState.Postponed)
                {
                    return LiveStatus.NotStarted;
                }
                if (_raceId == 0)
                {
                    return LiveStatus.Ended;
                }
                // The window opens TrimMinutesPriorStart minutes before StartLocalTime, so
                // pre-start data counts as live.
                DateTime start = DateUtils.SubtractTimeSpan(_eventData.StartLocalTime, TimeSpan.FromMinutes(_eventData.TrimMinutesPriorStart));
                if (DateTime.Now < start)
                {
                    return LiveStatus.NotStarted;
                }
                if (DateTime.Now > DateUtils.AddTimeSpan(_eventData.StartLocalTime, _eventData.Span))
                {
                    return LiveStatus.Ended;
                }
                return LiveStatus.Live;
            }
        }

        /// <summary>
        /// Asks the cloud service for data since the earliest last record among the tracks, so the
        /// most lagging track catches up. Race requests go only when none is outstanding; device
        /// requests go on each call.
        /// </summary>
        public void RequestLiveUpdate()
        {
            if ((_updateRequest == 0 && _raceId != 0) || (_deviceId.Length != 0))
            {
                // Defaults when no event is loaded: start is now and the since-time is one minute
                // ago; with an event they become the start and the start less its trim minutes.
                DateTime start = DateTime.Now;
                DateTime end = DateUtils.AddTimeSpan(DateTime.Now, TimeSpan.FromMinutes(-1));
                if (_eventData != null)
                {
                    start = _eventData.StartTime;
                    end = DateUtils.AddTimeSpan(start, TimeSpan.FromMinutes(-_eventData.TrimMinutesPriorStart));
                }

                DateTime maxDate = end;
                bool firstTrack = true;
                // The first track with data sets both the since-time and the latest time; later
                // tracks lower the since-time or raise the latest time.
                foreach (TrackData td in _listTrackData)
                {
                    Track track = td.CurrentTrack;
                    if (track != null)
                    {
                        DateTime trackEnd = track.LastRecord.utc;
                        if (firstTrack)
                        {
                            maxDate = end = trackEnd;
                        }
                        else
                        {
                            if (trackEnd < end)
                            {
                                end = trackEnd;
                            }
                            else if (trackEnd > maxDate)
                            {
                                maxDate = trackEnd;
                            }
                        }
                        firstTrack = false;
                    }
                }

                // Do a small overlap to ensure no loss of data
                end = DateUtils.AddTimeSpan(end, TimeSpan.FromSeconds(1));
                // Caps the span requested. Example: last records at 10:00:00 and 10:30:00 with a
                // 10 minute MaxUpdateInterval give a since-time of 10:00:01, which becomes
                // 10:20:00 because 29:59 is over the cap.
                if (maxDate.Subtract(end) > Settings.MaxUpdateInterval)
                {
                    // Don't request too much data
                    end = DateUtils.AddTimeSpan(maxDate, -Settings.MaxUpdateInterval);
                }

                // Keeps the returned id in _updateRequest so UpdateRace can tell this reply from
                // stale ones.
                if (_raceId != 0)
                {
                    _updateRequest = WebCloudService.Instance().GetRaceUpdate(this, start, end);
                }
                else
                {
                    _updateRequest = WebCloudService.Instance().GetDeviceUpdate(this, _deviceId, end);
                }
            }
        }

        /// <summary>
        /// A reply for another request id is dropped; a matching one clears the id so the next poll
        /// can be sent, even when it brings no data.
        /// </summary>
        public void UpdateRace(WebCloudConnection wcc, TrackDataList updatedTracks)
        {
            if (wcc.Id == _updateRequest)
            {
                _updateRequest = 0;
                if (updatedTracks != null)
                {
                    ApplyUpdate(updatedTracks);
                }
            }
        }

        /// <summary>
        /// Merges a fetched delta list into this one and returns true when it carried a new event
        /// definition. A new event triggers full reanalysis with legs cleared; otherwise only
        /// incremental analysis runs.
        /// </summary>
        public bool ApplyUpdate(TrackDataList updatedTracks)
        {
            // An update counts as a new event when it has EventData and its version is 0 or
            // differs from the one held.
            bool newEvent = (updatedTracks.EventData != null &&
                            (updatedTracks.EventDataVersion == 0 ||
                             updatedTracks.EventDataVersion != this.EventDataVersion));

            // Assigning through the EventData property resubscribes course-mark moves, takes the
            // race id from UploadParms, and may raise EventDataChangedEvent here as well as after
            // the analysis below.
            if (newEvent)
            {
                EventData = updatedTracks.EventData;
                EventDataVersion = updatedTracks.EventDataVersion;
            }
            else if (updatedTracks.EventData != null && _eventData != null)
            {
                // With the same event version, only the course-mark tracks are matched onto the
                // event's marks again.
                foreach (TrackData td in updatedTracks.EventData.ListMarkTracks())
                {
                    _eventData.MatchTrackToCourseMark(td, true);
                }
            }

            AddNewRaceEvents(updatedTracks.RaceEvents);

            // Get latest track data
            for (int ix = 0; ix < updatedTracks.Count; ix++)
            {
                TrackData updatedTrack = updatedTracks[ix];
                // Tracks that belong to course marks are taken by the event and never added as
                // competitors.
                if (_eventData != null && _eventData.MatchTrackToCourseMark(updatedTrack, true))
                {
                    continue;
                }
                Track trackDelta = updatedTrack.CurrentTrack;
                if (trackDelta == null || trackDelta.Count == 0)
                {
                    continue;
                }
                // Existing tracks are matched by trackee Name; the first track with an equal name
                // receives the records.
                string updatedTrackee = updatedTrack.Trackee.Name;
                TrackData currTrack = null;
                foreach (TrackData currTd in _listTrackData)
                {
                    if (currTd.Trackee.Name == updatedTrackee)
                    {
                        currTrack = currTd;
                        break;
                    }
                }

                if (currTrack != null)
                {
                    currTrack.UpdateRecords(updatedTrack, _eventData);
                }
                else
                {
                    // New track added during live event
                    trackDelta.Complete(updatedTrack.Trackee.Fleet, 0);
                    // A new trackee goes through Add, so it gets the same future-time check,
                    // course-mark matching and wind averaging as a loaded track.
                    Add(updatedTrack);
                }
            }

            if (newEvent)
            {
                AnalyseFull();
                if (EventDataChangedEvent != null)
                {
                    EventDataChangedEvent();
                }
            }
            else
            {
                AnalyseNew();
            }

            // Raised whatever _notify is, with Current, which is null when the list is empty.
            if (TrackDataEditedEvent != null)
            {
                TrackDataEditedEvent(this.Current);
            }
            return newEvent;
        }

        /// <summary>
        /// Adds every event that List.Contains does not already find, using RaceEvent's equality,
        /// and returns true if any was added.
        /// </summary>
        public bool AddNewRaceEvents(List<RaceEvent> raceEvents)
        {
            bool raceChanged = false; 
            foreach (RaceEvent raceEvent in raceEvents)
            {
                if (!_raceEvents.Contains(raceEvent))
                {
                    AddRaceEvent(raceEvent);
                    raceChanged = true;
                }
            }
            return raceChanged;
        }

        /// <summary>
        /// Lets the next RequestLiveUpdate for a race be sent even though no reply matched the
        /// outstanding id.
        /// </summary>
        public void ClearUpdateRequest()
        {
            _updateRequest = 0;
        }
        public void StopNotifications()
        {
            _notify = false;
        }

        /// <summary>
        /// Replays what was held back: EventDataChangedEvent first, then TrackDataChangedEvent with
        /// freshly built custom stats. CurrentTrackDataChangedEvent and ActiveTrackDataChangedEvent
        /// are not replayed.
        /// </summary>
        public void ResumeNotifications()
        {
            if (!_notify)
            {
                _notify = true;
                if (EventDataChangedEvent != null)
                {
                    EventDataChangedEvent();
                }
                if (TrackDataChangedEvent != null)
                {
                    CreateCustomStats();
                    TrackDataChangedEvent();
                }
            }
        }

        public void NotifyEventDataChanged()
        {
            if (_notify && EventDataChangedEvent != null)
            {
                EventDataChangedEvent();
            }
        }

        /// <summary>
        /// Only a change of reference does anything. The old event is unsubscribed first so it no
        /// longer reaches HandleCourseMarkMoved. A new event without UploadParms keeps the current
        /// race id, and null clears both the race id and the device id.
        /// </summary>
        public EventData EventData
        {
            get
            {
                return _eventData;
            }
            set
            {
                if (_eventData != value)
                {
                    if (_eventData != null)
                    {
                        _eventData.CourseMarkMovedEvent -= new CourseMark.CourseMarkMoved(HandleCourseMarkMoved);
                    }

                    _eventData = value;
                    if (_eventData != null)
                    {
                        if (_eventData.UploadParms != null)
                        {
                            _raceId = _eventData.UploadParms.RaceId;
                        }
                        _eventData.CourseMarkMovedEvent += new CourseMark.CourseMarkMoved(HandleCourseMarkMoved);
                    }
                    else
                    {
                        _raceId = 0;
                        _deviceId = string.Empty;
                    }

                    if (_notify && EventDataChangedEvent != null)
                    {
                        EventDataChangedEvent();
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to YachtRace with no event, as IsYachtEvent and IsRaceEvent also treat a
        /// missing event as a yacht race.
        /// </summary>
        public EventData.EventType EventType
        {
            get
            {
                if (_eventData != null)
                {
                    return _eventData.Type;
                }
                return EventData.EventType.YachtRace;
            }
        }

        public bool IsYachtEvent
        {
            get
            {
                if (_eventData == null)
                {
                    return true;
                }
                return _eventData.Type == EventData.EventType.YachtRace ||
                       _eventData.Type == EventData.EventType.VariableLapsRace;
            }
        }

        public bool IsRaceEvent
        {
            get
            {
                if (_eventData == null)
                {
                    return true;
                }
                return _eventData.Type == EventData.EventType.YachtRace ||
                       _eventData.Type == EventData.EventType.GeneralRace ||
                       _eventData.Type == EventData.EventType.VariableLapsRace;
            }
        }

        /// <summary>
        /// Falls back to the global Settings value when no event is loaded.
        /// </summary>
        public Settings.Handicap HandicapMode
        {
            get
            {
                if (_eventData != null)
                {
                    return _eventData.HandicapMode;
                }
                return Settings.HandicapMode;
            }
        }

        /// <summary>
        /// Does nothing without an event; the notification still follows the _notify flag.
        /// </summary>
        public void ChangeEventType(EventData.EventType eventType)
        {
            if (_eventData != null)
            {
                _eventData.ChangeEventType(eventType);
                NotifyEventDataChanged();
            }
        }

        /// <summary>
        /// Returns the inner list itself, which CreateCustomStats clears and refills in place, so a
        /// held reference sees the new contents.
        /// </summary>
        public IList<StatDictionary.StatDef> CustomStats
        {
            get
            {
                return _customStats;
            }
        }

        /// <summary>
        /// Returns false for a null track, a missing current track, or a non-simulated track whose
        /// first record is more than an hour ahead of local time. Returns true without adding when
        /// the event claims the track as a course mark.
        /// </summary>
        public bool Add(TrackData trackData)
        {
            if (trackData == null || trackData.CurrentTrack == null)
            {
                return false;
            }
            Track firstTrack = trackData.CurrentTrack;

            if (trackData.Source != TrackData.GpsSource.Simulation &&
                firstTrack[firstTrack.FirstIndex].utc.ToLocalTime() > DateUtils.AddTimeSpan(DateTime.Now, new TimeSpan(1, 0, 0)))
            {
                // Ignore time travellers
                return false;
            }

            if (_eventData != null)
            {
                // An event without a default location gets the centre of the tracks already in the
                // list; the incoming track is not in it yet.
                if (_eventData.DefaultLat == 0 && _eventData.DefaultLon == 0)
                {
                    TrackBounds tb = new TrackBounds();
                    tb.Initialize();
                    tb.AddTdList(this);
                    _eventData.SetDefaultLocation(tb.CenterLat, tb.CenterLon);
                }
                if (_eventData.MatchTrackToCourseMark(trackData, false))
                {
                    return true;
                }

                // Update wind estimate
                int windEstimate = 0;
                int estimates = 0;
                // -1 means no wind estimate. The result is the running mean of the estimates held,
                // taken round the compass. Example: 180, 190 and 195 give 188; 350 and 10 give 0.
                if (trackData.CurrentTrack.WindEstimate != -1)
                {
                    windEstimate = trackData.CurrentTrack.WindEstimate;
                    estimates = 1;
                }
                foreach (TrackData td in _listTrackData)
                {
                    if (td.CurrentTrack != null && td.CurrentTrack.WindEstimate != -1)
                    {
                        estimates++;
                        // The new track's estimate seeds the mean and each listed estimate pulls
                        // it by its veer divided by the running count.
                        windEstimate = TtMath.AddAngles(windEstimate, TtMath.Veer(windEstimate, td.CurrentTrack.WindEstimate) / estimates);
                    }
                }
                if (estimates != 0)
                {
                    _eventData.Wind.EstimatedBearing = windEstimate;
                }
            }
            // Every new track starts active, and the first track becomes current again without
            // CurrentTrackDataChangedEvent being raised.
            _activeCount++;
            trackData.IsActive = true;
            _currentIx = 0;
            _listTrackData.Add(trackData);

            // Track changes to the current track
            trackData.CurrentTrackChangedEvent += new TrackData.CurrentTrackChanged(HandleCurrentTrackChanged);
            // Remove and ClearTracks detach these same four handlers; a new delegate for the same
            // method and target counts as equal, so removal matches this subscription.
            trackData.TrackNavigationEvent += new TrackData.TrackNavigation(HandleTrackNavigation);
            trackData.TrackDataEditedEvent += new TrackData.TrackDataEdited(HandleTrackEdited);
            trackData.Trackee.TrackeeChangedEvent += new Trackee.TrackeeChanged(HandleTrackeeChanged);

            // Custom stats are rebuilt only when someone listens and notifications are on.
            if (_notify && TrackDataChangedEvent != null)
            {
                CreateCustomStats();
                TrackDataChangedEvent();
            }
            return true;
        }

        /// <summary>
        /// Returns false when the index is out of range. Otherwise it selects the previous track.
        /// Example: deleting index 3 of 5 makes index 2 current; deleting index 0 leaves index 0
        /// current if any tracks remain.
        /// </summary>
        public bool Delete(int ix)
        {
            if (ix < 0 || ix >= _listTrackData.Count)
            {
                return false;
            }
            // Remove also drops the track's handlers and active count and tells the views.
            Remove(_listTrackData[ix]);
            if (ix > 0)
            {
                this.CurrentIndex = ix - 1;
            }
            else if (_listTrackData.Count > 0)
            {         
                this.CurrentIndex = 0;
            }
            else
            {
                _currentIx = -1;
            }
            return true;
        }

        /// <summary>
        /// Clears each track's legs and analyses it again from scratch against the event; rally
        /// events compute their distances first. Tracks are assumed to have a current track, as Add
        /// requires.
        /// </summary>
        public void AnalyseFull()
        {
            if (_eventData == null)
            {
                return;
            }
            if (_eventData.Type == EventData.EventType.LogRally)
            {
                _eventData.RallyResults.ComputeDistances();
            }
            // Live status is taken once so every track is analysed under the same mode.
            bool isLive = this.Status == LiveStatus.Live;
            foreach (TrackData td in _listTrackData)
            {
                td.CurrentTrack.Legs.Clear();

                td.AnalyseEvent(_eventData, isLive);
            }

            // Future dated records will be updated if they were not rejected previously 
            TrackData.ApplyFinishWindow(_eventData, _listTrackData);
        }

        /// <summary>
        /// Like AnalyseFull but keeps existing legs, so only newly arrived records are taken into
        /// account.
        /// </summary>
        public void AnalyseNew()
        {
            if (_eventData == null)
            {
                return;
            }
            bool isLive = this.Status == LiveStatus.Live;
            foreach (TrackData td in _listTrackData)
            {
                td.AnalyseEvent(_eventData, isLive);
            }

            // Future dated records will be updated if they were not rejected previously 
            TrackData.ApplyFinishWindow(_eventData, _listTrackData);
        }
        
        /// <summary>
        /// Matches by reference and does nothing if the track is absent. Example: with track 4
        /// current, removing 2 makes 3 current; removing the current track leaves the next one
        /// current, or index 0 if it was last. No CurrentTrackDataChangedEvent is raised for these
        /// moves.
        /// </summary>
        public void Remove(TrackData trackData)
        {
            for (int ix = 0; ix < _listTrackData.Count; ix++)
            {
                if (_listTrackData[ix] == trackData)
                {
                    if (trackData.IsActive)
                    {
                        _activeCount--;
                    }

                    trackData.CurrentTrackChangedEvent -= new TrackData.CurrentTrackChanged(HandleCurrentTrackChanged);
                    trackData.TrackNavigationEvent -= new TrackData.TrackNavigation(HandleTrackNavigation);
                    trackData.TrackDataEditedEvent -= new TrackData.TrackDataEdited(HandleTrackEdited);
                    trackData.Trackee.TrackeeChangedEvent -= new Trackee.TrackeeChanged(HandleTrackeeChanged);
                    this._listTrackData.RemoveAt(ix);
                    if (_listTrackData.Count == 0)
                    {
                        _currentIx = -1;
                    }
                    else if (_currentIx > ix)
                    {
                        _currentIx--;
                    }
                    else if (_currentIx >= _listTrackData.Count)
                    {
                        _currentIx = 0;
                    }
                    if (_notify && TrackDataChangedEvent != null)
                    {
                        CreateCustomStats();
                        TrackDataChangedEvent();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Restores the previous flag instead of forcing it on, so a caller that already stopped
        /// notifications keeps them stopped.
        /// </summary>
        public void ClearDontNotify()
        {
            bool notify = _notify;
            _notify = false;
            this.Clear();
            _notify = notify;
        }

        /// <summary>
        /// Resets the list for a new race or device. Upload parameters are dropped when no race id
        /// is given or a different race replaces one held; they are kept when the same race is
        /// reloaded.
        /// </summary>
        public void Clear(int raceId = 0, string deviceId="")
        {
            if (_eventData != null)
            {
                if (raceId == 0 || (_raceId != 0 && raceId != _raceId))
                {
                    // New race selected - remove old upload parms
                    _eventData.UploadParms = null;
                }
            }
            _raceId = raceId;
            _deviceId = deviceId;
            // This also resets the global distance method for the whole program, not only this
            // list.
            Settings.DistanceCalculationMethod = Settings.DistCalculationMethod.Rhumb;
            this.ClearTracks();
            _raceEvents.Clear();
            _evtDataVersion = 0;
            if (_eventData != null)
            {
                // EventDataChangedEvent is raised only when there was an event to drop.
                _eventData = null;
                if (_notify && EventDataChangedEvent != null)
                {
                    EventDataChangedEvent();
                }
            }
        }

        /// <summary>
        /// Does nothing when there are no tracks and no landmark. Otherwise it resets selection,
        /// counts, placings and the outstanding request before it detaches handlers and empties the
        /// list.
        /// </summary>
        public void ClearTracks()
        {
            if (_listTrackData.Count != 0 || _currentLandMark != null)
            {
                _currentLandMark = null;
                _currentIx = -1;
                _activeCount = 0;
                _readOnly = false;
                _placings = null;
                _updateRequest = 0;
                foreach (TrackData td in _listTrackData)
                {
                    td.CurrentTrackChangedEvent -= new TrackData.CurrentTrackChanged(HandleCurrentTrackChanged);
                    td.TrackNavigationEvent -= new TrackData.TrackNavigation(HandleTrackNavigation);
                    td.TrackDataEditedEvent -= new TrackData.TrackDataEdited(HandleTrackEdited);
                    td.Trackee.TrackeeChangedEvent -= new Trackee.TrackeeChanged(HandleTrackeeChanged);
                }
                _listTrackData.Clear();
                if (_notify && TrackDataChangedEvent != null)
                {
                    TrackDataChangedEvent();
                }
            }
        }

        public int Count
        {
            get
            {
                return _listTrackData.Count;
            }
        }

        /// <summary>
        /// Out-of-range indexes are ignored. Both IsActive and SavedIsActive are set, and the count
        /// moves by one only when the flag really changes.
        /// </summary>
        public void SetActive(int index, bool isActive)
        {
            if (index < 0 || index >= _listTrackData.Count)
            {
                return;
            }
            TrackData td = _listTrackData[index];
            if (td.IsActive != isActive)
            {
                td.IsActive = isActive;
                td.SavedIsActive = isActive;
                if (isActive)
                {
                    _activeCount++;
                }
                else
                {
                    _activeCount--;
                }
                if (_notify && ActiveTrackDataChangedEvent != null)
                {
                    ActiveTrackDataChangedEvent();
                }
            }
        }
        
        /// <summary>
        /// The count is set outright to all or none; the event fires only if at least one flag
        /// changed.
        /// </summary>
        public void SetAllActive(bool isActive)
        {
            bool changed = false;
            for (int ix = 0; ix < _listTrackData.Count; ix++)
            {
                TrackData td = _listTrackData[ix];
                if (td.IsActive != isActive)
                {
                    changed = true;
                }
                td.IsActive = isActive;
                td.SavedIsActive = isActive;
            }
            _activeCount = isActive ? _listTrackData.Count : 0;
            if (_notify)
            {
                if (changed && ActiveTrackDataChangedEvent != null)
                {
                    ActiveTrackDataChangedEvent();
                }
            }
        }

        /// <summary>
        /// Out-of-range indexes read as inactive.
        /// </summary>
        public bool IsActive(int index)
        {
            return (index >= 0 && index < _listTrackData.Count) ? _listTrackData[index].IsActive : false;
        }

        /// <summary>
        /// For the current track's current leg, finds the other tracks with the shortest, next
        /// shortest and longest times and shows them beside the current one. Example: current 10
        /// minutes, others 8, 9 and 12 in that order give Best 8, NextBest 9, Worst 12, with 8 and
        /// 12 active and a count of 3.
        /// </summary>
        public void StartCompare()
        {
            TrackData current = this.Current;
            if (current == null || current.CurrentTrack == null ||
                current.CurrentTrack.Legs.Count == 0 || _eventData == null)
            {
                _isCompare = false;
                return;
            }
            int activeLeg = current.CurrentTrack.CurrentLeg;

            TimeSpan maxTimeOnLeg = current.CurrentTrack.GetLegTotals(activeLeg).Time;
            // Minimum and maximum start at the current track's own time, so only tracks faster or
            // slower than it are picked.
            TimeSpan minTimeOnLeg = maxTimeOnLeg;
            int maxIx = _currentIx;
            int minIx = _currentIx;
            TimeSpan min2TimeOnLeg = maxTimeOnLeg;
            int min2Ix = _currentIx;
            for (int ix = 0; ix < _listTrackData.Count; ix++)
            {
                TrackData td = _listTrackData[ix];
                td.SaveActive();
                td.LegRank = TrackData.Rank.Unranked;
                if (ix == _currentIx)
                {
                    continue;
                }
                Track track = td.CurrentTrack;
                if (track != null)
                {
                    TimeSpan t = track.GetLegTotals(activeLeg).Time;
                    if (t < minTimeOnLeg)
                    {
                        minTimeOnLeg = t;
                        minIx = ix;
                    }
                    else if (t < min2TimeOnLeg)
                    {
                        min2TimeOnLeg = t;
                        min2Ix = ix;
                    }
                    if (t > maxTimeOnLeg)
                    {
                        maxTimeOnLeg = t;
                        maxIx = ix;
                    }
                }
            }
            // The count starts at 1 for the current track, which is set active below.
            _activeCount = 1;
            if (maxIx != _currentIx)
            {
                _listTrackData[maxIx].IsActive = true;
                _activeCount++;
            }
            if (minIx != _currentIx)
            {
                _listTrackData[minIx].IsActive = true;
                _activeCount++;
            }
            else if (min2Ix != _currentIx)
            {
                _listTrackData[min2Ix].IsActive = true;
                _activeCount++;
            }
            // Ranks are written Worst, NextBest, Best in that order, so where indexes coincide the
            // later rank wins; with no other track the current one ends up Best and compare stays
            // off.
            _listTrackData[maxIx].LegRank = TrackData.Rank.Worst;
            _listTrackData[min2Ix].LegRank = TrackData.Rank.NextBest;
            _listTrackData[minIx].LegRank = TrackData.Rank.Best;
            _listTrackData[_currentIx].IsActive = true;
            _isCompare = _activeCount > 1;
            if (_notify && ActiveTrackDataChangedEvent != null)
            {
                ActiveTrackDataChangedEvent();
            }

        }

        /// <summary>
        /// Recounts active tracks from the values each RestoreActive returns, then leaves compare
        /// mode.
        /// </summary>
        public void EndCompare()
        {
            _activeCount = 0;
            foreach (TrackData td in _listTrackData)
            {
                _activeCount += td.RestoreActive();
            }
            _isCompare = false;
            if (_notify && ActiveTrackDataChangedEvent != null)
            {
                ActiveTrackDataChangedEvent();
            }
        }

        public bool IsCompare
        {
            get
            {
                return _isCompare;
            }
        }

        /// <summary>
        /// Collects the distinct current legs of active tracks. One leg gives the current track's
        /// own leg name, several give a text such as "Legs 2,3", and none gives an empty string.
        /// </summary>
        public string LegName
        {
            get
            {
                List<int> legs = new List<int>();
                foreach (TrackData td in _listTrackData)
                {
                    if (td.IsActive)
                    {
                        Track track = td.CurrentTrack;
                        int leg = track.CurrentLeg;
                        if (legs.IndexOf(leg) == -1)
                        {
                            legs.Add(leg);
                        }
                    }
                }
                if (legs.Count == 0)
                {
                    return "";
                }
                if (legs.Count == 1)
                {
                    Track track = _listTrackData[_currentIx].CurrentTrack;
                    return track.LegName;
                }
                StringBuilder name = new StringBuilder("Legs ");
                for (int ix = 0; ix < legs.Count; ix++)
                {
                    name.Append(legs[ix].ToString());
                    if (ix != legs.Count - 1)
                    {
                        name.Append(",");
                    }
                }
                return name.ToString();
            }
        }

        /// <summary>
        /// Returns the first other active track in list order ranked Worst or NextBest; failing
        /// that the first other active track, or null if there is none.
        /// </summary>
        public TrackData GetCompareTrackData()
        {
            TrackData current = this.Current;
            TrackData nonCurrentActive = null; // candidate for compare track if no Best/Worst found
            foreach (TrackData ltd in _listTrackData)
            {
                if (ltd != current && ltd.IsActive)
                {
                    if (ltd.LegRank == TrackData.Rank.Worst)  // i.e. first choice
                    {
                        return ltd;
                    }
                    else if (ltd.LegRank == TrackData.Rank.NextBest) // second choice
                    {
                        return ltd;
                    }
                    if (nonCurrentActive == null)
                    {
                        nonCurrentActive = ltd;
                    }
                }
            }
            return nonCurrentActive;
        }

        public TrackData Current
        {
            get
            {
                if (_listTrackData.Count == 0)
                {
                    return null;
                }
                return _listTrackData[_currentIx];
            }

            // A track not in the list is ignored and the selection stays as it is.
            set
            {
                for (int ix = 0; ix < _listTrackData.Count; ix++)
                {
                    if (value == _listTrackData[ix])
                    {
                        this.CurrentIndex = ix;
                        break;
                    }
                }
            }
        }

        public int CurrentIndex
        {
            get
            {
                return _currentIx;
            }
            set
            {
                // Out-of-range values are ignored, and the event fires only on a real change.
                if (value < 0 || value >= _listTrackData.Count)
                {
                    return; // non-fatal
                }

                if (_currentIx != value)
                {
                    _currentIx = value;
                    if (_notify && CurrentTrackDataChangedEvent != null)
                    {
                        CurrentTrackDataChangedEvent();
                    }
                }
            }
        }

        public Track CurrentTrack
        {
            get
            {
                if (_currentIx == -1)
                {
                    return null;
                }
                return _listTrackData[_currentIx].CurrentTrack;
            }
        }


        /// <summary>
        /// Indexes past the end give null; negative indexes reach the List indexer, which throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public TrackData this[int index]
        {
            get
            {
                return (index < _listTrackData.Count) ? _listTrackData[index] : null;
            }
        }

        #region IEnumerable Members

        public IEnumerator<TrackData> GetEnumerator()
        {
            return _listTrackData.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        public int ActiveCount
        {
            get
            {
                return _activeCount;
            }
        }

        /// <summary>
        /// Getter counts the active tracks before the current one. Example: active flags [yes, no,
        /// yes] with index 2 current give 1. The setter maps the value'th active track back to its
        /// list index and leaves the selection alone if there is no such track.
        /// </summary>
        public int ActiveCurrentIndex
        {
            get
            {
                if (_currentIx == -1)
                {
                    return -1;
                }
                int ix;
                int activeIx = 0;
                // Count active checked indecees up to _currentIx 
                for (ix = 0; ix < _listTrackData.Count; ix++)
                {
                    if (ix == _currentIx)
                    {
                        break;
                    }
                    if (_listTrackData[ix].IsActive)
                    {
                        activeIx++;
                    }

                }
                return activeIx;
            }
            set
            {
                int ix;
                int activeIx = 0;
                // Find currentIx of value'th active track
                for (ix = 0; ix < _listTrackData.Count; ix++)
                {
                    if (_listTrackData[ix].IsActive)
                    {
                        if (value == activeIx)
                        {
                            this.CurrentIndex = ix;
                            break;
                        }
                        activeIx++;
                    }

                }
            }
        }

        /// <summary>
        /// The array length comes from _activeCount, and it is filled with the active tracks in
        /// list order.
        /// </summary>
        public TrackData[] ActiveTracks()
        {
            TrackData[] tracks = new TrackData[_activeCount];
            int activeIx = 0;
            foreach (TrackData td in _listTrackData)
            {
                if (td.IsActive)
                {
                    tracks[activeIx++] = td;
                }
            }
            return tracks;
        }

        public string[] ActiveTrackees()
        {
            string[] trackees = new string[_activeCount];
            int activeIx = 0;
            foreach (TrackData td in _listTrackData)
            {
                if (td.IsActive)
                {
                    trackees[activeIx++] = td.Trackee.Moniker;
                }
            }
            return trackees;
        }

        /// <summary>
        /// Gets the wind at the current record's time, or at the event start when no track is
        /// current, and an empty entry without an event.
        /// </summary>
        public WindData.WindEntry CurrentWind
        {
            get
            {
                if (_eventData != null)
                {
                    Track track = this.CurrentTrack;
                    if (track != null)
                    {
                        return _eventData.Wind.GetWind(track.CurrentRecord.utc);
                    }
                    else
                    {
                        return _eventData.Wind.GetWind(_eventData.StartTime);
                    }
                }
                return WindData.EmptyWindEntry;
            }

            set
            {
                if (_eventData != null)
                {
                    Track track = this.CurrentTrack;
                    if (track != null)
                    {
                        // A wind change that SetWind reports as applied reanalyses every track,
                        // since leg and tack results depend on the wind; setting at the event
                        // start does not reanalyse.
                        if (_eventData.Wind.SetWind(track.CurrentRecord.utc, value.Bearing, value.SpeedKmh))
                        {
                            foreach (TrackData td in _listTrackData)
                            {
                                if (td.CurrentTrack != null)
                                {
                                    td.CurrentTrack.ReAnalyse(_eventData, td.Trackee.Fleet);
                                }
                            }
                        }
                    }
                    else
                    {
                        _eventData.Wind.SetWind(_eventData.StartTime, value.Bearing, value.SpeedKmh);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the track whose first record is earliest and moves it to its first index.
        /// </summary>
        public void GotoFirst()
        {
            if (_listTrackData.Count == 0)
            {
                return;
            }
            int ix = 0;
            DateTime first = _listTrackData[ix].CurrentTrack.FirstRecord.utc;
            for (int tx = 1; tx < _listTrackData.Count; tx++)
            {
                Track track = _listTrackData[tx].CurrentTrack;
                if (track.FirstRecord.utc < first)
                {
                    ix = tx;
                    first = track.FirstRecord.utc;
                }
            }
            this.CurrentIndex = ix;
            this.CurrentTrack.Navigate(this.CurrentTrack.FirstIndex);
        }

        /// <summary>
        /// Selects the track with the latest last record, moves it to its end and drops cached
        /// placings.
        /// </summary>
        public void GotoLast()
        {
            if (_listTrackData.Count == 0)
            {
                return;
            }
            int ix = 0;
            DateTime last = _listTrackData[ix].CurrentTrack.LastRecord.utc;
            for (int tx = 1; tx < _listTrackData.Count; tx++)
            {
                Track track = _listTrackData[tx].CurrentTrack;
                if (track.LastRecord.utc > last)
                {
                    ix = tx;
                    last = track.LastRecord.utc;
                }
            }
            this.CurrentIndex = ix;
            this.CurrentTrack.Navigate(this.CurrentTrack.LastIndex);
            InvalidatePlacings();
        }

        /// <summary>
        /// Moves every track to its end, makes the leader of the first fleet (or the whole field)
        /// current when there are at least two rankings, then rewinds it to its first record and
        /// brings the others to that time.
        /// </summary>
        public void SelectFirst()
        {
            bool savedNotify = _notify;
            // HandleTrackNavigation does nothing while _notify is false, so the tracks are moved
            // one by one here instead of following the current track, and no events fire.
            _notify = false;
            if (_listTrackData.Count > 1 && _eventData != null)
            {
                for (int ix = 0; ix < _listTrackData.Count; ix++)
                {
                    Track t = _listTrackData[ix].CurrentTrack;
                    t.Navigate(t.LastIndex);
                }
                // With notifications off the moves keep the cached placings, so they are dropped here.
                InvalidatePlacings();
                Placings p = null;
                if (_eventData.UseFleets)
                {
                    string[] fleetNames = _eventData.GetFleets();
                    // Only the first fleet is used; the loop breaks after one pass, and with no
                    // fleets p stays null and the whole field is used.
                    foreach (string name in fleetNames)
                    {
                        p = this.GetPlacings(name);
                        break;
                    }
                }
                if (p == null)
                {
                    p = this.GetPlacings("");
                }
                IList<PlaceRank> p1 = p.Rankings;
                if (p1.Count > 1)
                {
                    this.CurrentIndex = p1[0].Index;
                }
            }
            Track current = this.CurrentTrack;
            if (current != null)
            {
                current.Navigate(current.FirstIndex);
                DateTime utc = current.CurrentUtc;
                for (int tx = 0; tx < _listTrackData.Count; tx++)
                {
                    if (tx != this.CurrentIndex)
                    {
                        _listTrackData[tx].CurrentTrack.GotoTime(utc);
                    }
                }
            }
            // Placings were built at the finish positions, so they are dropped once tracks move
            // back to the start.
            InvalidatePlacings();
            _notify = savedNotify;
        }

        /// <summary>
        /// This and the step commands below act on the current track only and do nothing when there
        /// is none; the others follow through HandleTrackNavigation when the track raises its
        /// navigation event.
        /// </summary>
        public void Start()
        {
            Track track = this.CurrentTrack;
            if (track != null)
            {
                track.StartCourse();
            }
        }

        public void PrevLeg()
        {
            Track track = this.CurrentTrack;
            if (track != null)
            {
                track.PrevLeg();
            }
        }

        public void PrevTack()
        {
            Track track = this.CurrentTrack;
            if (track != null)
            {
                track.PrevTack();
            }
        }

        public void PrevPoint()
        {
            Track track = this.CurrentTrack;
            if (track != null)
            {
                track.PrevPoint();
            }
        }

        public void PrevInterval(TimeSpan interval)
        {
            Track track = this.CurrentTrack;
            if (track != null)
            {
                track.PrevInterval(interval);
            }
        }

        /// <summary>
        /// Step to next interval or blanking time point
        /// </summary>
        /// <param name="interval">Duration of temporal step</param>
        /// <returns>True if forward step performed else false</returns>
        public bool NextInterval(TimeSpan interval)
        {
            Track track = this.CurrentTrack;
            if (track == null)
            {
                return false;
            }

            // Refuses the step, returning false, when it would pass the latest record of any
            // track.
            DateTime future = DateUtils.AddTimeSpan(track.CurrentUtc, interval);
            if (future > this.LastUtc)
            {
                // Cannot blank future
                return false;
            }
            track.NextInterval(interval);
            return true;
        }

        public void NextPoint()
        {
            Track track = this.CurrentTrack;
            if (track != null)
            {
                track.NextPoint();
            }
        }

        public void NextTack()
        {
            Track track = this.CurrentTrack;
            if (track != null)
            {
                track.NextTack();
            }
        }

        public void NextLeg()
        {
            Track track = this.CurrentTrack;
            if (track != null)
            {
                track.NextLeg();
            }
        }

        public void EndCourse()
        {
            Track track = this.CurrentTrack;
            if (track != null)
            {
                track.EndCourse();
            }
        }

        /// <summary>
        /// Find time universal time of latest track point. Does not have to belong to a leg.
        /// </summary>
        public DateTime LastUtc
        {
            // Returns the latest last-record time over all tracks; the fixed floor value is
            // returned when the list is empty.
            get
            {
                DateTime utc = new DateTime(2001, 1, 1);
                foreach (TrackData td in _listTrackData)
                {
                    if (td.CurrentTrack.LastRecord.utc > utc)
                    {
                        utc = td.CurrentTrack.LastRecord.utc;
                    }
                }
                return utc;
            }
        }

        /// <summary>
        /// Aligns all tracks on the start of the current track's current leg by giving each other
        /// track an offset. Example: the current leg starts at 14:10:00 and another track's record
        /// is at 14:12:30, so that track's offset is 2:30.
        /// </summary>
        public bool SynchroniseTracks
        {
            get
            {
                return _syncLeg != -1;
            }
            set
            {
                // Any change first turns synchronisation off; it is switched back on only once the
                // checks below pass.
                _syncLeg = -1;
                Track track = this.CurrentTrack;
                if (track == null)
                {
                    return;
                }
                int leg = track.CurrentLeg;
                if (value)
                {
                    // User has selected synch
                    DateTime legStart = track[track.LegStart].utc;

                    // Legs below 2 leave synchronisation off and return before the realignment
                    // call at the end.
                    if (leg < 2)
                    {
                        // Wait until in the race
                        return;
                    }

                    _syncLeg = leg;
                    track.SyncOffset = TimeSpan.FromSeconds(0);
                    for (int tx = 0; tx < _listTrackData.Count; tx++)
                    {
                        if (tx != _currentIx)
                        {
                            Track t = _listTrackData[tx].CurrentTrack;
                            // Other tracks are sent to leg - 1, and their offsets are measured
                            // from the current track's leg start.
                            t.GotoLeg(leg - 1);
                            t.SyncOffset = t.CurrentRecord.utc.Subtract(legStart);
                        }
                    }
                }
                else
                {
                    // User has deselected synch
                    foreach (TrackData td in _listTrackData)
                    {
                        td.CurrentTrack.SyncOffset = TimeSpan.FromSeconds(0);
                    }
                }
                int index = track.CurrentIndex;
                int tack = track.CurrentTack;
                // Calls the navigation handler directly with leg and tack unchanged, so the other
                // tracks move to the current time and listeners are told.
                this.HandleTrackNavigation(this.Current, index, leg, tack, leg, tack);
            }
        }

        public int SyncLeg
        {
            get
            {
                return _syncLeg;
            }
        }

        public void InvalidatePlacings()
        {
            _placings = null;
        }

        /// <summary>
        /// Builds the cache lazily: one Placings for the whole field when no fleets are in use,
        /// otherwise one per fleet. An unknown fleet, or a single-entry cache, returns the first
        /// entry.
        /// </summary>
        public Placings GetPlacings(string fleet = "")
        {
            string[] fleetNames = _eventData == null ? new string[0] : _eventData.GetFleetsIfInUse();
            if (_placings == null || _placings.Length == 0)
            {
                if (fleetNames.Length == 0)
                {
                    Placings p = new Placings(this, "");
                    _placings = new Placings[] { p };
                    return p;
                }
                _placings = new Placings[fleetNames.Length];
                for (int ix = 0; ix < fleetNames.Length; ix++)
                {
                    _placings[ix] = new Placings(this, fleetNames[ix]);
                }
            }
            if (_placings.Length == 1)
            {
                return _placings[0];
            }
            // Lookup is by position in the fleet names as they stand now, so the cache must be
            // dropped through InvalidatePlacings when the fleets change.
            for (int ix = 0; ix < fleetNames.Length && ix < _placings.Length; ix++)
            {
                if (fleet == fleetNames[ix])
                {
                    return _placings[ix];
                }
            }
            return _placings[0];
        }

        /// <summary>
        /// False without an event; otherwise true if the field, or any fleet when fleets are used,
        /// has handicaps in its placings.
        /// </summary>
        public bool HasHandicaps
        {
            get
            {
                if (_eventData == null)
                {
                    return false;
                }
                if (!_eventData.UseFleets)
                {
                    return GetPlacings("").HasHandicaps;
                }
                string[] fleets = _eventData.GetFleets();
                foreach (string f in fleets)
                {
                    if (GetPlacings(f).HasHandicaps)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Scans trackees for a fleet name (counted only when the event uses fleets) and a country
        /// code, and stops as soon as every flag that can still matter is true.
        /// </summary>
        public void HasTrackeeExtras(out bool hasFleets, out bool hasCountryCodes)
        {
            hasFleets = false;
            hasCountryCodes = false;
            if (_eventData == null)
            {
                return;
            }

            foreach (TrackData td in _listTrackData)
            {
                if (_eventData.UseFleets)
                {
                    if (td.Trackee.Fleet != "")

                    {
                        hasFleets = true;
                    }
                }
                if (td.Trackee.Country != "")
                {
                    hasCountryCodes = true;
                }
                if (hasCountryCodes && (!_eventData.UseFleets || hasFleets))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Distinct non-empty fleet names in the order the tracks first show them.
        /// </summary>
        public List<string> GetTrackFleets()
        {
            List<string> fleets = new List<string>();
            foreach (TrackData td in _listTrackData)
            {
                string fleet = td.Trackee.Fleet;
                if (fleet != "" && !fleets.Contains(fleet))
                {
                    fleets.Add(fleet);
                }
            }
            return fleets;
        }

        /// <summary>
        /// Adds each track's inclusive index range. Example: FirstIndex 5 and LastIndex 104 count
        /// as 100 records.
        /// </summary>
        public int RecordCount
        {
            get
            {
                int recordCount = 0;
                foreach (TrackData td in _listTrackData)
                {
                    recordCount += (1 + td.CurrentTrack.LastIndex - td.CurrentTrack.FirstIndex);
                }
                return recordCount;
            }
        }


        #region private
        private void HandleCurrentTrackChanged(TrackData trackData, int trackIndex)
        {
            if (_notify && TrackDataChangedEvent != null)
            {
                TrackDataChangedEvent();
            }
        }

        private void HandleTrackeeChanged(Trackee trackee)
        {
            if (_notify && TrackDataChangedEvent != null)
            {
                TrackDataChangedEvent();
            }
        }

        /// <summary>
        /// Acts only for the current track and only with notifications on: moves every other track
        /// to its time, drops placings, moves the event to that time, then forwards the event.
        /// </summary>
        private void HandleTrackNavigation(TrackData trackData, int oldIndex, int oldLeg, int oldTack, int newLeg, int newTack)
        {
            if (_notify && trackData == this.Current)
            {
                Track t = trackData.CurrentTrack;
                DateTime time = t.CurrentUtc;
                for (int tx = 0; tx < _listTrackData.Count; tx++)
                {
                    if (tx != _currentIx)
                    {
                        _listTrackData[tx].CurrentTrack.GotoTime(time);
                    }
                }
                _placings = null;
                if (_eventData != null)
                {
                    _eventData.GotoTime(time);
                }
                if (TrackNavigationEvent != null)
                {
                    TrackNavigationEvent(trackData, oldIndex, oldLeg, oldTack, newLeg, newTack);
                }
            }
        }

        /// <summary>
        /// Edits of tracks other than the current one are not forwarded.
        /// </summary>
        private void HandleTrackEdited(TrackData trackData)
        {
            if (_notify && TrackDataEditedEvent != null && trackData == this.Current)
            {
                TrackDataEditedEvent(trackData);
            }
        }

        private void HandleCourseMarkMoved(CourseMark mark, double oldLat, double oldLon)
        {
            if (_notify && CourseMarkMovedEvent != null)
            {
                CourseMarkMovedEvent(mark, oldLat, oldLon);
            }
        }

        /// <summary>
        /// Clears and refills the shared list from StatDictionary so that references held by views
        /// stay valid.
        /// </summary>
        private void CreateCustomStats()
        {
            _customStats.Clear();
            IEnumerable<StatDictionary.StatDef> customStats = StatDictionary.ListCustomStats(true);
            foreach (StatDictionary.StatDef sd in customStats)
            {
                _customStats.Add(sd);
            }
        }
        #endregion
    }
}
