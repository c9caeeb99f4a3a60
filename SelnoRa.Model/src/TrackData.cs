using System;
using System.Collections.Generic;
using System.Linq;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
	public class TrackData
	{
		public enum GpsSource
		{
			File,			// From *.gpx or *.trk file
			Import,			// Imported from a download csv file
			Cloud,			// From cloud location (which may result in a cached file)
			LiveUpdate,		// From YB-Track cumulative record file
			Simulation,		// From a GPS simulator
			LogToXml = Import,
		}

		List<Track> _tracks = new List<Track>();
		List<SelnoRa.Framework.LogRecord> _records;
		int _currentTrackIndex = -1;
		Trackee _trackee = new Trackee("unknown", "", "White");
		bool _isActive = true;
		Rank _rank = Rank.Unranked;
		GpsSource _gpsSource;
		string _gpsFile;             // valid if (_gpsSource == File) or if _gpsSource == Cloud and file has been downloaded.
		bool _savedIsActive = true;
		bool _suppressTrackEvents = false;
		bool _raceInProgress = false;
		bool _hasCourseFinish = false;          // True once the boat has completed its entire course
		DateTime _courseFinishUtc;              // Finish-side line crossing UTC for the completed course

		// The result status of a boat.
		// Possible values are:
		//	ResultCode.None		Boat has finished (or not) but no special condition to report
		//	ResultCode.DNA		Entry 'Did Not Arrive'.  This happens only if track data is absent
		//	ResultCode.DNS		Boat has not crossed the start line before the expiry time
		//	ResultCode.DNF		Boat has crossed the start but has not crossed the finish line
		//	ResultCode.OCS		Boat has crossed the start line prematurely (note: the boat may not have finished yet)
		//	ResultCode.NSC		Boat has not registered that it completed the course
		public ResultCode ResultCode { get; private set; }

		// The time of this boat's start crossing, in UTC.  For events with
		// a single start time, this will be the event start time.
		public DateTime StartUtc { get; private set; }

		// Finish time after race start (zero if not finished)
		public TimeSpan FinishTime { get; private set; }

		public bool IsActive
		{
			get { return _isActive; }
			set { _isActive = value; }
		}

		public bool SavedIsActive
		{
			set { _savedIsActive = value; }
		}

		public void SaveActive()
		{
			_savedIsActive = _isActive;
			_isActive = false;
		}

		public int RestoreActive()
		{
			_isActive = _savedIsActive;
			return (_isActive ? 1 : 0);
		}

		public enum Rank
		{
			Best,
			NextBest,
			Unranked,
			Worst
		}

		public Rank LegRank
		{
			get { return _rank; }
			set { _rank = value; }
		}

		public int CurrentTrackIndex
		{
			get { return _currentTrackIndex; }
			set
			{
				// -1 is accepted only while there are no tracks; any other out-of-range value
				// throws.
				if (value < 0 || value >= _tracks.Count)
				{
					if (value == -1 && _tracks.Count == 0)
					{
						_currentTrackIndex = -1;
						return;
					}
					throw new InvalidOperationException("Illegal track index=" + value);
				}
				// Setting the same index again changes nothing and raises no event, so handlers
				// are never attached twice to one track.
				if (_currentTrackIndex != value)
				{
					if (_currentTrackIndex != -1)
					{
						_tracks[_currentTrackIndex].NavigationEvent -= new Track.Navigation(HandleTrackNavigation);
						_tracks[_currentTrackIndex].TrackEditedEvent -= new Track.TrackEdited(HandleTrackDataEdited);
					}
					_currentTrackIndex = value;
					_tracks[_currentTrackIndex].NavigationEvent += new Track.Navigation(HandleTrackNavigation);
					_tracks[_currentTrackIndex].TrackEditedEvent += new Track.TrackEdited(HandleTrackDataEdited);
					if (CurrentTrackChangedEvent != null)
						CurrentTrackChangedEvent(this, value);
				}
			}
		}

		public Track CurrentTrack
		{
			get
			{
				if (_currentTrackIndex != -1 && _currentTrackIndex < _tracks.Count)
					return _tracks[_currentTrackIndex];
				return null;
			}
		}

		public Trackee Trackee
		{
			get { return _trackee; }
			set
			{
				_trackee = value;
				if (TrackDataEditedEvent != null)
					TrackDataEditedEvent(this);
			}
		}

		public delegate void TrackNavigation(TrackData trackData, int oldIndex, int oldLeg, int oldTack, int newLeg, int newTack);
		public event TrackNavigation TrackNavigationEvent;

		public delegate void TrackDataEdited(TrackData trackData);
		public event TrackDataEdited TrackDataEditedEvent;

		public delegate void CurrentTrackChanged(TrackData trackData, int trackIndex);
		public event CurrentTrackChanged CurrentTrackChangedEvent;

		public TrackData(GpsSource source, string gpsFile, List<SelnoRa.Framework.LogRecord> records, TrackSplitMode splitMode)
		{
			_gpsSource = source;
			_gpsFile = gpsFile;
			if (records == null)
				_records = new List<SelnoRa.Framework.LogRecord>();
			else
				_records = records;
			// With no records no track is made, CurrentTrackIndex stays -1 and CurrentTrack
			// returns null.
			if (_records.Count > 0)                        // May be zero in the case of General/AIS data
			{
				if (splitMode == TrackSplitMode.AutoSplit)
				{
					// Splits tracks into legs we think of with drift between starts
					MakeTracks();
					CurrentTrackIndex = DefaultTrack();
				}
				else
				{
					// Keep data together as a single track.
					Track track = new Track(_records, 0, _records.Count - 1);
					// Don't call Complete for a raw track so we don't re-set track times for record exactly recorded.
					if (splitMode != TrackSplitMode.RawTrack)
						track.Complete(_trackee.Fleet, 0);
					_tracks.Add(track);
					// Split the track to match calendar days.
					if (splitMode == TrackSplitMode.SplitPerDay)
						SplitTracksAtDateChange();
					CurrentTrackIndex = 0;
				}
			}
			ResultCode = ResultCode.None;
		}

		// Used to create a 'what if?' track from part of an original recording
		public TrackData(TrackData sourceTrackData, DateTime trackStart, TimeSpan trackSpan)
		{
			_gpsSource = sourceTrackData.Source;
			_gpsFile = sourceTrackData.GpsFile;
			_records = sourceTrackData.Records;
			_trackee = sourceTrackData.Trackee;

			// The subrange is found by time over the whole recording; the records list is shared
			// with the source TrackData, not copied.
			Track track = new Track(_records, 0, _records.Count - 1);
			int trackStartIndex = track.GotoTime(trackStart);
			int trackEndIndex = track.GotoTime(DateUtils.AddTimeSpan(trackStart, trackSpan));
			Track shortTrack = new Track(_records, trackStartIndex, trackEndIndex);

			shortTrack.Complete(_trackee.Fleet, 0);
			_tracks.Add(shortTrack);
			CurrentTrackIndex = 0;
			ResultCode = ResultCode.None;
		}


		// Smooth the track data with a uniform moving average
		public bool Smooth()
		{
			if (_records.Count < 6)		// Can't do much with such a short track anyway.
				return false;

			int iRec = 0;
			double fromLat = _records[iRec].lat;
			double fromLon = _records[iRec].lon;
			iRec++;
			// Each inner record becomes the mean of its two neighbours; fromLat/fromLon keep the
			// previous record's unsmoothed position so every average uses raw values, not ones
			// already rewritten in this pass. The first and last records are left as they were.
			while (iRec + 1 < _records.Count)
			{
				double tolat = (fromLat + _records[iRec + 1].lat) / 2.0;
				double tolon = (fromLon + _records[iRec + 1].lon) / 2.0;

				fromLat = _records[iRec].lat;
				fromLon = _records[iRec].lon;
				SelnoRa.Framework.LogRecordBuilder builder = _records[iRec].ToBuilder();
				builder.lat = tolat;
				builder.lon = tolon;
				_records[iRec] = builder.Build();
				iRec++;
			}

			// If time intervals are less than 2 seconds, thin out the GPS positions.
			TimeSpan span = _records[_records.Count - 1].utc.Subtract(_records[0].utc);
			if ((span.TotalSeconds / _records.Count) < 2.0)
				Thin();
			return true;
		}

		// Drop every other position from the track data
		public void Thin()
		{
			List<SelnoRa.Framework.LogRecord> newrecs = new List<SelnoRa.Framework.LogRecord>();

			int iRec = 0;
			foreach (SelnoRa.Framework.LogRecord rec in _records)
			{
				// Keeps records at even positions: 0, 2, 4... so the first record always survives.
				if ((iRec & 1) == 0)
					newrecs.Add(rec);
				iRec++;
			}
			// The record list is replaced with a new one, so any earlier Track built on the old
			// list no longer refers to these records; every track is therefore rebuilt below.
			_records = newrecs;
			Track newTrack = new Track(_records, 0, _records.Count - 1);

			// Drop the current track data, create a totally new set
			// with only one track, the entire recording.
			if (_currentTrackIndex != -1)
			{
				_tracks[_currentTrackIndex].NavigationEvent -= new Track.Navigation(HandleTrackNavigation);
				_tracks[_currentTrackIndex].TrackEditedEvent -= new Track.TrackEdited(HandleTrackDataEdited);
				_currentTrackIndex = -1;
			}
			_tracks.Clear();
			_tracks.Add(newTrack);
			new TrackAnalyser(newTrack, _trackee.Fleet, true);
			CurrentTrackIndex = 0;
		}

		// Apply an incremental time offset to every position in the track data.
		public void ShiftTime(TimeSpan offset)
		{
			for (int i = 0; i < _records.Count; i++)
			{
				SelnoRa.Framework.LogRecordBuilder builder = _records[i].ToBuilder();
				builder.utc = DateUtils.AddTimeSpan(_records[i].utc, offset);
				_records[i] = builder.Build();
			}
		}

		// Remove any tacking POI markers from the track data.
		public void StripPOI()
		{
			foreach (SelnoRa.Framework.LogRecord rec in _records)
			{
				rec.Poi = 0;
			}
		}

		// Find the given track and ensure that it is trackStart and trackSpan long.
		public void Resize(DateTime trackStart, TimeSpan trackSpan)
		{
			Track originalTrack = new Track(_records, 0, _records.Count - 1);
			int trackStartIndex = originalTrack.GotoTime(trackStart);
			int trackEndIndex = originalTrack.GotoTime(DateUtils.AddTimeSpan(trackStart, trackSpan));

			// Nothing changes when the requested window already covers every record.
			if (trackStartIndex == 0 && trackEndIndex == _records.Count - 1)
				return;

			Track newTrack = new Track(_records, trackStartIndex, trackEndIndex);
			newTrack.Complete(_trackee.Fleet, 0);

			if (_currentTrackIndex != -1)
			{
				_tracks[_currentTrackIndex].NavigationEvent -= new Track.Navigation(HandleTrackNavigation);
				_tracks[_currentTrackIndex].TrackEditedEvent -= new Track.TrackEdited(HandleTrackDataEdited);
				_currentTrackIndex = -1;
			}
			_tracks.Clear();
			_tracks.Add(newTrack);
			CurrentTrackIndex = 0;
		}

		// The source type used to create this TrackData.
		public GpsSource Source
		{
			get { return _gpsSource; }
		}

		// Change the GpsSource of a track loaded from file to a track saved to file
		// so that we can re-save correctly.  If it is a temporary file these files have
		// a name specific to the race which we don't want in this case.
		public void SetSaved(string gpsFile)
		{
			_gpsSource = GpsSource.File;
			_gpsFile = gpsFile;
		}

		// The file name which was loaded to create this TrackData (could be a cached download).
		public string GpsFile
		{
			get { return _gpsFile; }
		}

		// The raw GPS position data loaded for analysis.
		public List<SelnoRa.Framework.LogRecord> Records
		{
			get { return _records; }
		}

		// The number of tracks.  Note that if records were not split into tracks
		// this number will be zero, even if there are GpsPositions
		public int TrackCount
		{
			get { return _tracks.Count; }
		}

		// Note that indexers return 'original' track data, not adjusted track data
		// from leg cropping.
		public Track this[int index]
		{
			get { return _tracks[index]; }
		}

		public bool SplitCurrentTrack()
		{
			Track trackToSplit = _tracks[_currentTrackIndex];
			int currentIndex = trackToSplit.CurrentIndex;
			// A split at the first or last record would leave an empty track, so it is refused.
			if (currentIndex == trackToSplit.FirstIndex || currentIndex == trackToSplit.LastIndex)
				return false;

			trackToSplit.NavigationEvent -= new Track.Navigation(HandleTrackNavigation);
			trackToSplit.TrackEditedEvent -= new Track.TrackEdited(HandleTrackDataEdited);

			Track firstTrack = new Track(_records, trackToSplit.FirstIndex, currentIndex);
			firstTrack.Complete(_trackee.Fleet, 0);

			int firstTrackIndex = _currentTrackIndex;

			Track secondTrack = new Track(_records, currentIndex + 1, trackToSplit.LastIndex);
			secondTrack.Complete(_trackee.Fleet, 0);

			// The navigation handlers follow the larger half; when the second half is at least as
			// large, the current index moves on to it.
			if (firstTrack.Count > secondTrack.Count)
			{
				firstTrack.NavigationEvent += new Track.Navigation(HandleTrackNavigation);
				firstTrack.TrackEditedEvent += new Track.TrackEdited(HandleTrackDataEdited);
			}
			else
			{
				_currentTrackIndex += 1;
				secondTrack.NavigationEvent += new Track.Navigation(HandleTrackNavigation);
				secondTrack.TrackEditedEvent += new Track.TrackEdited(HandleTrackDataEdited);
			}

			// The first half replaces the original in place and the second is inserted right after
			// it, so the two halves keep their order in the list.
			_tracks[firstTrackIndex] = firstTrack;
			_tracks.Insert(firstTrackIndex + 1, secondTrack);
			if (CurrentTrackChangedEvent != null)
				CurrentTrackChangedEvent(this, _currentTrackIndex);
			return true;
		}


		public bool JoinPreviousTrack()
		{
			// Joining needs a track before the current one. The current track is the later of the
			// two, so the merged track runs from the previous track's first record to the current
			// track's last.
			if (_currentTrackIndex == 0 || _tracks.Count < 2)
				return false;

			// Combine the two tracks, taking care of available legs and laps
			int currentIndex = _currentTrackIndex;
			Track firstTrack = _tracks[currentIndex];
			Track secondTrack = _tracks[currentIndex - 1];
			firstTrack.NavigationEvent -= new Track.Navigation(HandleTrackNavigation);
			firstTrack.TrackEditedEvent -= new Track.TrackEdited(HandleTrackDataEdited);
			secondTrack.NavigationEvent -= new Track.Navigation(HandleTrackNavigation);
			secondTrack.TrackEditedEvent -= new Track.TrackEdited(HandleTrackDataEdited);
			Track bigTrack = new Track(_records, secondTrack.FirstIndex, firstTrack.LastIndex);
			// The Start flag on the record that began the later track is cleared so Complete
			// treats the merged range as one track.
			bigTrack[firstTrack.FirstIndex].IsStart = false;
			bigTrack.Complete(_trackee.Fleet, 0);
			bigTrack.NavigationEvent += new Track.Navigation(HandleTrackNavigation);
			bigTrack.TrackEditedEvent += new Track.TrackEdited(HandleTrackDataEdited);

			_currentTrackIndex -= 1;
			_tracks[_currentTrackIndex] = bigTrack;
			// Shifting the later entries down by one and removing the last is the same as removing
			// the entry that followed the merged track.
			for (int i = _currentTrackIndex + 1; i + 1 < _tracks.Count; i++)
				_tracks[i] = _tracks[i + 1];
			_tracks.RemoveAt(_tracks.Count - 1);

			if (CurrentTrackChangedEvent != null)
				CurrentTrackChangedEvent(this, _currentTrackIndex);
			return true;
		}


		public bool JoinNextTrack()
		{
			// Joining needs a track after the current one; the current index stays put and now
			// points at the merged track.
			if (_tracks.Count < 2 || _currentTrackIndex == (_tracks.Count - 1))
				return false;

			// Combine the two tracks, taking care of available legs and laps
			int currentIndex = _currentTrackIndex;
			Track firstTrack = _tracks[currentIndex];
			Track secondTrack = _tracks[currentIndex + 1];
			firstTrack.NavigationEvent -= new Track.Navigation(HandleTrackNavigation);
			firstTrack.TrackEditedEvent -= new Track.TrackEdited(HandleTrackDataEdited);
			secondTrack.NavigationEvent -= new Track.Navigation(HandleTrackNavigation);
			secondTrack.TrackEditedEvent -= new Track.TrackEdited(HandleTrackDataEdited);
			Track bigTrack = new Track(_records, firstTrack.FirstIndex, secondTrack.LastIndex);
			bigTrack[secondTrack.FirstIndex].IsStart = false;
			bigTrack.Complete(_trackee.Fleet, 0);
			bigTrack.NavigationEvent += new Track.Navigation(HandleTrackNavigation);
			bigTrack.TrackEditedEvent += new Track.TrackEdited(HandleTrackDataEdited);

			_tracks[_currentTrackIndex] = bigTrack;
			for (int i = _currentTrackIndex + 1; i + 1 < _tracks.Count; i++)
				_tracks[i] = _tracks[i + 1];
			_tracks.RemoveAt(_tracks.Count - 1);

			if (CurrentTrackChangedEvent != null)
				CurrentTrackChangedEvent(this, _currentTrackIndex);
			return true;
		}


		public bool DeleteCurrentTrack()
		{
			// The last remaining track is never deleted, so at least one track always exists
			// afterwards.
			if (_tracks.Count < 2)
				return false;

			Track trackToDelete = _tracks[_currentTrackIndex];
			trackToDelete.NavigationEvent -= new Track.Navigation(HandleTrackNavigation);
			trackToDelete.TrackEditedEvent -= new Track.TrackEdited(HandleTrackDataEdited);

			_tracks.RemoveAt(_currentTrackIndex);
			// The index is reset first so the setter sees a change and attaches the handlers to
			// the track DefaultTrack picks.
			_currentTrackIndex = -1;
			CurrentTrackIndex = DefaultTrack();
			return true;
		}


		public bool UpdateRecords(TrackData trkData, EventData eventData)
		{
			Track updateTrack = trkData.CurrentTrack;
			if (updateTrack == null || updateTrack.Count == 0)
				return false;

			Track track = CurrentTrack;
			if (track == null)
				return false;

			DateTime currentUtc = track.CurrentUtc;
			int firstRecord = track.FirstIndex;
			int lastRecord = track.LastIndex;
			int lastIndex = _records[lastRecord].index;
			int iUpdate = updateTrack.FirstIndex;
			// Skips update records that are not newer than our last record; when none are newer,
			// nothing is changed.
			while (updateTrack[iUpdate].utc <= _records[lastRecord].utc)
			{
				if (++iUpdate > updateTrack.LastIndex)
					return false;
			}

			track.NavigationEvent -= new Track.Navigation(HandleTrackNavigation);
			track.TrackEditedEvent -= new Track.TrackEdited(HandleTrackDataEdited);
			// All tracks but the current one are discarded; the result is a single track from the
			// current track's first record to the last appended record.
			_tracks.Clear();
			// Without event data every newer record is appended; with it, records later than the
			// event start plus its span are dropped.
			DateTime cutOffUtc = eventData == null ? DateTime.UtcNow
							: DateUtils.AddTimeSpan(eventData.StartTime, eventData.Span);
			int iCopy = lastRecord;
			while (iUpdate <= updateTrack.LastIndex)
			{
				SelnoRa.Framework.LogRecord rec = updateTrack[iUpdate];
				if (eventData == null || rec.utc <= cutOffUtc)
				{
					SelnoRa.Framework.LogRecordBuilder builder = rec.ToBuilder();
					// Appended records are renumbered on from our last record's index so indexes
					// stay continuous.
					builder.index = ++lastIndex;
					rec = builder.Build();
					// Records past the current track's end are overwritten from there on; the list
					// grows only once the existing slots are used up.
					if (++iCopy < _records.Count)
						_records[iCopy] = rec;
					else
						_records.Add(rec);
				}
				iUpdate++;
			}
			Track newTrack = new Track(_records, firstRecord, iCopy);
			newTrack.Complete(_trackee.Fleet, lastRecord - 1);
			_tracks.Add(newTrack);
			// Set directly rather than through the property so no CurrentTrackChangedEvent is
			// raised for this refresh.
			_currentTrackIndex = 0;
			newTrack.GotoTime(currentUtc);
			newTrack.NavigationEvent += new Track.Navigation(HandleTrackNavigation);
			newTrack.TrackEditedEvent += new Track.TrackEdited(HandleTrackDataEdited);
			return true;
		}


		public bool InFleet(EventData evtData, string fleet)
		{
			if (CurrentTrack == null || evtData == null || !Trackee.IsCompetitor)
				return false;
			return evtData.MatchFleet(Trackee.Fleet) == fleet;
		}


		public TimeSpan PredictedFinishTime(int index, EventData eventData)
		{
			Track track = CurrentTrack;
			if (track == null)
				return System.TimeSpan.FromSeconds(0);
			SelnoRa.Framework.LogRecord rec = track[index];
			LegData legs = track.Legs;
			string teamFleet = eventData.UseFleets ? Trackee.Fleet : "";
			string[] course = eventData.GetCourse(teamFleet);
			// A time of 500 hours stands for "no prediction": either the record is not after the
			// start or no legs have been found.
			if (rec.utc <= StartUtc || track.Legs.Count == 0)		// Not started or finished
				return TimeSpan.FromHours(500);
			if (rec.DistanceToFinish == 0 ||                        // old files don't record DTF
				(legs.NextLeg > course.Length + 2 && index >= legs.lastLeg))    // past finish line
			{
				return FinishTime;
			}

			double totalDistance = eventData.DistanceToFinishFromEndOfLeg(0, track);
			double distanceToFinish = rec.DistanceToFinish;
			// Also guards the division: when no distance has been made good the average speed
			// would be zero or negative.
			if (distanceToFinish >= totalDistance)
				return TimeSpan.FromHours(500);
			// Linear projection at the average speed so far. Example: 20000 m of course, 8000 m
			// left after 3600 s gives 12000/3600 = 3.33 m/s, and 3600 + 8000/3.33 = 6000 s
			// predicted.
			TimeSpan timeSoFar = rec.utc.Subtract(StartUtc);
			double avgSpeedMps = (totalDistance - distanceToFinish) / timeSoFar.TotalSeconds;
			return timeSoFar + TimeSpan.FromSeconds(distanceToFinish / avgSpeedMps);
		}


		public TimeSpan PredictedLegEndTime(EventData eventData, int leg)
		{
			Track track = CurrentTrack;
			if (track == null)
				return System.TimeSpan.FromSeconds(0);

			int nextLeg = track.Legs.NextLeg;
			// Legs already reached return their measured time from the start.
			if (nextLeg > leg)
			{
				SelnoRa.Framework.LogRecord rec = track[track.Legs[leg]];
				return (rec.utc.Subtract(StartUtc));
			}

			// A projection needs at least one completed leg; otherwise 500 hours is returned.
			if (nextLeg > 1)
			{
				// When asking about the leg in progress, progress is measured to the latest
				// record; otherwise to the last completed leg.
				SelnoRa.Framework.LogRecord afterRec = (nextLeg == leg) ? track.LastRecord : track[track.Legs[nextLeg - 1]];
				double totalDistance = track[track.Legs[0]].DistanceToFinish - afterRec.DistanceToFinish;
				if (totalDistance > 0)
				{
					// Average metres per second made good since StartUtc, used to project the
					// remaining distance to the end of the requested leg.
					double avgDistanceSecond = totalDistance / (afterRec.utc.Subtract(StartUtc)).TotalSeconds;
					// Legs already reached returned above, so this is the current or a future leg.
					double distanceToFinishUntilLeg = afterRec.DistanceToFinish - eventData.DistanceToFinishFromEndOfLeg(leg, track);
					return DateUtils.AddTimeSpan(afterRec.utc, TimeSpan.FromSeconds(distanceToFinishUntilLeg / avgDistanceSecond)).Subtract(StartUtc);
				}
			}
			return TimeSpan.FromHours(500);
		}


		// Analyse current track for occurences of course marks.  
		public void AnalyseEvent(EventData eventData, bool raceInProgress = false)
		{
			_raceInProgress = raceInProgress;
			if (_currentTrackIndex != -1 && eventData != null)
			{
				IList<string> course = eventData.GetCourse(_trackee.Fleet);
				Track track = _tracks[_currentTrackIndex];
				LegData legs;

				// For Log Rally the track data actually represents a single leg.
				// Legs has to save and restore information on the start and finish crossing
				// since the LogRally analysis returns this data directly.
				if (eventData.Type == EventData.EventType.LogRally)
				{
					// The last mark -- the finish -- is always a gate mark and doesn't appear in the default course.  So -1.
					int defaultLegs = 0;
					foreach (string markNick in course)
					{
						if (!GateMark.IsGateMark(markNick))
							defaultLegs++;
					}
					// Two more legs than rounding marks: one slot for the start and one for the
					// finish.
					legs = new LegData(defaultLegs + 2, track.FirstIndex, track.LastIndex);
				}
				
				// NextLeg is zero first time through and LegData has been cleared, so we increase the size of the legs collection.
				// We also increase the size for VariableLapsRace, which ignores the event course and computes the legs from the
				// whenever the start gate from one track crossing and the finish gate on the next.
				else if (track.Legs.NextLeg == 0 || eventData.Type == EventData.EventType.VariableLapsRace)
				{
					// course.Count + 2 leaves room for the start crossing and the finish crossing
					// around the course marks.
					legs = new LegData(course.Count + 2, track.FirstIndex, track.LastIndex);
				}

				// The default is to preserve the current leg data values.
				else
					legs = track.Legs;
				AnalyseEvent(eventData, legs);
			}
		}

		// Analyse the current track for progress legs.  The 'legs' has been sized according to
		// EvetData settings, e.g., expanded for VariableLapsRace and LogRally. but may still
		// have a valid NextLeg member that can be preserved for an ongoing race.  I.e.,
		// once a race has started we only care about finding legs that are beyond the beyond
		// leg indicated in the LegData collection.
		void AnalyseEvent(EventData eventData, LegData legs)
		{
			// Only a fresh analysis resets the start time, finish time, result code and
			// course-finish flag; a resumed analysis keeps the values found so far.
			if (legs.NextLeg == 0)
			{
				// No leg data available.  
				StartUtc = eventData.GetStartTime(_trackee.Fleet);
				FinishTime = TimeSpan.FromSeconds(0);
				ResultCode = ResultCode.None;
				_hasCourseFinish = false;
			}
			switch (eventData.Type)
			{
			case EventData.EventType.YachtRace:
				AnalyseYachtEvent(eventData, legs);
				break;
			case EventData.EventType.GeneralRace:
				AnalyseGeneralRaceEvent(eventData, legs);
				break;
			case EventData.EventType.VariableLapsRace:
				AnalyseVariableLapsEvent(eventData, legs);
				break;
			case EventData.EventType.LogRally:
				AnalyseLogRallyEvent(eventData, legs);
				break;
			}
		}

		private void AnalyseYachtEvent(EventData eventData, LegData legs)
		{
			Track track = _tracks[_currentTrackIndex];
			// Track events are suppressed while legs are searched and the track is navigated, and
			// released before SetLegs so only the final result reaches listeners.
			_suppressTrackEvents = true;
			int firstIndex = track.FirstIndex;
			int legStart = legs.NextLeg;
			string fleet = eventData.MatchFleet(_trackee.Fleet);
			IList<string> course = eventData.GetCourse(fleet);

			// A fresh analysis clears the legs and records the start crossing as leg 0; a resumed
			// one starts searching from the last leg already found.
			if (legStart < 1)		// Haven't got a leg yet
			{
				legs.Clear();
				firstIndex = AnalyseStart(eventData, fleet, course, eventData.StartBoat, eventData.StartPin, true);
				legs.Add(firstIndex);
			}
			else					// Assume that path is already located at a given leg.
				firstIndex = legs[legStart - 1];
			bool courseComplete = true;
			int markIndex = legs.NextLeg;
			CourseMark prevMark = null;
			// markIndex counts down so the course marks whose legs were already found are skipped;
			// only later marks are searched.
			foreach (string markNick in course)
			{
				if (--markIndex <= 0)
				{
					CourseMark leg = eventData.GetMark(markNick);
					// Each mark is searched only after the previous rounding, so marks must be
					// rounded in course order; the first mark not found ends the search and marks
					// the course incomplete.
					int lastLeg = FindMark(firstIndex, track.LastIndex, leg, prevMark);
					if (lastLeg == -1)
					{
						courseComplete = false;
						break;
					}
					prevMark = leg;
					firstIndex = lastLeg;
					legs.Add(firstIndex);
				}
			}
			// At this point legs.NextLeg is actually off by 2 - added last leg undone
			// plus increments for start and finish
			int legEnd = course.Count + 1;
			// The finish is searched only while its slot is still free; an incomplete course still
			// runs AnalyseFinish so a result code such as DNF or NSC can be set, but no finish leg
			// is added.
			if (legs.NextLeg <= legEnd)
			{
				LineCrossing finish = AnalyseFinish(eventData, firstIndex, eventData.FinishBoat, eventData.FinishPin, courseComplete);
				// If we thought the finish line didn't complete before but it has now, update our analysis
				if (courseComplete && finish.WithinBounds)
					legs.Add(finish.Index);
			}
			// Last leg is more often the finish line, so position on the leg only when providing progress updates
			// we need a way of letting the user view all legs.
			track.Navigate(track.FirstIndex);
			_suppressTrackEvents = false;
			// SetLegs is called only when this pass found at least one new leg.
			if (legStart < legs.NextLeg)
				track.SetLegs(legs, eventData, _trackee.Fleet);
		}

		private void AnalyseGeneralRaceEvent(EventData eventData, LegData legs)
		{
			Track track = _tracks[_currentTrackIndex];
			_suppressTrackEvents = true;
			int firstIndex = track.FirstIndex;
			int legStart = legs.NextLeg;
			string fleet = eventData.MatchFleet(_trackee.Fleet);
			IList<string> course = eventData.GetCourse(fleet);

			// Compare AnalyseYachtEvent: the start is judged against the Start gate without
			// judging flags, so no OCS or similar judged result is set here.
			if (legStart == 0)      // Haven't got a leg yet
			{
				firstIndex = AnalyseStart(eventData, fleet, course, eventData.Start as GateMark, false);
				legs.Add(firstIndex);
			}
			else                    // Assume that path is already located at a given leg.
				firstIndex = legs[legStart - 1];
			bool courseComplete = true;
			int markIndex = legs.NextLeg;
			CourseMark prevMark = null;
			foreach (string markNick in course)
			{
				if (--markIndex <= 0)
				{
					CourseMark leg = eventData.GetMark(markNick);
					int lastLeg = FindMark(firstIndex, track.LastIndex, leg, prevMark);
					if (lastLeg == -1)
					{
						courseComplete = false;
						break;
					}
					prevMark = leg;
					firstIndex = lastLeg;
					legs.Add(firstIndex);
				}
			}
			// At this point legs.NextLeg is actually off by 2 - added last leg undone
			// plus increments for start and finish
			int legEnd = course.Count + 1;
			if (legs.NextLeg <= legEnd)
			{
				LineCrossing finish = AnalyseFinish(eventData, firstIndex, eventData.Finish as GateMark, courseComplete);
				if (courseComplete && finish.WithinBounds)
					legs.Add(finish.Index);
			}
			// Last leg is more often the finish line, so position on the leg only when providing progress updates
			// we need a way of letting the user view all legs.
			track.Navigate(track.FirstIndex);
			_suppressTrackEvents = false;
			if (legStart < legs.NextLeg)
				track.SetLegs(legs, eventData, _trackee.Fleet);
		}

		// For a 'variable laps' race we assume we've already been assigned part of the analysis that we need.
		// the start line and end line.  Any possible Way Points are ignored.  So we simply track from the
		// start line to the end line counting line crossing laps.
		private void AnalyseVariableLapsEvent(EventData eventData, LegData legs)
		{
			Track track = _tracks[_currentTrackIndex];
			string fleet = eventData.MatchFleet(_trackee.Fleet);
			IList<string> course = eventData.GetCourse(fleet);
			_suppressTrackEvents = true;
			int firstIndex = AnalyseStart(eventData, fleet, course, eventData.Start as GateMark, true);
			legs.Add(firstIndex);
			LineCrossing finish = AnalyseFinish(eventData, firstIndex, eventData.Finish as GateMark, true);
			// Laps are only counted up to the record before the finish crossing; without a finish
			// crossing the whole track is used.
			int lastLeg = finish.WithinBounds ? finish.Index - 1 : track.LastIndex;
			List<int> allLaps = new List<int>();
			// finishLeg records how many entries of allLaps make up whole courses, so a partly
			// sailed final lap is not counted when a finish exists.
			int finishLeg = 0;          // Don't allow increment until AFTER computing first worked leg.
			CourseMark prevMark = null;
			int courseIndex = 0;
			while (course.Count != 0 && firstIndex < lastLeg)
			{
				CourseMark legStart = eventData.GetMark(course[courseIndex]);
				int newFirstIndex = FindMark(firstIndex, lastLeg, legStart, prevMark);
				// FindMark returns -1 when no rounding is found; a result of 0 is treated the same
				// way.
				if (newFirstIndex <= 0)
					break;
				firstIndex = newFirstIndex;
				prevMark = legStart;
				allLaps.Add(firstIndex);
				if (++courseIndex == course.Count)
				{       // Completed a course - this leg could be the finish.
						// Catch Me graph uses a fixed number of individual and cumulative legs
						// so we can't include all of the Special races completed by some competitors.
						// so use the last set only.
					courseIndex = 0;
					finishLeg = allLaps.Count;
				}
			}
			// The boat crossed the finish but never completed the course once, so it is scored NSC
			// unless another code is already set.
			if (finish.WithinBounds && finishLeg == 0)
			{
				_hasCourseFinish = false;
				if (ResultCode == ResultCode.None)
					ResultCode = ResultCode.NSC;
			}
			int legCount = finish.WithinBounds ? finishLeg : allLaps.Count;
			for (int i = 0; i < legCount; i++)
				legs.Add(allLaps[i]);
			// The last leg is the finish crossing, or the track end when there is none.
			legs.Add(finish.WithinBounds ? finish.Index : track.LastIndex);
			_suppressTrackEvents = false;
			track.SetLegs(legs, eventData, _trackee.Fleet);
		}


		private void AnalyseLogRallyEvent(EventData eventData, LegData legs)
		{
			// Refresh our results from any newly received judging data.
			RallySchedule schedule = eventData.RallySchedule;
			schedule.UpdateTrackee(_trackee, false);

			// Note that even if this is a replayed race, we take the last known judging results.
			RallyResult rallyResult = new RallyResult(this, schedule.GetJudgedResultsForTrackee(_trackee.Name), eventData.RallyPenalties);

			DateTime startUtc = eventData.StartTime;
			// The search begins 300 seconds before this boat's own scheduled start.
			DateTime scheduleStartUtc = DateUtils.AddTimeSpan(startUtc, TimeSpan.FromSeconds(_trackee.StartOffsetSeconds - 300));
			Track track = _tracks[_currentTrackIndex];
			IList<string> course = eventData.DefaultCourse;
			_suppressTrackEvents = true;
			bool hasStart = (course.Count > 0 && GateMark.IsGateMark(course[0]));
			int iPrevCrossing;
			int firstIndex = track.FirstIndex;
			if (legs.NextLeg == 0)
			{
				track.GotoTime(scheduleStartUtc);
				iPrevCrossing = track.CurrentIndex;
				CourseMark lastMark = eventData.Start;

				bool gateMissed = false;
				CourseMark nextMark = eventData.RallyNextMark(lastMark);
				// With no mark after the start there is nothing to analyse; note
				// _suppressTrackEvents stays true on this return.
				if (nextMark == null)
					return;
				int iMarkCrossing = FindMark(track.CurrentIndex, track.LastIndex, nextMark);
				if (iMarkCrossing == -1)
					iMarkCrossing = FindNearestPoint(track.CurrentIndex, track.LastIndex, nextMark.Lat, nextMark.Lon);

				if (hasStart)
				{
					GateMark gateMark = eventData.GetMarkByIndex(course, 0) as GateMark;
					LineCrossing gateCrossing = CourseAnalysis.FindLineCrossing(_records, iPrevCrossing, iMarkCrossing, gateMark.GateA, gateMark.GateB, eventData.AnalysisSettings.LineEndToleranceMeter);
					if (!gateCrossing.WithinBounds)
					{
						gateMissed = true;
						// A missed start gate falls back to the record nearest the Start mark.
						iPrevCrossing = FindNearestPoint(iPrevCrossing, iMarkCrossing, lastMark.Lat, lastMark.Lon);
						scheduleStartUtc = _records[iPrevCrossing].utc;
					}
					else
					{
						// With several crossings of the start gate before the first mark, the last
						// one counts as the start.
						do
						{
							iPrevCrossing = gateCrossing.Index;
							scheduleStartUtc = gateCrossing.Utc;
							gateCrossing = CourseAnalysis.FindLineCrossing(_records, iPrevCrossing + 1, iMarkCrossing, gateMark.GateA, gateMark.GateB, eventData.AnalysisSettings.LineEndToleranceMeter);
						} while (gateCrossing.WithinBounds);
					}
				}
				else
				{   // The typical RSG format course starts with a mark - the race start not included as a mark
					// Projections are based on later mark rounding.
					iPrevCrossing = FindNearestPoint(iPrevCrossing, iMarkCrossing, lastMark.Lat, lastMark.Lon);
					scheduleStartUtc = _records[iPrevCrossing].utc;
				}

				legs.Add(iPrevCrossing);
				// Want to start an exact number of seconds on standard wind signals
				if (schedule.StartIntervalSeconds == 0)
				{
					startUtc = DateUtils.AddTimeSpan(scheduleStartUtc.Date, new TimeSpan(scheduleStartUtc.Hour, scheduleStartUtc.Minute, scheduleStartUtc.Second));
				}
				else if (_trackee.StartOffsetSeconds != 0)
				{
					startUtc = DateUtils.AddTimeSpan(startUtc, TimeSpan.FromSeconds(_trackee.StartOffsetSeconds));
				}
				else if (schedule.StartIntervalSeconds > 0)
				{
					// The start snaps to the nearest multiple of the interval after the event
					// start. Example: interval 60 s, crossing 125 s after start gives remainder 5,
					// under 30, so start is at 120 s; at 155 s the remainder 35 rounds up to 180
					// s.
					TimeSpan interval = scheduleStartUtc.Subtract(startUtc);
					int second = (int)interval.TotalSeconds % schedule.StartIntervalSeconds;
					if (second < schedule.StartIntervalSeconds / 2)
						startUtc = DateUtils.AddTimeSpan(startUtc, TimeSpan.FromSeconds(interval.TotalSeconds - second));
					else
						startUtc = DateUtils.AddTimeSpan(startUtc, TimeSpan.FromSeconds(interval.TotalSeconds + (schedule.StartIntervalSeconds - second)));
				}


				if (hasStart)
				{
					GateMark gateMark = eventData.GetMarkByIndex(course, 0) as GateMark;
					if (!gateMissed)
						rallyResult.AddResult(gateMark, 0.0, 0.0, startUtc, new TimeSpan(0), scheduleStartUtc, iPrevCrossing);
					else
						rallyResult.RecordGateMiss(eventData, gateMark, startUtc, new TimeSpan(0), iPrevCrossing);
				}
				firstIndex = iPrevCrossing;
			}

			StartUtc = startUtc;
			// Marks not found are counted and, once a later mark is found, each is given that
			// later mark's index so leg slots stay aligned with the course.
			int trailingMarks = 0;
			// The course list excludes the finish, so iLeg == course.Count stands for the finish
			// mark.
			for (int iLeg = hasStart ? 1 : 0; iLeg <= course.Count; iLeg++)
			{
				// RSG format course:  Start mark, mark1 ... markN, Finish.
				// I.e., course.Count==total marks + 1 since the course doesn't include the finish mark.
				CourseMark rallyMark = (iLeg == course.Count) ? eventData.Finish : eventData.GetMarkByIndex(course, iLeg);
				if (rallyMark.Type == CourseMark.MarkType.GateMarkCenter)
					continue;	//  No marks to round between this gate and the previous gate
				int markCrossing = FindMark(firstIndex, track.LastIndex, rallyMark);
				if (markCrossing != -1)
				{
					firstIndex = markCrossing;
					// Have we fallen behind?  Then T1 and T3 are both assumed to have crossed
					// at T2's time on the last gate.
					for (; trailingMarks > 0; trailingMarks--)
						legs.Add(firstIndex);
					legs.Add(firstIndex);
					if (iLeg == course.Count)
					{
						FinishTime = _records[firstIndex].utc.Subtract(startUtc);
					}
				}
				else
				{
					trailingMarks++;
				}
			}
			int legCount = 0;
			// Gates are judged in a second pass using the rounding legs found above; legCount
			// counts the legs of non-gate marks only.
			for (int iPhase = hasStart ? 1 : 0; iPhase <= course.Count; iPhase++)
			{
				CourseMark rallyMark = (iPhase == course.Count) ? eventData.Finish : eventData.GetMarkByIndex(course, iPhase);
				if (rallyMark.Type != CourseMark.MarkType.GateMarkCenter)
				{
					legCount++;
					continue;       // Round the mark, not the line
				}
				GateMark gateMark = rallyMark as GateMark;
				TimeSpan expectedPassingTime = eventData.RallyResults.GetExpectedTime(gateMark, Trackee.SpeedKmh);
				// No rounding was found for the leg before this gate, so it is recorded as missed
				// at its expected time.
				if (legCount >= legs.NextLeg)		// Ran out of track data!
				{
					int lostIndex = track.FindPointAtTime(DateUtils.AddTimeSpan(startUtc, expectedPassingTime));
					rallyResult.RecordGateMiss(eventData, gateMark, startUtc, expectedPassingTime, lostIndex);
					continue;
				}

				// The gate is searched from 10 records before the preceding rounding to 10 records
				// past the next one, clamped to the track.
				iPrevCrossing = Math.Max(track.FirstIndex, legs[legCount] - 10);
				int nextIndex = (legCount + 2 < legs.NextLeg) ? 10 + legs[legCount + 1] : track.LastIndex;
				nextIndex = Math.Min(nextIndex, track.LastIndex);
				LineCrossing lineCrossing = CourseAnalysis.FindLineCrossing(_records, iPrevCrossing, nextIndex, gateMark.GateA, gateMark.GateB,  eventData.AnalysisSettings.LineEndToleranceMeter);
				if (!lineCrossing.WithinBounds)
				{
					int lostIndex = track.FindPointAtTime(DateUtils.AddTimeSpan(startUtc, expectedPassingTime));
					rallyResult.RecordGateMiss(eventData, gateMark, startUtc, expectedPassingTime, lostIndex);    // Gate missed
				}
				else
				{
					rallyResult.AddResult(gateMark, lineCrossing.Lat, lineCrossing.Lon, startUtc, expectedPassingTime, lineCrossing.Utc, lineCrossing.Index);
					if (iPhase == course.Count)
						FinishTime = lineCrossing.Utc.Subtract(startUtc);
				}
			}
			eventData.RallyResults.SetResult(rallyResult);
			track.Navigate(track.FirstIndex);
			_suppressTrackEvents = false;
			track.SetLegs(legs, eventData, _trackee.Fleet);
		}


		// Start estimation when there are really one or more start lines that differ from the correct
		// crossts associated with the assigned start time.
		// 		'course' is the optional course that might help us find a valid crossing.
		//		'startEnd1' and 'startEnd2' describe the start line endpoints (LatLon) or could be null.
		// Returns the record index just after finding the last start crossing.
		private int AnalyseStart(EventData eventData, string fleet, IList<string> course, GateMark startGate, bool judgeFlags)
		{
			// With no start gate, AnalyseStart only positions at the start time and does not look
			// for a crossing.
			if (startGate == null)
				return AnalyseStart(eventData, fleet, course, null, null, judgeFlags);
			else
				return AnalyseStart(eventData, fleet, course, startGate.GateA, startGate.GateB, judgeFlags);
		}

		private int AnalyseStart(EventData eventData, string fleet, IList<string> course, CourseMark startEnd1, CourseMark startEnd2, bool judgeFlags)
		{
			Track track = _tracks[_currentTrackIndex];
			DateTime startUtc = eventData.GetStartTime(fleet);

			eventData.GotoTime(startUtc);
			track.GotoTime(startUtc);
			int first = track.CurrentIndex;
			StartUtc = startUtc;
			// Without both line ends the start record is the first record at or after the start
			// time, and no crossing is judged.
			if (startEnd1 == null || startEnd2 == null)
				return (first);

			int last = track.LastIndex;
			CourseMark firstMark = null;
			if (course.Count != 0)
			{
				firstMark = eventData.GetMarkByIndex(course, 0);
				// The start crossing is looked for only up to the first mark's rounding, or to the
				// track end if that is not found.
				last = FindMark(first, last, firstMark);
				if (last == -1)
					last = track.LastIndex;
			}
			bool freeStartMode = eventData.StartAnalysisMode == EventData.StartMode.OpenStart;
			bool multipleStarts = eventData.NumStarts > 1 && !eventData.UseFleets;
			DateTime analysisUtc = DateUtils.AddTimeSpan(startUtc, eventData.AnalysisSettings.StartExpiryLimit);
			// With several fleet starts and no fleets in use, the expiry counts from the latest
			// fleet start.
			if (multipleStarts)
			{
				// If start fleets are separated, we won't look for an expiry time beyond the last fleet
				// event start
				DateTime lastFleetStart = startUtc;
				foreach (FleetData fleetData in eventData.FleetData)
				{
					DateTime fleetStart = DateUtils.AddTimeSpan(startUtc, fleetData.StartOffset);
					if (fleetStart > lastFleetStart)
						lastFleetStart = fleetStart;
				}
				analysisUtc = DateUtils.AddTimeSpan(lastFleetStart, eventData.AnalysisSettings.StartExpiryLimit);
			}

			if (judgeFlags && !freeStartMode)
			{
				return AnalyseJudgedStart(eventData, track, first, last, startUtc, analysisUtc, multipleStarts, startEnd1, startEnd2, firstMark);
			}
			else
			{
				// Look for the crossing that has the first crossing after the start time and before the expire time.
				LineCrossing lastCross = CourseAnalysis.CrossingNotFound;
				// The search begins 10 records before the start time so a crossing just before the
				// gun is found; the last crossing before expiry is kept.
				int startIndex = Math.Max(first - 10, track.FirstIndex);
				while (startIndex < last)
				{
					LineCrossing nextCross = CourseAnalysis.FindLineCrossing(_records, startIndex, last, startEnd1, startEnd2, eventData.AnalysisSettings.LineEndToleranceMeter);
					if (!nextCross.WithinBounds ||
						(!freeStartMode && nextCross.Utc > analysisUtc))
					{
						break;
					}
					lastCross = nextCross;
					startIndex = nextCross.Index + 1;
				}
				// No crossing before expiry means DNS; the start record stays at the start time.
				if (!lastCross.Valid)
				{
					ResultCode = ResultCode.DNS;
					return first;
				}
				first = lastCross.Index;

				// Adjust the equipment time to match the start event.  If there are multiple fleets, and we  
				// cross the start earlier, we assume a crossing of the start line for another fleet.  The gun 
				// time is the time of the nearest fleet start.  If we cross later, it's OCS from the original event start.
				// In the case of a free start, the first line crossing is the actual start.
				if (freeStartMode)
					startUtc = lastCross.Utc;
				else
				{
					if (multipleStarts)
						// Sets startUtc to the fleet start nearest the crossing.  For now assuming 
						// a 30-second window rather than worrying about Start Time +- Limit as
						// this means that we'd have to go through all of the starts.                  
						startUtc = MatchStart(eventData, startUtc, lastCross.Utc);
					// More than 1 second early on the matched start is OCS.
					if (startUtc.Subtract(lastCross.Utc) > TimeSpan.FromSeconds(1))
						ResultCode = ResultCode.OCS;
				}
				StartUtc = startUtc;
				return (first);
			}
		}


		private int AnalyseJudgedStart(EventData eventData, Track trk, int index, int endIndex, DateTime startUtc, DateTime expiryUtc, bool multipleStarts,
			CourseMark startEnd1, CourseMark startEnd2, CourseMark firstMark)
		{
			SelnoRa.Framework.AnalysisSettings analysisSettings = eventData.AnalysisSettings;

			DateTime preStartUtc = DateUtils.AddTimeSpan(startUtc, TimeSpan.FromSeconds(-60));
			// Crossings are gathered from 60 seconds before the gun so that early crossings can be
			// judged.
			int lastIndex = Math.Max(trk.FindPointAtTime(preStartUtc) - 1, trk.FirstIndex);
			List<LineCrossing> startCrossings = CourseAnalysis.FindLineCrossings(_records, lastIndex, endIndex, startEnd1, startEnd2, eventData.AnalysisSettings.LineEndToleranceMeter);

			// Designate our side of the start line at the gun.  We check
			// the course first here, but it is also possible to flag a side
			// change after one start crossing.  Or none of the above.  So if
			// the start was near the first mark we can still pick the start
			// side a nice clean conclusion.
			int courseSide = CourseAnalysis.CourseSide(startEnd1, startEnd2, firstMark, startUtc);
			LineCrossing firstCrossing = CourseAnalysis.LastStartCrossing(startCrossings, courseSide, expiryUtc);
			if (!firstCrossing.Valid)
			{
				// With no valid crossing and no known course side, or with multiple starts, the
				// boat is DNS; otherwise JudgeStart still decides the result.
				if (courseSide == 0 || multipleStarts)
				{
					ResultCode = ResultCode.DNS;
					return index;
				}
			}
			// We now know where we started.
			if (courseSide == 0)
				courseSide = firstCrossing.ToLeft ? 1 : -1;				// left = pin end, right = committee end

			if (multipleStarts)
				startUtc = MatchStart(eventData, startUtc, firstCrossing.Utc);

			// Look for signal apparently too soon before the start or the start wind change
			ResultCode = CourseAnalysis.JudgeStart(_records, lastIndex, endIndex,
				startCrossings, firstCrossing, startEnd1, startEnd2, firstMark, courseSide,	
				startUtc, analysisSettings.PreparatorySignal, analysisSettings.HullRadiusMeter);

			// This is the utc value expected of start boats for ORC rating.
			StartUtc = startUtc;

			// Return the recording position of the start crossing.
			if (!firstCrossing.Valid)                // Haven't crossed the start line yet
				return index;

			int firstIndex = firstCrossing.Index;
			return (firstIndex);
		}

		// Find the start fleet with start time nearest to the specified crossing time.
		// Less than the first fleet time - no change.  If a start crossing appears later than the
		// expected time of the last fleet start, the failure to start correctly will appear at analysis of
		// line crossings within the race period.
		static DateTime MatchStart(EventData eventData, DateTime firstStartUtc, DateTime crossingUtc)
		{
			DateTime newFirstStartUtc = firstStartUtc;     // default to no change
			TimeSpan bestCrossingDelta = crossingUtc.Subtract(firstStartUtc);
			double bestSecondsDelta = Math.Abs(bestCrossingDelta.TotalSeconds);

			// Loop through all fleets looking for the one that the boat is likely assigned to by using the fleet
			// with passing start time nearest the boat's line crossing time
			foreach (FleetData fleetData in eventData.FleetData)
			{
				DateTime fleetStartUtc = DateUtils.AddTimeSpan(firstStartUtc, fleetData.StartOffset);
				double crossingSecondsDelta = crossingUtc.Subtract(fleetStartUtc).TotalSeconds;
				// A fleet is matched only if the crossing is no more than 30 seconds before its
				// start; with no closer fleet the first start is kept.
				if (crossingSecondsDelta > -30 && Math.Abs(crossingSecondsDelta) < bestSecondsDelta)
				{
					bestSecondsDelta = Math.Abs(crossingSecondsDelta);
					newFirstStartUtc = fleetStartUtc;
				}
			}
			return newFirstStartUtc;
		}


		// Find the finish line crossing delimiting the end of the race.  If there is no finish
		// gate, CourseAnalysis.CrossingNotFound is returned.
		private LineCrossing AnalyseFinish(EventData eventData, int index, GateMark finishGate, bool courseComplete)
		{
			if (finishGate == null)
				return CourseAnalysis.CrossingNotFound;
			return AnalyseFinish(eventData, index, finishGate.GateA, finishGate.GateB, courseComplete);
		}

		private LineCrossing AnalyseFinish(EventData eventData, int indexArg, CourseMark finishEnd1, CourseMark finishEnd2, bool courseComplete)
		{
			if (finishEnd1 == null || finishEnd2 == null)
				return CourseAnalysis.CrossingNotFound;

			Track trk = _tracks[_currentTrackIndex];
			int index = indexArg;
			// Finish crossings are searched only from when the finish is on station.
			if (trk[index].utc < eventData.FinishTimeOnStation)
				index = trk.FindPointAtTime(eventData.FinishTimeOnStation);	// fast search

			LineCrossing lineCrossing = CourseAnalysis.FindLineCrossing(_records, index, trk.LastIndex, 
							finishEnd1, finishEnd2, eventData.AnalysisSettings.LineEndToleranceMeter);

			TimeSpan finishExpiry = eventData.AnalysisSettings.FinishExpiryLimit;
			DateTime expiryUtc = DateUtils.AddTimeSpan(StartUtc, finishExpiry);
			// A zero or negative finish expiry disables time-limit checks.
			bool checkExpiry = finishExpiry.TotalSeconds > 0;
			bool expired = checkExpiry && trk.LastRecord.utc > expiryUtc;
			bool expiredFinish = checkExpiry && lineCrossing.WithinBounds && lineCrossing.Utc > expiryUtc;

			// If the race is still in progress, we can't use the unfinished course or 
			// expiry time to assert DNF (did not finish) or TLE (time limit expired)
			if (_raceInProgress && !expired)
			{
				if (!lineCrossing.WithinBounds || !courseComplete)
				{
					return lineCrossing;
				}
			}

			if (lineCrossing.Valid)
			{
				if (lineCrossing.WithinBounds)
				{
					FinishTime = lineCrossing.Utc.Subtract(StartUtc);
					_hasCourseFinish = courseComplete;
					_courseFinishUtc = lineCrossing.Utc;
				}
				else
				{
					// Began data collection close to the finish line?  Allow finish line cossings where
					// it is less obvious to the analysis algorithm that the boat finished.
					SelnoRa.Framework.LatLon end1 = finishEnd1.GetPositionAtTime(lineCrossing.Utc);
					SelnoRa.Framework.LatLon end2 = finishEnd2.GetPositionAtTime(lineCrossing.Utc);

					double distCrossing = SelnoRa.Framework.TtMath.ComputeDistance(lineCrossing.Lat, lineCrossing.Lon,
									(end1.Lat + end2.Lat) / 2.0, (end1.Lon + end2.Lon) / 2.0);
					double distFinish = SelnoRa.Framework.TtMath.ComputeDistance(end1.Lat, end1.Lon, end2.Lat, end2.Lon);
					if (distCrossing < distFinish)
						FinishTime = lineCrossing.Utc.Subtract(StartUtc);
				}
			}

			// Codes already set, such as DNS or OCS from the start, are never overwritten here.
			if (ResultCode == ResultCode.None)
			{
				if (!lineCrossing.WithinBounds)
					ResultCode = ResultCode.DNF;
				else if (!courseComplete)
					ResultCode = ResultCode.NSC;
				else if (expiredFinish)
					ResultCode = ResultCode.TLE;
			}

			return lineCrossing;
		}

		// An event can have an optional boat required finish area that is specified as a time after the first finisher.
		// Bad finish crossing values, for example double crossing, or mul-leg reverse path, should already have been
		// eliminated during event analysis.
		public static void ApplyFinishWindow(EventData eventData, IEnumerable<TrackData> boats)
		{
			if (eventData == null || eventData.Type == EventData.EventType.LogRally)
				return;

			TimeSpan finishWindow = eventData.AnalysisSettings.FinishWindow;
			if (finishWindow.TotalSeconds <= 0)
			{
				return;
			}
			// The first finisher is taken per fleet, counting only boats that finished a complete
			// course with no result code.
			Dictionary<string, DateTime> firstFinisherByFleet = new Dictionary<string, DateTime>();
			foreach (TrackData trkData in boats)
			{
				if (trkData._currentTrackIndex != -1 && trkData._hasCourseFinish && trkData.ResultCode == ResultCode.None)
				{
					string fleet = eventData.MatchFleet(trkData.Trackee.Fleet);
					DateTime previous;
					if (!firstFinisherByFleet.TryGetValue(fleet, out previous) || trkData._courseFinishUtc < previous)
						firstFinisherByFleet[fleet] = trkData._courseFinishUtc;
				}
			}

			foreach (TrackData trkData in boats)
			{
				if (trkData._currentTrackIndex == -1 || trkData.ResultCode != ResultCode.None)
					continue;
				string fleet = eventData.MatchFleet(trkData.Trackee.Fleet);
				DateTime fleetFirstFinisherUtc;
				if (!firstFinisherByFleet.TryGetValue(fleet, out fleetFirstFinisherUtc))
					continue;
				DateTime finishWindowEndUtc = DateUtils.AddTimeSpan(fleetFirstFinisherUtc, finishWindow);
				// Boats finished after the window get TLE; unfinished boats in a live race get DNF
				// once their latest record passes the window.
				if (trkData._hasCourseFinish)
				{
					if (trkData._courseFinishUtc > finishWindowEndUtc)
						trkData.ResultCode = ResultCode.TLE;
				}
				else if (trkData._raceInProgress && trkData.CurrentTrack.LastRecord.utc > finishWindowEndUtc)
				{
					trkData.ResultCode = ResultCode.DNF;
				}
			}
		}

		private void MakeTracks()
		{
			int firstIndex = 0;
			int pointOfInterestIndex = 1;
			Track track = NewTrack(ref firstIndex);
			int oldIndex = firstIndex;

			// Loop through all LogRecords, breaking into Track objects
			for (int index = firstIndex + 1; index < _records.Count; index++)
			{
				TimeSpan timeSpan = _records[index].utc.Subtract(_records[oldIndex].utc);
				if (_records[index].IsStart)		// Always indicates start of a new track
				{
					// Some YBTrack log files will have multiple Start records.  Point these to the same short track.
					if (timeSpan.TotalSeconds > 0 && timeSpan.TotalSeconds <= 60)
					{
						_records[index].IsStart = false;
						track.LastIndex = index;
					}
					else
					{
						track.Complete(_trackee.Fleet, 0);
						// NewTrack advances index past invalid records by ref, so the loop carries
						// on from the first valid record of the new track; a null result only
						// happens when no valid records remain, and then index equals
						// _records.Count and the loop ends.
						track = NewTrack(ref index);
					}
				}
				else if ((int)timeSpan.TotalSeconds > 60)      // More than a minute indicates start of a new track
				{
					track.Complete(_trackee.Fleet, 0);
					track = NewTrack(ref index);
				}
				else
				{
					// A record dated before its predecessor, or more than 0.01 degrees of latitude
					// or longitude away within a minute, is dropped from _records itself, so every
					// later index shifts down by one; index is stepped back so the loop re-reads
					// the record that moved into this slot against the same oldIndex.
					if (timeSpan.TotalMilliseconds < 0 ||
						Math.Abs(_records[index].lat - _records[oldIndex].lat) > 0.01 ||
						Math.Abs(_records[index].lon - _records[oldIndex].lon) > 0.01)
					{
						// Duplicate or backward time elapse or sizable speed:  Delete it.  All tracks have an
						// implicit start caused by recording beginning so a Start Of Track record isn't always needed.
						// Note that deleting a track always results in loop back to ensure that we still examine index-1
						// and index for consistancy.
						_records.RemoveAt(index);
						index--;
						continue;
					}
					// POI markers are renumbered 1, 2, 3... in record order across every track,
					// whatever numbers the log held.
					if (_records[index].Poi != 0)
					{
						// Not pretty, but it's probably better to clean out the POI numbers from logs
						// and let this algorithm renumber in a single pass
						_records[index].Poi = pointOfInterestIndex++;
					}
					track.LastIndex = index;
				}
				oldIndex = index;
			}
			// NewTrack returns null when the recording holds no valid record, so there may be
			// nothing to complete.
			if (track != null)
				track.Complete(_trackee.Fleet, 0);

			// After we have a run down, some may have crossed a date change.  Break to make
			// actual calendar days.
			SplitTracksAtDateChange();
		}


		// Start at 'firstIndex', skipping any LogRecord items marked IsValid == false, creating a
		// new Track and adding it to the collection.  'firstIndex' returns the index of the first
		// valid LogRecord item
		Track NewTrack(ref int firstIndex)
		{
			// Records flagged invalid are skipped; a new track always begins on a valid record.
			while (firstIndex < _records.Count && !_records[firstIndex].IsValid)
				firstIndex++;
			if (firstIndex == _records.Count)
				return null;
			Track track = new Track(_records, firstIndex, firstIndex);
			_tracks.Add(track);
			return track;
		}


		void SplitTracksAtDateChange()
		{
			// _tracks.Count is re-read on every pass, so a second half inserted below is checked
			// next and a track spanning several days is split once per midnight.
			for (int iTrack = 0; iTrack < _tracks.Count; iTrack++)
			{
				Track track = _tracks[iTrack];
				DateTime firstUtc = _records[track.FirstIndex].utc;
				DateTime lastUtc = _records[track.LastIndex].utc;
				// Days are local calendar days, so the split point is local midnight converted
				// back to UTC.
				DateTime firstDate = firstUtc.ToLocalTime().Date;
				DateTime lastDate = lastUtc.ToLocalTime().Date;
				if (firstDate == lastDate)
					continue;

				TimeSpan span = TimeSpan.FromDays(1);
				DateTime splitUtc = DateUtils.AddTimeSpan(firstDate, span).ToUniversalTime();
				int iSplit = track.FindPointAtTime(splitUtc);
				// When no record falls past local midnight this returns from the whole method, so
				// tracks after this one are never checked for a date change.
				if (iSplit == track.LastIndex)
					return;

				Track trackAtFirst = new Track(_records, track.FirstIndex, iSplit);
				trackAtFirst.Complete(_trackee.Fleet, 0);
				Track trackAtSecond = new Track(_records, iSplit + 1, track.LastIndex);
				trackAtSecond.Complete(_trackee.Fleet, 0);

				_tracks[iTrack] = trackAtFirst;
				_tracks.Insert(iTrack + 1, trackAtSecond);
			}
		}

		private bool SplitCurrentTrack(DateTime splitTime)
		{
			Track track = _tracks[_currentTrackIndex];
			int splitIndex = track.FindPointAtTime(splitTime);
			// Each part must keep at least 10 records beyond the split.
			if (splitIndex - track.FirstIndex < 10 || track.LastIndex - splitIndex < 10)
				return false;

			Track trackAtFirst = new Track(_records, track.FirstIndex, splitIndex);
			trackAtFirst.Complete(_trackee.Fleet, 0);
			Track trackAtSecond = new Track(_records, splitIndex + 1, track.LastIndex);
			trackAtSecond.Complete(_trackee.Fleet, 0);

			_tracks[_currentTrackIndex] = trackAtFirst;
			_tracks.Insert(_currentTrackIndex + 1, trackAtSecond);
			return true;
		}


		// Find the index of the track with the most records.
		public int DefaultTrack()
		{
			int maxRecords = 0;
			int defaultIndex = -1;
			// Ties keep the earlier track; with no tracks, or only empty ones, -1 is returned.
			for (int index = 0; index < _tracks.Count; index++)
			{
				if (_tracks[index].Count > maxRecords)
				{
					defaultIndex = index;
					maxRecords = _tracks[index].Count;
				}
			}
			return defaultIndex;
		}

		// Return the index of 'mark' between the current index and 'lastIndex'.
		private int FindMark(int startIndex, int endIndex, CourseMark mark, CourseMark prevMark = null)
		{
			SelnoRa.Framework.LogRecord startRecord = _records[startIndex];
			SelnoRa.Framework.LatLon position = mark.GetPositionAtTime(startRecord.utc);

			double markDistance = SelnoRa.Framework.TtMath.ComputeDistance(_records[startIndex].lat, _records[startIndex].lon, position.Lat, position.Lon);
			double prevMarkDistance = markDistance;
			if (prevMark != null)
			{
				SelnoRa.Framework.LatLon prevPosition = prevMark.GetPositionAtTime(startRecord.utc);
				prevMarkDistance = SelnoRa.Framework.TtMath.ComputeDistance(prevPosition.Lat, prevPosition.Lon, position.Lat, position.Lon);
			}

			// If start and finish marks are within 30 meters of each other, we need to form up to find the finish
			// crossing
			double minDistance = (markDistance < 100) ? markDistance : markDistance / 2;
			// When the boat starts within 30 m of the mark or the marks are within 30 m of each
			// other, the rounding is taken as the first record after sailing the start-to-mark
			// distance along the track.
			if (markDistance < 30 || prevMarkDistance < 30)
			{
				double distance = 0;
				int iRec = startIndex;
				while (distance < markDistance && iRec < endIndex)
				{
					iRec++;
					distance += _records[iRec].distance;
				}
				return iRec;
			}
			else if (markDistance < 100)
			{
				minDistance = markDistance;
			}

			// Pass going to mark is close to mark position at closest record
			// Loop through log data from the current passing of the starting location
			// to the last original GPS record.
			double bestDistance = minDistance;
			int passByIndex = -1;
			int candidateIndex = -1;
			double minPointDistance = markDistance;

			// Require level flight so that the boat won't set candidateIndex for different passings
			// of a mark and therefore pass elsewhere along the passing.
			bool levelFlight = false;
			// Loopback near the target mark until we reach a point beyond the mark's passing point or out of records
			// Look for cumulative 3-point flight path distance outside of a small error window
			for (int index = startIndex + 3; index <= endIndex; index++)
			{
				position = mark.GetPositionAtTime(_records[index].utc);
				double pointDistance = SelnoRa.Framework.TtMath.ComputeDistance(_records[index].lat, _records[index].lon, position.Lat, position.Lon);
				if (pointDistance < minPointDistance)
				{
					minPointDistance = pointDistance;
					passByIndex = index;
				}
				// Avoid picking up a closer complete speed value where the mark passing
				// is incomplete (e.g., some sort of dropped value)
				SelnoRa.Framework.LogTotals totals = _records[index].GetTotals(SelnoRa.Framework.LogRecord.Total.Speed);
				if (pointDistance < bestDistance && totals.IsComplete)
				{
					bestDistance = pointDistance;
					candidateIndex = index;
				}
				if (pointDistance < minDistance)
				{
					minDistance = pointDistance;
					levelFlight = true;
				}
				else if (levelFlight)
				{
					// The pass is over once the boat has moved more than 20 m and more than twice
					// the closest distance away; a complete-speed candidate within 10 m of the
					// closest wins over the raw closest point.
					if (pointDistance - minDistance > 20 && pointDistance - minDistance > minDistance * 2)
					{
						// Guard against some jitter more than expected...
						if (candidateIndex != -1 && bestDistance - minDistance < 10)
							return candidateIndex;
						return passByIndex;
					}
				}
			}

			// Close to the mark?  Use the point since we might not have a believable speed
			if (levelFlight || minPointDistance < markDistance && minPointDistance < 200)
				return passByIndex;

			return -1;
		}

		// Return the index of the record nearest to the given position between 'startIndex' and 'endIndex'.
		private int FindNearestPoint(int startIndex, int endIndex, double markLat, double markLon)
		{
			int minIndex = startIndex;
			// With an empty range startIndex is returned.
			double minDistance = Double.MaxValue;
			for (int index = startIndex; index <= endIndex; index++)
			{
				double dist = SelnoRa.Framework.TtMath.ComputeDistance(_records[index].lat, _records[index].lon, markLat, markLon);
				if (dist < minDistance)
				{
					minDistance = dist;
					minIndex = index;
				}
			}
			return minIndex;
		}

		// Pass the track navigation event to our listeners with the current TrackData object.
		private void HandleTrackNavigation(Track track, int oldIndex, int oldLeg, int oldTack, int newLeg, int newTack)
		{
			if (!_suppressTrackEvents && TrackNavigationEvent != null)
				TrackNavigationEvent(this, oldIndex, oldLeg, oldTack, newLeg, newTack);
		}

		// Pass the track edited event to our listeners with the current TrackData object.
		private void HandleTrackDataEdited(Track track)
		{
			if (!_suppressTrackEvents && TrackDataEditedEvent != null)
				TrackDataEditedEvent(this);
		}



	}


}
