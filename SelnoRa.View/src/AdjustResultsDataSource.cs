/*
 * Wraps a place ranking together with its track data so that a results grid can show the trackee's
 * name and details and edit the result code, the finish time and the place adjustment. Each edit
 * replaces Result with the value returned by the matching With, Without or Revert call on it. The
 * handicap finish and place fall back to the plain values while they are left at zero.
 */
using System;
using SelnoRa.Model;

namespace SelnoRa.View
{
  class AdjustResultsDataSource : PlaceRank
  {
    public string TrkName
    {
      get { return TrackData.Trackee.Name; }
    }

    public string TrkDetails
    {
      get { return TrackData.Trackee.Details; }
    }

    public ResultCode Code
    {
      get { return Result.Code; }
      set { Result = Result.WithCode(value); }
    }

    /// <summary>
    /// Hides the base FinishTime so the grid binds to this setter, while the getter still reads the
    /// base value.
    /// </summary>
    public TimeSpan FinishTime {
      get { return base.FinishTime; }
      set {
        // Zero, or a value equal to the recorded finish as the grid shows it (whole seconds),
        // clears the override; Finished then follows whether the raw finish exceeds one second.
        if (value.TotalSeconds == 0 ||
            (long)value.TotalSeconds == (long)base.RawFinishTime.TotalSeconds) {
          Result = Result.WithoutFinishTime();
          // For example, a raw finish of 0.5 s leaves Finished false once the override is cleared.
          Finished = RawFinishTime.TotalSeconds > 1;
        } else {
          Result = Result.WithFinishTime(value);
            Finished = true;
        }
      }
    }

    private TimeSpan _hcapFinish = TimeSpan.FromSeconds(0.0);
    public TimeSpan HcapFinish
    {
      // Zero seconds marks the value as unset, so assigning zero restores the fallback to
      // FinishTime.
      get { return _hcapFinish.TotalSeconds == 0 ? FinishTime : _hcapFinish; }
      set { _hcapFinish = value; }
    }

    private int _hcapPlace = 0;
    public int HcapPlace
    {
      // Zero marks the place as unset, so assigning zero restores the fallback to QualifiedPlace.
      get { return _hcapPlace == 0 ? QualifiedPlace : _hcapPlace; }
      set { _hcapPlace = value; }
    }

    public int PlaceAdjustment
    {
      get { return Result.PlaceAdjustment; }
      set { Result = Result.WithPlaceAdjustment(value); }
    }

    public void Reset() {
      Result = Result.Revert();
    }

    public TrackData TrackData { get; private set; }

    public AdjustResultsDataSource(PlaceRank pr, TrackData td) : base (pr) {
      TrackData = td;
    }
  }
}
