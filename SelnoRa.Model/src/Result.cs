using System;

namespace SelnoRa.Model {

/// <summary>
/// The result of competing in a race. Note that this object is designed to be
/// immutable.  These 'with*' methods return a similar object with a new
/// value for the field concerned so you can write something like
/// result = result.WithCode(code)
/// WARNING: immutable semantics means the 'with' methods apply
/// to the object they are called on. If someone calls with*(one) then with*(two) on the
/// same object the first adjustment is lost. Don't do that or it will be more confusing for you than
/// it is for this plumbing.
/// </summary>
public class Result {

  private ResultCode _detectedCode;
  private ResultCode _adjCode;

  public ResultCode DetectedCode {
    get { return this._detectedCode; }
  }

  public ResultCode Code {
    get { return this._adjCode; }
  }

  public TimeSpan FinishTime { get; private set; }

  public bool HasFinishTime {
    // A zero finish time means no finish time was entered.
    get { return this.FinishTime.TotalSeconds != 0; }
  }

  public int PlaceAdjustment { get; private set; }

  public Result( ResultCode code ) {
    this._detectedCode = _adjCode = code;
    this.FinishTime = TimeSpan.FromSeconds( 0 );
    this.PlaceAdjustment = 0;
    return;
  }

  private Result( Result orig, ResultCode detectedCode, ResultCode code ) {
    this._detectedCode = detectedCode;
    this._adjCode = code;
    this.FinishTime = orig.FinishTime;
    this.PlaceAdjustment = orig.PlaceAdjustment;
    return;
  }

  private Result( Result orig, TimeSpan finishTime, int placeAdj ) {
    this._detectedCode = orig._detectedCode;
    this._adjCode = orig._adjCode;
    this.FinishTime = finishTime;
    this.PlaceAdjustment = placeAdj;
    return;
  }

  public Result WithCode( ResultCode code ) {
    Result result = new Result( this, this._detectedCode, code );
    // A place adjustment is only kept for finished results; any other status clears it.
    if ( code.Status() != ResultStatus.Finished && this.PlaceAdjustment != 0 ) {
      result = new Result( result, result.FinishTime, 0 );
    }
    return result;
  }

  public Result WithDetectedCode( ResultCode detectedCode ) {
    // only change the result code if the result is not overriden.
    ResultCode newCode = this._adjCode != this._detectedCode ? this._adjCode : detectedCode;
    return new Result( this, detectedCode, newCode );
  }

  public Result WithFinishTime( TimeSpan finishTime ) {
    return new Result( this, finishTime, this.PlaceAdjustment );
  }

  public Result WithPlaceAdjustment( int placeAdj ) {
    return new Result( this, this.FinishTime, placeAdj );
  }

  public Result WithoutFinishTime() {
    return new Result( this, TimeSpan.FromSeconds( 0 ), this.PlaceAdjustment );
  }

  /// <summary>
  /// Clears finish time and place adjustment but keeps any code override.
  /// </summary>
  public Result WithoutAdjustments() {
    return new Result( this, TimeSpan.FromSeconds( 0 ), 0 );
  }

  public bool Overridden {
    get { return this._detectedCode != this._adjCode || this.HasFinishTime || this.PlaceAdjustment != 0; }
  }

  /// <summary>
  /// Drops every override, giving the detected code with no time or adjustment.
  /// </summary>
  public Result Revert() {
    return new Result( _detectedCode );
  }

}

}
