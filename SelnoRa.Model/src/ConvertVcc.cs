/*
 * Converts a VCC XML track file into log records and track metadata by acting as the delegate that
 * a StreamingXmlReader calls back during parsing. Each public entry point opens a reader on the
 * file, sets the shared fields _metaData, _records and _metaDataOnly, registers this object for
 * the root element and parses. ReadXmlStartElement and ReadXmlEndElement then fill those fields.
 * FinalizeMetaData runs after the parse and merges the collected sailor and boat strings into a
 * trackee string. A metadata-only pass stops parsing at the Trackpoints element, so point data is
 * skipped, and writing VCC files is not supported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Parse state lives in instance fields that the XML callbacks read and write, so the callbacks
    /// only work after one of the read methods has set those fields.
    /// </summary>
    public class ConvertVcc : IGpsDataConverter, XmlDelegate
    {
        private string _vccFile;
        private TrackMetaData _metaData;
        private bool _metaDataOnly;
        private List<LogRecord> _records;

        /// <summary>
        /// Suffixes are given without a leading dot; _suffixes holds the single entry "vcc".
        /// </summary>
        public static string[] SuffixList
        {
            get
            {
                return _suffixes;
            }
        }

        public GpsSourceType SourceType
        {
            get { return GpsSourceType.VCC; }
        }

        public ConvertVcc(string vccFile)
        {
            _vccFile = vccFile;
        }

        /// <summary>
        /// Uses a reader of its own that is disposed when the metadata pass ends, so it needs no
        /// reader supplied from outside.
        /// </summary>
        public TrackMetaData GetTrackMetaData()
        {
            using (StreamingXmlReader xr = new StreamingXmlReader(_vccFile))
            {
                return ReadMetaData(xr);
            }
        }

        public TrackData ConvertToTrackData(TrackSplitMode splitMode)
        {
            TrackData trackData;

            using (StreamingXmlReader xr = new StreamingXmlReader(_vccFile))
            {
                trackData = ConvertToTrackData(xr, TrackData.GpsSource.File, _vccFile, splitMode);
            }

            return trackData;
        }

        public void ReadGpsData(TrackMetaData metaData, List<LogRecord> records)
        {
            using (StreamingXmlReader xr = new StreamingXmlReader(_vccFile))
            {
                ReadGpsData(xr, metaData, records);
            }
        }

        /// <summary>
        /// Parses into a fresh metadata object and record list, then builds the TrackData from the
        /// records. The trackee comes from metaData.Trackee, which keeps its TrackMetaData default
        /// when the file has no sailor or boat info.
        /// </summary>
        public TrackData ConvertToTrackData(StreamingXmlReader xr, TrackData.GpsSource gpsSource, string sourceFile, TrackSplitMode splitMode)
        {
            TrackMetaData metaData = new TrackMetaData();
            List<LogRecord> records = new List<LogRecord>();
            ReadGpsData(xr, metaData, records);

            TrackData trackData = new TrackData(gpsSource, sourceFile, records, splitMode);

            Trackee trackee = new Trackee(metaData.Trackee);
            trackData.Trackee = trackee;

            return trackData;
        }

        public void ReadGpsData(StreamingXmlReader xr, TrackMetaData metaData, List<LogRecord> records)
        {
            // The bounds are reset before parsing so that the Min/Max latitude and longitude end
            // elements overwrite them with the file's values.
            metaData.Bounds.Initialize();
            _metaData = metaData;

            // The caller owns the list, and it is emptied first, so records from an earlier call
            // do not mix in. The fields must be set before Parse because the callbacks read them.
            records.Clear();
            _records = records;
            _metaDataOnly = false;

            xr.RegisterDelegate(this, "VelocitekControlCenter");
            xr.Parse();
            FinalizeMetaData();
        }

        public bool CanConvertFromTrackData()
        {
            return false;
        }

        public void ConvertFromTrackData(TrackData trackData)
        {
            throw new NotImplementedException("SelnoRa does not support creation of VCC files");
        }

        private string _name = string.Empty;
        private string _details = string.Empty;
        private int _index;

        /// <summary>
        /// Same setup as ReadGpsData, but with _metaDataOnly set, so parsing stops at Trackpoints
        /// and _records is never touched.
        /// </summary>
        private TrackMetaData ReadMetaData(StreamingXmlReader xr)
        {
            _metaData = new TrackMetaData();
            _metaData.Bounds.Initialize();
            _metaDataOnly = true;

            xr.RegisterDelegate(this, "VelocitekControlCenter");
            xr.Parse();
            FinalizeMetaData();

            return _metaData;
        }

        /// <summary>
        /// Dispatches on the element name, and missing attributes are simply skipped. int.Parse
        /// below throws on a non-numeric numberTrkpts.
        /// </summary>
        public void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader)
        {
            if (elementName == "CapturedTrack")
            {
                if (attributes.ContainsKey("numberTrkpts"))
                {
                    _metaData.Count = int.Parse(attributes["numberTrkpts"]);
                }
            }
            else if (elementName == "SailorInfo")
            {
                string firstName = "";
                string lastName = "";

                if (attributes.ContainsKey("firstName"))
                {
                    firstName = attributes["firstName"];
                }
                if (attributes.ContainsKey("lastName"))
                {
                    lastName = attributes["lastName"];
                }
                // For example, firstName "Ann" with no lastName gives "Ann " and trims to "Ann".
                // If neither attribute is present, the result is empty.
                _name = (firstName + " " + lastName).Trim();
            }
            else if (elementName == "BoatInfo")
            {
                string boatName = "";
                string sailNumber = "";

                if (attributes.ContainsKey("boatName"))
                {
                    boatName = attributes["boatName"];
                }
                if (attributes.ContainsKey("sailNumber"))
                {
                    sailNumber = attributes["sailNumber"];
                }
                _details = (boatName + " " + sailNumber).Trim();
            }
            else if (elementName == "Trackpoints")
            {
                // abort if we are only reading out the metadata
                if (_metaDataOnly)
                {
                    // Ends the parse before any Trackpoint element is seen. This is safe because
                    // the bounds and sailor info have already been handled by then.
                    reader.AbortParsing();
                }
            }
            else if (elementName == "Trackpoint")
            {
                // _index counts every Trackpoint, including dropped ones. The second argument is
                // true only while no record has been added yet.
                LogRecordBuilder builder = new LogRecordBuilder(_index++, _records.Count == 0);

                // Counts the three required attributes (dateTime, latitude, longitude). Heading is
                // optional and not counted.
                int elementsFound = 0;

                if (attributes.ContainsKey("dateTime"))
                {
                    builder.SetDateTime(attributes["dateTime"]);
                    elementsFound++;
                }

                if (attributes.ContainsKey("heading"))
                {
                    builder.Bearing = TtMath.ParseDouble(attributes["heading"]);
                }

                if (attributes.ContainsKey("latitude"))
                {
                    builder.lat = TtMath.ParseDouble(attributes["latitude"]);
                    elementsFound++;
                }

                if (attributes.ContainsKey("longitude"))
                {
                    builder.lon = TtMath.ParseDouble(attributes["longitude"]);
                    elementsFound++;
                }

                // if we found the required elements, add it.
                if (elementsFound == 3)
                {
                    _records.Add(builder.Build());
                }
            }
        }
        /// <summary>
        /// Bounds come from element text, not attributes, so they are set as each closing tag is
        /// reached.
        /// </summary>
        public void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
        {
            if (elementName == "MinLatitude")
            { _metaData.Bounds.MinLat = TtMath.ParseDouble(content); }
            else if (elementName == "MaxLatitude")
            { _metaData.Bounds.MaxLat = TtMath.ParseDouble(content); }
            else if (elementName == "MinLongitude")
            { _metaData.Bounds.MinLon = TtMath.ParseDouble(content); }
            else if (elementName == "MaxLongitude")
            { _metaData.Bounds.MaxLon = TtMath.ParseDouble(content); }
        }

        private void FinalizeMetaData()
        {
            // If only boat info exists, it becomes the name. For example, name "" and details "Sea
            // 42" give name "Sea 42" and details "".
            if (string.IsNullOrEmpty(_name) && !string.IsNullOrEmpty(_details))
            {
                _name = _details;
                _details = "";
            }

            // With neither sailor nor boat info, _metaData.Trackee is left unchanged.
            if (!string.IsNullOrEmpty(_name))
            {
                Trackee trackee = new Trackee(_name);

                if (!string.IsNullOrEmpty(_details))
                {
                    trackee.Details = _details;
                }
                _metaData.Trackee = trackee.ToString();
            }
        }

        private static readonly string[] _suffixes = { "vcc" };
    }
}
