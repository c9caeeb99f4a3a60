/*
 * Callback contract for StreamingXmlReader: start elements arrive with their attributes, end
 * elements with their text content.
 */
using System.Collections.Generic;

namespace SelnoRa.Framework
{
    public interface XmlDelegate
    {
        void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader);
        void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader);
    }
}
