/*
 * Holds a judged score and a reason, and writes them as a JudgedResult XML element with score and
 * reason children. Reading fills the fields from those children's end elements.
 */
using System.Collections.Generic;

using SelnoRa.Framework;

namespace SelnoRa.Model
{
	public class RallyJudgedResult : IRallyResult, XmlDelegate
	{
		double _score;
		string _reason;
			
		public RallyJudgedResult(double score, string reason)
		{
			_score = score;
			_reason = reason;
		}
		
		//
		// Deserialize
		//
		
		public RallyJudgedResult(StreamingXmlReader xr)
		{
			xr.RegisterAndUseDelegate(this, "JudgedResult");
			_score = 0.0;
			_reason = "";
		}

		public double Score { get { return _score; } }
		public string reason { get { return _reason; } }

		public void Serialize(StreamingXmlWriter xw)
		{
			xw.WriteStartElement("JudgedResult");
			// The score is written with no decimals, so reading it back with int.Parse sees a
			// whole number.
			xw.WriteElementString("score", _score.ToString("F0", TtMath.NumberFormat));
			xw.WriteElementString("reason", _reason);
			xw.WriteEndElement();
		}

		/// <summary>
		/// Both values are in child element content, so start elements need no handling.
		/// </summary>
		public void ReadXmlStartElement(string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader)
		{
		}

		public void ReadXmlEndElement(string elementName, string content, StreamingXmlReader reader)
		{
			if (elementName == "score")
			{
				_score = int.Parse(content);
			}
			else if (elementName == "reason")
			{
				_reason = content;
			}
		}
	}
}
