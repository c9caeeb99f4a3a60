/*
 * Holds a named line of latitude/longitude points with a colour chosen by index from the shared
 * LandMarks.Colors table. The public constructor turns a colour name into that index through
 * MatchColor, whereas New takes the index directly. WithName and WithColor build new values around
 * the same point list. Lat and Lon pick a representative position from the first, middle and last
 * points, which ToArray and ToString format, and Save writes the name, colour text and all points
 * as attributes of one XML element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    public struct LandMarkPath : ILandMark, IComparable<ILandMark>
    {
        private string mName;
        private int mColorIx;
        /// <summary>
        /// The list is held by reference: New, WithName, WithColor and Points all pass on or expose
        /// this same instance, so changes made through one landmark show in its copies.
        /// </summary>
        private List<LatLon> mPoints;

        public LandMarkPath(string aName, string aColor, List<LatLon> aPoints)
        {
            mName = aName;
            // A struct constructor must assign every field before calling an instance method, so
            // mColorIx gets a placeholder here before MatchColor sets it.
            mColorIx = 0;
            mPoints = aPoints;
            MatchColor(aColor);
        }

        public static LandMarkPath New(string aName, int aColor, List<LatLon> aPoints)
        {
            LandMarkPath lm = new LandMarkPath();
            lm.mName = aName;
            // The index is stored as given, and Color later looks it up in LandMarks.Colors, so it
            // must lie within that array.
            lm.mColorIx = aColor;
            lm.mPoints = aPoints;
            return lm;
        }

        public string Type { get { return "Path"; } }
        public bool IsEmpty { get { return string.IsNullOrEmpty(mName) || mPoints == null || mPoints.Count == 0; } }
        public string Name { get { return mName; } }
        public IList<LatLon> Points { get { return mPoints; } }
        /// <summary>
        /// These four read the first or last point directly and need at least one point, because on
        /// an empty list the indexer throws.
        /// </summary>
        public double FirstLat { get { return mPoints[0].Lat; } }
        public double LastLat { get { return mPoints[mPoints.Count - 1].Lat; } }
        public double FirstLon { get { return mPoints[0].Lon; } }
        public double LastLon { get { return mPoints[mPoints.Count - 1].Lon; } }

        /// <summary>
        /// With three or more points the result averages the first point, the middle one at index
        /// Count/2 and the last, so 5 points use indices 0, 2 and 4, and 4 points use 0, 2 and 3. A
        /// null or empty list gives 0.
        /// </summary>
        public double Lat
        {
            get
            {
                if (mPoints == null || mPoints.Count == 0)
                    return 0;

                if (mPoints.Count == 1)
                    return mPoints[0].Lat;

                if (mPoints.Count == 2)
                    return (mPoints[0].Lat + mPoints[mPoints.Count-1].Lat) / 2;

                // Lat is average of first, middle, and last, just to be a little bit more like the middle
                return (mPoints[0].Lat + mPoints[mPoints.Count / 2].Lat + mPoints[mPoints.Count - 1].Lat) / 3;
            }
        }

        /// <summary>
        /// Mirrors Lat on longitude, including 0 for a null or empty list.
        /// </summary>
        public double Lon
        {
            get
            {
                if (mPoints == null || mPoints.Count == 0)
                    return 0;

                if (mPoints.Count == 1)
                    return mPoints[0].Lon;

                if (mPoints.Count == 2)
                    return (mPoints[0].Lon + mPoints[mPoints.Count - 1].Lon) / 2;

                // Lon is average of first, middle, and last, just to be a little bit more like the middle
                return (mPoints[0].Lon + mPoints[mPoints.Count / 2].Lon + mPoints[mPoints.Count - 1].Lon) / 3;
            }
        }

        public string Color { get { return LandMarks.Colors[mColorIx]; } }
        public int ColorIx { get { return mColorIx; } }

        private void MatchColor(string aColor)
        {
            // Both sides are lowercased, so Red matches red, and a name with no match falls back
            // to index 0.
            for (int i = 0; i < LandMarks.Colors.Length; i++)
                if (LandMarks.Colors[i].ToLower().Equals(aColor.ToLower()))
                {
                    mColorIx = i;
                    return;
                }
            mColorIx = 0;
        }

        public string[] ToArray()
        {
            return new string[] { Type, Name, TtMath.FormatLatitude(Lat), TtMath.FormatLongitude(Lon), Color };
        }

        public override string ToString()
        {
            return "Path " + Name + ", " + TtMath.FormatLatitude(Lat) + ", " + TtMath.FormatLongitude(Lon) + ", " + Color;
        }

        public ILandMark WithName(string aName)
        {
            return New(aName, mColorIx, mPoints);
        }

        public ILandMark WithColor(string color)
        {
            // p is a local copy, so MatchColor changes p and leaves this landmark's own index
            // untouched, and an unknown name leaves index 0.
            LandMarkPath p = New(mName, 0, mPoints);
            p.MatchColor(color);
            return p;
        }

        public void Save(StreamingXmlWriter aXw)
        {
            aXw.WriteStartElement("LandMarkPath");
            aXw.WriteAttributeString("Name", Name);
            aXw.WriteAttributeString("Color", Color);
            aXw.WriteAttributeString("Points", SavePointsToString());
            aXw.WriteEndElement();
        }

        private string SavePointsToString()
        {
            StringBuilder sb = new StringBuilder();
            // Each point becomes lat,lon with eight decimals followed by a space, e.g. (1.5, 2)
            // gives 1.50000000,2.00000000 with a trailing space, and an empty list gives an empty
            // string.
            foreach (LatLon p in mPoints)
            {
                sb.Append(p.Lat.ToString("F8", TtMath.NumberFormat));
                sb.Append(",");
                sb.Append(p.Lon.ToString("F8", TtMath.NumberFormat));
                sb.Append(" ");
            }
            return sb.ToString();
        }

        public int CompareTo(ILandMark other)
        {
            // Orders by name only, so paths with equal names but different points compare as
            // equal.
            return mName.CompareTo(other.Name);
        }
    }
}
