using System;
using System.IO;
using System.Collections.Generic;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    public static class RawTrackLibrarian
    {
        // Returns all events that might match the list of raw tracks, subject to the showLocked condition.
        public static IEnumerable<EventData> ListEventsMatchingRawTracks(IList<RawTrack> rawTracks, bool showLocked)
        {
            // Keyed by FullNameContext so an event matched by several raw tracks is returned once;
            // the first EventData seen for a key is kept.
            Dictionary<string, EventData> map = new Dictionary<string, EventData>();

            foreach (RawTrack rawTrack in rawTracks)
            {
                foreach (EventData ed in FindMatchingEvents (rawTrack, showLocked))
                {
                    if (!map.ContainsKey(ed.FullNameContext))
                        map.Add(ed.FullNameContext, ed);
                }
            }
            // The order follows the dictionary, not the order of the raw tracks.
            return map.Values;
        }

        // Searches through the library's Start Time folders for Event.xml files.  Constructs an EventData object for each,
        // and uses the EventData object to determine if it is a match for a candidate raw track.  The raw track has been
        // loaded from the inbound data transfer directory.
        public static IList<EventData> FindMatchingEvents(RawTrack rawTrack, bool showLocked)
        {
            List<EventData> eventDataList = new List<EventData>();
            // Only the first fix picks the folder to search, so a log that runs past midnight is
            // matched by its start day only.
            DateTime firstUtc = rawTrack.FirstTime;
            String year = firstUtc.Year.ToString();
            String month = firstUtc.ToString("MMM");

            String[] timeNames = TrackLibrary.EventFolders(year, month);
            // Folder names are compared by prefix against day name plus day number; "%d" forces
            // the single-character custom format, so the 5th gives a prefix ending in "5", not
            // "05".
            String path2 = firstUtc.ToString("ddd%d");
            foreach (String timeEvent in timeNames)
            {
                if (!String.IsNullOrEmpty(timeEvent) && timeEvent.StartsWith(path2))
                {
                    String eventDataPath = TrackLibrary.GetEventDataPath(year, month, timeEvent);
                    String eventPath = Path.GetDirectoryName(eventDataPath);
                    // The lock check runs before the file check, so locked events are skipped
                    // without reading Event.xml.
                    if (!showLocked && TrackLibrarian.IsEventLocked(eventPath))
                        continue;
                    if (File.Exists(eventDataPath))
                    {
                        EventData eventData = new EventData(eventDataPath);
                        if (eventData.MatchCandidateRawTrack(rawTrack))
                        {
                            // Context is set only on matches, from the folder name, which
                            // ListEventsMatchingRawTracks then uses as its key.
                            eventData.SetContext(timeEvent);
                            eventDataList.Add(eventData);
                        }
                    }
                }
            }
            return eventDataList;
        }

        public static void SaveRawTrackToEvent(RawTrack rawTrack, EventData eventData)
        {
            ConvertCsv convert = new ConvertCsv(rawTrack.FilePath);
            TrackData track = convert.ConvertToTrackData(TrackSplitMode.NoSplit);
            DateTime eventStart = eventData.StartTime;
            // The rally schedule is updated before the track is saved.
            if (eventData.Type == EventData.EventType.LogRally)         // Correct the boat details.
                eventData.RallySchedule.UpdateTrackee(track.Trackee, true);
            // A zero Span means no window, so the full converted track is saved untrimmed.
            if (eventData.Span.TotalMinutes != 0)
            {
                TimeSpan ts = TimeSpan.FromMinutes(eventData.TrimMinutesPriorStart);
                // The window opens TrimMinutes before the event start and is widened by the same
                // amount; e.g. start 10:00, Span 2h, Trim 15 gives 09:45 for 2h15m, ending at the
                // original 12:00.
                track = new TrackData (track, eventStart - ts, eventData.Span + ts);
            }

            TrackLibrarian.SaveTrack(track, TrackLibrarian.GetEventPath(eventData, true), true);
        }
    }
}
