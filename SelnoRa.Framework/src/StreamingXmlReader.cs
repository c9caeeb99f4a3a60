/*
 * Wraps an XmlReader and turns its node stream into start and end callbacks on XmlDelegate
 * objects. A stack of frames holds each open element's name, attributes, text and receivers, and a
 * list of scopes records which delegate owns the elements from which depth on. Parse reads the
 * nodes in order: StartElement chooses the receivers and calls their start handlers, and
 * EndElement calls the end handlers in reverse receiver order before popping the frame and any
 * scope opened there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace SelnoRa.Framework
{
    // Reads an XML document forward and hands each element to the delegate whose scope it lies in.
    // A delegate registered for a name takes over at the next start of that name (at once if that
    // element is being started now) and keeps it until that element ends; the delegate that handed
    // an element over also gets its end.
    public class StreamingXmlReader : IDisposable
    {
        private class Frame
        {
            public string Name;
            public Dictionary<string, string> Attributes;
            /// <summary>
            /// Holds only the text directly inside this element; text inside child elements goes to
            /// their own frames.
            /// </summary>
            public StringBuilder Content = new StringBuilder();
            public List<XmlDelegate> Receivers = new List<XmlDelegate>();
        }

        private class Scope
        {
            public XmlDelegate Delegate;
            /// <summary>
            /// The frame count when the scope began; the scope ends with the element at that depth.
            /// </summary>
            public int Depth;
        }

        private readonly XmlReader _reader;
        private readonly List<KeyValuePair<XmlDelegate, string>> _pending = new List<KeyValuePair<XmlDelegate, string>>();
        private readonly List<Scope> _scopes = new List<Scope>();
        private readonly List<Frame> _frames = new List<Frame>();
        /// <summary>
        /// Delegates still to be sent the start of the element now being started, including any
        /// that Use adds during those callbacks.
        /// </summary>
        private readonly Queue<XmlDelegate> _starting = new Queue<XmlDelegate>();
        private bool _inStart;
        private bool _parsing;
        private bool _aborted;

        public StreamingXmlReader(string path)
        {
            // When opened by path, the file is closed on dispose; the Stream constructor leaves
            // the stream to its caller.
            _reader = XmlReader.Create(path, CreateSettings(true));
        }

        public StreamingXmlReader(Stream stream)
        {
            _reader = XmlReader.Create(stream, CreateSettings(false));
        }

        private static XmlReaderSettings CreateSettings(bool closeInput)
        {
            // Whitespace-only text and comments are skipped, and a DTD is ignored rather than
            // processed.
            return new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true, DtdProcessing = DtdProcessing.Ignore, CloseInput = closeInput };
        }

        public string CurrentElement { get { return _frames.Count > 0 ? _frames[_frames.Count - 1].Name : null; } }

        public Dictionary<string, string> CurrentAttributes { get { return _frames.Count > 0 ? _frames[_frames.Count - 1].Attributes : null; } }

        public void RegisterDelegate(XmlDelegate xmlDelegate, string element)
        {
            // Example: SaveData's start handler for Core calls a section's import, which registers
            // for Core while Core is being started, so the section is used at once instead of
            // waiting for a later Core element.
            if (_inStart && element == CurrentElement)
                Use(xmlDelegate);
            else
                _pending.Add(new KeyValuePair<XmlDelegate, string>(xmlDelegate, element));
        }

        public void RegisterAndUseDelegate(XmlDelegate xmlDelegate, string element)
        {
            RegisterDelegate(xmlDelegate, element);
        }

        // The delegate takes over the element now being started; it gets the start once the current callback returns.
        private void Use(XmlDelegate xmlDelegate)
        {
            _scopes.Add(new Scope { Delegate = xmlDelegate, Depth = _frames.Count });
            _frames[_frames.Count - 1].Receivers.Add(xmlDelegate);
            _starting.Enqueue(xmlDelegate);
        }

        public void AbortParsing()
        {
            _aborted = true;
        }

        // A nested call returns at once: the running loop goes on delivering to the new delegates.
        public void Parse()
        {
            if (_parsing)
                return;
            _parsing = true;
            try
            {
                while (!_aborted && _reader.Read())
                {
                    switch (_reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            StartElement();
                            break;
                        case XmlNodeType.EndElement:
                            EndElement();
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                        case XmlNodeType.SignificantWhitespace:
                            if (_frames.Count > 0)
                                _frames[_frames.Count - 1].Content.Append(_reader.Value);
                            break;
                    }
                }
            }
            finally
            {
                _parsing = false;
            }
        }

        private void StartElement()
        {
            // Elements are keyed by their local name and attributes by their full name as read.
            Frame frame = new Frame { Name = _reader.LocalName, Attributes = new Dictionary<string, string>() };
            bool isEmpty = _reader.IsEmptyElement;
            if (_reader.MoveToFirstAttribute())
            {
                do
                {
                    frame.Attributes[_reader.Name] = _reader.Value;
                } while (_reader.MoveToNextAttribute());
                _reader.MoveToElement();
            }
            _frames.Add(frame);

            // The first pending registration for this name wins, and that delegate alone receives
            // the element; otherwise the delegate of the innermost scope does.
            int ix = _pending.FindIndex(p => p.Value == frame.Name);
            if (ix >= 0)
            {
                XmlDelegate registered = _pending[ix].Key;
                _pending.RemoveAt(ix);
                Use(registered);
            }
            else if (_scopes.Count > 0)
            {
                XmlDelegate owner = _scopes[_scopes.Count - 1].Delegate;
                frame.Receivers.Add(owner);
                _starting.Enqueue(owner);
            }

            _inStart = true;
            try
            {
                // A while loop is used rather than foreach because handlers can enqueue more
                // delegates through RegisterDelegate while it runs.
                while (_starting.Count > 0 && !_aborted)
                    _starting.Dequeue().ReadXmlStartElement(frame.Name, frame.Attributes, this);
            }
            finally
            {
                _inStart = false;
                _starting.Clear();
            }

            // An empty element produces no EndElement node, so its end is delivered here.
            if (isEmpty && !_aborted)
                EndElement();
        }

        private void EndElement()
        {
            Frame frame = _frames[_frames.Count - 1];
            string content = frame.Content.ToString();
            // Blank content becomes "", and any other content is passed on untrimmed.
            if (string.IsNullOrWhiteSpace(content))
                content = "";
            // The newest receiver gets the end first, so a section finishes before the delegate
            // that handed the element to it.
            for (int i = frame.Receivers.Count - 1; i >= 0 && !_aborted; i--)
                frame.Receivers[i].ReadXmlEndElement(frame.Name, content, this);
            // Scopes opened at this depth close before the frame is popped, so later sibling
            // elements go back to the outer owner.
            _scopes.RemoveAll(s => s.Depth == _frames.Count);
            _frames.RemoveAt(_frames.Count - 1);
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
