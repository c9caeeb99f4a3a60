/*
 * Loads named icon definitions (name, color and image link) from icons.xml in the install path,
 * and looks them up by name or takes the first one. When the file is absent, the list holds a
 * single white circle icon that links to a public map marker image. Lookups by name return the
 * first icon with that name. An unknown name, or an empty list, throws
 * ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using SelnoRa.Framework;
using System.Xml;
using System.IO;

namespace SelnoRa.Model
{
    public class IconManager
    {
        private const string _iconFile = "icons.xml";
        private List<Icon> _icons;

        public IconManager()
        {
            _icons = new List<Icon>();

            XmlReader reader;
            // When the file is missing, the single fallback icon is the whole list and no parsing
            // happens.
            if (File.Exists(TrackLibrary.InstallPath + _iconFile))
                reader = XmlReader.Create(TrackLibrary.InstallPath + _iconFile);
            else
            {
                Icon icon = new Icon();
                icon.Name = "Circle";
                icon.Color = "White";
                icon.Href = "http://maps.google.com/mapfiles/kml/shapes/placemark_circle.png";
                _icons.Add(icon);
                return;
            }

            reader.MoveToContent();
            while (reader.Read())
            {
                // Each icon element starts a new Icon whose fields are filled from its child
                // elements in any order.
                if (reader.IsStartElement("icon"))
                {
                    Icon icon = new Icon();
                    // The inner loop reads name, color and href children; the first node that is
                    // none of these ends the icon, which is then added even if some fields were
                    // never set.
                    while (reader.Read())
                    {
                        if (reader.IsStartElement("name"))
                        {
                            icon.Name = reader.ReadString();
                            reader.ReadEndElement();
                        }
                        else if (reader.IsStartElement("color"))
                        {
                            string s = reader.ReadString();
                            // Only these six color names are kept; any other value becomes White.
                            switch (s)
                            {
                                case "Black":
                                case "Blue":
                                case "Green":
                                case "Red":
                                case "Yellow":
                                case "White":
                                    icon.Color = s;
                                    break;
                                default:
                                    icon.Color = "White";
                                    break;
                            }
                            reader.ReadEndElement();
                        }
                        else if (reader.IsStartElement("href"))
                        {
                            string s = reader.ReadString();
                            // A link that does not begin with "http:" is treated as relative and
                            // has the install path prepended.
                            if (s.Substring(0, 5) != "http:")
                            {
                                // Relative paths are resolved against the install path
                                icon.Href = TrackLibrary.InstallPath + s;
                            }
                            else
                                icon.Href = s;
                            reader.ReadEndElement();
                        }
                        else
                            break;
                    }
                    _icons.Add(icon);
                }
            }
            reader.Close();
        }

        /// <summary>
        /// List of icon names
        /// </summary>
        /// <returns></returns>
        public List<string> IconNames()
        {
            List<string> names = new List<string>();
            foreach (Icon icon in _icons)
            {
                names.Add(icon.Name);
            }
            return names;
        }

        /// <summary>
        /// Return specified icon
        /// </summary>
        public Icon Icon(string name)
        {
            foreach (Icon i in _icons)
            {
                // Names are compared case-sensitively, and the first match wins if names are
                // duplicated.
                if (i.Name == name)
                    return i;
            }
            throw new ArgumentOutOfRangeException();
        }

        public Icon FirstIcon()
        {
            // When the file was missing, this is the fallback circle icon.
            if (_icons.Count > 0)
                return _icons[0];
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Icons list
        /// </summary>
        public List<Icon> Icons { get { return _icons; } }

    }
}
