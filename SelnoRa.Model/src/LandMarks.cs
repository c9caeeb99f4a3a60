using System;
using System.Collections.Generic;
using System.Linq;
using SelnoRa.Framework;
using System.Xml;

namespace SelnoRa.Model
{
    /// <summary>
    /// Comprehensive container class - holds a complete LandMark list
    /// </summary>
    public class LandMarks : XmlDelegate
    {
        /// <summary>
        /// Defines an array of color name strings suitable for LandMark way point colors
        /// </summary>
        private static readonly string[] _colors = { "SteelBlue", "Green", "Red", "DimGray",  "White", "Orange" };
        /// <summary>
        /// The array itself is returned, not a copy, so callers can change the shared color list.
        /// </summary>
        public static string[] Colors { get { return _colors; } }

        /// <summary>
        /// The latitude of the current Landmark - used when parsing Landmarks.xml
        /// </summary>
        private double _lat;

        /// <summary>
        /// Landmark List
        /// </summary>
        private List<ILandMark> _landMarks = new List<ILandMark>();

        /// <summary>
        /// Latitude/Longitude tolerance
        /// </summary>
        private const double tolerance = 0.05;

        #region KML import

        /// <summary>
        /// True if importing KML
        /// </summary>
        private bool _kmlImportMode;

        /// <summary>
        /// File parsing KML Element state
        /// </summary>
        private KmlElement _kmlElemType;
        protected enum KmlElement
        {
            None = 0,
            PlaceMark,
            Point
        }

        /// <summary>
        /// KML current folder
        /// </summary>
        private string _kmlCurrentFolder;

        /// <summary>
        /// KML Placemark name
        /// </summary>
        private string _kmlName;

        /// <summary>
        /// KML path string
        /// </summary>
        private string _kmlPathString;

        /// <summary>
        /// True when Kml file contains a Folder with a name of interest
        /// </summary>
        private bool _kmlEligibleFolder;

        #endregion

        #region Serialization

        /// <summary>
        /// Serialisation method which outputs XML to a StreamingXmlWriter instance.
        /// </summary>
        /// <param name="xw">The StreamingXmlWriter instance.</param>
        public void Serialise(StreamingXmlWriter xw)
        {
            Serialise(xw, _landMarks);
        }

        /// <summary>
        /// Serialisation method which outputs XML to a StreamingXmlWriter instance.
        /// </summary>
        /// <param name="xw">The StreamingXmlWriter instance.</param>
        public static void Serialise(StreamingXmlWriter xw, List<ILandMark> landMarks)
        {
            xw.WriteStartElement("LandMarks");
            foreach (ILandMark landMark in landMarks)
            {
                // Output all landmarks within this latitude
                xw.WriteStartElement("Lat");
                // Each landmark gets its own Lat wrapper element with the latitude in fixed
                // eight-decimal invariant-style format; the reader takes the latitude from this
                // wrapper, not from the LandMark element.
                xw.WriteAttributeString("Lat", landMark.Lat.ToString("F8", TtMath.NumberFormat));
                // Save must write the LandMark element with Name, Lon and Color attributes,
                // because ReadXmlStartElement expects exactly those keys.
                landMark.Save(xw);
                xw.WriteEndElement();
            }
            xw.WriteEndElement();
        }
        #endregion

        #region deserialization
        /// <summary>
        /// Deserialisation method which parses style XML from a StreamingXmlReader instance.
        /// </summary>
        /// <param name="xr">The StreamingXmlReader instance.</param>
        public void ImportFromXmlReader(StreamingXmlReader xr)
        {
            // A reader shared with the KML path keeps this flag; it has to be cleared so that
            // Lat/LandMark elements are parsed as the native format.
            _kmlImportMode = false;
            // This uses the caller's reader, which is already positioned, so the file is not
            // opened or disposed here.
            xr.RegisterAndUseDelegate(this, "LandMarks");
        }

        /// <summary>
        /// Read landmark file
        /// </summary>
        /// <param name="xmlFile">Landmarks file</param>
        public void ImportFromXmlFile(string xmlFile)
        {
            _kmlImportMode = false;
            using (StreamingXmlReader xr = new StreamingXmlReader(xmlFile))
            {
                xr.RegisterDelegate(this, "LandMarks");
                xr.Parse();
            }
        }

        /// <summary>
        /// Read KML Landmark file:
        /// 
        /// Placemarks are taken from all folders except those named "Sightseeing",
        /// "Before Race", "Post Race", "Track" and folders whose names start with "Leg".
        ///
        /// </summary>
        /// <param name="kmlFile">The file to parse.</param>
        public void ImportFromKmlFile(string kmlFile)
        {
            // All KML parse state is reset before each import so that a folder or placemark left
            // over from an earlier file cannot leak into this one.
            _kmlEligibleFolder = false;
            _kmlElemType = KmlElement.None;
            _kmlCurrentFolder = null;
            _kmlName = null;
            _kmlPathString = null;
            _kmlImportMode = true;

            using (StreamingXmlReader xr = new StreamingXmlReader(kmlFile))
            {
                xr.RegisterDelegate(this, "kml");
                xr.Parse();
            }
        }
        #endregion

        /// <summary>
        /// Add landmark
        /// </summary>
        public void Add(ILandMark landMark)
        {
            // Empty landmarks are dropped without any message. This also keeps Rename from
            // inserting an empty entry after it has already deleted the old one.
            if (landMark.IsEmpty)
                return;

            // Deleting first means a name is replaced, not duplicated. If the name is already
            // duplicated, only the copy nearest to the new position is removed.
            Delete(landMark);
            _landMarks.Add(landMark);
            // The list is kept in ILandMark's own sort order, which SortedLandmarks does not use.
            // It is re-sorted on every insert, so loading n landmarks does n sorts.
            SortLandMarks();
        }

        /// <summary>
        /// Re-sort landmarks
        /// </summary>
        private void SortLandMarks()
        {
            _landMarks.Sort();
        }

        /// <summary>
        /// Rename Landmark
        /// </summary>
        /// <param name="landMark">Landmark to rename</param>
        /// <param name="newName">New name</param>
        /// <returns></returns>
        public ILandMark Rename(ILandMark landMark, string newName)
        {
            // The old entry is found by name, so it is removed before the renamed copy is added.
            // If newName is already taken, Add then deletes one of the landmarks with that name.
            ILandMark lm = landMark.WithName(newName);
            Delete(landMark);
            Add(lm);
            return lm;
        }

        /// <summary>
        /// Delete Landmark
        /// </summary>
        /// <param name="landMark">Landmark to be deleted</param>
        /// <returns>True if successfully deleted</returns>
        /// <remarks>
        /// Landmarks with identical names are only possible with the original tab separated format file.
        /// The same name may appear there several times with different coordinates; these are errors,
        /// not new landmarks for different locations.
        /// </remarks>
        public bool Delete(ILandMark landMark)
        {
            List<int> matches = new List<int>();
            int i;
            // Build a list of indices which match name
            for (i = 0; i < _landMarks.Count; i++)
            {
                // Names are compared with ordinal, case-sensitive string equality.
                if (_landMarks[i].Name == landMark.Name)
                    matches.Add(i);
            }
            if (matches.Count == 0)
                return false;

            if (matches.Count == 1)
            {
                // The easy case - there is only one landmark of that name
                _landMarks.RemoveAt(matches[0]);
                return true;
            }

            // Figure out which of these is the closest to the given landmark and delete that one
            int idx = FindClosestMatch(landMark, matches);
            _landMarks.RemoveAt(idx);
            return true;
        }

        /// <summary>
        /// Find the closest landmark to the given landmark in the given list of indices
        /// </summary>
        /// <param name="landMark">The landmark to match</param>
        /// <param name="matches">List of indices</param>
        /// <returns>Index of landmark closest to specified position</returns>
        private int FindClosestMatch(ILandMark landMark, List<int> matches)
        {
            double distance = double.MaxValue;
            // The first match wins a tie, because the comparison is strict; the loop always picks
            // some index because the starting distance is MaxValue.
            int k = 0;

            foreach (int i in matches)
            {
                ILandMark lm = _landMarks[i];
                double d = TtMath.ComputeDistance(landMark.Lat, landMark.Lon, lm.Lat, lm.Lon);
                if (d < distance)
                {
                    distance = d;
                    k = i;
                }
            }
            return k;
        }

        /// <summary>
        /// Test for the existence of a landmark of the given name
        /// </summary>
        /// <param name="name">The landmark name to test</param>
        /// <returns></returns>
        public bool Exists(string name)
        {
            foreach (ILandMark lm in _landMarks)
            {
                if (lm.Name == name)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a list of landmarks that are within the given track bounds
        /// </summary>
        /// <param name="bounds">Trackbounds to test</param>
        /// <returns>List of landmarks</returns>
        /// <remarks>
        /// This includes a 0.05 degree tolerance.
        /// </remarks>
        public List<ILandMark> FindLandMarks(TrackBounds bounds)
        {
            List<ILandMark> lms = new List<ILandMark>();
            foreach (ILandMark lm in _landMarks)
            {
                // These latitude checks repeat the test in MatchLatLon and only skip its call
                // early.
                if (lm.Lat < bounds.MinLat - tolerance)
                    continue;
                if (lm.Lat > bounds.MaxLat + tolerance)
                    continue;
                // The tolerance is 0.05 degrees on each side and in each axis. For example, bounds
                // with latitude 50.00 to 50.10 accept latitudes strictly between 49.95 and 50.15.
                if (MatchLatLon(bounds, lm.Lat, lm.Lon))
                    lms.Add(lm);
            }
            return lms;
        }

        /// <summary>
        /// Return a list of landmarks which is sorted by name
        /// </summary>
        public List<ILandMark> SortedLandmarks
        {
            get
            {
                // Make a copy
                List<ILandMark> lms = new List<ILandMark>(_landMarks);

                // Sort by name
                return lms.OrderBy(LM => LM.Name).ToList();
            }
        }

        /// <summary>
        /// Landmark List
        /// </summary>
        public List<ILandMark> Content
        {
            // The live list is returned; adding to it directly skips the empty-landmark check,
            // duplicate removal and sorting.
            get { return _landMarks; }
        }

        #region Private methods

        private bool MatchLatLon(TrackBounds bounds, double lat, double lon)
        {
            // The bounds are exclusive, so a point exactly on a bound plus tolerance is rejected.
            bool isLatMatch = (lat >  bounds.MinLat - tolerance && lat < bounds.MaxLat + tolerance);
            if (isLatMatch && lon > bounds.MinLon - tolerance && lon < bounds.MaxLon + tolerance)
                return true;
            return false;
        }


        #endregion

        #region XmlReader handler

        /// <summary>
        /// An override implementation which captures landmark
        /// data as a Landmarks file is parsed.
        /// </summary>
        /// <param name="elementName">Element Name</param>
        /// <param name="attributes">Element Attributes</param>
        /// <param name="reader">Xml Reader</param>
        public void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader)
        {
            if (_kmlImportMode)
            {
                ReadKmlStartElement(elementName, attributes, reader);
                return;
            }

            // A Lat element must come before its LandMark children; a LandMark with no Lat before
            // it takes the previous latitude, or 0 if there was none.
            if (elementName == "Lat")
            {
                _lat = TtMath.ParseDouble(attributes["Lat"]);
                return;
            }
            if (elementName == "LandMark")
            {
                // A missing Name, Lon or Color attribute makes the dictionary indexer throw
                // KeyNotFoundException.
                string name = attributes["Name"];
                double lon = TtMath.ParseDouble(attributes["Lon"]);
                string col = attributes["Color"];
                Add(LandMark.NewWithColorString(name, _lat, lon, col));
            }
        }

        /// <summary>
        /// End Element
        /// </summary>
        /// <param name="elementName">Element Name</param>
        /// <param name="content">Element Content</param>
        /// <param name="reader">Xml Reader</param>
        public void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
        {
            if (_kmlImportMode)
                ReadKmlEndElement(elementName, content, reader);
        }
        #endregion

        #region KML

        private void ReadKmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader)
        {
            if (elementName == "Folder")
            {
                // Each new Folder clears the folder name so that the next name end-element is
                // taken as this folder's name. Nested folders therefore reset the state of the
                // outer folder.
                _kmlEligibleFolder = false;
                _kmlCurrentFolder = null;
                _kmlElemType = KmlElement.None;
                return;
            }

            // A Placemark only counts inside an eligible folder, and a Point only counts inside a
            // Placemark that counts.
            if (_kmlEligibleFolder && elementName == "Placemark")
            {
                _kmlElemType = KmlElement.PlaceMark;
            }
            else if (_kmlElemType != KmlElement.None && elementName == "Point")
            {
                _kmlElemType = KmlElement.Point;
            }
        }

        private void ReadKmlEndElement(string elementName, string content, StreamingXmlReader reader)
        {
            // The first name element after a Folder opens is the folder's name. Name elements that
            // come before any Folder, such as a Document name, are also taken as a folder name,
            // because the folder name starts as null.
            if (elementName == "name" && _kmlCurrentFolder == null)
            {
                // Parse current folder
                _kmlCurrentFolder = content;

                switch (_kmlCurrentFolder)
                {
                    case "Sightseeing":
                    case "Before Race":
                    case "Post Race":
                    case "Track":
                        _kmlEligibleFolder = false;
                        break;
                    default:
                        _kmlEligibleFolder = true;
                        break;
                }

                // Names starting with "Leg" are excluded only when they are longer than three
                // characters, so a folder named exactly "Leg" is still eligible. The match is
                // case-sensitive.
                if (_kmlEligibleFolder && _kmlCurrentFolder.Length > 3 && _kmlCurrentFolder.Substring(0, 3) == "Leg")
                    _kmlEligibleFolder = false;

                if (!_kmlEligibleFolder)
                    _kmlElemType = KmlElement.None;
            }
            else if (_kmlEligibleFolder && elementName == "name")
            {
                // Scan placemark name
                _kmlName = content;
            }
            else if (elementName == "Placemark")
            {
                // We've reached the end of PlaceMark array which needs to be re-encoded into lat/lon
                if (_kmlElemType == KmlElement.Point)
                {
                    // KML coordinates are written as "lon,lat[,alt]", so the longitude comes
                    // first. For "-1.30,50.76,0" the result is lat 50.76 and lon -1.30. If a Point
                    // has no coordinates, the path string from the previous placemark is used, or
                    // it is null on the first one.
                    string[] path = _kmlPathString.Split(',');
                    if (path.Length > 1)
                    {
                        double lon = TtMath.ParseDouble(path[0]);
                        double lat = TtMath.ParseDouble(path[1]);
                        // Landmarks imported from KML are always given the color White.
                        Add(LandMark.NewWithColorString(_kmlName, lat, lon, "White"));
                    }
                }

                _kmlElemType = KmlElement.None;
            }
            else if (_kmlElemType != KmlElement.None && elementName == "coordinates")
            {
                // Assuming a new point 
                _kmlPathString = content;
            }
            else if (elementName == "kml")
            {
                // Import mode is switched off at the closing kml element, so later XML reads
                // through this delegate use the native landmark format.
                _kmlImportMode = false;
            }
        }
        #endregion
    }
}
