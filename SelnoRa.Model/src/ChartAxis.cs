/*
 * Maps data values to pixel positions on a chart. ChartAxis stores the pixel size, the value
 * range, a divisor and two fixed offsets. ChartXAxis turns values into x positions through an
 * integer percentage factor and converts x back into a value. ChartYAxis places values above a
 * zero line that it computes once in its constructor. All scaling uses integer division, so
 * results are truncated.
 */
using System;

namespace SelnoRa.Model {

/// <summary>
/// <para>Holds information about <strong>SelnoRa</strong> chart axes.</para>
/// </summary>
public class ChartAxis {

  private readonly int _yOffset = 20;
  private readonly int _labelOffset = 5;
  private string _name;
  private int _width;
  private int _height;
  private int _minValue;
  private int _maxValue;
  private double _divisor;

  public ChartAxis( string name, int width, int height, int minValue, int maxValue, double divisor ) {
    _name = name;
    _width = width;
    _height = height;
    _minValue = minValue;
    _maxValue = maxValue;
    _divisor = divisor;
    return;
  }

  public string Name {
    get { return _name; }
  }

  public int Min {
    get { return _minValue; }
  }

  public int Max {
    get { return _maxValue; }
  }

  public int Range {
    get { return _maxValue - _minValue; }
  }

  public double Divisor {
    get { return _divisor; }
  }

  public virtual int YOffset {
    get { return _yOffset; }
  }

  public int LabelOffset {
    get { return _labelOffset; }
  }

  public int Width {
    get { return _width; }
  }

  public int Height {
    get { return _height; }
  }
}

/// <summary>
/// <para>Holds information about <strong>SelnoRa</strong> horizontal chart
/// axes.</para>
/// </summary>
public class ChartXAxis : ChartAxis {

  public ChartXAxis( string name, int width, int height, int yPosition, int minValue,
    int maxValue, int divisor, int start, int displayWidth )
    : base( name, width, height, minValue, maxValue, divisor ) {
    Factor = 0;
    YPosition = yPosition;
    Start = start;
    DisplayWidth = displayWidth;
    if ( DisplayWidth > 0 ) {
      // Factor is value units per 100 pixels, truncated. With Range 1000 and DisplayWidth 400 it
      // is 250, so GetX(500) gives 200 minus Start.
      this.Factor = ( ( 100 * this.Range ) / this.DisplayWidth );
    }
    // A zero Factor falls back to 100, which is one unit per pixel, so GetX never divides by zero.
    // This happens when DisplayWidth is not positive, or when Range is below DisplayWidth/100
    // (Range 3 over 400 pixels).
    if ( this.Factor == 0 ) {
      this.Factor = 100;
    }
    return;
  }

  public int Factor { get; private set; }

  public int YPosition { get; private set; }

  public int Start { get; private set; }

  public int DisplayWidth { get; private set; }

  public int GetX( int value ) {
    return ( ( 100 * value ) / this.Factor ) - this.Start;
  }

  public int GetMs( int x ) {
    // check for trying to get the time for an x outside the window.
    if ( x <= 0 ) {
      return 0;
    }
    // Inverts GetX and caps the result at Max. With Start 0 and Factor 250, x 200 gives 500, and
    // so does GetX(501) traced back, because both directions truncate.
    int ms = ( ( x + this.Start ) * this.Factor ) / 100;
    if ( ms > this.Max ) {
      return this.Max;
    } else {
      return ms;
    }
  }

}

/// <summary>
/// <para>Holds information about <strong>SelnoRa</strong> vertical chart
/// axes.</para>
/// </summary>
public class ChartYAxis : ChartAxis {

  /// <summary>
  /// Static, so setting XOffset changes it for every vertical axis.
  /// </summary>
  private static int _xOffset = 23;
  private int _zeroY;
  private readonly int _numFactor = 1;
  private int _denomFactor;

  public ChartYAxis( string name, int width, int height, int minValue, int maxValue, double divisor )
    : base( name, width, height, minValue, maxValue, divisor ) {

    if ( Min >= 0 ) {
      this._zeroY = this.Height - base.YOffset;
      if ( _zeroY != 0 ) {
        // Ceiling keeps Max within the pixels above the zero line. With Height 220, zeroY is 200,
        // and Max 1000 gives a factor of 5, so GetY(1000) is 0 and GetY(0) is 200.
        this._denomFactor = (int)Math.Ceiling( (double)( this.Max * this._numFactor ) / this._zeroY );
      }
      // A zero Max gives 0; 1 then stands in so GetY never divides by zero.
      if ( this._denomFactor == 0 ) {
        this._denomFactor = this._numFactor;
      }
    } else {
      // Y=100:
      // Y Value -50... 0..50
      //    Y-Pos 150...100..50
      if ( this.Height != 0 ) {
        // Here the whole Range must fit in Height. Min -50, Max 50 and Height 100 give a factor of
        // 1 and a zeroY of 50, so GetY(-50) is 100 and GetY(50) is 0.
        this._denomFactor = (int)Math.Ceiling( (double)( this.Range * this._numFactor ) / this.Height );
      }
      if ( this._denomFactor == 0 ) {
        this._denomFactor = this._numFactor;
      }
      this._zeroY = this.Height + ( ( this.Min * this._numFactor ) / this._denomFactor );
    }

  }

  public static int XOffset {
    get { return _xOffset; }
    set {
      _xOffset = value;
    }
  }

  public override int YOffset {
    get {
      int yOffset = base.YOffset;
      // Reports the base offset only when zeroY equals Height minus that offset, as the
      // non-negative branch sets it; otherwise it reports 0.
      if ( _zeroY != this.Height - yOffset ) {
        yOffset = 0;
      }
      return yOffset;
    }
  }

  public int GetY( int value ) {
    return this._zeroY - ( ( value * this._numFactor ) / this._denomFactor );
  }
}
}
