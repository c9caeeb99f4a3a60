/*
 * Reads and writes GPX files at the path given to the constructor. Every import and export method
 * opens that path with a new streaming XML reader or writer, passes it to a ConvertGpxStream, and
 * closes it when the using block ends. The reading side gives metadata, whole track data, or log
 * records appended to a caller's list. The writing side gives a track, a course or a sample file.
 */
using SelnoRa.Framework;
using System.Collections.Generic;
using System.IO;

namespace SelnoRa.Model
{
    public class ConvertGpx : IGpsDataConverter
    {
        private static readonly string[] _suffixes = { "gpx" };
        /// <summary>
        /// The same path is used for every read and write, and it is set only by the constructor.
        /// </summary>
        private string _gpxFile;

        public static string[] SuffixList // "gpx"
        {
            get { return _suffixes; }
        }
	
        // Construct
        public ConvertGpx(string gpxFile)
        {
            _gpxFile = gpxFile;
        }

        #region IGpsImporter

        public GpsSourceType SourceType { get { return GpsSourceType.GPX; } }

        public TrackMetaData GetTrackMetaData()
        {
            // Each call opens the file again with its own reader, so the methods do not share any
            // parse state.
            using (StreamingXmlReader xr = new StreamingXmlReader(_gpxFile))
            {
                ConvertGpxStream converter = new ConvertGpxStream();
                return converter.ReadMetaData(xr);
            }
        }

        public TrackData ConvertToTrackData(TrackSplitMode splitMode)
        {
            TrackData trkData;
            using (StreamingXmlReader xr = new StreamingXmlReader(_gpxFile))
            {
                ConvertGpxStream converter = new ConvertGpxStream();
                // The path goes in with the File source type, so the track data is tagged with the
                // file it came from.
                trkData = converter.ConvertToTrackData(xr, TrackData.GpsSource.File, _gpxFile, splitMode);
            }
            return trkData;
        }

        public void ReadGpsData(TrackMetaData metaData, List<LogRecord> records)
        {
            using (StreamingXmlReader xr = new StreamingXmlReader(_gpxFile))
            {
                ConvertGpxStream converter = new ConvertGpxStream();
                converter.ReadGpsData(xr, metaData, records);
                // Returning from inside the using block still disposes the reader before control
                // leaves the method.
                return;
            }
        }
        #endregion

        #region IGpsExporter
        /// <summary>
        /// This always returns true, because ConvertFromTrackData below writes GPX for any track.
        /// </summary>
        public bool CanConvertFromTrackData() { return true; }

        public void ConvertFromTrackData(TrackData trackData)
        {
            using (StreamingXmlWriter xw = new StreamingXmlWriter(_gpxFile))
            {
                // The false argument differs from the TTX export, which passes true for tracks
                // embedded in the TTX file.
                ConvertGpxStream.Serialise(trackData, xw, Settings.MaxExportRecords , false);
            }
        }

        public void WriteCourse(EventData eventData)
        {
            // Writes only the course to the GPX file, replacing any existing track content.
            using (StreamingXmlWriter xw = new StreamingXmlWriter(_gpxFile))
            {
                ConvertGpxStream.SerialiseCourse(eventData, xw);
            }
        }
        #endregion

        public void CreateSampleFile()
        {
            // A sample file is written to the same path that the other methods read, so later
            // imports on this instance read the sample.
            using (StreamingXmlWriter xw = new StreamingXmlWriter(_gpxFile))
            {
                ConvertGpxStream.CreateSampleFile(xw);
            }
        }
    }
}
