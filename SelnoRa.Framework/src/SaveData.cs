/*
 * Persists settings to one XML file in TrackLibrary.BackupDir by collecting named sections, each
 * made of a serialiser and an importer. Save writes a SelnoRa root and calls the serialisers in
 * the order the sections were added. Restore registers itself for the root element. On each start
 * element inside it, the importer for a matching name runs, and a SaveDataSection importer then
 * takes over reading that element through StreamingXmlReader's delegate scopes.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SelnoRa.Framework
{
    public delegate void SectionSerialiser(StreamingXmlWriter xw);
    public delegate void SectionImporter(StreamingXmlReader xr);

    // A part of the saved settings: one element under <SelnoRa>, written by Serialise and read back
    // by ImportFromXmlReader with the reader at that element's start.
    public abstract class SaveDataSection : XmlDelegate
    {
        public abstract string SectionName { get; }
        public abstract void Serialise(StreamingXmlWriter xw);

        /// <summary>
        /// This is called while the reader is starting this section's element, so the registration
        /// applies at once and the section receives that start, its children and its end.
        /// </summary>
        public void ImportFromXmlReader(StreamingXmlReader xr)
        {
            xr.RegisterAndUseDelegate(this, SectionName);
        }

        public virtual void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader) { }
        public abstract void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader);
    }

    // The application's saved settings file: <SelnoRa> holding one element per added section.
    public class SaveData : XmlDelegate
    {
        private readonly string _path;
        private readonly List<string> _names = new List<string>();
        private readonly Dictionary<string, SectionSerialiser> _serialisers = new Dictionary<string, SectionSerialiser>();
        private readonly Dictionary<string, SectionImporter> _importers = new Dictionary<string, SectionImporter>();

        public SaveData(string fileName)
        {
            _path = Path.Combine(TrackLibrary.BackupDir, fileName);
        }

        public void AddSection(SaveDataSection section)
        {
            // The bound Serialise runs only when Save is called, so it writes the values current
            // at that moment, not those at the time of adding.
            AddSection(section.SectionName, section.Serialise, section.ImportFromXmlReader);
        }

        public void AddSection(string name, SectionSerialiser serialiser, SectionImporter importer)
        {
            _names.Add(name);
            _serialisers[name] = serialiser;
            _importers[name] = importer;
        }

        public void Restore()
        {
            // With no file yet, every setting keeps its in-memory value.
            if (!File.Exists(_path))
                return;
            using (StreamingXmlReader xr = new StreamingXmlReader(_path))
            {
                xr.RegisterDelegate(this, "SelnoRa");
                xr.Parse();
            }
        }

        public void Save()
        {
            using (StreamingXmlWriter xw = new StreamingXmlWriter(_path))
            {
                xw.WriteStartElement("SelnoRa");
                foreach (string name in _names)
                    _serialisers[name](xw);
                xw.WriteEndElement();
                xw.Close();
            }
        }

        /// <summary>
        /// Elements with no registered importer, including the root, are ignored here, and the
        /// children of such an unclaimed element still arrive here while SaveData owns the scope.
        /// </summary>
        public void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader)
        {
            SectionImporter importer;
            if (_importers.TryGetValue(elementName, out importer))
                importer(reader);
        }

        public void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader) { }
    }
}
