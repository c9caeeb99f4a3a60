/*
 * Reads and writes one race rule as a RallyRule XML element, and supplies the rule's maximum speed
 * and a display text for it. A rule is built either by the MaxLegSpeedRule factory or by the
 * reader constructor. That constructor registers the instance with a StreamingXmlReader, which
 * then calls ReadXmlStartElement with the element's attributes. Serialise writes those same
 * attributes, so a written rule reads back with the same kind and speed.
 */
using System.Collections.Generic;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    public class RallyRule : XmlDelegate
    {
        public enum Rule
        {
            MaxSpeed
        };

        /// <summary>
        /// Speed used when MaxLegSpeedRule is called without an argument.
        /// </summary>
        private const double DefaultMaxSpeedKmh = 9.26;
        private Rule _rule;
        private double _maxSpeed;
        
        /// <summary>
        /// Private, so callers get a rule only from the factory or from XML, and each of those also
        /// sets the speed.
        /// </summary>
        private RallyRule(Rule rule)
        {
            _rule = rule;
        }
        
        public static RallyRule MaxLegSpeedRule(double maxSpeedKmh = DefaultMaxSpeedKmh)
        {
            return new RallyRule(Rule.MaxSpeed) { _maxSpeed = maxSpeedKmh };
        }
        
        /// <summary>
        /// Starts as a MaxSpeed rule with speed 0 until the reader delivers the element's
        /// attributes through ReadXmlStartElement.
        /// </summary>
        public RallyRule(StreamingXmlReader xr) : this(Rule.MaxSpeed)
        {
            xr.RegisterAndUseDelegate(this, "RallyRule");
        }

        public void Serialise(StreamingXmlWriter xw)
        {
            xw.WriteStartElement("RallyRule");
            xw.WriteAttributeString("rule", _rule.ToString());

            switch (_rule)
            {
                case Rule.MaxSpeed:
                    // Written with four fixed decimals in TtMath's number format, the same format
                    // TtMath.ParseDouble reads back on load.
                    xw.WriteAttributeString("maxspeed", _maxSpeed.ToString("F4", TtMath.NumberFormat));
                    break;
            }

            xw.WriteEndElement();
        }

        public Rule GetRule { get { return _rule; } }

        public string Desc
        {
            get
            {
                switch (_rule)
                {
                    case Rule.MaxSpeed:
                        // The speed is stored in km/h and converted only here, for display in the
                        // user's speed units.
                        double localSpeed = TtUtils.LocalizedSpeed(_maxSpeed);
                        return string.Format("Max Speed {0:F3} {1}", localSpeed, Settings.DefaultSpeedUnitsName);
                    default:
                        return _rule.ToString();
                }
            }
        }

        public double MaxSpeedKmh { get { return _maxSpeed; } }

        /// <summary>
        /// An attribute that is absent leaves its field unchanged, so an element without maxspeed
        /// keeps speed 0 from the reader constructor.
        /// </summary>
        public void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader)
        {
            if (attributes.ContainsKey("rule"))
            {
                string s = reader.CurrentAttributes["rule"];
                _rule = (Rule)TtUtils.EnumParse(typeof(Rule), s);
            }

            if (attributes.ContainsKey("maxspeed"))
            {
                _maxSpeed = TtMath.ParseDouble(attributes["maxspeed"]);
            }
        }

        /// <summary>
        /// Everything is carried in attributes, so the element's closing tag needs no handling.
        /// </summary>
        public void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
        {
        }
    }
}
