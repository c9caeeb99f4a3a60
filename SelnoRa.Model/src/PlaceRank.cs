/*
 * Holds one competitor's ranking entry: index, raw score, finish time, finished flag, lap count
 * and a Result that can override the finish time. Place, LapPlace and QualifiedPlace are set from
 * outside. Copy constructors keep index, time, laps, places and the original SourceRank, while
 * letting the score or result be replaced. Score and LapScore turn a zero adjusted score into
 * int.MaxValue, so an unscored entry compares above any real score.
 */
using System;
using System.Linq;


namespace SelnoRa.Model
{
    public class PlaceRank
    {
        public PlaceRank(int index, double score, TimeSpan finishTime, bool finished, Result result, int lapCount = 1)
        {
            // An entry built directly is its own source, and copies point back to it.
            SourceRank = this;
            _index = index;
            _score = score;
            RawFinishTime = finishTime;
            Finished = finished;
            _result = result;
            LapCount = lapCount;
        }

        public PlaceRank(PlaceRank other)
            : this(other, other._score, other.Result)
        {
        }

        public PlaceRank(PlaceRank other, Result result)
            : this(other, other._score, result)
        {
        }

        public PlaceRank(PlaceRank other, double score, Result result)
            : this(other._index, score, other.RawFinishTime, other.Finished, result, other.LapCount)
        {
            // Copies take over the other entry's SourceRank, not the other entry itself, so a
            // chain of copies always leads back to the first directly built entry.
            SourceRank = other.SourceRank;
            _place = other._place;
            _lapPlace = other._lapPlace;
            _qualifiedPlace = other._qualifiedPlace;
        } 

        public int Index
        {
            get { return _index; }
        }

        public double RawScore
        {
            get { return _score; }
        }

        public double Score
        {
            get 
            {
                // For example, an AdjustedScore of 0 returns 2147483647.
                double score = AdjustedScore;
                return (score == 0.0) ? int.MaxValue : score; 
            }
        }

        public double LapScore
        {
            get
            {
                double score = AdjustedScore;
                // For example, a score of 300 with LapCount 3 gives 100. A LapCount of 0 is
                // treated as 1, which avoids dividing by zero.
                return (score == 0.0) ? int.MaxValue : score / Math.Max(1, LapCount);
            }
        }

        private double AdjustedScore
        {
            get
            {
                // The result's finish time in seconds is used only when the entry is finished and
                // the result has a finish time. For example, a 95.5 s finish time gives 95.5
                // whatever _score holds.
                return ((Finished == false) || (_result.HasFinishTime == false)) ? _score : _result.FinishTime.TotalSeconds;
            }
        }

        protected TimeSpan RawFinishTime { get; private set; }

        public TimeSpan FinishTime
        {
            get
            {
                // Follows the same override rule as AdjustedScore, falling back to the time given
                // at construction.
                return ((Finished == false) || (_result.HasFinishTime == false)) ? RawFinishTime : _result.FinishTime;
            }
        }

        public bool Finished { get; protected set; }

        public Result Result
        {
            get { return _result; }
            protected set { _result = value; }
        }

        public int LapCount { get; private set; }

        public PlaceRank SourceRank { get; private set; }

        public int Place
        {
            get { return _place; }
            set { _place = value; }
        }

        public int LapPlace
        {
            get { return _lapPlace; }
            set { _lapPlace = value; }
        }

        public int QualifiedPlace
        {
            get { return _qualifiedPlace; }
            set { _qualifiedPlace = value; }
        }
        private int _index;
        private double _score;
        private int _place;
        private int _lapPlace;
        private int _qualifiedPlace;
        /// <summary>
        /// Starts as ResultCode.None, so Result is never null unless a caller assigns null.
        /// </summary>
        private Result _result = new Result(ResultCode.None);
    }
}
