/*
 * Holds the settings of one race upload request and writes them to and reads them back from XML.
 * Save writes an UploadParms element with numeric and flag attributes and child elements for the
 * texts. The reading constructor fills in defaults and then registers the object with the reader,
 * so ReadXmlStartElement sets the attributes and ReadXmlEndElement sets the texts. Description
 * builds a readable summary from the same fields. After construction, only RaceId, State and
 * Message can be set from outside; the other values come from the constructor or the reader
 * callbacks.
 */
using System;
using System.Collections.Generic;
using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.Model
{
    /// <summary>
    /// UploadRaceParms captures the options and parameters for an upload service request.
    /// It can be used to establish a persistent upload queue.
    /// </summary>
    public class UploadRaceParms : XmlDelegate
    {
        public int ClientId { get; private set; }   // id that gets copied back to service response
        public string RaceName { get; private set; }
        public string Comment { get; private set; }
        public bool Locked { get; private set; }
        public bool Private { get; private set; }
        public int RaceId { get; set; }
        public int Rgid { get; private set; }
        public int Seq { get; private set; }
        public bool Replace { get; private set; }
        public PublishState State { get; set; }
        public string Message { get; set; }

        public UploadRaceParms(int clientId, string raceName, string comment,
                            bool locked, bool isPrivate,
                            int raceId, int rgid, int seq,
                            bool replace, PublishState state, string message)
        {
            this.ClientId = clientId;
            this.RaceName = raceName;
            this.Comment = comment;
            this.Locked = locked;
            this.Private = isPrivate;
            this.RaceId = raceId;
            this.Rgid = rgid;
            this.Seq = seq;
            this.Replace = replace;
            this.State = state;
            this.Message = message;
        }

        /// <summary>
        /// These defaults stay in place for any child element missing from the XML: Seq 1, state
        /// Online, empty texts, and Replace false.
        /// </summary>
        public UploadRaceParms(StreamingXmlReader xr)
            : this(0, "", "", false, false, 0, 0, 1, false, PublishState.Online, "")
        {
            // The element name matches the root element that Save writes.
            xr.RegisterAndUseDelegate(this, "UploadParms");
        }

        public void Save(StreamingXmlWriter xw)
        {
            // Flags are written as "1" or "0" and the state as StateName text, which matches the
            // parsing in ReadXmlStartElement. Replace has no attribute here, so an object read
            // back gets the constructor default of false.
            xw.WriteStartElement("UploadParms");
            xw.WriteAttributeString("cid", ClientId.ToString());
            xw.WriteAttributeString("locked", Locked ? "1" : "0");
            xw.WriteAttributeString("private", Private ? "1" : "0");
            xw.WriteAttributeString("raceid", RaceId.ToString());
            xw.WriteAttributeString("rgid", Rgid.ToString());
            xw.WriteAttributeString("seq", Seq.ToString());
            xw.WriteAttributeString("state", StateName);
            xw.WriteElementString("RaceName", RaceName);
            xw.WriteElementString("Comment", Comment);
            xw.WriteElementString("Message", Message);
            xw.WriteEndElement();
        }


        /// <summary>
        /// Any state other than Hidden and Postponed, including Online, maps to "ONLINE".
        /// </summary>
        public string StateName
        {
            get
            {
                switch (State)
                {
                    case PublishState.Hidden: return "HIDDEN";
                    case PublishState.Postponed: return "POSTPONED";
                    default: return "ONLINE";
                }
            }
        }

        /// <summary>
        /// The wording is chosen by Rgid and RaceId. Rgid 0 means a home-page publish, which is a
        /// new publish if RaceId is 0 and a re-publish with the ID otherwise. A nonzero Rgid names
        /// the regatta and sequence number. Example: Rgid 0, RaceId 42, State Hidden and RaceName
        /// "Heat 1" give: Re-publish race HIDDEN "Heat 1" (ID 42) to home page.
        /// </summary>
        public string Description
        {
            get
            {
                string s;
                if (Rgid == 0)
                {
                    if (RaceId == 0)
                        s = string.Format("Publish race {0} \"{1}\" to home page.", StateName, RaceName);
                    else
                        s = string.Format("Re-publish race {0} \"{1}\" (ID {2}) to home page.", StateName, RaceName, RaceId);
                    // "Friends Only." is added only in the home-page branch; regatta races ignore
                    // Private here.
                    if (Private)
                        s += " Friends Only.";
                }
                else if (RaceId == 0)
                    s = string.Format("Publish new race {0} \"{1}\" to regatta {2} race number {3} (race ID {4})", StateName, RaceName, Rgid, Seq, RaceId);
                else
                    s = string.Format("Re-publish race {0} \"{1}\" in regatta {2} race number {3} (race ID {4})", StateName, RaceName, Rgid, Seq, RaceId);

                if (Locked)
                    s += " Locked.";
                // Message and Comment are each put on a line of their own, and only when they are
                // non-empty.
                if (!String.IsNullOrEmpty(Message))
                    s += "\nMessage: " + Message;
                if (!String.IsNullOrEmpty(Comment))
                    s += "\nComment: " + Comment;

                return s;
            }
        }

        public void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader)
        {
            switch (elementName)
            {
                case "UploadParms":
                    // Each attribute is looked up by indexer, so a missing one throws
                    // KeyNotFoundException, and Int32.Parse throws FormatException on text that is
                    // not numeric.
                    ClientId = Int32.Parse(attributes["cid"]);
                    // Any value other than exactly "1", such as "true", reads as false.
                    Locked = attributes["locked"] == "1";
                    Private = attributes["private"] == "1";
                    RaceId = Int32.Parse(attributes["raceid"]);
                    Rgid = Int32.Parse(attributes["rgid"]);
                    Seq = Int32.Parse(attributes["seq"]);
                    switch (attributes["state"])
                    {
                        // "PENDING" is also read as Hidden even though Save never writes it. Any
                        // unrecognised state text becomes Online.
                        case "HIDDEN":
                        case "PENDING":
                            State = PublishState.Hidden;
                            break;
                        case "POSTPONED":
                            State = PublishState.Postponed;
                            break;
                        default:
                            State = PublishState.Online;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Text content arrives with the end tag. Element names not listed here, including
        /// UploadParms itself, are ignored.
        /// </summary>
        public void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
        {
            switch (elementName)
            {
                case "RaceName":
                    RaceName = content;
                    break;
                case "Comment":
                    Comment = content;
                    break;
                case "Message":
                    Message = content;
                    break;
            }
        }
    }
}
