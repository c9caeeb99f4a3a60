/*
 * Keeps a newest-first list of course strings, capped at ten, that can be written to and read back
 * from XML. The default constructor seeds three preset entries, while the reader constructor
 * starts empty and fills the list from Entry elements. AddUnique puts a new entry at the front and
 * trims the oldest from the tail.
 */
using System;
using System.Collections.Generic;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    public class CourseHistory : XmlDelegate
    {
        /// <summary>
        /// Cap shared by AddUnique trimming and restore loading.
        /// </summary>
        const int _maxItems = 10;

        List<String> _history = new List<string>();

        public CourseHistory ()
        {
            // A fresh history is never empty, so Serialize always writes these presets until the
            // list is changed.
            _history.AddRange(new String[] { "A B C A C", "A B C A C A B C", "1a-1b 2 1a-1b" });
        }

        public CourseHistory(StreamingXmlReader xr)
        {
            // The list starts empty here and is filled only from the reader's Entry elements.
            Restore(xr);
        }

        public void Serialize(StreamingXmlWriter xw)
        {
            // An empty history writes nothing, not even an empty CourseHistory element.
            if (_history.Count != 0)
            {
                xw.WriteStartElement("CourseHistory");
                foreach (String course in _history)
                    xw.WriteElementString("Entry", course);
                xw.WriteEndElement();
            }
        }

        // Add an entry if it is unique
        // Return true if entry is added, false if it already exists
        public Boolean AddUnique(String entry)
        {
            Boolean added = false;
            // An existing entry stays where it is rather than moving to the front; matching is
            // exact, case-sensitive string equality.
            if (!_history.Contains(entry))
            {
                _history.Insert(0, entry);
                added = true;
            }
            // Drops the oldest entries from the tail: with ten entries, inserting an eleventh
            // gives Count 11, and RemoveRange(10, 1) removes the last one.
            if (_history.Count > _maxItems)
                _history.RemoveRange(_maxItems, _history.Count - _maxItems);
            return added;
        }

        public String[] Entries
        {
            // Returns a copy, so callers cannot change the stored list.
            get { return _history.ToArray(); }
        }


        /***********************************
         * Delegate functions for XmlParser
         * **********************************/
        private void Restore(StreamingXmlReader xr)
        {
            xr.RegisterAndUseDelegate(this, "CourseHistory");
        }

        public void ReadXmlStartElement(String elementName, Dictionary<String, String> attributes, StreamingXmlReader reader)
        {
        }

        public void ReadXmlEndElement(String elementName, String content, StreamingXmlReader reader)
        {
            // Entries are appended in file order, which keeps the newest-first order Serialize
            // wrote; entries past ten are ignored and duplicates are not filtered.
            if (elementName == "Entry" && _history.Count < _maxItems)
                _history.Add(content);
        }

    }
}
