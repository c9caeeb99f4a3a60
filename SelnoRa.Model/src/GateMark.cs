/*
 * Models a gate as a virtual mark at the midpoint of two child course marks. Position, time, laid
 * state and reference time changes are passed to both children. A drag of either child is
 * re-raised as the gate's own drag event. The gate name is split at its first hyphen into the two
 * child names. In XML, a GateMark element holds the gate's own Mark element followed by one Mark
 * element per child.
 */
using System;
using System.Collections.Generic;

using SelnoRa.Framework;

namespace SelnoRa.Model
{
  public class GateMark : CourseMark, XmlDelegate
  {
    private CourseMark _gateMarkA;
    private CourseMark _gateMarkB;

    // return true if the specified string identifies a gate, eg 'red-green'.
    public static bool IsGateMark(string name)
    {
        // Any hyphen counts, wherever it sits in the name.
        return name.IndexOf('-') != -1;
    }

    /// <summary>
    /// False only while the gate's own Mark element is being read from XML.
    /// </summary>
    private bool _loaded = true;

    public GateMark( DateTime referenceTime, string name, double lat, double lon, string color )
    : base( referenceTime, name, lat, lon, color, GetMarkType( name ) )
    {
      // The first hyphen splits the name: 'red-green' gives 'red' and 'green', while '-red' and
      // 'red-' give 'red' to both. A non-empty name without a hyphen uses the whole name for both.
      int idx = name.IndexOf( '-' );
      string gateMarkAName = name;
      string gateMarkBName = name;
      if ( idx == 0 ) {
        // give an A and a B..
        gateMarkAName = gateMarkBName = name.Substring( 1 );
      }
      else if ( ( idx + 1 ) == name.Length ) {
        gateMarkAName = gateMarkBName = name.Substring( 0, idx );
      }
      else if ( idx > 0 ) {
        gateMarkAName = name.Substring( 0, idx );
        gateMarkBName = name.Substring( idx + 1, name.Length - ( idx + 1 ) );
      }
      // Both children start at the gate's position and colour, so the gate begins with zero width.
      _gateMarkA = new CourseMark( referenceTime, gateMarkAName, lat, lon, color, MarkType.GateMark);
      _gateMarkA.CourseMarkDraggedEvent+=new CourseMarkMoved(HandleGateMarkMoved);
      _gateMarkB = new CourseMark( referenceTime, gateMarkBName, lat, lon, color, MarkType.GateMark);
      _gateMarkB.CourseMarkDraggedEvent+=new CourseMarkMoved(HandleGateMarkMoved);
    }

    public GateMark( string name, DateTime referenceTime, StreamingXmlReader reader )
    : base( referenceTime, name, 0.0, 0.0, "Yellow", MarkType.GateMarkCenter )
    {
      // Until the first Mark end element sets _loaded, Mark start elements go to the base handler.
      _loaded = false;
      reader.RegisterDelegate( this, "GateMark" );
      reader.RegisterAndUseDelegate( this, "Mark" );
    }

    public GateMark(GateMark refMark, DateTime referenceTime)
    : base( refMark, referenceTime )
    {
      // Children are copied with the new reference time and subscribed again, because the copy
      // constructor brings no handlers with it.
      _gateMarkA = new CourseMark( refMark.GateA, referenceTime );
      _gateMarkA.CourseMarkDraggedEvent += new CourseMarkMoved( HandleGateMarkMoved );
      _gateMarkB = new CourseMark( refMark.GateB, referenceTime );
      _gateMarkB.CourseMarkDraggedEvent += new CourseMarkMoved( HandleGateMarkMoved );
    }

    /// <summary>
    /// All three marks shift their offsets together, so their drags stay aligned in time.
    /// </summary>
    public override void UpdateReferenceTime( DateTime referenceTime ) {
      base.UpdateReferenceTime( referenceTime );
      _gateMarkA.UpdateReferenceTime( referenceTime );
      _gateMarkB.UpdateReferenceTime( referenceTime );
    }

    public CourseMark GateA { get { return _gateMarkA; } }
    public CourseMark GateB { get { return _gateMarkB; } }

    public override bool IsLaid {
      get {
        // Laid only when both children are laid; setting the value applies to both children but
        // not to the base flag.
        return _gateMarkA.IsLaid && _gateMarkB.IsLaid;
      }
      set {
        _gateMarkA.IsLaid = value;
        _gateMarkB.IsLaid = value;
      }
    }

    // lat/lon of virtual mark is just the average of the two.
    public override double Lat {
      get { return ( _gateMarkA.Lat + _gateMarkB.Lat ) / 2.0; }
    }

    public override double Lon {
      get { return ( _gateMarkA.Lon + _gateMarkB.Lon ) / 2.0; }
    }

    /// <summary>
    /// The base position is not updated here; Lat and Lon come from the children.
    /// </summary>
    public override void GotoTime( DateTime utc ) {
      _gateMarkA.GotoTime( utc );
      _gateMarkB.GotoTime( utc );
    }

    public override LatLon GetPositionAtTime( DateTime utc ) {
      LatLon llA = _gateMarkA.GetPositionAtTime( utc );
      LatLon llB = _gateMarkB.GetPositionAtTime( utc );
      return new LatLon( ( llA.Lat + llB.Lat ) / 2.0, ( llA.Lon + llB.Lon ) / 2.0 );
    }

    public override void Set( double lat, double lon, string color ) {
      MarkColor = color;
      // Moves both children by the same delta from the current midpoint, which keeps the gate's
      // width and direction. Moving the midpoint from (10, 20) to (10.5, 20) adds 0.5 to each
      // child's latitude.
      double oldLat = Lat, oldLon = Lon;
      if ( lat == oldLat && lon == oldLon ) {
        return;
      }
      double diffLat = lat - oldLat;
      double diffLon = lon - oldLon;
      _gateMarkA.Lay( _gateMarkA.Lat + diffLat, _gateMarkA.Lon + diffLon );
      _gateMarkB.Lay( _gateMarkB.Lat + diffLat, _gateMarkB.Lon + diffLon );

      // The children's moves have already re-raised the event with their own old positions, so
      // listeners can get up to three notifications per move, the last carrying the old midpoint.
      NotifyDragged( oldLat, oldLon );
    }

    public override void Lay( double lat, double lon ) {
      Set( lat, lon, MarkColor );
    }

    public override void Serialise(StreamingXmlWriter writer) {
      base.Lay( Lat, Lon );
      // The gate's own Mark is written before the two child Marks, which is the order
      // ReadXmlStartElement expects.
      writer.WriteStartElement( "GateMark" );
      base.Serialise( writer );
      _gateMarkA.Serialise( writer );
      _gateMarkB.Serialise( writer );
      writer.WriteEndElement();
    }

    /// <summary>
    /// Passes on the child's old coordinates, not the gate's old midpoint.
    /// </summary>
    private void HandleGateMarkMoved( CourseMark mark, double oldLat, double oldLon ) {
      NotifyDragged( oldLat, oldLon );
    }

    public override void ReadXmlStartElement( string elementName, Dictionary<string, string> attributes, StreamingXmlReader reader ) {
      // After the gate's own Mark, the next two Mark start elements create GateA and then GateB,
      // each taking the reader for its element; any further Mark start is ignored.
      if ( _loaded && elementName == "Mark" ) {
        if ( _gateMarkA == null ) {
          _gateMarkA = new CourseMark( "GateA", ReferenceTime, reader );
          _gateMarkA.CourseMarkDraggedEvent += new CourseMarkMoved( HandleGateMarkMoved );
        }
        else if ( _gateMarkB == null ) {
          _gateMarkB = new CourseMark( "GateB", ReferenceTime, reader );
          _gateMarkB.CourseMarkDraggedEvent += new CourseMarkMoved( HandleGateMarkMoved );
        }
      }
      else {
        base.ReadXmlStartElement( elementName, attributes, reader );
      }
    }

    public override void ReadXmlEndElement( string elementName, string content, StreamingXmlReader reader ) {
      if ( elementName == "Mark" ) {
        _loaded = true;
      }
      // Every end element still reaches the base handler, which reads the gate's own Name, Lat,
      // Lon, Color and Type.
      base.ReadXmlEndElement( elementName, content, reader );
    }
  }
}
