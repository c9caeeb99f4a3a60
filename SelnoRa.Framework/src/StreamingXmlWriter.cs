/*
 * Wraps an XmlWriter in pass-through calls for elements, attributes and text, so callers such as
 * EventData.Serialise can write a document forward without handling the writer themselves. The
 * stream and path constructors create an indented UTF-8 writer, start the document at once and own
 * the writer. When it is owned, Close closes the writer and its stream. When the caller passed the
 * writer in, Close only flushes it. Dispose is Close, so a using block releases the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace SelnoRa.Framework
{
    // Writes XML forward; without namespace checks, so a root may carry its own xmlns attribute.
    public class StreamingXmlWriter : IDisposable
    {
        private readonly XmlWriter _writer;
        /// <summary>
        /// True only when this class created the writer; it decides whether Close closes the writer
        /// or only flushes it.
        /// </summary>
        private readonly bool _owned;

        public StreamingXmlWriter(string path)
            : this(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
        {
        }

        public StreamingXmlWriter(Stream stream)
        {
            // new UTF8Encoding(false) keeps a byte-order mark out of the output.
            _writer = new XmlTextWriter(stream, new UTF8Encoding(false)) { Namespaces = false, Formatting = Formatting.Indented };
            _writer.WriteStartDocument();
            _owned = true;
        }

        // Writes into a writer the caller owns and closes.
        public StreamingXmlWriter(XmlWriter writer)
        {
            _writer = writer;
        }

        public void WriteStartElement(string name)
        {
            _writer.WriteStartElement(name);
        }

        public void WriteStartElementWithAttributes(string name, Dictionary<string, string> attributes)
        {
            _writer.WriteStartElement(name);
            foreach (KeyValuePair<string, string> attribute in attributes)
                _writer.WriteAttributeString(attribute.Key, attribute.Value);
        }

        public void WriteAttributeString(string name, string value)
        {
            _writer.WriteAttributeString(name, value);
        }

        public void WriteElementString(string name, string value)
        {
            _writer.WriteElementString(name, value);
        }

        public void WriteString(string text)
        {
            _writer.WriteString(text);
        }

        public void WriteValue(string value)
        {
            _writer.WriteValue(value);
        }

        public void WriteEndElement()
        {
            _writer.WriteEndElement();
        }

        public void Close()
        {
            if (_owned)
            {
                // The state check lets Close run twice, once directly and once from Dispose,
                // without closing the writer a second time.
                if (_writer.WriteState != WriteState.Closed)
                    _writer.Close();
            }
            else
                _writer.Flush();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
