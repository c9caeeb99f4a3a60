using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Xml;
using SelnoRa.Framework;

// KML file format by Google
// http://www.google.com/apis/kml/documentation/kml_21tutorial.html

namespace SelnoRa.Model {
	/// <summary>
	/// Write a TrackData instance as an XML document
	/// </summary>
	public class XmlDocTrackData {

		private XmlDocument _xmlDoc;
		private XmlElement _stylesElement;
		private XmlElement _tracksElement;
		private XmlElement _legElement;
		private XmlElement _trackElement;
		private double _lastLon;
		private double _lastLat;
		private int _tackCount;
		private EventData.EventType _eventType;

		/// <summary>
		/// Initialize the XmlDocument
		/// </summary>
		public XmlDocTrackData( XmlDocument xmlDocument, EventData.EventType eventType ) {

			_xmlDoc = xmlDocument;
			_eventType = eventType;

			// ensure root element
			if( _xmlDoc.DocumentElement == null ) {
				System.Xml.XmlElement root = _xmlDoc.CreateElement( "TrackData" );
				_xmlDoc.InsertAfter( root, null );
			}

			// legs in Document section, otherwise KML is not valid
			_stylesElement = _xmlDoc.CreateElement( "Styles" );
			// Styles and Tracks are appended after any existing children, so a supplied document
			// keeps its content ahead of them.
			_xmlDoc.DocumentElement.InsertAfter( _stylesElement, _xmlDoc.DocumentElement.LastChild );

			_tracksElement = _xmlDoc.CreateElement( "Tracks" );
			_xmlDoc.DocumentElement.InsertAfter( _tracksElement, _xmlDoc.DocumentElement.LastChild );
		}

		public void WriteDocumentName( string name ) {
			_xmlDoc.DocumentElement.SetAttribute( "name", name );
		}

		public void WriteTrackee( string trackId, Trackee trackee ) {
			// write style for path
			var styleElement = _xmlDoc.CreateElement( "Style" );
			styleElement.SetAttribute( "name", trackId );
			_stylesElement.InsertAfter( styleElement, _stylesElement.LastChild );

			var iconElement = _xmlDoc.CreateElement( "icon" );
			if( _eventType == EventData.EventType.LogRally ) {
				iconElement.InnerText = "http://maps.google.com/mapfiles/kml/shapes/ferry.png";
			} else {
				iconElement.InnerText = "http://maps.google.com/mapfiles/kml/shapes/sailing.png";
			}
			styleElement.InsertAfter( iconElement, styleElement.LastChild );

			var colorElement = _xmlDoc.CreateElement( "color" );
			// write hex value for ARGB http://code.google.com/apis/kml/documentation/kmlreference.html#kmlcolor
			Color color = Color.FromName( trackee.LineColor );
			// Color.FromName gives Color.Black's ARGB value only for "Black"; an unknown name
			// gives an empty colour with all components zero, which does not equal Color.Black and
			// is written as "00000000".
			if( color == Color.Black ) {
				// black not allowed
				color = Color.White;
			}
			StringBuilder sb;
			// KML orders the hex as alpha, blue, green, red; opaque Red becomes "ff0000ff".
			sb = new StringBuilder( color.A.ToString( "x2" ) );
			sb.Append( color.B.ToString( "x2" ) );
			sb.Append( color.G.ToString( "x2" ) );
			sb.Append( color.R.ToString( "x2" ) );
			colorElement.InnerText = sb.ToString();
			styleElement.InsertAfter( colorElement, styleElement.LastChild );
		}

		public void WriteCourse( EventData eventData ) {

			// A course is written only when DefaultCourse has at least one mark name.
			if( eventData == null || eventData.DefaultCourse.Length == 0) {
				return;
			}

			var courseElement = _xmlDoc.CreateElement( "Course" );
			courseElement.SetAttribute( "Type", eventData.Type.ToString() );
			_xmlDoc.DocumentElement.InsertAfter( courseElement, _xmlDoc.DocumentElement.LastChild );
			if( eventData.Type == EventData.EventType.YachtRace ) {
				// Order matters: start line, then course marks in sequence, then finish line, so
				// readers can rebuild the course from element order.
				CreateMarkTag( courseElement, eventData.StartBoat );
				CreateMarkTag( courseElement, eventData.StartPin );

				foreach( var courseMarkName in eventData.DefaultCourse ) {
					CreateMarkTag( courseElement, eventData.GetMark( courseMarkName ) );
				}

				// When finishing at the start line the finish marks are not repeated.
				if( !eventData.FinishAtStart ) {
					CreateMarkTag( courseElement, eventData.FinishBoat );
					CreateMarkTag( courseElement, eventData.FinishPin );
				}
			} else if( eventData.Type == EventData.EventType.LogRally || eventData.Type == EventData.EventType.GeneralRace ) {
				CreateMarkTag( courseElement, eventData.GetMark( "Start" ) );

				foreach( var courseMarkName in eventData.DefaultCourse ) {
					CreateMarkTag( courseElement, eventData.GetMark( courseMarkName ) );
				}

				if( !eventData.FinishAtStart ) {
					CreateMarkTag( courseElement, eventData.GetMark( "Finish" ) );
				}
			}
		}

		public void NewLeg( int legIx, int numLegs ) {
			_legElement = _xmlDoc.CreateElement( "Leg" );
			_legElement.SetAttribute( "id", Track.GetLegName( numLegs, legIx ) );
			_tracksElement.InsertAfter( _legElement, _tracksElement.LastChild );
		}

		public void WriteTrackRecords( string trackId, TrackData trackData, int legIx ) {

			if( legIx == 0 ) {
				// reset direct course calculation
				_lastLat = 0.0;
				_lastLon = 0.0;
			}

			// current rack is used
			var track = trackData.CurrentTrack;

			// legIx may equal Legs.Count: that is the last leg, running from the final leg
			// boundary to the track's last index.
			if( legIx > track.Legs.Count ) {
				return;	// bad call
			}

			// no associated style (color), trackee added in Head

			_trackElement = _xmlDoc.CreateElement( "Track" );
			_trackElement.SetAttribute( "name", trackId );
			_trackElement.SetAttribute( "trackeeName", trackData.Trackee.Name );
			_trackElement.SetAttribute( "trackeeDetails", trackData.Trackee.Details );
			_legElement.InsertAfter( _trackElement, _legElement.LastChild );

			// determine extremities
			int fix = track.FirstIndex;
			int lix = track.LastIndex;

			// Leg 0 is the whole track up to the first leg boundary; leg n runs from Legs[n-1] to
			// Legs[n], or to the end for the last leg.
			if( legIx == 0 ) {
				// full track (legs are encoded in tacks), set range of previous track
				if( track.Legs.Count > 0 ) {
					lix = track.Legs[0];
				}
			} else {
				// leg only, set range of previous leg track
				fix = track.Legs[legIx - 1];
				if( legIx < track.Legs.Count ) {
					lix = track.Legs[legIx];
				}
			}

			// do not include interleg, just leg
			_tackCount = 0;
			for( int ix = fix; ix <= lix; ++ix ) {

				// In the full track the boundary record at the first leg is left out.
				if( legIx == 0 && ix == lix && track.Legs.Count > 0 ) {
					// "interleg" record, leg recorded already
					continue;
				}

				// From leg 2 on, the shared boundary record was already written as the end of the
				// previous leg.
				if( legIx > 1 && ix == fix ) {
					// don't repeat first record of each leg except the first leg
					continue;
				}

				// The first written record of a range is flagged as start, except from leg 2 on,
				// where the skipped first record means none is flagged.
				NewRecord( trackId, track, ix, legIx, ix == fix );
			}

		}

		private void NewRecord( string trackId, Track track, int recordIndex, int legIx, bool isStart ) {

			// extract tack and leg totals if they exist in the record
			LogRecord logRecord = track[ recordIndex ];

			if( !logRecord.IsValid ) {
				return; // happens for empty files
			}

			// write RCR and tack & leg data into Description section for the marker
			LogTotals tackTotals = logRecord.GetTotals( LogRecord.Total.Tack );
			LogTotals legTotals = logRecord.GetTotals( LogRecord.Total.Leg );
			LogTotals finishTotals = logRecord.GetTotals( LogRecord.Total.Course );

			// label on map
			string label = recordIndex.ToString();
			StringBuilder sb = new StringBuilder("Point ");
			sb.Append(label);
			sb.Append(", tack ");
			sb.Append(_tackCount);
			sb.Append(", leg ");
			sb.Append(legIx);
			string title = sb.ToString();

			Dictionary<string, string> stats = logRecord.MakeStringData();
			AddStat( stats, "INDEX", logRecord.index.ToString() );

			AddStat( stats, "DATE", logRecord["DATE"] );
			AddStat( stats, "TIME", logRecord["TIME"] );

			AddStat( stats, "RCR", logRecord.RcrCode.ToString() );

			// speed
			AddStat( stats, "KMH", logRecord.speed.ToString( "F1", TtMath.NumberFormat ) + "km/h" );
			AddStat( stats, "KNOTS", TtMath.SpeedKnots( logRecord.speed ).ToString( "F1", TtMath.NumberFormat ) + "knots" );

			// Checked before updating, so each record shows the previous record's position, which
			// readers use for the direct course.
			if( _lastLon != 0.0 ) {
				AddStat( stats, "LAST_LON", ( _lastLon ).ToString( "F6", TtMath.NumberFormat ) );
			}
			_lastLon = logRecord.lon;

			if( _lastLat != 0.0 ) {
				AddStat( stats, "LAST_LAT", ( _lastLat ).ToString( "F6", TtMath.NumberFormat ) );
			}
			_lastLat = logRecord.lat;

			// only include when packet is calculated
			if( !isStart && tackTotals != null ) {
				if( tackTotals.IsComplete ) {
					// label is next tack number
					sb = new StringBuilder( "Tack " );
					// _tackCount is reset per WriteTrackRecords call, so tack numbers restart at 1
					// in every leg.
					sb.Append( ++_tackCount );
					if( legIx != 0 ) {
						label = sb.ToString();
						sb.Append( ", Leg " );
						sb.Append( legIx );
					}
					title = sb.ToString();
					AddStat( stats, "TACK", "1" );
				}

				// bearing in turn (callers decide degrees or knots)
				AddStat( stats, "BEARING_TACK", tackTotals.Bearing.ToString( "F0" ) + "deg." );

				// distance in metres, [but tack totals are zero for a valid tack]
				AddStat( stats, "DIST_TACK", tackTotals.Distance.ToString( "F1", TtMath.NumberFormat ) + "m" );

				// duration in secs
				AddStat( stats, "TIME_TACK", tackTotals.Time.ToString() );

				// average speed (callers need to convert to knot)
				AddStat( stats, "KMH_TACK", tackTotals.SpeedKmh.ToString( "F2", TtMath.NumberFormat ) + "km/h" );
				AddStat( stats, "KNOTS_TACK", tackTotals.SpeedKnots.ToString( "F2", TtMath.NumberFormat ) + "knots" );
			}

			if( !isStart && legTotals != null ) {
				// label is next leg number
				if( legTotals.IsComplete && legIx != 0 ) {
					label = title = "Leg " + legIx;
					AddStat( stats, "LEG", "1" );
				}

				// bearing in leg
				AddStat( stats, "BEARING_LEG", legTotals.Bearing.ToString( "F0" ) );

				// leg distance in metres
				AddStat( stats, "DIST_LEG", legTotals.Distance.ToString( "F0" ) + "m" );

				// [default course distance]

				// leg time in secs
				AddStat( stats, "TIME_LEG", legTotals.Time.ToString() );

				// [default course time]

				// average speed along leg
				AddStat( stats, "KMH_LEG", legTotals.SpeedKmh.ToString( "F2", TtMath.NumberFormat ) + "km/h" );
				AddStat( stats, "KNOTS_LEG", legTotals.SpeedKnots.ToString( "F2", TtMath.NumberFormat ) + "knots" );

				// direct distance from start to finish of leg
				AddStat( stats, "DIRECT_DISTANCE_LEG", ( legTotals.DirectDistance ).ToString( "F0" ) + "m" );
			}

			if( finishTotals != null ) {
				if( finishTotals.IsComplete ) {
					label = "Finish " + finishTotals.Time.ToString();
					title = "Finish, leg " + legIx;
				}

				AddStat( stats, "DIST_COURSE", finishTotals.Distance.ToString( "F0" ) + "m" );	// cumulative distance
				AddStat( stats, "TIME_COURSE", finishTotals.Time.ToString() );					// cumulative time
				AddStat( stats, "KMH_COURSE", finishTotals.SpeedKmh.ToString( "F2", TtMath.NumberFormat ) + "km/h" );
				AddStat( stats, "KNOTS_COURSE", finishTotals.SpeedKnots.ToString( "F2", TtMath.NumberFormat ) + "knots" );
			}

			// Applied last so a start record's label and title override any tack, leg or finish
			// values set above.
			if( isStart ) {
				label = "Start";
				sb = new StringBuilder( "Start " );
				sb.Append( logRecord.utc.ToLocalTime().TimeOfDay.ToString() );
				title = sb.ToString();
				AddStat( stats, "TACK", "1" );
			}

			// display label, Google maps removes leading single underscore
			AddStat( stats, "LABEL", label );

			// Google Earth title
			AddStat( stats, "TITLE", title );

			// data used to format description, see google-map-track.xsl
			ExtractXml( trackId, stats );
			return;
		}

		private void AddStat( Dictionary<string, string> stats, string name, string value ) {
			// Overwrites instead of Add, because MakeStringData may already hold the same key and
			// Add would throw.
			if( stats.ContainsKey( name ) ) {
				// repeated crossings of start or finish
				stats[ name ] = value;
			} else {
				stats.Add( name, value );
			}
		}

		/// <summary>
		/// Encode stats as XML data
		/// </summary>
		private void ExtractXml( string trackId, Dictionary<string, string> stats ) {

			XmlElement recordElem = _xmlDoc.CreateElement( "Record" );
			_trackElement.InsertAfter( recordElem, _trackElement.LastChild );

			/* values to show in pop-up balloon, defined in google-map-track.xsl (xml style sheet)
			RCR
			BEARING_TACK
			DIST_TACK
			TIME_TACK
			KMH_TACK
			KNOTS_TACK
			BEARING_LEG
			DIST_LEG
			TIME_LEG
			KMH_LEG
			KNOTS_LEG
			DIRECT_DISTANCE_LEG
			*/

			string name;
			foreach( KeyValuePair<string, string> pair in stats ) {
				name = pair.Key;
				// Drops every character that is not a letter, digit or '_', so the key can be an
				// element name; "KM/H" becomes "KMH". The index steps back after each removal so
				// the next character is not skipped.
				for( int ix = 0; ix < name.Length; ++ix ) {
					if( name[ ix ] != '_' && !char.IsLetterOrDigit( name, ix ) ) {
						name = name.Remove( ix--, 1 );
					}
				}
				CreateTag( recordElem, name, pair.Value );
			}
		}

		private void CreateMarkTag( XmlElement parentElement, CourseMark mark ) {
			// write course mark into the parent element
			if( mark == null ) {
				// e.g. finish not set
				return;
			}

			// A gate centre is written as a Gate with its two ends; the centre position itself is
			// not written.
			if( mark.Type == CourseMark.MarkType.GateMarkCenter ) {
				GateMark gate = mark as GateMark;
				XmlElement gateElement = CreateTag( parentElement, "Gate" );
				gateElement.SetAttribute( "Name", gate.Name );
				XmlElement gateAElement = CreateTag( gateElement, "GateA" );
				gateAElement.SetAttribute( "Name", gate.GateA.Name );
				gateAElement.SetAttribute( "Lat", gate.GateA.Lat.ToString( "F8", TtMath.NumberFormat ) );
				gateAElement.SetAttribute( "Lon", gate.GateA.Lon.ToString( "F8", TtMath.NumberFormat ) );

				XmlElement gateBElement = CreateTag( gateElement, "GateB" );
				gateBElement.SetAttribute( "Name", gate.GateB.Name );
				gateBElement.SetAttribute( "Lat", gate.GateB.Lat.ToString( "F8", TtMath.NumberFormat ) );
				gateBElement.SetAttribute( "Lon", gate.GateB.Lon.ToString( "F8", TtMath.NumberFormat ) );

				return;
			}

			XmlElement markElement = CreateTag( parentElement, "Mark" );
			markElement.SetAttribute( "Name", mark.Name );
			markElement.SetAttribute( "Lat", mark.Lat.ToString( "F8", TtMath.NumberFormat ) );
			markElement.SetAttribute( "Lon", mark.Lon.ToString( "F8", TtMath.NumberFormat ) );
		}

		private XmlElement CreateTag( XmlElement recordElem, string tagName, string tagValue ) {
			var tagElem = _xmlDoc.CreateElement( tagName );
			tagElem.InnerText = tagValue;
			recordElem.InsertAfter( tagElem, recordElem.LastChild );
			return tagElem;
		}

		private XmlElement CreateTag( XmlElement recordElem, string tagName ) {
			var tagElem = _xmlDoc.CreateElement( tagName );
			recordElem.InsertAfter( tagElem, recordElem.LastChild );
			return tagElem;
		}
	}
}
