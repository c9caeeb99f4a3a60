/*
 * Builds an XML document of an event's name, course, trackees and per-leg track records, then runs
 * an XSL stylesheet over it to produce KML for the path given at construction. Trackees are
 * written once, named track1, track2 and so on in ActiveTracks order, and each leg pass then
 * writes records under the same names, so both passes must walk the tracks in the same order. A
 * path marked as compressed throws before any transform runs.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    public class ConvertKml
    {
        #region Private data

        private string _kmlFile;
        private bool _isCompressed;

        static public string[] SuffixList
        {
            get
            {
                return _suffixes;
            }
        }

        #endregion
        #region Static data
        private static readonly string[] _suffixes = new string[] { "kml" };
        private static readonly string _xslFile = "ConvertKml.xsl";
        #endregion
        #region Creation
        public ConvertKml(string kmlFile)
        {
            _kmlFile = kmlFile;
            // Any 'z' in the extension, in either case, marks compression: ".kmz" gives true,
            // ".kml" false, and a path with no extension gives false.
            _isCompressed = Path.GetExtension(_kmlFile).ToLower().Contains("z");
        }
        #endregion

        #region Public methods
        public string ConvertFromTrackData(string eventName, TrackDataList trackDataList)
        {
            XmlDocument doc = new XmlDocument();

            XmlDocTrackData docTrackData = new XmlDocTrackData(doc, trackDataList.EventType);
            docTrackData.WriteDocumentName(eventName);
            if (trackDataList.EventData != null)
            {
                docTrackData.WriteCourse(trackDataList.EventData);
            }
            int maxLegs = 0;
            int trackIndex = 0;
            TrackData[] allTracks = trackDataList.ActiveTracks();
            foreach (TrackData trackData in allTracks)
            {
                Track track = trackData.CurrentTrack;
                int legs = track.Legs.Count;
                if (legs > maxLegs)
                    maxLegs = legs;
                docTrackData.WriteTrackee("track" + (++trackIndex), trackData.Trackee);
            }
            // The loop runs one pass beyond the largest leg count: with tracks of 2 and 3 legs,
            // maxLegs is 3, legs 0 to 3 are written and NewLeg is told there are 4.
            for (int leg = 0; leg < maxLegs + 1; leg++)
            {
                docTrackData.NewLeg(leg, maxLegs+1);
                // Restarting the counter gives each track the same name it got in the trackee
                // pass.
                trackIndex = 0;
                foreach (TrackData trackData in allTracks)
                {
                    string trackName = "track" + (++trackIndex);
                    docTrackData.WriteTrackRecords(trackName, trackData, leg);
                }
            }
            if (_isCompressed)
            {
                // It's tempting, but there's no support in the .NET Framework for compressing an XML file.
                // This would need to be added with either 3rd party support, the '#ziplib' open-source library
                // or direct calls to the Win32 API is one option.
                throw new NotImplementedException("SelnoRa is not able to create compressed KMZ files");
            }
            // The path goes in by ref, so the string returned is whatever Transform leaves in it.
            string retVal = _kmlFile;
            XslTransformer.Transform(doc, TrackLibrary.InstallPath + _xslFile, ref retVal);
            return retVal;
        }
        #endregion
    }
}
