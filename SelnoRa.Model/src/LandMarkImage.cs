/*
 * Describes an image laid over a map area bounded by north, south, east and west coordinates plus
 * a rotation, as a value built through New and never changed afterwards. Its reported position is
 * the centre of that box, which ToArray and ToString format for display, while Save writes every
 * stored field, rotation included, as attributes of one XML element. WithName copies all other
 * fields, and sorting through CompareTo uses the name alone.
 */
using System;

namespace SelnoRa.Model
{
    public struct LandMarkImage : ILandMark, IComparable<ILandMark>
    {
        private string mName;
        private uint mColor;
        private string mImagePath;
        private double mNorth;
        private double mSouth;
        private double mEast;
        private double mWest;
        private double mRotation;

        public static LandMarkImage New(string aName, uint aColor, string aImagePath, double aNorth, double aSouth, double aEast, double aWest, double aRotation)
        {
            // Starts from the all-default value and assigns every field, so each argument is
            // stored exactly as passed, with no checking.
            LandMarkImage im = new LandMarkImage();
            im.mName = aName;
            im.mColor = aColor;
            im.mImagePath = aImagePath;
            im.mNorth = aNorth;
            im.mSouth = aSouth;
            im.mEast = aEast;
            im.mWest = aWest;
            im.mRotation = aRotation;
            return im;
        }

        public string ImagePath { get { return mImagePath; } }
        public double North { get { return mNorth; } }
        public double South { get { return mSouth; } }
        public double East { get { return mEast; } }
        public double West { get { return mWest; } }
        public double Rotation { get { return mRotation; } }

        #region ILandMark Members
        public string Type { get { return "Image"; } }
        /// <summary>
        /// The landmark counts as empty when the name or image path is null or empty, or when any
        /// of the four bounds is exactly zero, so a box with an edge on 0 latitude or longitude
        /// also reads as empty.
        /// </summary>
        public bool IsEmpty { get { return string.IsNullOrEmpty(mName) || string.IsNullOrEmpty(mImagePath) || mNorth == 0 || mSouth == 0 || mEast == 0 || mWest == 0; } }
        public string Name { get { return mName; } }
        /// <summary>
        /// Centre of the box: south 10 and north 20 give 15, and Lon does the same with east and
        /// west.
        /// </summary>
        public double Lat { get { return (mSouth + mNorth) /2; } }
        public double Lon { get { return (mEast + mWest)/2; } }
        /// <summary>
        /// Unpadded hex text of the stored colour, e.g. 255 gives 0xFF, and Save writes this same
        /// text.
        /// </summary>
        public string Color { get { return String.Format("0x{0:X}", mColor); } }
        public int ColorIx { get { return 0; } }
        #endregion

        public string[] ToArray()
        {
            return new string[] { Type, Name, SelnoRa.Framework.TtMath.FormatLatitude(Lat), SelnoRa.Framework.TtMath.FormatLongitude(Lon), Color };
        }

        public override string ToString()
        {
            return "Image " + Name + ", " + SelnoRa.Framework.TtMath.FormatLatitude(Lat) + ", " + SelnoRa.Framework.TtMath.FormatLongitude(Lon) + ", " + Color;
        }

        public ILandMark WithName(string aName)
        {
            return New(aName, mColor, mImagePath, mNorth, mSouth, mEast, mWest, mRotation);
        }

        public ILandMark WithColor(string color)
        {
            return this;
        }

        public void Save(SelnoRa.Framework.StreamingXmlWriter aXw)
        {
            aXw.WriteStartElement("LandMarkImage");
            aXw.WriteAttributeString("Name", Name);
            aXw.WriteAttributeString("Color", Color);
            aXw.WriteAttributeString("Image", mImagePath);
            // Each coordinate is written with eight decimals using TtMath.NumberFormat rather than
            // the current culture.
            aXw.WriteAttributeString("North", mNorth.ToString("F8", SelnoRa.Framework.TtMath.NumberFormat));
            aXw.WriteAttributeString("South", mSouth.ToString("F8", SelnoRa.Framework.TtMath.NumberFormat));
            aXw.WriteAttributeString("East", mEast.ToString("F8", SelnoRa.Framework.TtMath.NumberFormat));
            aXw.WriteAttributeString("West", mWest.ToString("F8", SelnoRa.Framework.TtMath.NumberFormat));
            aXw.WriteAttributeString("Rotation", mRotation.ToString("F8", SelnoRa.Framework.TtMath.NumberFormat));
            aXw.WriteEndElement();
        }

        public int CompareTo(ILandMark other)
        {
            // Orders by name only, so two images with equal names but different bounds compare as
            // equal.
            return mName.CompareTo(other.Name);
        }
    }
}
