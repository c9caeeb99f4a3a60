/*
 * Keeps a landmark list in step with saved data: the constructor hooks a restore and a save
 * handler onto SaveData events, restore rebuilds landmarks from XML grouped by latitude, and save
 * passes the writer to the inherited Serialise method.
 */
using System;
using System.Xml;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
	public class SavedLandMarks : LandMarks
	{
		public SavedLandMarks(SaveData aSaveData)
		{
			aSaveData.SaveEvent += Serialize;
			aSaveData.RestoreEvent += Restore;
		}

		void Restore(XmlDocument aXmlDoc)
		{
			XmlElement _landMarks = aXmlDoc.SelectSingleNode("/SelnoRa/LandMarks") as XmlElement;
			// Without a LandMarks node, the restore adds nothing.
			if (_landMarks == null) return;
			// Declared outside the loop, so a Lat element lacking a Lat attribute reuses the
			// previous group's latitude, or 0 for the first.
			double _lat = 0;
			foreach (XmlElement _lat_element in _landMarks.ChildNodes)
				if (_lat_element.Name == "Lat")
				{
					foreach (XmlAttribute _lat_name in _lat_element.Attributes)
						if (_lat_name.Name == "Lat") _lat = Double.Parse(_lat_name.Value, TtMath.NumberFormat);
					foreach (XmlElement _lon_element in _lat_element.ChildNodes)
						if (_lon_element.Name == "LandMark")
						{
							// Per-landmark defaults: an empty name, longitude 0 and the first
							// entry of LandMarks.Colors.
							string _name = String.Empty; double _lon = 0.0; string _color = LandMarks.Colors[0];
							foreach (XmlAttribute _lon_name in _lon_element.Attributes)
							{
								if (_lon_name.Name == "Name") _name = _lon_name.Value;
								else if (_lon_name.Name == "Lon") _lon = Double.Parse(_lon_name.Value, TtMath.NumberFormat);
								else if (_lon_name.Name == "Color") _color = _lon_name.Value;
							}
							Add(LandMark.NewWithColorString(_name, _lat, _lon, _color));
						}

				}
		}
		void Serialize(XmlWriter aXw) { Serialise(new StreamingXmlWriter(aXw)); }
	}
}
