/*
 * Converts GPX tracks, routes and custom-stat definitions in both directions. Reading works
 * through a streaming XML reader, which calls ReadXmlStartElement and ReadXmlEndElement on this
 * delegate; writing is done by static methods on a streaming XML writer. While reading, elements
 * count as track metadata until a wpt, rtept or trkpt starts or an rtept, trk or trkseg ends.
 * After that, elements fill LogRecordBuilder instances that become LogRecords, and each point's
 * builder is finished only when the next point starts or an enclosing element ends. All parse
 * state lives in instance fields that ReadGpsData resets, apart from the filter settings.
 * Serialise and WriteCustomStatDefs write the metadata extensions and statdef elements that this
 * reader turns back into metadata and registered custom stats.
 */
using System;
using System.Collections.Generic;
using SelnoRa.Framework;
using System.Linq;

namespace SelnoRa.Model
{
    class ConvertGpxStream : XmlDelegate
    {
        /// <summary>
        /// Receives every LogRecord built during the current parse; it is the caller's own list
        /// when one is passed to ReadGpsData.
        /// </summary>
        List<LogRecord> _records;
        TrackMetaData _metaData;
        /// <summary>
        /// Sequence number given to each new LogRecordBuilder. It increases for every builder
        /// created, including those later dropped for being too small, so the kept records can have
        /// gaps in their indices.
        /// </summary>
        int _index;
        /// <summary>
        /// Point filter: 0 keeps every point, n &gt; 0 keeps one point in n, and -n drops one point
        /// in every n+1. Only the two-argument ReadGpsData sets it; the other entry points use
        /// whatever value it last had.
        /// </summary>
        int _filterInterval;
        /// <summary>
        /// Counter for the point filter. ReadGpsData does not reset it, so the keep/skip pattern
        /// carries on from the previous parse on the same instance.
        /// </summary>
        int _filterCounter;
        /// <summary>
        /// Set only by ReadMetaData; it makes the parse abort at the first end of an rtept, trk or
        /// trkseg.
        /// </summary>
        bool _metaDataOnly;
        /// <summary>
        /// False while metadata is being read. Once it is true, end elements no longer go to
        /// ReadMetaDataForType.
        /// </summary>
        bool _endMetaData;
        /// <summary>
        /// True only inside an extensions element opened after metadata has ended, that is, the
        /// per-point extensions holding custom stat values.
        /// </summary>
        bool _inExtensions;
        /// <summary>
        /// True between a statdef start and its end, so that the statdef's child elements fill
        /// _statDef instead of metadata or records.
        /// </summary>
        bool _inStatDef;
        StatDictionary.StatDef _statDef;
        /// <summary>
        /// Builder for the point being read. It is null while the filter skips the current point,
        /// which makes ReadXmlEndElement ignore that point's child elements.
        /// </summary>
        LogRecordBuilder _record;

        public ConvertGpxStream()
        {
        }

        /// <summary>
        /// Metadata object from the most recent parse, including the local one created by
        /// ConvertToTrackData, because ReadGpsData stores whatever object it is given.
        /// </summary>
        public TrackMetaData MetaData
        {
            get { return _metaData; }
        }

        /// <summary>
        /// Record list from the most recent parse; after ReadMetaData it holds only the points read
        /// before parsing stopped.
        /// </summary>
        public List<LogRecord> Records
        {
            get { return _records; }
        }

        /// <summary>
        /// Parses the whole stream into fresh lists, wraps the records in a TrackData, and attaches
        /// a Trackee built from the metadata's trackee string. The filter interval last set on this
        /// instance still applies.
        /// </summary>
        public TrackData ConvertToTrackData(
            StreamingXmlReader xr, 
            TrackData.GpsSource gpsSource, 
            string sourceFile,
            TrackSplitMode splitMode)
        {
            var records = new List<LogRecord>();
            var metaData = new TrackMetaData();
            // Cleared so that an earlier ReadMetaData call on this instance does not make this
            // parse stop early.
            _metaDataOnly = false;

            ReadGpsData(xr, metaData, records);

            var td =  new TrackData(gpsSource, sourceFile, records, splitMode);

            var t = new Trackee(metaData.Trackee);
            td.Trackee = t;
            return td;
        }

        /// <summary>
        /// Parses only until the first rtept, trk or trkseg closes, then aborts. The returned
        /// metadata holds what was read before that point, and any statdefs seen are registered in
        /// StatDictionary as a side effect.
        /// </summary>
        public TrackMetaData ReadMetaData(StreamingXmlReader reader)
        {
            _records = new List<LogRecord>();
            _metaData = new TrackMetaData();
            _metaDataOnly = true;
            ReadGpsData(reader, _metaData, _records);
            return _metaData;
        }

        /// <summary>
        /// Parses with a point filter into new objects, whose results are read back through Records
        /// and MetaData. For example, filterInterval 3 keeps points 1, 4 and 7 when the counter
        /// starts at 0.
        /// </summary>
        public void ReadGpsData(StreamingXmlReader xr, int filterInterval)
        {
            _filterInterval = filterInterval;
            ReadGpsData(xr, new TrackMetaData(), new List<LogRecord>());
        }

        /// <summary>
        /// Shared entry point: resets the per-parse state and lets the reader push every element
        /// under the gpx root through the two callbacks.
        /// </summary>
        public void ReadGpsData(
            StreamingXmlReader xr,
            TrackMetaData metaData,
            List<LogRecord> records)
        {
            _metaData = metaData;
            // Bounds are initialised before parsing and overwritten only if a bounds element ends
            // while metadata is still being read.
            _metaData.Bounds.Initialize();
            _records = records;
            _index = 0;
            // note there are deferred times e.g. in the Route
            _record = new LogRecordBuilder(_index++, true);
            _endMetaData = false;
            _statDef = null;
            _inExtensions = false;
            // Registers this delegate for the gpx element, so that Parse delivers its elements to
            // ReadXmlStartElement and ReadXmlEndElement.
            xr.RegisterDelegate(this, "gpx");
            xr.Parse();
        }

        /// <summary>
        /// Writes the current track as GPX 1.1: a metadata block with bounds and extensions that
        /// ReadMetaDataForType reads back, then one trk with a single trkseg. The points are
        /// thinned so that no more than maxRecordCount are written, and with isTTX the namespace
        /// attribute is left off the root.
        /// </summary>
        public static void Serialise(TrackData trackData, StreamingXmlWriter xw,
            int maxRecordCount, bool isTTX)
        {
            Track track = trackData.CurrentTrack;

            var bounds = track.GetTrackBounds();
            var rootAtts = new Dictionary<string, string>();
            rootAtts.Add("version", "1.1");
            rootAtts.Add("creator", "SelnoRa");
            if (!isTTX)
            {
                rootAtts.Add("xmlns", "http://www.topografix.com/GPX/1/1");
            }
            xw.WriteStartElementWithAttributes("gpx", rootAtts);

            xw.WriteStartElement("metadata");
            xw.WriteStartElement("bounds");
            xw.WriteAttributeString("minlat", bounds.MinLat.ToString("F8", TtMath.NumberFormat));
            xw.WriteAttributeString("minlon", bounds.MinLon.ToString("F8", TtMath.NumberFormat));
            xw.WriteAttributeString("maxlat", bounds.MaxLat.ToString("F8", TtMath.NumberFormat));
            xw.WriteAttributeString("maxlon", bounds.MaxLon.ToString("F8", TtMath.NumberFormat));
            xw.WriteEndElement();

            xw.WriteStartElement("extensions");
            if (trackData.Trackee != null)
            {
                xw.WriteElementString("trackee", trackData.Trackee.ToString());
            }
            // count is the full track length, even when the points below are thinned.
            xw.WriteElementString("count", track.Count.ToString());
            xw.WriteElementString("firstTime", DateUtils.UtcToStringNoMs(track[track.FirstIndex].utc));
            xw.WriteElementString("lastTime", DateUtils.UtcToStringNoMs(track[track.LastIndex].utc));
            xw.WriteElementString("startTime", DateUtils.UtcToStringNoMs(track.StartTimeUtc));

            // The same stat list is used for the statdef headers and for every point's extension
            // values, so each value's tag name and tagIndex match a definition in this file.
            var customStats = StatDictionary.ListCustomStats(true);
            WriteCustomStatDefs(xw, customStats);

            // metadata - extensions
            xw.WriteEndElement(); 
            // metadata
            xw.WriteEndElement(); 

            xw.WriteStartElement("trk");
            xw.WriteElementString("name", track.Description);
            xw.WriteElementString("type", "GPS Tracklog");
            xw.WriteStartElement("trkseg");

            // sampleRate is Count / maxRecordCount rounded up, and 0 for maxRecordCount means no
            // limit. Example: 1000 points with a limit of 300 give 3 plus 1 for the remainder, so
            // 4, and 250 points are written.
            int sampleRate = 1;
            int counter = 0;
            if (maxRecordCount != 0 && maxRecordCount < track.Count) {
                int div = track.Count/maxRecordCount;
                int onePlussHalf = track.Count%maxRecordCount == 0 ? 0 : 1;
                sampleRate = div + onePlussHalf;
            }

            // A point is written each time counter reaches sampleRate, so the first point written
            // is the sampleRate-th one; with sampleRate 1 every point is written.
            for (int i = track.FirstIndex; i < track.FirstIndex + track.Count; i++) {
                if (++counter < sampleRate) {
                    continue;
                }

                counter = 0;

                var record = track[i];
                xw.WriteStartElement("trkpt");
                xw.WriteAttributeString("lat", record.lat.ToString("F8", TtMath.NumberFormat));
                xw.WriteAttributeString("lon", record.lon.ToString("F8", TtMath.NumberFormat));
                // Elevation is held as a string and written only when it is non-empty.
                var ele = record["ELEVATION"];
                if (ele.Length > 0) {
                    xw.WriteElementString("ele", ele);
                }
                // Only write ms if it's there. It confuses SelnoRa to get
                // arbitrarily high precision times in an xml file, because SelnoRa
                // does its date comparisons at millisecond accuracy.
                if (record.Millisecond == 0)
                {
                    xw.WriteElementString("time", DateUtils.UtcToStringNoMs(record.utc));
                }
                else
                {
                    xw.WriteElementString("time", DateUtils.UtcToStringWithMs(record.utc));
                }

                // When a point has any custom stats, a value is written for every listed stat,
                // read through record.value. No extensions element is opened if the list is empty.
                if (record.HasCustomStats) {
                    bool gotExtension = false;;
                    foreach (var customStat in customStats) {
                        if (!gotExtension) {
                            xw.WriteStartElement("extensions");
                            gotExtension = true;
                        }

                        // The reader matches a value to its stat by tag name and tagIndex.
                        xw.WriteStartElement(customStat.TagName);
                        xw.WriteAttributeString("tagIndex", customStat.TagIndex.ToString());
                        // Eight decimals with TtMath.NumberFormat, matching the TtMath.ParseDouble
                        // call the reader uses on these values.
                        xw.WriteString(record.value(customStat.Key).ToString("F8", TtMath.NumberFormat));
                        xw.WriteEndElement();
                    }

                    if (gotExtension) {
                        // extensions
                        xw.WriteEndElement();
                    }
                }

                // trkpt
                xw.WriteEndElement(); 
            }

            // trkseg
            xw.WriteEndElement(); 
            // trk
            xw.WriteEndElement(); 

            // gpx
            xw.WriteEndElement(); 
        }

        /// <summary>
        /// Writes an event's course as one GPX route: the start, each default-course mark looked up
        /// through GetMark, then the finish under the fixed name Finish. After the route, the start
        /// and finish pins are written as waypoints for a YachtRace, followed by the two ends of
        /// each gate used. In a LogRally, course gates are left out of the route, but the finish is
        /// a route point in every event type and a finish gate's ends are always written.
        /// </summary>
        public static void SerialiseCourse(EventData eventData, StreamingXmlWriter xw)
        {
            var rootAtts = new Dictionary<string, string>();
            rootAtts.Add("version", "1.1");
            rootAtts.Add("creator", "SelnoRa");
            rootAtts.Add("xmlns", "http://www.topografix.com/GPX/1/1");
            xw.WriteStartElementWithAttributes("gpx", rootAtts);

            xw.WriteStartElement("rte");
            xw.WriteElementString("name", eventData.NameContext);
            xw.WriteElementString("type", eventData.Type.ToString());

            var marks = new List<CourseMark>();
            var gatesUsed = new List<GateMark>();

            marks.Add(eventData.Start);
            foreach (var mark in eventData.DefaultCourse) {
                marks.Add(eventData.GetMark(mark));
            }

            foreach (var mark in marks) {
                if (mark is GateMark) {
                    if (eventData.Type == EventData.EventType.LogRally) {
                        // don't include this as a route point. It will be later added
                        // to the extensions section as a pre-computed line.
                        continue;
                    }
                    // Collected so that its two gate ends can be written as waypoints after the
                    // route closes.
                    gatesUsed.Add(mark as GateMark);
                }
                WriteRoutePoint(xw, mark, mark.Name);
            }

            var finish = eventData.Finish;
            WriteRoutePoint(xw, finish, "Finish");
            if (finish is GateMark) {
                gatesUsed.Add(finish as GateMark);
            }

            // rte
            xw.WriteEndElement();

            if (eventData.Type == EventData.EventType.YachtRace) {
                WriteWayPoint(xw, eventData.StartPin);
                WriteWayPoint(xw, eventData.FinishPin);
            }

            foreach (var mark in gatesUsed) {
                WriteWayPoint(xw, mark.GateA);
                WriteWayPoint(xw, mark.GateB);
            }

            // gpx
            xw.WriteEndElement();
        }

        /// <summary>
        /// The waypoint is named after the mark itself.
        /// </summary>
        private static void WriteWayPoint(StreamingXmlWriter xw, CourseMark mark)
        {
            WriteGpxPoint(xw, "wpt", mark.Lat, mark.Lon, mark.Name);
        }

        /// <summary>
        /// The caller chooses the name, which lets the finish be written as Finish whatever the
        /// mark is called.
        /// </summary>
        private static void WriteRoutePoint(StreamingXmlWriter xw, CourseMark mark, string name)
        {
            WriteGpxPoint(xw, "rtept", mark.Lat, mark.Lon, name);
        }

        /// <summary>
        /// Writes one point element with lat and lon as eight-decimal attributes and a name child.
        /// </summary>
        private static void WriteGpxPoint(StreamingXmlWriter xw,
            string element, double lat, double lon, string name)
        {
            xw.WriteStartElement(element);
            xw.WriteAttributeString("lat", lat.ToString("F8", TtMath.NumberFormat));
            xw.WriteAttributeString("lon", lon.ToString("F8", TtMath.NumberFormat));
            xw.WriteElementString("name", name);
            xw.WriteEndElement();
        }

        /// <summary>
        /// Kinds of GPX element this class tells apart; NameToType maps element names onto them,
        /// and any name it does not list becomes Other.
        /// </summary>
        public enum GpxRecordType { 
            Route, 
            RoutePoint, 
            Time, 
            Track, 
            TrackPoint,
            TrackSeg,
            WayPoint,
            Extensions,
            Event,
            Label,
            Trackee,
            Bounds,
            Count,
            Legs,
            FirstTime,
            LastTime,
            StartTime,
            StatDef,
            Other
        };

        /// <summary>
        /// Case-sensitive match on the element name. name maps to Event, so in files written by
        /// Serialise the trk name becomes the event. statdef children such as key, tag and default
        /// map to Other and are handled by name in ReadXmlEndElement.
        /// </summary>
        public static GpxRecordType NameToType(string name)
        {
            GpxRecordType t = GpxRecordType.Other;

            switch (name)
            {
                case "rte":
                    t = GpxRecordType.Route;
                    break;
                case "rtept":
                    t = GpxRecordType.RoutePoint;
                    break;
                case "trk":
                    t = GpxRecordType.Track;
                    break;
                case "trkpt":
                    t = GpxRecordType.TrackPoint;
                    break;
                case "trkseg":
                    t = GpxRecordType.TrackSeg;
                    break;
                case "wpt":
                    t = GpxRecordType.WayPoint;
                    break;
                case "time":
                    t = GpxRecordType.Time;
                    break;
                case "name":
                    t = GpxRecordType.Event;
                    break;
                case "label":
                    t = GpxRecordType.Label;
                    break;
                case "count":
                    t = GpxRecordType.Count;
                    break;
                case "legs":
                    t = GpxRecordType.Legs;
                    break;
                case "trackee":
                    t = GpxRecordType.Trackee;
                    break;
                case "bounds":
                    t = GpxRecordType.Bounds;
                    break;
                case "firstTime":
                    t = GpxRecordType.FirstTime;
                    break;
                case "lastTime":
                    t = GpxRecordType.LastTime;
                    break;
                case "startTime":
                    t = GpxRecordType.StartTime;
                    break;
                case "extensions":
                    t = GpxRecordType.Extensions;
                    break;
                case "statdef":
                    t = GpxRecordType.StatDef;
                    break;
                default:
                    t = GpxRecordType.Other;
                    break;
            }

            return t;
        }

        /// <summary>
        /// Writes a small template GPX file: a trackee, definitions of the currently listed custom
        /// stats, and one track point stamped with the current UTC time. Its extensions hold one
        /// element per stat, each with the same placeholder value.
        /// </summary>
        public static void CreateSampleFile(StreamingXmlWriter xw)
        {
            xw.WriteStartElement("gpx");
            xw.WriteAttributeString("version", "1.1");
            xw.WriteAttributeString("creator", "SelnoRa User");

            // metadata
            xw.WriteStartElement("metadata");

            xw.WriteStartElement("extensions");

            xw.WriteElementString("trackee", "John Smith-Intrepid Explorer-Purple");

            var customStats = StatDictionary.ListCustomStats(false);
            WriteCustomStatDefs(xw, customStats);

            // extensions
            xw.WriteEndElement();

            // metadata
            xw.WriteEndElement();

            xw.WriteStartElement("trk");
            xw.WriteElementString("name", "Sample data");
            xw.WriteElementString("type", "GPS Tracklog");
            xw.WriteStartElement("trkseg");

            xw.WriteStartElement("trkpt");
            xw.WriteAttributeString("lat", "-37.123456778");
            xw.WriteAttributeString("lon", "144.56781234");
            xw.WriteElementString("time", DateUtils.UtcToStringNoMs(DateTime.Now.ToUniversalTime()));

            xw.WriteStartElement("extensions");
            double defaultValue = 1234.5678;
            foreach (var customStat in customStats) {
                xw.WriteElementString(customStat.TagName, defaultValue.ToString("F8", TtMath.NumberFormat));
            }
            // extensions
            xw.WriteEndElement();

            // trkpt
            xw.WriteEndElement();

            // trkseg
            xw.WriteEndElement();

            // trk
            xw.WriteEndElement();

            // gpx
            xw.WriteEndElement();
        }

        /// <summary>
        /// Writes one statdef per stat. The child names are the ones ReadXmlEndElement matches
        /// while _inStatDef is set, and the statdef end makes ReadMetaDataForType register the
        /// definition.
        /// </summary>
        private static void WriteCustomStatDefs(StreamingXmlWriter xw, IEnumerable<StatDictionary.StatDef> statDefs)
        {
            foreach (var statDef in statDefs) {
                xw.WriteStartElement("statdef");
                xw.WriteElementString("key", statDef.Key);
                xw.WriteElementString("name", statDef.Name);
                xw.WriteElementString("tag", statDef.TagName);
                xw.WriteElementString("tagIndex", statDef.TagIndex.ToString());
                xw.WriteElementString("dateIndex", statDef.DateIndex.ToString());
                xw.WriteElementString("timeIndex", statDef.TimeIndex.ToString());
                xw.WriteElementString("units", statDef.Units);
                xw.WriteElementString("format", statDef.Format);
                xw.WriteElementString("default", statDef.DefaultValue.ToString("F8", TtMath.NumberFormat));
                // statdef
                xw.WriteEndElement();
            }
        }

        // return true if done.
        bool ReadMetaDataForType(GpxRecordType type, 
            string content,
            StreamingXmlReader xr)
        {
            // Called only while metadata is still being read. True tells ReadXmlEndElement the
            // element was consumed as metadata; false passes it on to statdef and record handling.
            switch (type)
            {
                case GpxRecordType.Event:
                    // A name inside a statdef belongs to the stat, so it is passed on to the
                    // statdef switch.
                    if (_inStatDef) {
                        return false;
                    }
                    // Only the first name sets the event; later ones seen before metadata ends are
                    // ignored.
                    if (string.IsNullOrEmpty(_metaData.Event))
                    {
                        _metaData.Event = content;
                    }
                    break;
                case GpxRecordType.Trackee:
                    _metaData.Trackee = content;
                    break;
                case GpxRecordType.Count:
                    // int.Parse throws a FormatException for non-numeric content.
                    _metaData.Count = int.Parse(content);
                    break;
                case GpxRecordType.FirstTime:
                    _metaData.FirstTimeUtc = DateUtils.DateFromDateTimeString(content);
                    break;
                case GpxRecordType.LastTime:
                    _metaData.LastTimeUtc = DateUtils.DateFromDateTimeString(content);
                    break;
                case GpxRecordType.StartTime:
                    _metaData.StartTimeUtc = DateUtils.DateFromDateTimeString(content);
                    break;
                case GpxRecordType.Bounds:
                        // Bounds come from the element's attributes, read at its end through
                        // CurrentAttributes.
                        _metaData.Bounds.MinLat = TtMath.ParseDouble(xr.CurrentAttributes["minlat"]);
                        _metaData.Bounds.MaxLat = TtMath.ParseDouble(xr.CurrentAttributes["maxlat"]);
                        _metaData.Bounds.MinLon = TtMath.ParseDouble(xr.CurrentAttributes["minlon"]);
                        _metaData.Bounds.MaxLon = TtMath.ParseDouble(xr.CurrentAttributes["maxlon"]);
                    break;
                case GpxRecordType.StatDef: {
                        // The statdef's children have already filled _statDef, so its end
                        // registers the definition in StatDictionary and clears it. A statdef end
                        // with no pending definition is still consumed.
                        if (_statDef != null) {
                            // each end element.
                            _inStatDef = false;
                            StatDictionary.DefineCustomStat(_statDef.Key, _statDef.Name,
                                _statDef.TagName, _statDef.TagIndex, _statDef.DateIndex, _statDef.TimeIndex,
                                _statDef.Units, _statDef.Format, _statDef.DefaultValue);
                            _statDef = null;
                        }
                    }
                    break;
                default: 
                    // not dealt with as  meta data.
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Start-element callback: marks the end of metadata and opens statdef and per-point
        /// extension scopes. At each rtept or trkpt it finishes the previous point and uses the
        /// filter to decide whether to start a builder for this one.
        /// </summary>
        public void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes,
            StreamingXmlReader reader)
        {
            var gpxType = NameToType(elementName);

            switch (gpxType) {
                case GpxRecordType.Extensions:
                    // Metadata-level extensions leave _inExtensions false, so their trackee, count
                    // and similar children go to ReadMetaDataForType instead.
                    if (_endMetaData) {
                        _inExtensions = true;
                    }
                    break;
                case GpxRecordType.StatDef:
                    _inStatDef = true;
                    // A statdef opens a fresh definition whether or not metadata has ended.
                    _statDef = new StatDictionary.StatDef();
                    break;
                case GpxRecordType.WayPoint:
                    // Logger plugin has extensions before Wpts. So normally
                    // extensions end meta data. However, if we were to start
                    // using extensions in Wpts, then we need to end meta data
                    // when we see a Wpt too. 
                    _endMetaData = true;
                    break;
                case GpxRecordType.RoutePoint:
                case GpxRecordType.TrackPoint:
                    // These all mean end of meta data, start of records.
                    _endMetaData = true;
                    // The previous point is finished here or at an rtept, trk or trkseg end, not
                    // at its own trkpt end; here a builder needs more than three entries to be
                    // kept.
                    if (_record != null) {
                        if (_record.Count > 3) {
                            _records.Add(_record.Build());
                        }
                        _record = null;
                    }

                    // Positive n: the counter counts down, a builder is made when it reaches 0,
                    // and it is reset to n. Negative -n: the counter counts up, and on reaching 1
                    // the point is skipped and the counter is set to -n, so -2 from 0 skips point
                    // 1, keeps 2 and 3, and skips 4. Zero keeps every point.
                    if (_filterInterval > 0) {
                        _filterCounter--;
                    }
                    else if (_filterInterval < 0) {
                        _filterCounter++;
                    }

                    if (_filterCounter <= 0)
                    {
                        _record = new LogRecordBuilder(_index++, false);
                        if (_filterInterval > 0 && _filterCounter <= 0)
                        {
                            _filterCounter =_filterInterval;
                        }
                    }
                    else if (_filterInterval < 0)
                    {
                        _filterCounter = _filterInterval;
                    }

                    // Skipped points leave _record null, so their coordinates and children are not
                    // read.
                    if (_record != null)
                    {
                        if (attributes.ContainsKey("lat"))
                        {
                            _record.lat = TtMath.ParseDouble(attributes["lat"]);
                        }
                        if (attributes.ContainsKey("lon"))
                        {
                            _record.lon = TtMath.ParseDouble(attributes["lon"]);
                        }
                    }
                    break;
            }
        }

         /// <summary>
         /// End-element callback, which receives the element's text content. The order matters:
         /// metadata first, then the skipped-point check, then statdef handling, then record
         /// fields.
         /// </summary>
         public void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
        {
            var gpxType = NameToType(elementName);
            // Once any point has started, this check is skipped and metadata elements are no
            // longer recognised.
            if (!_endMetaData && ReadMetaDataForType(gpxType, content, reader)) {
                return;
            }

            // _record is null only while the filter skips a point. Any rtept, trk or trkseg that
            // closes before the next point starts is then ignored as well, including the abort in
            // metadata-only mode.
            if (_record == null) {
                // the new style files need to define meta data within an 
                // element, which we will have rolled past.
                return;
            }

            // When in a statdef end element, we want to process custom stats.
            // When not (e.g. from ttx, then we have TtAdditions). 
            if (elementName == "statdef") {
                _inStatDef = false;
                return;
            }

            // Each statdef child fills one field; unrecognised children are ignored, and nothing
            // inside a statdef reaches the current record.
            if (_inStatDef) {
                switch (elementName) {
                    case "key":
                        _statDef.Key = content;
                        break;
                    case "name":
                        _statDef.Name = content;
                        break;
                    case "tag":
                        _statDef.TagName = content;
                        break;
                    case "tagIndex":
                        _statDef.TagIndex = int.Parse(content);
                        break;
                    case "dateIndex":
                        _statDef.DateIndex = int.Parse(content);
                        break;
                    case "timeIndex":
                        _statDef.TimeIndex = int.Parse(content);
                        break;
                    case "units":
                        _statDef.Units = content;
                        break;
                    case "format":
                        _statDef.Format = content;
                        break;
                    case "default":
                        _statDef.DefaultValue = TtMath.ParseDouble(content);
                        break;
                }

                return;
            }

            switch (gpxType) {
                case GpxRecordType.RoutePoint:
                case GpxRecordType.Track:
                case GpxRecordType.TrackSeg:
                    // Closing a route point, track or segment finishes the current builder; more
                    // than two entries are enough to keep it here.
                    _endMetaData = true;
                    if (_metaDataOnly) {
                        // Metadata-only reads stop at the first of these, so points after it are
                        // never parsed.
                        reader.AbortParsing();
                        return;
                    }
                    if (_record.Count > 2) {
                        _records.Add(_record.Build());
                    }
                    // A fresh builder, made with the same flag as the initial one, catches
                    // anything that arrives before the next point.
                    _record = new LogRecordBuilder(_index++, true);
                    break;
                case GpxRecordType.Time:
                    // Time goes to whichever builder is current, so a time before the first point
                    // or between segments lands in a boundary builder.
                    _record.SetDateTime(content);
                    break;
                case GpxRecordType.Extensions:
                    // just in case we have any elements after extensions
                    _inExtensions = false;
                    break;
                case GpxRecordType.WayPoint:
                    // WayPoint type is not marked as meta data any more. The Logger plugin moved
                    // all the meta data to extension elements instead.
                    break;
                default: {
                    // Per-point custom stat values are matched to a definition by element name and
                    // the tagIndex attribute that Serialise writes; values with no tagIndex or no
                    // matching definition are ignored.
                    if (_inExtensions)
                        {
                            // custom stats. 
                            if (reader.CurrentAttributes.ContainsKey("tagIndex")) {
                                var tagIndex = int.Parse(reader.CurrentAttributes["tagIndex"]);

                                StatDictionary.StatDef tag = null;
                                if (StatDictionary.FindTag(elementName, tagIndex, ref tag))
                                {
                                    _record.SetValue(tag.Key, TtMath.ParseDouble(content));
                                }
                            } 
                        }
                    }
                    break;
            }
        }
    }
}
