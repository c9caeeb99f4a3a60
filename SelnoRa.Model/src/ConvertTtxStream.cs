/*
 * Reads and writes a TTX XML document that holds a list of tracks together with event data,
 * bounds, landmarks and race events. ExportTtx writes the Ttx root, its child sections and one
 * TrackData element per track, passing the point data to ConvertGpxStream.Serialise. ImportTtx
 * stores the target list, source file and source kind in fields, then has the streaming reader
 * call ReadXmlStartElement and ReadXmlEndElement for each element. Each TrackData element is read
 * by a ConvertGpxStream instance. When the element ends, CreateTrackData turns the gathered
 * records into a TrackData, adds it to the list and replaces the converter with a new one.
 */
using System;
using System.Collections.Generic;

using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Converter for TTX telemetry data file
    /// </summary>
    public class ConvertTtxStream : XmlDelegate
    {
        /// <summary>
        /// The export writes Null when the list has no event data, Empty when the event's default
        /// course is empty, and Full otherwise; the import assumes Full when the attribute is
        /// missing.
        /// </summary>
        public enum EventType { Null = 0, Empty = 1, Full = 2 };

        /// <summary>
        /// Header values read from the Ttx and Bounds elements during import; a default stays in
        /// place for any attribute that is absent.
        /// </summary>
        public class TtxMetaData
        {
            public int Count;
            public EventType Type;
            public DateTime StartTime;
            public TrackBounds Bounds;
            public string EventName;

            public TtxMetaData()
            {
                Count = 0;
                Type = EventType.Null;
                // StartTime holds the local current time until a startUtc attribute replaces it.
                StartTime = DateTime.Now;
                Bounds.Initialize();
                EventName = "unknown";
            }
        }

        private TtxMetaData _metaData = new TtxMetaData();
        private ConvertGpxStream _gpxConverter = new ConvertGpxStream();
        /// <summary>
        /// _tdList, _sourceFile and _source are set by ImportTtx before parsing starts; the
        /// callbacks below use them, so ImportTtx must run first.
        /// </summary>
        private TrackDataList _tdList;
        private string _sourceFile;
        private TrackData.GpsSource _source;
        private int _ttxBytes;
        private IGpsDataProgress _progressDelegate;

        /// <summary>
        /// Total record budget for the export, divided evenly among all tracks written; 0 means no
        /// budget.
        /// </summary>
        public int MaxExportRecordCount { get; set; }

        /// <summary>
        /// When set, it is told of each track as it loads and can stop the import by returning
        /// false from LoadedTrackData.
        /// </summary>
        public IGpsDataProgress ProgressDelegate 
        {
            get { return _progressDelegate; }
            set { _progressDelegate = value; }
        }

        public TtxMetaData MetaData { get { return _metaData; } }

        // Construct
        public ConvertTtxStream()
        {
        }

        public void ImportTtx(TrackDataList trackDataList, string sourceFile, bool readOnly , StreamingXmlReader xr, TrackData.GpsSource gpsSource = TrackData.GpsSource.Import)
        {
            _tdList = trackDataList;
            _sourceFile = sourceFile;
            _source = gpsSource;
            // Notifications are held off while tracks are added one by one and resumed after the
            // parse; the list is cleared but keeps its race and device ids.
            _tdList.StopNotifications();
            _tdList.Clear(_tdList.RaceId , _tdList.DeviceId);
            _tdList.ReadOnly = readOnly;

            // RegisterAndUseDelegate routes the Ttx element's callbacks to this object, and Parse
            // drives them through the document.
            xr.RegisterAndUseDelegate(this , "Ttx");
            xr.Parse();

            _tdList.ResumeNotifications();
            // Live updates and empty lists skip the full analysis and selection step; live-update
            // tracks are also left unsplit in CreateTrackData.
            if (gpsSource != TrackData.GpsSource.LiveUpdate && _tdList.Count > 0)
            {
                _tdList.AnalyseFull();
                _tdList.SelectFirst();
            }
        }

        public void ExportTtx(TrackDataList tdl, StreamingXmlWriter xw)
        {
            // The bounds cover every track in the list and also select which landmarks are written
            // further down.
            TrackBounds bounds = new TrackBounds();
            bounds.Initialize();
            bounds.AddTdList(tdl);

            EventData eventData = tdl.EventData;
            
            EventType evType = EventType.Null;
            DateTime startUtc;
            
            // With no event data and no tracks, nothing is written at all, not even the Ttx
            // element.
            if (eventData == null)
            {
                if (tdl.Count == 0)
                {
                    return;
                }
                var firstTrackData = tdl[0];
                // The start time then comes from the first point of the first track's current
                // track.
                startUtc = firstTrackData.CurrentTrack[0].utc;
            }
            else
            {
                startUtc = eventData.StartTime;
                if (eventData.DefaultCourse.Length == 0)
                {
                    evType = EventType.Empty;
                }
                else
                {
                    evType = EventType.Full;
                }
            }

            xw.WriteStartElement("Ttx");
            xw.WriteAttributeString("version", "1.0");
            xw.WriteAttributeString("creator", "SelnoRa");
            xw.WriteAttributeString("eventType", evType.ToString());
            xw.WriteAttributeString("startUtc", DateUtils.UtcToStringNoMs(startUtc));
            xw.WriteAttributeString("count", tdl.Count.ToString());
            if (eventData == null)
            {
                xw.WriteAttributeString("event", "");
            }
            else
            {
                xw.WriteAttributeString("event", eventData.NameContext);
            }
            // evtdata is written only when nonzero; reading it back restores EventDataVersion on
            // the list.
            if (tdl.EventDataVersion != 0)
            {
                xw.WriteAttributeString("evtdata", tdl.EventDataVersion.ToString());
            }

            xw.WriteStartElement("Bounds");
            xw.WriteAttributeString("MinLat", bounds.MinLat.ToString("F8", TtMath.NumberFormat));
            xw.WriteAttributeString("MinLon", bounds.MinLon.ToString("F8", TtMath.NumberFormat));
            xw.WriteAttributeString("MaxLat", bounds.MaxLat.ToString("F8", TtMath.NumberFormat));
            xw.WriteAttributeString("MaxLon", bounds.MaxLon.ToString("F8", TtMath.NumberFormat));
            xw.WriteEndElement();

            if (eventData != null)
            {
                xw.WriteStartElement("EventData");
                eventData.Serialise(xw);
                xw.WriteEndElement();
            }

            if (tdl.LandMarks.Content.Count != 0)
            {
                // Only the landmarks that FindLandMarks returns for the track bounds are saved,
                // and the element is left out when none remain.
                var landMarks = tdl.LandMarks.FindLandMarks(bounds);
                if (landMarks.Count != 0)
                {
                    LandMarks.Serialise(xw, landMarks);
                }
            }

            if (tdl.RaceEvents.Count != 0)
            {
                RaceEvents.Serialise(xw, tdl.RaceEvents);
            }

            // Mark tracks from the event data share the record budget with the ordinary tracks.
            int tracks = tdl.Count;
            IList<TrackData> markTracks = null;
            if (eventData != null)
            {
                markTracks = eventData.ListMarkTracks();
                tracks += markTracks.Count;
            }
            int maxRecs = 0;
            // For example, a budget of 10000 over 3 tracks and 2 mark tracks gives 2000 records
            // each; with no budget, maxRecs stays 0.
            if (MaxExportRecordCount != 0 && tracks != 0)
            {
                maxRecs = MaxExportRecordCount / tracks;
            }

            if (eventData != null)
            {
                // Mark tracks are written before the list's own tracks; on import, every TrackData
                // element, these included, is read back the same way and added to the list.
                foreach (var markTracklog in markTracks)
                {
                    xw.WriteStartElement("TrackData");
                    ConvertGpxStream.Serialise(markTracklog, xw, maxRecs, true);
                    xw.WriteEndElement();
                }
            }
            for (int i = 0; i < tdl.Count; i++)
            {
                xw.WriteStartElement("TrackData");
                ConvertGpxStream.Serialise(tdl[i], xw, maxRecs, true);
                xw.WriteEndElement();
            }
            xw.WriteEndElement();   // TTX
        }

        private bool CreateTrackData()
        {
            // A TrackData element that produced no records adds nothing and lets parsing continue.
            var records = _gpxConverter.Records;
            if (records != null && records.Count > 0)
            {
                // Live updates keep each track whole; other sources use the standard split.
                TrackSplitMode splitMode = (_source == TrackData.GpsSource.LiveUpdate) ? TrackSplitMode.NoSplit : TrackSplitMode.Standard;
                var trkData = new TrackData(_source, _sourceFile, records, splitMode);
                trkData.Trackee = new Trackee(_gpxConverter.MetaData.Trackee);
                _tdList.Add(trkData);
                if (_progressDelegate != null)
                {
                    // The delegate's answer decides whether parsing goes on; false makes
                    // ReadXmlEndElement abort the reader.
                    return _progressDelegate.LoadedTrackData(trkData.Trackee);
                }
            }
            return true;
        }
        #region XmlDelegate
        public void ReadXmlStartElement(string elementName, Dictionary<String, String> attributes, StreamingXmlReader reader)
        {
            if (elementName == "Ttx")
            {
                // count and evtdata are read with Int32.Parse, so a malformed value throws; the
                // other attributes keep their defaults when absent.
                _metaData.Type = EventType.Full;  // default
                if (attributes.ContainsKey("eventType"))
                {
                    _metaData.Type = (EventType)TtUtils.EnumParse(typeof(EventType), attributes["eventType"]);
                }
                if (attributes.ContainsKey("startUtc"))
                {
                   _metaData.StartTime = DateUtils.DateFromDateTimeString(attributes["startUtc"]);
                }
                if (attributes.ContainsKey("count"))
                {
                    _metaData.Count = Int32.Parse(attributes["count"]);
                }
                if (attributes.ContainsKey("event"))
                {
                    _metaData.EventName = attributes["event"];
                }
                if (attributes.ContainsKey("evtdata"))
                {
                    _tdList.EventDataVersion = Int32.Parse(attributes["evtdata"]);
                }
            }
            else if (elementName == "Bounds")
            {
                // All four bounds attributes are required; the dictionary indexer throws if one is
                // missing.
                _metaData.Bounds.MinLat = TtMath.ParseDouble(attributes["MinLat"]);
                _metaData.Bounds.MaxLat = TtMath.ParseDouble(attributes["MaxLat"]);
                _metaData.Bounds.MinLon = TtMath.ParseDouble(attributes["MinLon"]);
                _metaData.Bounds.MaxLon = TtMath.ParseDouble(attributes["MaxLon"]);
            }
            else if (elementName == "EventData")
            {
                EventData eventData = new EventData(reader);
                // The EventData constructor is given the reader for its own content; the event
                // name is attached only when the element ends.
                _tdList.EventData = eventData;
            }
            else if (elementName == "LandMarks" )
            {
                _tdList.LandMarks.ImportFromXmlReader(reader);
            }
            else if (elementName == "RaceEvents" )
            {
                RaceEvents.ImportFromXmlReader(reader , _tdList);
            }
            else if (elementName == "TrackData")
            {
                int hertzSkip = 0;  // 0 reads all records
                // Thinning applies only when MaxTtxBytes and _ttxBytes are both nonzero and
                // _ttxBytes exceeds the limit, so excess is always positive in the divisions
                // below.
                if (_tdList.MaxTtxBytes != 0 && _ttxBytes != 0 && _ttxBytes > _tdList.MaxTtxBytes)
                {
                    int excess = _ttxBytes - _tdList.MaxTtxBytes;
                    // With a limit of 1000: 3500 bytes gives an excess of 2500 and hertzSkip 1 + 2
                    // = 3; an excess of 200 gives 1000/200 = 5 and -4; an excess of 400 gives 2
                    // and -3; an excess of 300 or 600 gives 3 or 1 and -2.
                    if (excess >= _tdList.MaxTtxBytes)
                    {
                        hertzSkip = 1 + (excess / _tdList.MaxTtxBytes);
                    }
                    else if (_tdList.MaxTtxBytes / excess > 3)
                    {
                        hertzSkip = -4;
                    }
                    else if (_tdList.MaxTtxBytes / excess == 2)
                    {
                        hertzSkip = -3;
                    }
                    else
                    {
                        hertzSkip = -2;
                    }
                }
                _gpxConverter.ReadGpsData(reader , hertzSkip);
            }
        }

        public void ReadXmlEndElement( string elementName , string content , StreamingXmlReader reader)
        {
            if (elementName == "EventData")
            {
                if (_tdList.EventData != null)
                {
                    // The event name comes from the Ttx root attribute, which the reader has
                    // already passed by the time EventData ends.
                    _tdList.EventData.SetContext(_metaData.EventName);
                    if (_tdList.RaceId != 0 && _tdList.EventData.UploadParms != null && _tdList.EventData.UploadParms.RaceId == 0)
                    {
                        // Race Id 0 on the course tool box means this event has just been created in the format to required
                        // create the same event on a second device.
                        _tdList.EventData.UploadParms.RaceId = _tdList.RaceId;
                    }
                }
            }
            else if (elementName == "TrackData")
            {
                // This runs at the end of the element, after the GPX converter has gathered all of
                // the element's records.
                if (! CreateTrackData())
                {
                    // Requested user exit
                    reader.AbortParsing();
                }
                // Reinitialise the converter so that the records in the previous TrackData are not used again.
                _gpxConverter = new ConvertGpxStream();
            }
        }
        #endregion
    }
}
