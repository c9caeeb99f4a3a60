using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// The race library on disk: an event folder holds Event.xml, RaceEvents.xml and one track file
    /// per boat. Locked events have read-only files; the autoplay list is AutoPlay.txt in the
    /// track root.
    /// </summary>
    public class TrackLibrarian
    {
        public delegate void EventUpdate(string year, string month);

        private const string RaceEventsFile = "RaceEvents.xml";
        private static EventUpdate _eventUpdate;

        /// <summary>
        /// Raised after an event is saved; shared by every librarian, as the static saves raise it too.
        /// </summary>
        public event EventUpdate EventUpdateEvent
        {
            add { _eventUpdate += value; }
            remove { _eventUpdate -= value; }
        }

        private static void RaiseEventUpdate(string year, string month)
        {
            if (_eventUpdate != null)
                _eventUpdate(year, month);
        }

        /// <summary>
        /// A TTX/TTZ file replaces the list and its event; any other known format adds one track.
        /// </summary>
        public GpsSourceType LoadFile(string file, TrackDataList tdl, TrackSplitMode mode)
        {
            GpsSourceType type = ConverterFactory.GetGpsSourceType(file);
            if (type == GpsSourceType.TTX)
            {
                new ConvertTtx(file).ImportTtx(tdl);
                return type;
            }
            IGpsDataConverter converter = ConverterFactory.CreateConverter(file);
            if (converter == null)
                throw new InvalidDataException("Unknown GPS file type: " + Path.GetFileName(file));
            // The callers report unreadable data from an InvalidDataException, as for a file no converter reads.
            if (!tdl.Add(converter.ConvertToTrackData(mode)))
                throw new InvalidDataException("No usable GPS fixes in " + Path.GetFileName(file));
            return converter.SourceType;
        }

        public void SaveEvent(TrackDataList tdl)
        {
            EventData ed = tdl.EventData;
            string eventPath = GetEventPath(ed, true);
            SaveEventData(ed, false);
            string raceEventsPath = Path.Combine(eventPath, RaceEventsFile);
            if (tdl.RaceEvents.Count > 0)
                using (StreamingXmlWriter xw = new StreamingXmlWriter(raceEventsPath))
                {
                    RaceEvents.Serialise(xw, tdl.RaceEvents);
                    xw.Close();
                }
            else if (File.Exists(raceEventsPath))
                File.Delete(raceEventsPath);
            SaveAllTracks(tdl);
            RaiseEventUpdate(ed.YearContext, ed.MonthContext);
        }

        /// <summary>
        /// Saves the boat tracks and the tracks of mark boats into the event folder.
        /// </summary>
        public void SaveAllTracks(TrackDataList tdl)
        {
            string eventPath = GetEventPath(tdl.EventData, true);
            for (int i = 0; i < tdl.Count; i++)
                SaveTrack(tdl[i], eventPath, true);
            foreach (TrackData td in tdl.EventData.ListMarkTracks())
                SaveTrack(td, eventPath, true);
        }

        /// <summary>
        /// A track is a CSV file named after its trackee; an existing file is kept unless overwrite.
        /// </summary>
        public static void SaveTrack(TrackData td, string eventPath, bool overwrite)
        {
            string path = Path.Combine(eventPath, td.Trackee.Name + ".csv");
            if (overwrite || !File.Exists(path))
                new ConvertCsv(path).ConvertFromTrackData(td);
        }

        public static void SaveEventData(EventData ed, bool notify = true)
        {
            string path = TrackLibrary.GetEventDataPath(GetEventPath(ed, true));
            using (StreamingXmlWriter xw = new StreamingXmlWriter(path))
            {
                xw.WriteStartElement("EventData");
                ed.Serialise(xw);
                xw.WriteEndElement();
                xw.Close();
            }
            if (notify)
                RaiseEventUpdate(ed.YearContext, ed.MonthContext);
        }

        public static bool HasEventData(EventData ed)
        {
            return File.Exists(TrackLibrary.GetEventDataPath(GetEventPath(ed, false)));
        }

        /// <summary>
        /// The library folder of the event, from its year, month and name context.
        /// </summary>
        public static string GetEventPath(EventData ed, bool create)
        {
            string path = TrackLibrary.GetEventPath(ed.YearContext, ed.MonthContext, ed.NameContext);
            if (create)
                Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Reads only the Type element, which Event.xml holds first.
        /// </summary>
        public static EventData.EventType GetEventType(string eventPath)
        {
            string path = TrackLibrary.GetEventDataPath(eventPath);
            if (File.Exists(path))
                using (XmlReader xr = XmlReader.Create(path))
                    if (xr.ReadToFollowing("Type"))
                        return (EventData.EventType)TtUtils.EnumParse(typeof(EventData.EventType), xr.ReadElementContentAsString());
            return EventData.EventType.YachtRace;
        }

        public static string[] GetTrackPaths(string eventPath)
        {
            if (!Directory.Exists(eventPath))
                return new string[0];
            return Directory.GetFiles(eventPath).Where(f => ConverterFactory.CreateConverter(f) != null).OrderBy(f => f).ToArray();
        }

        public static string[] GetTrackPaths(string year, string month, string eventName)
        {
            return GetTrackPaths(TrackLibrary.GetEventPath(year, month, eventName));
        }

        public static void LoadRaceEvents(TrackDataList tdl, string eventPath)
        {
            string path = Path.Combine(eventPath, RaceEventsFile);
            if (!File.Exists(path))
                return;
            using (StreamingXmlReader xr = new StreamingXmlReader(path))
            {
                RaceEvents.ImportFromXmlReader(xr, tdl);
                xr.Parse();
            }
        }

        /// <summary>
        /// Replaces the list with the event's data, race events and tracks, as opening it from the
        /// library tree does.
        /// </summary>
        public void LoadEvent(TrackDataList tdl, string eventPath)
        {
            tdl.Clear(0, "");
            tdl.StopNotifications();
            string eventDataPath = TrackLibrary.GetEventDataPath(eventPath);
            if (File.Exists(eventDataPath))
            {
                EventData ed = new EventData(eventDataPath);
                ed.SetContext(Path.GetFileName(eventPath));
                tdl.EventData = ed;
                LoadRaceEvents(tdl, eventPath);
            }
            foreach (string track in GetTrackPaths(eventPath))
                LoadFile(track, tdl, TrackSplitMode.AutoSplit);
            if (tdl.Count > 0)
            {
                tdl.AnalyseFull();
                tdl.SelectFirst();
            }
            tdl.PlayerSettings.LoadEventPath(eventPath);
            tdl.ResumeNotifications();
        }

        /// <summary>
        /// Adds the tracks of another event to the current race.
        /// </summary>
        public void OverlayEvent(TrackDataList tdl, string eventPath)
        {
            foreach (string track in GetTrackPaths(eventPath))
                LoadFile(track, tdl, TrackSplitMode.AutoSplit);
            tdl.AnalyseFull();
        }

        public static bool IsEventLocked(string eventPath)
        {
            string path = TrackLibrary.GetEventDataPath(eventPath);
            return File.Exists(path) && (File.GetAttributes(path) & FileAttributes.ReadOnly) != 0;
        }

        public static void LockEvent(string eventPath)
        {
            foreach (string file in Directory.GetFiles(eventPath))
                File.SetAttributes(file, File.GetAttributes(file) | FileAttributes.ReadOnly);
        }

        public static void UnlockEvent(string eventPath)
        {
            foreach (string file in Directory.GetFiles(eventPath))
                File.SetAttributes(file, File.GetAttributes(file) & ~FileAttributes.ReadOnly);
        }

        /// <summary>
        /// Renames the event folder; an autoplay entry follows it.
        /// </summary>
        public bool RenameEvent(string year, string month, string eventName, string newEventName)
        {
            string from = TrackLibrary.GetEventPath(year, month, eventName), to = TrackLibrary.GetEventPath(year, month, newEventName);
            if (!Directory.Exists(from) || Directory.Exists(to))
                return false;
            Directory.Move(from, to);
            if (IsEventInAutoPlayList(from))
                File.WriteAllLines(AutoPlayFile, ReadAutoPlayList().Select(p => p == from ? to : p));
            RaiseEventUpdate(year, month);
            return true;
        }

        #region Autoplay list
        private static string AutoPlayFile { get { return Path.Combine(TrackLibrary.TrackRoot, "AutoPlay.txt"); } }

        private static List<string> ReadAutoPlayList()
        {
            return File.Exists(AutoPlayFile) ? File.ReadAllLines(AutoPlayFile).Where(l => l.Length > 0).ToList() : new List<string>();
        }

        public bool hasAutoPlayList { get { return ReadAutoPlayList().Count > 0; } }

        public bool IsEventInAutoPlayList(string eventPath)
        {
            return ReadAutoPlayList().Contains(eventPath);
        }

        public void AddEventToAutoPlayList(string eventPath)
        {
            List<string> list = ReadAutoPlayList();
            if (!list.Contains(eventPath))
                File.WriteAllLines(AutoPlayFile, list.Concat(new[] { eventPath }));
        }

        public void RemoveEventFromAutoPlayList(string eventPath)
        {
            File.WriteAllLines(AutoPlayFile, ReadAutoPlayList().Where(p => p != eventPath));
        }

        /// <summary>
        /// The event after the current one in the list, wrapping round; the first when the current
        /// event is not listed.
        /// </summary>
        public string GetNextAutoPlayEventName(TrackDataList tdl)
        {
            List<string> list = ReadAutoPlayList();
            int ix = tdl.EventData == null ? -1 : list.IndexOf(GetEventPath(tdl.EventData, false));
            return list[(ix + 1) % list.Count];
        }
        #endregion
    }
}
