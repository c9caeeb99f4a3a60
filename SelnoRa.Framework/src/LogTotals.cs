using System;
using System.Collections.Generic;
using System.Linq;

namespace SelnoRa.Framework
{
    // Running totals over a span of records (a tack, a leg or the race). The start record is not
    // counted: its distance belongs to the span before. Each record of the span holds a copy of the
    // totals up to it; only the end record holds the completed totals.
    public class LogTotals
    {
        public enum Tack { Port, Starboard }
        public enum Aspect { Close, Reach, Broad }

        private readonly LogRecord.Total _kind;
        private readonly LogRecord _start;
        private LogRecord _end;
        private int _count;
        private double _minSpeed, _maxSpeed;
        private Dictionary<string, double[]> _custom = new Dictionary<string, double[]>();
        private double _referenceBearing = double.NaN;
        private bool _windKnown;

        public LogTotals(LogRecord.Total kind, LogRecord start)
        {
            _kind = kind;
            _start = start;
            _end = start;
            _minSpeed = _maxSpeed = start.speed;
        }

        public bool IsComplete { get; private set; }
        public double Distance { get; private set; }
        public Tack SailingTack { get; private set; }
        public Aspect SailingAspect { get; private set; }
        public double PortDeviation { get; private set; }
        public double StbdDeviation { get; private set; }

        public TimeSpan Time { get { return _end.utc - _start.utc; } }
        public double DirectDistance { get { return TtMath.ComputeDistance(_start.lat, _start.lon, _end.lat, _end.lon); } }
        public double Bearing { get { return TtMath.ComputeAngle(_start.lat, _start.lon, _end.lat, _end.lon); } }
        public double SpeedKmh { get { return TtMath.SpeedKmh(Distance, Time); } }
        public double SpeedKnots { get { return TtMath.SpeedKnots(SpeedKmh); } }
        public double MinSpeedKmh { get { return _minSpeed; } }
        public double MaxSpeedKmh { get { return _maxSpeed; } }

        // Progress made good along the reference bearing (or start to end if none was set).
        public double VmgKmh
        {
            get
            {
                double made = double.IsNaN(_referenceBearing) ? DirectDistance : TtMath.Vmg(DirectDistance, TtMath.Veer(_referenceBearing, Bearing));
                return TtMath.SpeedKmh(made, Time);
            }
        }

        public void Add(LogRecord r)
        {
            if (r != _start && r != _end)
                Accumulate(r);
            LogTotals copy = (LogTotals)MemberwiseClone();
            copy._custom = _custom.ToDictionary(pair => pair.Key, pair => (double[])pair.Value.Clone());
            r.SetTotals(_kind, copy);
        }

        public void Complete(LogRecord r)
        {
            if (r != _start && r != _end)
                Accumulate(r);
            IsComplete = true;
            r.SetTotals(_kind, this);
        }

        private void Accumulate(LogRecord r)
        {
            if (_count == 0)
                _minSpeed = _maxSpeed = r.speed;
            _count++;
            _end = r;
            Distance += r.distance;
            _minSpeed = Math.Min(_minSpeed, r.speed);
            _maxSpeed = Math.Max(_maxSpeed, r.speed);
            if (r.HasCustomStats)
                foreach (KeyValuePair<string, double> pair in r.Values)
                {
                    double[] sum;
                    if (!_custom.TryGetValue(pair.Key, out sum))
                        _custom[pair.Key] = sum = new double[2];
                    sum[0] += pair.Value;
                    sum[1]++;
                }
        }

        // Average of a custom stat over the records of the span that hold it.
        public double GetCustomTotal(string statKey)
        {
            double[] sum;
            return _custom.TryGetValue(statKey, out sum) ? sum[0] / sum[1] : 0.0;
        }

        public void SetTackDeviation(int referenceBearing, int windBearing)
        {
            _referenceBearing = referenceBearing;
            double deviation = TtMath.Veer(referenceBearing, Bearing);
            SetWind(windBearing, deviation < 0);
            PortDeviation = SailingTack == Tack.Port ? deviation : 0.0;
            StbdDeviation = SailingTack == Tack.Port ? 0.0 : deviation;
        }

        public void SetLegDeviation(double port, double stbd, int windBearing)
        {
            PortDeviation = port;
            StbdDeviation = stbd;
            SetWind(windBearing, false);
        }

        // Wind from the left of the heading puts the boat on port; a negative bearing means no wind is known.
        private void SetWind(int windBearing, bool portIfUnknown)
        {
            _windKnown = windBearing >= 0;
            if (!_windKnown)
            {
                SailingTack = portIfUnknown ? Tack.Port : Tack.Starboard;
                return;
            }
            double offWind = TtMath.Veer(Bearing, windBearing);
            SailingTack = offWind < 0 ? Tack.Port : Tack.Starboard;
            double angle = Math.Abs(offWind);
            SailingAspect = angle < 60 ? Aspect.Close : angle < 120 ? Aspect.Reach : Aspect.Broad;
        }

        public string AspectString()
        {
            return _windKnown ? SailingAspect.ToString() : "";
        }
    }
}
