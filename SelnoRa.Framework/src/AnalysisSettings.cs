/*
 * Holds the thresholds of the start and finish analysis as properties and moves them to and from
 * XML: Serialise writes one element per property inside a section element, and ReadXmlEndElement
 * reads each closed element back into its property.
 */
using System;
using System.Collections.Generic;

namespace SelnoRa.Framework
{
    // Thresholds of the start and finish analysis. Settings.Analysis holds the defaults; a zero or
    // negative expiry or window turns that check off.
    public class AnalysisSettings : SaveDataSection
    {
        /// <summary>
        /// The initial values are what a section without that element keeps.
        /// </summary>
        public double LineEndToleranceMeter { get; set; } = 10.0;
        public TimeSpan StartExpiryLimit { get; set; } = TimeSpan.FromMinutes(10);
        public TimeSpan FinishExpiryLimit { get; set; } = TimeSpan.Zero;
        public TimeSpan FinishWindow { get; set; } = TimeSpan.Zero;
        public TimeSpan PreparatorySignal { get; set; } = TimeSpan.FromMinutes(4);
        public double HullRadiusMeter { get; set; } = 5.0;
        // Places added for a Z flag penalty; 0 takes 20% of the entries.
        public int ZFlagPenalty { get; set; }
        // Entries counted for the penalty; 0 counts the competitors.
        public int NumEntries { get; set; }

        /// <summary>
        /// Serialise uses this as the name of the wrapping element.
        /// </summary>
        public override string SectionName { get { return "Analysis"; } }

        public override void Serialise(StreamingXmlWriter xw)
        {
            xw.WriteStartElement(SectionName);
            // Doubles go through TtMath.NumberFormat both ways, so the decimal separator matches
            // on write and read.
            xw.WriteElementString("LineEndToleranceMeter", LineEndToleranceMeter.ToString(TtMath.NumberFormat));
            // TimeSpan.ToString gives the culture-independent form such as 00:10:00, which
            // TimeSpan.Parse reads back.
            xw.WriteElementString("StartExpiryLimit", StartExpiryLimit.ToString());
            xw.WriteElementString("FinishExpiryLimit", FinishExpiryLimit.ToString());
            xw.WriteElementString("FinishWindow", FinishWindow.ToString());
            xw.WriteElementString("PreparatorySignal", PreparatorySignal.ToString());
            xw.WriteElementString("HullRadiusMeter", HullRadiusMeter.ToString(TtMath.NumberFormat));
            xw.WriteElementString("ZFlagPenalty", ZFlagPenalty.ToString());
            xw.WriteElementString("NumEntries", NumEntries.ToString());
            xw.WriteEndElement();
        }

        public override void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
        {
            // Element names not listed here are ignored; a value that does not parse throws from
            // its Parse call.
            switch (elementName)
            {
                case "LineEndToleranceMeter": LineEndToleranceMeter = double.Parse(content, TtMath.NumberFormat); break;
                case "StartExpiryLimit": StartExpiryLimit = TimeSpan.Parse(content); break;
                case "FinishExpiryLimit": FinishExpiryLimit = TimeSpan.Parse(content); break;
                case "FinishWindow": FinishWindow = TimeSpan.Parse(content); break;
                case "PreparatorySignal": PreparatorySignal = TimeSpan.Parse(content); break;
                case "HullRadiusMeter": HullRadiusMeter = double.Parse(content, TtMath.NumberFormat); break;
                case "ZFlagPenalty": ZFlagPenalty = int.Parse(content); break;
                case "NumEntries": NumEntries = int.Parse(content); break;
            }
        }
    }
}
