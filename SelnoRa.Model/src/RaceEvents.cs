/*
 * Writes race events as a RaceEvents element with one RaceEvent child per event, carrying utc,
 * action, fleet and signal attributes, and reads that shape back. Import registers an Importer
 * with the streaming reader for the RaceEvents element, and the reader feeds it element callbacks.
 * Each RaceEvent start element adds one event to the given TrackDataList.
 */
using System;
using System.Collections.Generic;

using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Reads and writes the RaceEvents element: one RaceEvent element per signal.
    /// </summary>
    public static class RaceEvents
    {
        public static void Serialise(StreamingXmlWriter xw, List<RaceEvent> list)
        {
            xw.WriteStartElement("RaceEvents");
            foreach (RaceEvent evt in list)
            {
                xw.WriteStartElement("RaceEvent");
                xw.WriteAttributeString("utc", DateUtils.UtcToStringNoMs(evt.Utc));
                xw.WriteAttributeString("action", evt.Action);
                xw.WriteAttributeString("fleet", evt.Fleet);
                xw.WriteAttributeString("signal", evt.Signal);
                xw.WriteEndElement();
            }
            // An empty list still writes an empty RaceEvents element.
            xw.WriteEndElement();
        }

        public static void ImportFromXmlReader(StreamingXmlReader reader, TrackDataList tdl)
        {
            reader.RegisterAndUseDelegate(new Importer(tdl), "RaceEvents");
        }

        private class Importer : XmlDelegate
        {
            private TrackDataList _tdl;

            public Importer(TrackDataList tdl)
            {
                _tdl = tdl;
            }

            public void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader)
            {
                // Other element names are ignored. Each attribute is read through the dictionary
                // indexer, so a missing one throws KeyNotFoundException.
                if (elementName == "RaceEvent")
                    _tdl.AddRaceEvent(new RaceEvent(DateUtils.DateFromDateTimeString(attributes["utc"]),
                        attributes["action"], attributes["fleet"], attributes["signal"]));
            }

            public void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
            {
            }
        }
    }
}
