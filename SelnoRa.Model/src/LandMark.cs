/*
 * A value type for a named map mark with a latitude, longitude and color, where the color is held
 * as an index into LandMarks.Colors. Fields are set only through the two static factories:
 * NewWithColorString resolves a color name to its index, while NewWithColorIx stores the index as
 * given. WithName and WithColor return new marks rather than changing this one.
 */
using System;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    public struct LandMark : ILandMark, IComparable<ILandMark>
    {
        string _name;
        double _lat;
        double _lon;
        int _colorIx;

        public static LandMark NewWithColorString(string name, double lat, double lon, string color)
        {
            var self = new LandMark();
            self._name = name;
            self._lat = lat;
            self._lon = lon;
            self._colorIx = 0;
            self.MatchColor(color);
            return self;
        }
        public static LandMark NewWithColorIx(string name, double lat, double lon, int colorIx)
        {
            return new LandMark()
            {
                _name = name,
                _lat = lat,
                _lon = lon,
                _colorIx = colorIx,
            };
        }

        public string Type { get { return "Mark"; } }
        /// <summary>
        /// A mark is empty when it has no name, a latitude above 90 or a longitude above 180, so a
        /// latitude of 91.0 makes it empty. A default struct is empty because _name is null.
        /// </summary>
        public bool IsEmpty { get { return String.IsNullOrEmpty(_name) || _lat > 90.0 || _lon > 180.0; } }
        public string[] ToArray()
        {
            return new string[] { Type, Name, TtMath.FormatLatitude(Lat), TtMath.FormatLongitude(Lon), Color };
        }
        public string Name { get { return _name; } }
        public double Lat { get { return _lat; } }
        public double Lon { get { return _lon; } }
        /// <summary>
        /// The index is used directly. NewWithColorIx does not check it, so an index outside LandMarks.Colors
        /// throws here.
        /// </summary>
        public string Color { get { return LandMarks.Colors[_colorIx]; } }
        public int ColorIx { get { return _colorIx; } }

        public void Save(StreamingXmlWriter xw)
        {
            xw.WriteStartElement("LandMark");
            xw.WriteAttributeString("Name", Name);
            // Coordinates get eight decimals and use TtMath.NumberFormat instead of the current
            // culture's format.
            xw.WriteAttributeString("Lat", Lat.ToString("F8", TtMath.NumberFormat));
            xw.WriteAttributeString("Lon", Lon.ToString("F8", TtMath.NumberFormat));
            xw.WriteAttributeString("Color", Color);
            xw.WriteEndElement();
        }
        void MatchColor(string color)
        {
            for (int ix = 0; ix < LandMarks.Colors.Length; ix++)
            {
                // Both sides are lowered, so 'steelblue' matches 'SteelBlue'. The first match
                // wins, and an unknown name falls back to index 0.
                if (LandMarks.Colors[ix].ToLower().Equals(color.ToLower()))
                {
                    _colorIx = ix;
                    return;
                }
            }
            _colorIx = 0; // default SteelBlue
        }
        public override string ToString()
        {
            return Name + ", " + TtMath.FormatLatitude(Lat) + ", " + TtMath.FormatLongitude(Lon) + ", " + Color;
        }

        public ILandMark WithName(string name)
        {
            return NewWithColorIx(name, _lat, _lon, _colorIx);
        }

        public ILandMark WithColor(string color)
        {
            return NewWithColorString(_name, _lat, _lon, color);
        }

        public int CompareTo(ILandMark other)
        {
            // Orders by name alone, using culture-sensitive string comparison, so marks that share
            // a name compare as equal whatever their position or color.
            return _name.CompareTo(other.Name);
        }
    }
}
