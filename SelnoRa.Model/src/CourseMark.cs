/*
 * Models a course mark whose position can be fixed, follow a recorded track, or change at dragged
 * times. Drags are kept as positions with matching offsets in seconds from a reference time,
 * sorted by offset. Lookups take the track position first and then let a drag override it. Most
 * marks use the latest drag at or before the time, while finish boat and pin marks use the
 * earliest drag at or after it. Moves raise CourseMarkDraggedEvent with the old position, and XML
 * reading fills the fields through callbacks that mirror the elements Serialise writes.
 */
using System;
using System.Collections.Generic;

using SelnoRa.Framework;

namespace SelnoRa.Model
{
  public class CourseMark : XmlDelegate
  {
    /// <summary>
    /// Handlers receive the mark and the coordinates it had before the move.
    /// </summary>
    public delegate void CourseMarkMoved( CourseMark mark, double oldLat, double oldLon );

    public enum MarkType
    {
      StartBoat = 0,
      StartPin = 1,
      FinishBoat = 2,
      FinishPin = 3,
      Rounding = 4,
      GateMark = 5,
      GateMarkCenter = 6,
      Start = 7,
      Finish = 8,
      Fixed = 9,
      Landmark = 10,
    }

    // offset used when laying a tracked mark so the laid position covers the whole race.
    private static readonly TimeSpan _bigOffset = TimeSpan.FromDays( 7 );

    // offset of the position recorded before the first drag.
    private const double InitialPositionOffset = -9999999.0;

    private double _lat;
    private double _lon;
    private DateTime _referenceTime;
    /// <summary>
    /// Parallel to _positionOffsets: both have the same length and index i of one matches index i
    /// of the other. Both stay null until the first drag or the first loaded Position.
    /// </summary>
    private List<LatLon> _positions;
    private List<double> _positionOffsets;
    private RallyRule[] _rallyRules;
    private bool _laid;
    private TrackData _trkData;
    private MarkType _markType;
    private string _name = string.Empty;
    private string _color = "DimGray";

    public event CourseMarkMoved CourseMarkDraggedEvent;

    public CourseMark( DateTime referenceTime, string name, double lat, double lon, string color, MarkType markType )
    {
      _referenceTime = referenceTime;
      _name = name;
      _lat = lat;
      _lon = lon;
      _color = color;
      _markType = markType;
    }

    public CourseMark( DateTime referenceTime, string name, double lat, double lon, string color )
    : this( referenceTime, name, lat, lon, color, GetMarkType( name ) )
    {
    }

    /// <summary>
    /// Offsets are copied unchanged, so they stay relative to the source's reference time until
    /// UpdateReferenceTime is called on the copy.
    /// </summary>
    public CourseMark( CourseMark refMark, DateTime referenceTime )
    : this( referenceTime, refMark.Name, refMark.Lat, refMark.Lon, refMark.MarkColor, refMark._markType )
    {
      if ( refMark.TrackData != null ) {
        Track track = refMark.TrackData.CurrentTrack;
        // The new TrackData spans the source's current track from its first record to its last.
        TrackData = new TrackData( refMark.TrackData, track.FirstRecord.utc,
          DateUtils.Subtract( track.LastRecord.utc, track.FirstRecord.utc ) );
      }
      if ( refMark._positions != null ) {
        // New lists, so later inserts on either mark leave the other mark's lists alone.
        _positions = new List<LatLon>( refMark._positions );
        _positionOffsets = new List<double>( refMark._positionOffsets );
      }
    }

    public CourseMark( string name, DateTime referenceTime, StreamingXmlReader reader )
    : this( referenceTime, name, 0.0, 0.0, "Blue", MarkType.Rounding )
    {
      // The type comes from the name first; a Type element read later replaces it.
      _markType = GetMarkType( name );
      // The reader then calls ReadXmlStartElement and ReadXmlEndElement for the contents of the
      // Mark element.
      reader.RegisterAndUseDelegate( this, "Mark" );
      _laid = true;
    }

    /// <summary>
    /// Shifts every stored offset by the change in reference time, so each drag keeps its time.
    /// Moving the reference 60 s later takes 60 from each offset.
    /// </summary>
    public virtual void UpdateReferenceTime( DateTime referenceTime ) {
      if ( _positions != null ) {
        double shift = referenceTime.Subtract( _referenceTime ).TotalSeconds;
        for ( int i = 0; i < _positionOffsets.Count; i++ ) {
          _positionOffsets[i] -= shift;
        }
      }
      _referenceTime = referenceTime;
    }

    public TrackData TrackData {
      get { return _trkData; }
      set {
        _trkData = value;
        // Assigning a track marks the mark as laid; assigning null leaves IsLaid as it was.
        if ( _trkData != null ) {
          _laid = true;
        }
      }
    }

    public virtual void GotoTime( DateTime utc ) {
      if ( _trkData != null ) {
        // A tracked mark only moves its track's current record, and Lat and Lon read from that
        // record, so _lat and _lon are left untouched.
        _trkData.CurrentTrack.GotoTime( utc );
        return;
      }
      if ( _positions != null ) {
        // Starts from the current position, so a time before every offset keeps what _lat and _lon
        // held. Otherwise the last offset at or before the time wins: with offsets 0 and 60 and a
        // time 30 s after the reference, the first position is chosen.
        double lat = _lat, lon = _lon;
        double offset = utc.Subtract( _referenceTime ).TotalSeconds;
        for ( int i = 0; i < _positionOffsets.Count; i++ ) {
          if ( _positionOffsets[i] > offset ) {
            break;
          }
          LatLon pos = _positions[i];
          lat = pos.Lat;
          lon = pos.Lon;
        }
        _lat = lat;
        _lon = lon;
      }
    }

    public virtual LatLon GetPositionAtTime( DateTime utc ) {
      // Changes no state, unlike GotoTime. An untracked mark with no drags returns its fixed
      // position.
      LatLon result = new LatLon( _lat, _lon );
      double offset = utc.Subtract( _referenceTime ).TotalSeconds;
      if ( _trkData != null ) {
        int index = _trkData.CurrentTrack.FindPointAtTime( utc );
        LogRecord record = _trkData.CurrentTrack[index];
        result.Lat = record.lat;
        result.Lon = record.lon;
        if ( _positions != null && _positions.Count > 0 ) {
          // Walking back from the latest drag stops at the first offset below the time, which
          // leaves the earliest drag at or after it. With offsets 0 and 60 and a time of 30, the
          // drag at 60 is used. If every drag is earlier, the track position stands.
          if ( _markType == MarkType.FinishBoat || _markType == MarkType.FinishPin ) {
            for ( int i = _positionOffsets.Count - 1; i >= 0; i-- ) {
              if ( _positionOffsets[i] < offset ) {
                break;
              }
              result = _positions[i];
            }
          }
          else {
            // Other marks take the latest drag at or before the time; if every drag is later, the
            // track position stands.
            for ( int i = 0; i < _positions.Count; i++ ) {
              if ( _positionOffsets[i] > offset ) {
                break;
              }
              result = _positions[i];
            }
          }
        }
      }
      else if ( _positions != null ) {
        for ( int i = 0; i < _positions.Count; i++ ) {
          if ( _positionOffsets[i] > offset ) {
            break;
          }
          result = _positions[i];
        }
      }
      return result;
    }

    /// <summary>
    /// Keeps offsets ascending by inserting before the first larger offset. An equal offset goes
    /// after the existing ones, so forward lookups pick the newer position.
    /// </summary>
    private void InsertPosition( double offset, LatLon latLon ) {
      if ( _positions == null ) {
        _positions = new List<LatLon>();
        _positions.Add( latLon );
        _positionOffsets = new List<double>();
        _positionOffsets.Add( offset );
        return;
      }
      for ( int i = 0; i < _positionOffsets.Count; i++ ) {
        if ( _positionOffsets[i] > offset ) {
          _positionOffsets.Insert( i, offset );
          _positions.Insert( i, latLon );
          return;
        }
      }
      _positionOffsets.Add( offset );
      _positions.Add( latLon );
    }

    public virtual void Set( double lat, double lon, string color ) {
      // Drag history is dropped and the colour updated even when the position is unchanged; the
      // event fires only on a real move.
      ClearDragPositions();
      _color = color;
      if ( lat == _lat && lon == _lon ) {
        return;
      }
      double oldLat = _lat, oldLon = _lon;
      _lat = lat;
      _lon = lon;
      _laid = true;
      NotifyDragged( oldLat, oldLon );
    }

    public virtual bool IsLaid {
      get { return _laid; }
      set { _laid = value; }
    }

    protected void NotifyDragged( double oldLat, double oldLon ) {
      if ( CourseMarkDraggedEvent != null ) {
        CourseMarkDraggedEvent( this, oldLat, oldLon );
      }
    }

    /// <summary>
    /// An untracked mark is simply moved. A tracked mark gets a drag a week from the reference:
    /// after it for finish marks, whose lookup uses the earliest drag at or after the time, and
    /// before it for the others, whose lookup uses the latest drag at or before.
    /// </summary>
    public virtual void Lay( double lat, double lon ) {
      if ( _trkData == null ) {
        Set( lat, lon, _color );
        return;
      }
      if ( IsFinish ) {
        Drag( DateUtils.AddTimeSpan( _referenceTime, _bigOffset ), lat, lon );
      }
      else {
        Drag( DateUtils.SubtractTimeSpan( _referenceTime, _bigOffset ), lat, lon );
      }
    }

    public void Lay( double refLat, double refLon, double distanceMeter, double bearing ) {
      double lat, lon;
      // Computes the point at the given distance and bearing from the reference point, then lays
      // the mark there.
      TtMath.ComputeLatLon( refLat, refLon, distanceMeter, bearing, out lat, out lon );
      Lay( lat, lon );
    }

    public virtual void Drag( DateTime dragTime, double lat, double lon ) {
      double oldLat = _lat, oldLon = _lon;
      // On the first drag of an untracked mark, its current position is first stored at a far
      // negative offset, so times before the drag still return where the mark was.
      if ( _positions == null && _trkData == null ) {
        InsertPosition( InitialPositionOffset, new LatLon( _lat, _lon ) );
      }
      // _lat and _lon also take the new point, which Lat and Lon return for untracked marks.
      double offset = dragTime.Subtract( _referenceTime ).TotalSeconds;
      InsertPosition( offset, new LatLon( lat, lon ) );
      _lat = lat;
      _lon = lon;
      NotifyDragged( oldLat, oldLon );
    }

    /// <summary>
    /// Returns copies of the lists, or null when there are no drags.
    /// </summary>
    public LatLon[] GetPositions() {
      if ( _positions == null ) {
        return null;
      }
      return _positions.ToArray();
    }

    public double[] GetPositionOffsets() {
      if ( _positionOffsets == null ) {
        return null;
      }
      return _positionOffsets.ToArray();
    }

    public void ClearDragPositions() {
      _positionOffsets = null;
      _positions = null;
    }

    public string Name {
      get { return _name; }
      set { _name = value; }
    }

    public virtual double Lat {
      get {
        // Without a track this returns the stored latitude. With one, it returns the current
        // record's latitude, overridden by drags under the same rule as GetPositionAtTime at that
        // record's time.
        if ( _trkData == null || _trkData.CurrentTrack == null ) {
          return _lat;
        }
        double lat = _trkData.CurrentTrack.CurrentRecord.lat;
        if ( _positions != null && _positions.Count > 0 ) {
          double offset = _trkData.CurrentTrack.CurrentRecord.utc.Subtract( _referenceTime ).TotalSeconds;
          if ( _markType == MarkType.FinishBoat || _markType == MarkType.FinishPin ) {
            for ( int i = _positionOffsets.Count - 1; i >= 0; i-- ) {
              if ( _positionOffsets[i] < offset ) {
                break;
              }
              lat = _positions[i].Lat;
            }
          }
          else {
            for ( int i = 0; i < _positions.Count; i++ ) {
              if ( _positionOffsets[i] > offset ) {
                break;
              }
              lat = _positions[i].Lat;
            }
          }
        }
        return lat;
      }
    }

    public virtual double Lon {
      get {
        // Same lookup as Lat, applied to longitude.
        if ( _trkData == null || _trkData.CurrentTrack == null ) {
          return _lon;
        }
        double lon = _trkData.CurrentTrack.CurrentRecord.lon;
        if ( _positions != null && _positions.Count > 0 ) {
          double offset = _trkData.CurrentTrack.CurrentRecord.utc.Subtract( _referenceTime ).TotalSeconds;
          if ( _markType == MarkType.FinishBoat || _markType == MarkType.FinishPin ) {
            for ( int i = _positionOffsets.Count - 1; i >= 0; i-- ) {
              if ( _positionOffsets[i] < offset ) {
                break;
              }
              lon = _positions[i].Lon;
            }
          }
          else {
            for ( int i = 0; i < _positions.Count; i++ ) {
              if ( _positionOffsets[i] > offset ) {
                break;
              }
              lon = _positions[i].Lon;
            }
          }
        }
        return lon;
      }
    }

    protected DateTime ReferenceTime {
      get { return _referenceTime; }
    }

    public string MarkColor {
      get { return _color; }
      set { _color = value; }
    }

    public MarkType Type {
      get { return _markType; }
    }

    public bool IsStart {
      get {
        return _markType == MarkType.Start || _markType == MarkType.StartBoat || _markType == MarkType.StartPin;
      }
    }

    public bool IsFinish {
      get {
        return _markType == MarkType.Finish || _markType == MarkType.FinishBoat || _markType == MarkType.FinishPin;
      }
    }

    public double Distance( Track track ) {
      LogRecord record = track.CurrentRecord;
      // Uses the Lat and Lon properties, so a tracked mark is measured at its track's current
      // record, with drags applied.
      return TtMath.ComputeDistance( record.lat, record.lon, Lat, Lon );
    }

    public RallyRule[] RallyRules {
      get {
        // Never returns null: an empty array stands in when no rules are set.
        if ( _rallyRules == null ) {
          return new RallyRule[0];
        }
        return _rallyRules;
      }
      set { _rallyRules = value; }
    }

    public virtual void Serialise( StreamingXmlWriter writer ) {
      writer.WriteStartElement( "Mark" );
      writer.WriteElementString( "Name", _name );
      // Coordinates use eight decimals and offsets use four, in TtMath.NumberFormat, and
      // TtMath.ParseDouble reads them back.
      writer.WriteElementString( "Lat", _lat.ToString( "F8", TtMath.NumberFormat ) );
      writer.WriteElementString( "Lon", _lon.ToString( "F8", TtMath.NumberFormat ) );
      writer.WriteElementString( "Color", _color );
      // Written as the enum name, which ReadXmlEndElement parses back. Color comes first, so on
      // reading UpdateMarkColor can replace it.
      writer.WriteElementString( "Type", _markType.ToString() );
      if ( _positions != null && _positions.Count > 0 ) {
        writer.WriteStartElement( "Positions" );
        for ( int i = 0; i < _positionOffsets.Count; i++ ) {
          writer.WriteStartElement( "Position" );
          writer.WriteAttributeString( "offset", _positionOffsets[i].ToString( "F4", TtMath.NumberFormat ) );
          LatLon pos = _positions[i];
          writer.WriteAttributeString( "lat", pos.Lat.ToString( "F8", TtMath.NumberFormat ) );
          writer.WriteAttributeString( "lon", pos.Lon.ToString( "F8", TtMath.NumberFormat ) );
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
      }
      if ( _rallyRules != null && _rallyRules.Length > 0 ) {
        writer.WriteStartElement( "RallyRules" );
        foreach ( RallyRule rule in _rallyRules ) {
          rule.Serialise( writer );
        }
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// Start and finish boat and pin marks are forced to DimGray. This runs after Type is read, so
    /// it overrides any Color read earlier.
    /// </summary>
    private void UpdateMarkColor() {
      switch ( _markType ) {
        case MarkType.StartBoat:
        case MarkType.StartPin:
        case MarkType.FinishBoat:
        case MarkType.FinishPin:
          _color = "DimGray";
          break;
      }
    }

    /// <summary>
    /// Exact names map to start and finish types, and any name with a hyphen becomes a gate centre.
    /// Every other name is a rounding mark, so Fixed and Landmark are never chosen here.
    /// </summary>
    protected static MarkType GetMarkType( string name ) {
      switch ( name ) {
        case "StartBoat":
          return MarkType.StartBoat;
        case "StartPin":
          return MarkType.StartPin;
        case "FinishBoat":
          return MarkType.FinishBoat;
        case "FinishPin":
          return MarkType.FinishPin;
        case "Start":
          return MarkType.Start;
        case "Finish":
          return MarkType.Finish;
        default:
          if ( GateMark.IsGateMark( name ) ) {
            return MarkType.GateMarkCenter;
          }
          break;
      }
      return MarkType.Rounding;
    }

    public virtual void ReadXmlStartElement( string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader ) {
      if ( elementName == "Position" ) {
        // Missing attributes stay 0, and a position that LatLon reports as empty is skipped. The
        // rest are inserted in offset order, whatever order the file lists them in.
        double offset = 0.0;
        LatLon pos = new LatLon( 0.0, 0.0 );
        foreach ( string key in attributes.Keys ) {
          string value = attributes[key];
          if ( key == "offset" ) {
            offset = TtMath.ParseDouble( value );
          }
          else if ( key == "lat" ) {
            pos.Lat = TtMath.ParseDouble( value );
          }
          else if ( key == "lon" ) {
            pos.Lon = TtMath.ParseDouble( value );
          }
        }
        if ( !pos.IsEmpty ) {
          InsertPosition( offset, pos );
        }
      }
      else if ( elementName == "RallyRule" ) {
        // RallyRule reads its own element from the reader. The array is copied into one a slot
        // longer, so rules keep their file order.
        RallyRule rule = new RallyRule( reader );
        if ( _rallyRules == null ) {
          _rallyRules = new RallyRule[] { rule };
          return;
        }
        RallyRule[] rules = new RallyRule[_rallyRules.Length + 1];
        TtUtils.ArrayCopy( _rallyRules, rules, _rallyRules.Length );
        rules[_rallyRules.Length] = rule;
        _rallyRules = rules;
      }
    }

    public virtual void ReadXmlEndElement( string elementName, string content, StreamingXmlReader reader ) {
      if ( elementName == "Name" ) {
        _name = content;
      }
      else if ( elementName == "Lat" ) {
        _lat = TtMath.ParseDouble( content );
      }
      else if ( elementName == "Lon" ) {
        _lon = TtMath.ParseDouble( content );
      }
      else if ( elementName == "Color" ) {
        _color = content;
      }
      else if ( elementName == "Type" ) {
        _markType = (MarkType)TtUtils.EnumParse( typeof( MarkType ), content );
        UpdateMarkColor();
      }
    }
  }
}
