/*
 * Holds application-wide settings as static fields and groups the persisted ones into nested
 * SaveDataSection classes. Each section's Serialise writes one element whose children come from
 * the current values. Its ReadXmlEndElement assigns a value when the matching child ends, so a
 * missing child leaves that value untouched. Decimal numbers go through TtMath's number format,
 * while enums are written by name and parsed back by name. A unit change is announced only when
 * RaiseSettingsUnitsChanged is called; assigning DefaultLengthUnits or DefaultSpeedUnits raises
 * nothing by itself.
 */
using System;
using System.Collections.Generic;

namespace SelnoRa.Framework
{
    // Application settings, restored from and saved to SaveData.xml through the sections below.
    public static class Settings
    {
        /// <summary>
        /// The Length-prefixed names share their values with Meter and Feet, so either spelling
        /// parses to the same unit.
        /// </summary>
        public enum LengthUnits { Meter = 0, Feet = 1, LengthMeter = Meter, LengthFeet = Feet }
        public enum SpeedUnits { Knot = 0, Kmh = 1 }
        public enum DistCalculationMethod { Rhumb = 0, GreatCircle = 1 }
        // Values follow the order of the handicap combo (EditRace.Tabs.cs); the view's names are aliases.
        public enum Handicap
        {
            None = 0, TCF = 1, PERFORMANCE = 2, ADJUSTED = 3, FACTOR3 = 4,
            TCC = TCF, ToD = PERFORMANCE, PortsmouthYardstick = ADJUSTED, ThreeTierTCC = FACTOR3
        }
        /// <summary>
        /// This array is indexed by the Handicap value, so it must keep five entries in enum order;
        /// each alias maps to the same entry as the name it shares a value with.
        /// </summary>
        private static readonly string[] _handicapModeNames = { "None", "Time on Time (TCC)", "Time on Distance (BSF)", "Performance Line", "Triple Number" };

        public delegate void SettingsUnitsChanged();
        public static event SettingsUnitsChanged SettingsUnitsChangedEvent;

        public static readonly CoreSection Core = new CoreSection();
        public static readonly AnalysisSettings Analysis = new AnalysisSettings();
        public static readonly GpsSection Gps = new GpsSection();
        public static readonly RallySection Rally = new RallySection();
        public static readonly BrowserSection Browser = new BrowserSection();

        public static string BackGroundColor = "LightBlue";
        public static string ForeGroundColor = "MidnightBlue";
        public static LengthUnits DefaultLengthUnits = LengthUnits.Meter;
        public static SpeedUnits DefaultSpeedUnits = SpeedUnits.Knot;
        public static double DefaultSpeedKmh = 10.0;
        public static Handicap HandicapMode = Handicap.None;
        public static DistCalculationMethod DistanceCalculationMethod = DistCalculationMethod.Rhumb;
        // 0 exports every record.
        public static int MaxExportRecords = 100000;
        // Navigator speeds: 4 plays four track seconds per second, 1 plays in real time.
        public static int NormalReplaySpeed = 4;
        public static int SlowReplaySpeed = 1;
        // Live timing; the server may change the interval and window through response headers.
        public static TimeSpan UpdateInterval = TimeSpan.FromSeconds(10);
        /// <summary>
        /// CoreSection does not write UpdateInterval, UpdateWindow or MaxUpdateInterval.
        /// </summary>
        public static TimeSpan UpdateWindow = TimeSpan.FromSeconds(60);
        public static TimeSpan MaxUpdateInterval = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Any value other than Feet reads as metres.
        /// </summary>
        public static string DefaultLengthUnitsName { get { return DefaultLengthUnits == LengthUnits.Feet ? "ft" : "m"; } }
        public static string DefaultSpeedUnitsName { get { return DefaultSpeedUnits == SpeedUnits.Knot ? "Knots" : "km/h"; } }

        public static string GetHandicapModeName(Handicap mode)
        {
            // The enum is cast to an array index, so a value outside 0 to 4 throws
            // IndexOutOfRangeException.
            return _handicapModeNames[(int)mode];
        }

        public static void RaiseSettingsUnitsChanged()
        {
            // Subscribers run synchronously on the caller's thread, and the null check avoids a
            // NullReferenceException when nothing has subscribed.
            if (SettingsUnitsChangedEvent != null)
                SettingsUnitsChangedEvent();
        }

        /// <summary>
        /// Writing and parsing use the same number format, so a saved double reads back the same
        /// under any current culture.
        /// </summary>
        private static string Format(double value) { return value.ToString(TtMath.NumberFormat); }
        private static double ParseDouble(string s) { return double.Parse(s, TtMath.NumberFormat); }

        public class CoreSection : SaveDataSection
        {
            public override string SectionName { get { return "Core"; } }

            /// <summary>
            /// Writes Core with one child per setting; the export limit and the replay speeds are
            /// written as integers and read back with int.Parse.
            /// </summary>
            public override void Serialise(StreamingXmlWriter xw)
            {
                xw.WriteStartElement(SectionName);
                xw.WriteElementString("BackGroundColor", BackGroundColor);
                xw.WriteElementString("ForeGroundColor", ForeGroundColor);
                xw.WriteElementString("LengthUnits", DefaultLengthUnits.ToString());
                xw.WriteElementString("SpeedUnits", DefaultSpeedUnits.ToString());
                xw.WriteElementString("DefaultSpeedKmh", Format(DefaultSpeedKmh));
                xw.WriteElementString("HandicapMode", HandicapMode.ToString());
                xw.WriteElementString("MaxExportRecords", MaxExportRecords.ToString());
                xw.WriteElementString("NormalReplaySpeed", NormalReplaySpeed.ToString());
                xw.WriteElementString("SlowReplaySpeed", SlowReplaySpeed.ToString());
                xw.WriteEndElement();
            }

            /// <summary>
            /// Runs at the end of each child element and of Core itself, and names not listed,
            /// including Core, fall through the switch. A malformed value makes Enum.Parse or
            /// int.Parse throw, and the exception propagates out of the reader's Parse.
            /// </summary>
            public override void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
            {
                switch (elementName)
                {
                    case "BackGroundColor": BackGroundColor = content; break;
                    case "ForeGroundColor": ForeGroundColor = content; break;
                    // Enum.Parse here is case-sensitive and also accepts a numeric string such as
                    // "1".
                    case "LengthUnits": DefaultLengthUnits = (LengthUnits)Enum.Parse(typeof(LengthUnits), content); break;
                    case "SpeedUnits": DefaultSpeedUnits = (SpeedUnits)Enum.Parse(typeof(SpeedUnits), content); break;
                    case "DefaultSpeedKmh": DefaultSpeedKmh = ParseDouble(content); break;
                    case "HandicapMode": HandicapMode = (Handicap)Enum.Parse(typeof(Handicap), content); break;
                    case "MaxExportRecords": MaxExportRecords = int.Parse(content); break;
                    case "NormalReplaySpeed": NormalReplaySpeed = int.Parse(content); break;
                    case "SlowReplaySpeed": SlowReplaySpeed = int.Parse(content); break;
                }
            }
        }

        public class GpsSection : SaveDataSection
        {
            public override string SectionName { get { return "Gps"; } }
            // null lets the GPS driver find the logger itself.
            public string ComPort { get; set; }
            // A GpsDevice.LogInterval, in seconds.
            public int TimeInterval { get; set; } = 1;

            public override void Serialise(StreamingXmlWriter xw)
            {
                xw.WriteStartElement(SectionName);
                // A null port writes no element, so on restore ComPort keeps its current value.
                if (ComPort != null)
                    xw.WriteElementString("ComPort", ComPort);
                xw.WriteElementString("TimeInterval", TimeInterval.ToString());
                xw.WriteEndElement();
            }

            public override void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
            {
                // An empty ComPort element restores as "", not null, because the reader turns
                // blank content into an empty string.
                if (elementName == "ComPort") ComPort = content;
                else if (elementName == "TimeInterval") TimeInterval = int.Parse(content);
            }
        }

        public class RallySection : SaveDataSection
        {
            public override string SectionName { get { return "Rally"; } }
            // Rally distances are in nautical miles unless the default length units are chosen.
            public bool UseDefaultLengthUnits { get; set; }
            public string ScheduleCustomCol1 { get; set; } = "";
            public string ScheduleCustomCol2 { get; set; } = "";
            public bool ScheduleCustomCol1Enabled { get; set; }
            public bool ScheduleCustomCol2Enabled { get; set; }

            /// <summary>
            /// Example: with UseDefaultLengthUnits false this is NM; with it true and
            /// DefaultLengthUnits set to Feet it is ft.
            /// </summary>
            public string LengthUnitsName { get { return UseDefaultLengthUnits ? DefaultLengthUnitsName : "NM"; } }

            /// <summary>
            /// Follows the same branches as LengthUnitsName, so a converted value always matches
            /// the label shown with it.
            /// </summary>
            public double LengthFromMeter(double meter)
            {
                if (!UseDefaultLengthUnits)
                    return TtMath.LengthNMFromMeter(meter);
                return DefaultLengthUnits == LengthUnits.Feet ? TtMath.LengthFeet(meter) : meter;
            }

            public override void Serialise(StreamingXmlWriter xw)
            {
                xw.WriteStartElement(SectionName);
                xw.WriteElementString("UseDefaultLengthUnits", UseDefaultLengthUnits.ToString());
                WriteColumn(xw, "ScheduleCustomCol1", ScheduleCustomCol1, ScheduleCustomCol1Enabled);
                WriteColumn(xw, "ScheduleCustomCol2", ScheduleCustomCol2, ScheduleCustomCol2Enabled);
                xw.WriteEndElement();
            }

            /// <summary>
            /// The Enabled flag goes in an attribute and the column text in the element content, so
            /// both travel in one element.
            /// </summary>
            private static void WriteColumn(StreamingXmlWriter xw, string name, string text, bool enabled)
            {
                xw.WriteStartElement(name);
                xw.WriteAttributeString("Enabled", enabled.ToString());
                xw.WriteString(text);
                xw.WriteEndElement();
            }

            public override void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
            {
                switch (elementName)
                {
                    // bool.ToString writes True or False, and bool.Parse reads these back ignoring
                    // case.
                    case "UseDefaultLengthUnits": UseDefaultLengthUnits = bool.Parse(content); break;
                    case "ScheduleCustomCol1":
                        ScheduleCustomCol1 = content;
                        // At end-element time the reader still has this element's frame on top, so
                        // CurrentAttributes gives this element's own attributes.
                        ScheduleCustomCol1Enabled = bool.Parse(reader.CurrentAttributes["Enabled"]);
                        break;
                    case "ScheduleCustomCol2":
                        ScheduleCustomCol2 = content;
                        ScheduleCustomCol2Enabled = bool.Parse(reader.CurrentAttributes["Enabled"]);
                        break;
                }
            }
        }

        // The last folder of the file dialogs and the months left open in the library tree.
        public class BrowserSection : SaveDataSection
        {
            /// <summary>
            /// Maps a year name to the month names left expanded under it.
            /// </summary>
            private readonly Dictionary<string, List<string>> _openMonths = new Dictionary<string, List<string>>();
            public override string SectionName { get { return "Browser"; } }
            public string FilePath { get; set; }

            public void ResetBrowseTree()
            {
                _openMonths.Clear();
            }

            public void SetOpenMonths(string year, List<string> months)
            {
                // The list is copied, so later changes to the caller's list do not alter what is
                // saved.
                _openMonths[year] = new List<string>(months);
            }

            public bool IsMonthOpen(string year, string month)
            {
                List<string> months;
                return _openMonths.TryGetValue(year, out months) && months.Contains(month);
            }

            public override void Serialise(StreamingXmlWriter xw)
            {
                xw.WriteStartElement(SectionName);
                // A null or empty path is left out, and restore then leaves FilePath as it was.
                if (!string.IsNullOrEmpty(FilePath))
                    xw.WriteElementString("FilePath", FilePath);
                foreach (KeyValuePair<string, List<string>> year in _openMonths)
                {
                    xw.WriteStartElement("Year");
                    xw.WriteAttributeString("Name", year.Key);
                    foreach (string month in year.Value)
                        xw.WriteElementString("Month", month);
                    xw.WriteEndElement();
                }
                xw.WriteEndElement();
            }

            /// <summary>
            /// The year whose element is being read, so that Month end elements know which list to
            /// add to.
            /// </summary>
            private string _year;

            public override void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader)
            {
                if (elementName == "Year")
                {
                    _year = attributes["Name"];
                    // A Year element replaces any months already held for that year instead of
                    // merging with them.
                    _openMonths[_year] = new List<string>();
                }
            }

            public override void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
            {
                // Each month goes to the list of the Year element that encloses it.
                if (elementName == "FilePath") FilePath = content;
                else if (elementName == "Month") _openMonths[_year].Add(content);
            }
        }
    }
}
