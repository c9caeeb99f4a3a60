using System;
using System.Collections.Generic;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// The rally scoring table of an event: course distances from the start to each mark, giving the
    /// expected time at each mark for a boat's speed, and the result of each boat.
    /// </summary>
    public class RallyResults
    {
        EventData _eventData;
        Dictionary<string, double> _distanceMeter = new Dictionary<string, double>();
        Dictionary<string, RallyResult> _results = new Dictionary<string, RallyResult>();

        public RallyResults(EventData eventData)
        {
            _eventData = eventData;
        }

        // Distances along the course: Start, the default course marks in order, then Finish.
        public void ComputeDistances()
        {
            _distanceMeter.Clear();
            CourseMark prev = _eventData.Start;
            double total = 0.0;
            _distanceMeter[prev.Name] = total;
            List<CourseMark> marks = new List<CourseMark>();
            for (int i = 0; i < _eventData.DefaultCourse.Length; i++)
                marks.Add(_eventData.GetMarkByIndex(_eventData.DefaultCourse, i));
            marks.Add(_eventData.Finish);
            foreach (CourseMark mark in marks)
            {
                total += TtMath.ComputeDistance(prev.Lat, prev.Lon, mark.Lat, mark.Lon);
                _distanceMeter[mark.Name] = total;
                prev = mark;
            }
        }

        public TimeSpan GetExpectedTime(CourseMark mark, double speedKmh)
        {
            if (!_distanceMeter.ContainsKey(_eventData.Finish.Name))
                ComputeDistances();
            double meter;
            if (speedKmh <= 0 || !_distanceMeter.TryGetValue(mark.Name, out meter))
                return TimeSpan.Zero;
            return TimeSpan.FromSeconds(meter / (speedKmh / 3.6));
        }

        public void SetResult(RallyResult result)
        {
            _results[result.TrackeeName] = result;
        }

        public RallyResult GetResult(TrackData td)
        {
            RallyResult result;
            return _results.TryGetValue(td.Trackee.Name, out result) ? result : null;
        }
    }

    /// <summary>
    /// Penalty points of a rally: per second early or late at a timed gate, and for a missed gate.
    /// </summary>
    public class RallyPenalties
    {
        public double PointsPerSecond = 1.0;
        public double GateMissPoints = 300.0;
    }

    /// <summary>
    /// One boat's rally score: penalty points per second early or late at each gate, placed at the
    /// track record where it was judged, plus the judges' scores. Lower is better. A missed gate,
    /// or one reached over a leg sailed faster than the gate's max speed rule, scores as missed.
    /// </summary>
    public class RallyResult
    {
        class GateResult : IRallyResult
        {
            public int RecordIndex;
            public double Score { get; set; }
        }

        RallyPenalties _penalties;
        List<RallyJudgedResult> _judged;
        List<GateResult> _gates = new List<GateResult>();
        GateMark _lastGate;
        DateTime _lastPassUtc;

        public RallyResult(TrackData td, List<RallyJudgedResult> judged, RallyPenalties penalties)
        {
            TrackeeName = td.Trackee.Name;
            _judged = judged ?? new List<RallyJudgedResult>();
            _penalties = penalties ?? new RallyPenalties();
        }

        public string TrackeeName { get; private set; }

        public void AddResult(GateMark gate, double lat, double lon, DateTime startUtc, TimeSpan expected, DateTime passUtc, int recordIndex)
        {
            double score = Math.Abs(passUtc.Subtract(DateUtils.AddTimeSpan(startUtc, expected)).TotalSeconds) * _penalties.PointsPerSecond;
            if (_lastGate != null && passUtc > _lastPassUtc)
            {
                double legKmh = TtMath.SpeedKmh(TtMath.ComputeDistance(_lastGate.Lat, _lastGate.Lon, gate.Lat, gate.Lon), passUtc.Subtract(_lastPassUtc));
                foreach (RallyRule rule in gate.RallyRules)
                {
                    if (rule.GetRule == RallyRule.Rule.MaxSpeed && legKmh > rule.MaxSpeedKmh)
                        score = _penalties.GateMissPoints;
                }
            }
            _lastGate = gate;
            _lastPassUtc = passUtc;
            _gates.Add(new GateResult { RecordIndex = recordIndex, Score = score });
        }

        public void RecordGateMiss(EventData ed, GateMark gate, DateTime startUtc, TimeSpan expected, int recordIndex)
        {
            _gates.Add(new GateResult { RecordIndex = recordIndex, Score = _penalties.GateMissPoints });
        }

        // The score of the gates judged up to the record, plus the judges' scores.
        public double ScoreAtPoint(int recordIndex)
        {
            double score = 0.0;
            foreach (IRallyResult judged in _judged)
                score += judged.Score;
            foreach (GateResult gate in _gates)
            {
                if (gate.RecordIndex <= recordIndex)
                    score += gate.Score;
            }
            return score;
        }
    }
}
