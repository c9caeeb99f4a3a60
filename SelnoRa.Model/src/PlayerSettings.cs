/*
 * Holds display and plot preferences plus a CourseHistory, overlaid from a PlayerSettings.xml file
 * and written back as a Player element. The constructor sets defaults, then applies any saved file
 * from the library backup folder; LoadEventPath applies an event folder's file over whatever is
 * already set. Parsing runs through the reader callbacks: a CourseHistory start element hands the
 * reader to a new CourseHistory, and end elements set individual properties. Only plot mode,
 * avatar scale, plot text, name mode, map, rotation and courses are written and read, so other
 * properties keep their defaults.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    public class PlayerSettings : XmlDelegate
    {
        public enum ePlotMode { NoTail, ShortTail, ShortTailWithLeader, LongTail, FullTail };
        public enum ePlotText { None, BoatName, Speed, VmgCourse, VmgWind, Bearing, All, NoMark, NoGates };
        public enum eAvatarScale { Small, Large, ToScale };
        public enum eMapMode { NoMap, OsmMap, SatMap }
        public enum eNameMode { Name, Details, Both };

        public bool ShowRallyGates { get; set; }
        public bool ShowRallyGateLabels { get; set; }
        public ePlotMode PlotMode { get; set; }
        /// <summary>
        /// Always reads Small and ignores assignment, so saved and restored values have no effect.
        /// </summary>
        public eAvatarScale AvatarScale
        {
            get { return eAvatarScale.Small; }
            set { }
        }
        public ePlotText PlotText { get; set; }
        public eNameMode NameMode { get; set; }
        public eMapMode MapMode { get; set; }
        public float Rotation { get; set; }
        public String SavePath { get; set; }
        public Boolean JuryMode { get; set; }
        public Boolean DrawCourse { get; set; }

        public CourseHistory Courses { get; private set; }

        /// <summary>
        /// The same file name is used for both the backup-folder and event-folder lookups.
        /// </summary>
        public readonly String SaveFile = "PlayerSettings.xml";

        public PlayerSettings ()
        {
            AvatarScale = eAvatarScale.Small;
            PlotMode = ePlotMode.LongTail;
            PlotText = ePlotText.BoatName;
            NameMode = eNameMode.Name;
            MapMode = eMapMode.NoMap;
            Rotation = 0;
            SavePath = null;
            JuryMode = false;
            DrawCourse = false;
            ShowRallyGates = true;
            ShowRallyGateLabels = true;
            // Courses holds the presets unless the file read later contains a CourseHistory
            // element.
            Courses = new CourseHistory();
            String path = Path.Combine (TrackLibrary.BackupDir, SaveFile);
            if (File.Exists(path))
            {
                SavePath = path;
                // Restore reads SavePath, so it must be set before this call.
                Restore ();
            }
        }

        public void LoadEventPath (String eventPath)
        {
            // Values missing from the event file keep whatever was loaded or defaulted before.
            String path = Path.Combine(eventPath, SaveFile);
            if (File.Exists(path))
            {
                SavePath = path;
                Restore();
            }
        }

        public void Restore()
        {
            // A null path or missing file leaves every setting unchanged.
            if (SavePath != null && File.Exists(SavePath))
            {
                try
                {
                    using (StreamingXmlReader xr = new StreamingXmlReader(SavePath))
                        Restore(xr);
                }
                catch (Exception)
                {
                    // After any read error the file is deleted, so the next load starts from
                    // defaults; values parsed before the error stay set, and errors from the
                    // delete itself are ignored.
                    try { File.Delete(SavePath); }
                    catch (Exception) { }
                }
            }
        }

        public void Serialise(StreamingXmlWriter xw)
        {
            xw.WriteStartElement("Player");

            xw.WriteElementString("PlotMode", PlotMode.ToString());
            xw.WriteElementString("AvatarScale", AvatarScale.ToString());
            xw.WriteElementString("PlotText", PlotText.ToString());
            xw.WriteElementString("NameMode", NameMode.ToString());
            xw.WriteElementString("Map", MapMode.ToString());
            // Writes three decimals, so 12.5 becomes 12.500 in TtMath.NumberFormat.
            xw.WriteElementString("Rotation", Rotation.ToString ("F3", TtMath.NumberFormat));

            // Writes nothing if the history is empty.
            Courses.Serialize(xw);

            xw.WriteEndElement();
        }

        // The first call just makes sure the next parse is of the Player node.
        private void Restore(StreamingXmlReader xr)
        {
            xr.RegisterDelegate(this, "Player");
            // Runs the callbacks below; exceptions propagate to the public Restore.
            xr.Parse();
        }

        /***********************************
         * Delegate functions for XmlParser
         * **********************************/
        public void ReadXmlStartElement(String elementName, Dictionary<String, String> attributes, StreamingXmlReader reader)
        {
            // The new CourseHistory reads its own entries from the reader and fully replaces the
            // preset list.
            if (elementName == "CourseHistory")
                Courses = new CourseHistory(reader);
        }

        /// <summary>
        /// Each recognised end element sets one property from its text content, and any other
        /// element name is ignored.
        /// </summary>
        public void ReadXmlEndElement(String elementName, String content, StreamingXmlReader reader)
        {
            if (elementName == "PlotMode")
                PlotMode = (ePlotMode)TtUtils.EnumParse(typeof(ePlotMode), content);
            else if (elementName == "AvatarScale")
                AvatarScale = (eAvatarScale)TtUtils.EnumParse(typeof(eAvatarScale), content);
            else if (elementName == "PlotText")
            {
                if (content == "Vmg")       // early name for VmgWind
                    PlotText = ePlotText.VmgWind;
                else PlotText = (ePlotText)TtUtils.EnumParse(typeof(ePlotText), content);
            }
            else if (elementName == "NameMode")
                NameMode = (eNameMode)TtUtils.EnumParse(typeof(eNameMode), content);
            else if (elementName == "Map")
                MapMode = (eMapMode)TtUtils.EnumParse(typeof(eMapMode), content);
            else if (elementName == "Rotation")
                Rotation = (float)TtMath.ParseDouble(content);
        }
    }
}
