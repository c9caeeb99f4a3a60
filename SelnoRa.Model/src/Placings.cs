/*
 * Ranks the competitors of one fleet from the live track data. It builds scratch rankings and,
 * when any competitor in the fleet has a handicap, a parallel list of handicap-corrected rankings.
 * Every accessor computes lazily: when the scratch list is empty it calls Compute, which clears
 * both lists, builds one PlaceRank per competitor, then sorts and numbers them. Strict views copy
 * the cached ranks and re-sort the copies with result-code place adjustments and the Z-flag
 * penalty, so the cached lists are left untouched. The scoring, sorting and numbering helpers are
 * static and act only on the lists passed to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelnoRa.Framework;
using System.ComponentModel;

namespace SelnoRa.Model
{
    public class Placings
    {
        #region MEMBERS
        private TrackDataList _tdList = null;
        private string _fleet = null;
        private List<PlaceRank> _placings = new List<PlaceRank>();
        private List<PlaceRank> _correctedPlacings = new List<PlaceRank>();
        private bool _hasHandicaps = false;

        /// <summary>
        /// Ten million per leg still to sail. On a fixed course a boat scores legs remaining times
        /// this plus its distance to the next mark, so being a leg further back outweighs any
        /// distance below this value. Log rallies use it as the score for a trackee with no rally
        /// result.
        /// </summary>
        private const double LEG_FACTOR = (10.0 * 1000.0 * 1000.0);
        #endregion

        #region CREATORS
        public Placings(TrackDataList tdList, string fleet)
        {
            _tdList = tdList;
            _fleet = fleet;
        }
        #endregion

        #region ACCESSORS
        /// <summary>
        /// Resets both lists and the handicap flag; the next accessor call recomputes from the
        /// track data.
        /// </summary>
        public void Clear()
        {
            _placings.Clear();
            _correctedPlacings.Clear();
            _hasHandicaps = false;
        }

        public IList<PlaceRank> Rankings
        {
            get
            {
                // An empty list is taken as not yet computed, so a fleet with no competitors runs
                // Compute again on each access.
                if (_placings.Count == 0)
                {
                    Compute();
                }
                return _placings;
            }
        }

        public IList<PlaceRank> StrictRankings
        {
            get
            {
                if (_placings.Count == 0)
                {
                    Compute();
                }

                // Each rank is copied so that the strict sort and QualifiedPlace changes below do
                // not alter the cached _placings.
                List<PlaceRank> strict = new List<PlaceRank>(_placings.Count);
                foreach (PlaceRank rank in _placings)
                {
                    strict.Add(new PlaceRank(rank));
                }

                SortPlaceRanks(strict, strict:true, variableLaps:IsVariableLaps, zfpPenalty:ZFlagPenalty(_tdList.EventData, strict.Count));
                return strict;
            }
        }

        public IList<PlaceRank> CorrectedRankings
        {
            get
            {
                if (_placings.Count == 0)
                {
                    Compute();
                }

                // Without handicaps the corrected list is never filled, so the scratch rankings
                // are returned instead.
                if (!_hasHandicaps)
                {
                    return _placings;
                }
                return _correctedPlacings;
            }
        }

        public IList<PlaceRank> StrictCorrectedRankings
        {
            get
            {
                if (_placings.Count == 0)
                {
                    Compute();
                }

                if (!_hasHandicaps)
                {
                    // No handicaps means no corrected list, so the strict scratch view is
                    // returned.
                    return StrictRankings;
                }

                List<PlaceRank> strict = new List<PlaceRank>(_correctedPlacings.Count);
                foreach (PlaceRank rank in _correctedPlacings)
                {
                    strict.Add(new PlaceRank(rank));
                }

                SortPlaceRanks(strict, strict: true, variableLaps: IsVariableLaps, zfpPenalty: ZFlagPenalty(_tdList.EventData, strict.Count));
                return strict;
            }
        }

        public int Count
        {
            get
            {
                if (_placings.Count == 0)
                {
                    Compute();
                }

                return _placings.Count;
            }
        }

        /// <summary>
        /// True only when event data exists and the event is a variable-laps race. It selects the
        /// lap-aware sort for the strict views.
        /// </summary>
        private bool IsVariableLaps { get { return (_tdList.EventData != null) && (_tdList.EventData.Type == EventData.EventType.VariableLapsRace); } }

        public bool HasHandicaps
        {
            get
            {
                if (_placings.Count == 0)
                {
                    Compute();
                }

                return _hasHandicaps;
            }
        }

        /// <summary>
        /// Searches by trackee index, not by list position, and returns null when no rank has that
        /// index.
        /// </summary>
        public static T FindPlace<T>(int index, IList<T> placings) where T : PlaceRank
        {
            foreach (T rank in placings)
            {
                if (rank.Index == index)
                {
                    return rank;
                }
            }

            return null;
        }

        /// <summary>
        /// Gap to the leader of the scratch rankings, taken from current track positions. On the
        /// same leg it is the difference of the two distances to the mark. Behind the leader's leg
        /// it is our distance to the mark, plus the course distance from the end of our leg to the
        /// leader's leg, minus the leader's distance to the mark. Ahead of the leader's leg it is
        /// our distance to finish. It does not call Compute, so it returns 0 before the rankings
        /// are read, and also for the leader.
        /// </summary>
        public double DistanceToFirst(int index)
        {
            if (_placings.Count == 0 || _placings[0].Index == index)
            {
                return 0.0;
            }

            int firstIx = _placings[0].Index;
            Track firstTrk = _tdList[firstIx].CurrentTrack;
            Track ourTrk = _tdList[index].CurrentTrack;
            double result = 0;
            int ourLeg = ourTrk.CurrentLeg;
            int gunsLeg = firstTrk.CurrentLeg;
            if (ourLeg == gunsLeg)
            {
                result = ourTrk.CurrentDistanceToMark - firstTrk.CurrentDistanceToMark;
            }
            else if (ourLeg < gunsLeg)
            {
                result = ourTrk.CurrentDistanceToMark;
                result += _tdList.EventData.ComputeDistanceToLegFromEndOfLeg(_fleet, ourLeg, gunsLeg, ourTrk);
                result -= firstTrk.CurrentDistanceToMark;
            }
            else
            {
                result = ourTrk.CurrentDistanceToFinish;
            }

            return result;
        }
        #endregion

        #region METHODS
        private void Compute()
        {
            // Clear runs first so ranks from a previous pass cannot mix with the new ones.
            Clear();

            EventData ed = _tdList.EventData;
            if (ed == null)
            {
                return;
            }

            // Log rallies are scored from rally results for every trackee in the list, with no
            // fleet filtering.
            if (ed.Type == EventData.EventType.LogRally)
            {
                ComputeLogRally();
                return;
            }

            // First pass collects the indexes of trackees whose fleet, after MatchFleet, equals
            // ours, and sets _hasHandicaps if any competitor among them has handicaps. The flag
            // must be settled before the second pass, because it decides whether each competitor
            // also gets a corrected rank.
            List<int> list = new List<int>();
            for (int index = 0; index < _tdList.Count; index++)
            {
                TrackData td = _tdList[index];
                string trackeeFleet = _tdList.EventData.MatchFleet(td.Trackee.Fleet);
                if (trackeeFleet == _fleet)
                {
                    list.Add(index);
                    if (td.Trackee.IsCompetitor && td.Trackee.HasHandicaps(ed))
                    {
                        _hasHandicaps = true;
                    }
                }
            }

            foreach (int index in list)
            {
                TrackData td = _tdList[index];
                // Non-competitor trackees in the fleet get no rank.
                if (td.Trackee.IsCompetitor)
                {
                    PlaceRank scratchPr = ComputePlaceRank(ed, index, td, td.CurrentTrack.CurrentIndex);
                    _placings.Add(scratchPr);

                    if (_hasHandicaps)
                    {
                        PlaceRank correctedPr = ComputeHandicapPlaceRank(scratchPr, ed, td, td.CurrentTrack.CurrentIndex);
                        _correctedPlacings.Add(correctedPr);
                    }
                }
            }

            // Sort!
            bool variableLaps = (ed.Type == EventData.EventType.VariableLapsRace);
            SortPlaceRanks(_placings, variableLaps:variableLaps);
            if (_hasHandicaps)
            {
                SortPlaceRanks(_correctedPlacings, variableLaps:variableLaps);
            }
        }

        /// <summary>
        /// Scores one trackee at track sample trkIx, where lower scores sort first. Variable-laps
        /// races score by time after whole laps. Fixed courses score by legs remaining and distance
        /// while racing, and by finish time once at the end.
        /// </summary>
        public static PlaceRank ComputePlaceRank(EventData ed, int tdIx, TrackData td, int trkIx)
        {
            Track trk = td.CurrentTrack;
            double score = 0;

            bool sampleStatus = true;
            string fleet = td.Trackee.Fleet;
            Result result = ed.GetResult(td);

            IList<string> course = ed.GetCourse(fleet);

            if (ed.Type == EventData.EventType.VariableLapsRace)
            {
                int lap = 0;
                if (course.Count > 1)
                {
                    int index = trk.GetLeg(trkIx);
                    // Completed laps come from the leg number: with a 3-mark course, leg 7 gives
                    // (7-1)/3 = 2 laps. With one mark or fewer, lap stays 0, score stays 0 and
                    // sampleStatus keeps its initial true.
                    lap = Math.Max(0, index - 1) / course.Count;
                    int lastTrkIx = trk.Legs.NextLeg - 1;
                    // Counts as finished only with at least one lap, a non-zero finish time, and
                    // the sample at or after the start of the last recorded leg.
                    sampleStatus = (lap > 0) && (td.FinishTime.TotalSeconds != 0.0) &&
                                   (lastTrkIx >= 0) && (trkIx >= trk.Legs[lastTrkIx]);
                    if (sampleStatus)
                    {
                        score = td.FinishTime.TotalSeconds;
                    }
                    else if (lap > 0)
                    {
                        // Not finished: the score is the time from the fleet start to the fix
                        // where the last completed lap began. For example, lap 2 on a 3-mark
                        // course reads Legs[6].
                        lastTrkIx = trk.Legs[lap * course.Count];
                        LogRecord fix = trk[lastTrkIx];
                        TimeSpan elapsed = fix.utc.Subtract(ed.GetStartTime(fleet));
                        score = elapsed.TotalSeconds;
                    }
                }
                return new PlaceRank(tdIx, score, td.FinishTime, sampleStatus, result, lap);
            }
            else
            {
                // The finish leg number is the mark count plus two, e.g. 6 for a 4-mark course.
                int finishLeg = course.Count + 2;
                int trkLeg = trk.GetLeg(trkIx);
                if (trkIx < trk.LastIndex && trkLeg < finishLeg)
                {
                    // Still racing on leg 3 of that course, 1200 from the mark, gives (6-3) ×
                    // 10,000,000 + 1200 = 30,001,200. Anyone on a later leg therefore ranks ahead.
                    score = (finishLeg - trkLeg) * LEG_FACTOR + trk[trkIx].DistanceToMark;
                    sampleStatus = false;
                }
                else
                {
                    // At the last sample or the finish leg the finish time is the score. The rank
                    // counts as finished only if the result's own finish time, or else the track
                    // finish time, exceeds one second.
                    score = td.FinishTime.TotalSeconds;
                    double finish = result.HasFinishTime ? result.FinishTime.TotalSeconds : score;
                    sampleStatus = (finish > 1.0);
                }

                return new PlaceRank(tdIx, score, td.FinishTime, sampleStatus, result, 1);
            }
        }

        /// <summary>
        /// Builds a corrected rank from a scratch rank, with the result stripped of its finish
        /// time. A trackee without handicaps gets an unchanged copy of its scratch rank, so it sits
        /// in the corrected list on its scratch score.
        /// </summary>
        public static PlaceRank ComputeHandicapPlaceRank(PlaceRank scratchPr, EventData ed, TrackData td, int trkIx)
        {
            if (td.Trackee.HasHandicaps(ed))
            {
                if (ed.Type == EventData.EventType.VariableLapsRace)
                {
                    double correctedScore = 0.0;
                    // Correction applies only after at least one lap with a positive raw score;
                    // otherwise the corrected score is 0. Distance-based handicap modes use lap
                    // length times laps completed as the distance.
                    if ((scratchPr.LapCount > 0) && (scratchPr.RawScore > 0.0))
                    {
                        TimeSpan elapsedTime = TimeSpan.FromSeconds(scratchPr.Score);
                        double lapLength = Trackee.HandicapUsesDistance(ed.HandicapMode)? ed.CalculateVariableLapsLapLength(td.Trackee.Fleet) : 0.0;
                        elapsedTime = td.Trackee.CorrectedTime(ed, elapsedTime, lapLength * scratchPr.LapCount);
                        correctedScore = elapsedTime.TotalSeconds;
                    }

                    return new PlaceRank(scratchPr, correctedScore, scratchPr.Result.WithoutFinishTime());
                }
                else
                {
                    // Finished boats are corrected on their actual time, others on the finish time
                    // predicted from sample trkIx. Distance-based modes use the whole course
                    // distance from the end of leg 0.
                    TimeSpan elapsedTime = scratchPr.Finished? scratchPr.FinishTime : td.PredictedFinishTime(trkIx, ed);
                    Track trk = td.CurrentTrack;
                    double distance = Trackee.HandicapUsesDistance(ed.HandicapMode) ? ed.DistanceToFinishFromEndOfLeg(0, trk) : 0.0;
                    elapsedTime = td.Trackee.CorrectedTime(ed, elapsedTime, distance);
                    double correctedScore = elapsedTime.TotalSeconds;
                    return new PlaceRank(scratchPr, correctedScore, scratchPr.Result.WithoutFinishTime());
                }
            }
            return new PlaceRank(scratchPr);
        }

        /// <summary>
        /// Ranks every trackee by its rally score at the current sample. A trackee with no rally
        /// result scores LEG_FACTOR and is never marked finished. Otherwise it counts as finished
        /// once its current index reaches the last leg.
        /// </summary>
        private void ComputeLogRally()
        {
            EventData ed = _tdList.EventData;
            for (int i = 0; i < _tdList.Count; ++i)
            {
                TrackData td = _tdList[i];
                Track trk = td.CurrentTrack;
                RallyResult rr = ed.RallyResults.GetResult(td);

                double score = LEG_FACTOR;
                bool sampleStatus = (rr != null && trk.CurrentIndex >= trk.LastLeg);
                if (rr != null)
                {
                    score = rr.ScoreAtPoint(trk.CurrentIndex);
                }
                PlaceRank rallyPr = new PlaceRank(i, score, td.FinishTime, sampleStatus, new Result(td.ResultCode), 1);
                _placings.Add(rallyPr);

                SortPlaceRanks(_placings);
            }
        }

        /// <summary>
        /// Numbers an already sorted list. Entries with an equal score and equal finished flag
        /// share a place, and the next distinct entry skips the shared slots: scores 10, 10, 12
        /// give places 1, 1, 3. LapPlace gets the same value, which AssignLapPlaces overwrites for
        /// variable-laps races.
        /// </summary>
        private static void AssignPlaces<T>(List<T> ranks) where T : PlaceRank
        {
            int place = 0;
            double prevScore = -1.0;
            bool prevFinStatus = false;
            int score_dup = 0;

            foreach (T r in ranks)
            {
                PlaceRank rank = r;

                if (rank.Score == prevScore && rank.Finished == prevFinStatus)
                {
                    ++score_dup;
                }
                else
                {
                    place += (score_dup + 1);
                    score_dup = 0;
                }

                rank.Place = place;
                rank.LapPlace = place;

                prevScore = rank.Score;
                prevFinStatus = rank.Finished;
            }
        }

        /// <summary>
        /// Same tie rule as AssignPlaces but on LapScore, applied after the list is re-sorted by
        /// lap score.
        /// </summary>
        private static void AssignLapPlaces<T>(List<T> ranks) where T : PlaceRank
        {
            int lapPlace = 0;
            double prevScore = -1.0;
            bool prevFinStatus = false;
            int lapScore_dup = 0;

            foreach (T r in ranks)
            {
                PlaceRank rank = r;

                if (rank.LapScore == prevScore && rank.Finished == prevFinStatus)
                {
                    ++lapScore_dup;
                }
                else
                {
                    lapPlace += (lapScore_dup + 1);
                    lapScore_dup = 0;
                }

                rank.LapPlace = lapPlace;

                prevScore = rank.LapScore;
                prevFinStatus = rank.Finished;
            }
        }

        /// <summary>
        /// Numbers only ranks whose result status is Finished, with ties on LapScore sharing a
        /// place and the finished flag ignored. Every other rank gets Count + 1, after all numbered
        /// ones.
        /// </summary>
        private static void AssignQualifiedPlaces<T>(List<T> ranks) where T : PlaceRank
        {
            int place = 0;
            double prevScore = -1.0;
            int score_dup = 0;

            foreach (T r in ranks)
            {
                PlaceRank rank = r;

                if (rank.Result.Code.Status() == ResultStatus.Finished)
                {
                    if (rank.LapScore == prevScore)
                    {
                        ++score_dup;
                    }
                    else
                    {
                        place += (score_dup + 1);
                        score_dup = 0;
                    }

                    rank.QualifiedPlace = place;

                    prevScore = rank.LapScore;
                }
                else
                {
                    rank.QualifiedPlace = ranks.Count + 1;
                }
            }
        }

        /// <summary>
        /// Sorts and numbers a list in place. Variable-laps lists are numbered twice: Place in
        /// finished-first score order, then LapPlace after re-sorting by lap score, which leaves
        /// the list in lap order. In strict mode QualifiedPlace is shifted by the result's place
        /// adjustment, plus zfpPenalty for ZFP results, and the list is re-sorted by it.
        /// </summary>
        public static void SortPlaceRanks<T>(List<T> ranks, bool strict = false, bool variableLaps = false, int zfpPenalty = 0) where T : PlaceRank
        {
            if (variableLaps)
            {
                SortRanksByFinishedScore(ranks);
                AssignPlaces(ranks);
                SortRanksByLapScore(ranks);
                AssignLapPlaces(ranks);
            }
            else
            {
                SortRanksByScore(ranks);
                AssignPlaces(ranks);
            }
            AssignQualifiedPlaces(ranks);

            if (strict)
            {
                // Adjusted places are clamped to 1..Count+1: place 4 with +3 among 5 ranks becomes
                // min(7, 6) = 6.
                int rankCount = ranks.Count + 1;

                foreach (T r in ranks)
                {
                    PlaceRank rank = r;
                    int placeAdjust = rank.Result.PlaceAdjustment;
                    if (rank.Result.Code == ResultCode.ZFP)
                    {
                        placeAdjust += zfpPenalty;
                    }

                    // Only Finished results move, since unfinished ones already sit at Count+1.
                    if (placeAdjust != 0 && rank.Result.Code.Status() == ResultStatus.Finished)
                    {
                        rank.QualifiedPlace = Math.Max ( 1, Math.Min(rank.QualifiedPlace + placeAdjust, rankCount));
                    }
                }
                SortRanksByQualifiedPlace(ranks);
            }
        }

        /// <summary>
        /// An explicit penalty setting above zero wins. Otherwise the entry count (the configured
        /// count if positive, else numCompetitors, also used when there is no event data) plus one,
        /// plus two, is divided by five as an integer. For example, 10 competitors give (11+2)/5 =
        /// 2 places.
        /// </summary>
        public static int ZFlagPenalty(EventData eventData, int numCompetitors)
        {
            int entries = numCompetitors;
            if (eventData != null)
            {
                AnalysisSettings settings = eventData.AnalysisSettings;
                if (settings.ZFlagPenalty > 0)
                {
                    return settings.ZFlagPenalty;
                }

                if (settings.NumEntries > 0)
                {
                    entries = settings.NumEntries;
                }
            }

            int places = entries + 1;
            return (places + 2) / 5;
        }

        private static void SortRanksByScore<T>(List<T> ranks) where T : PlaceRank
        {
            // Ascending score, with ties broken by trackee index so the order is deterministic.
            ranks.Sort((l, r) =>
            {
                int comp = l.Score.CompareTo(r.Score);
                if (comp == 0)
                {
                    comp = l.Index.CompareTo(r.Index);
                }

                return comp;
            });
        }

        private static void SortRanksByFinishedScore<T>(List<T> ranks) where T : PlaceRank
        {
            // Finished ranks first, then ascending score, then index.
            ranks.Sort((l, r) =>
            {
                if (l.Finished != r.Finished)
                {
                    return l.Finished ? -1 : 1;
                }

                int comp = l.Score.CompareTo(r.Score);
                if (comp == 0)
                {
                    comp = l.Index.CompareTo(r.Index);
                }

                return comp;
            });
        }

        private static void SortRanksByLapScore<T>(List<T> ranks) where T : PlaceRank
        {
            ranks.Sort((l, r) =>
            {
                return CompareLapScore(l, r);
            });
        }

        /// <summary>
        /// Shared tie-breaker for the place sorts: finished first, then LapScore, then index.
        /// </summary>
        private static int CompareLapScore(PlaceRank l, PlaceRank r)
        {
            if (l.Finished != r.Finished)
            {
                return l.Finished ? -1 : 1;
            }

            int comp = l.LapScore.CompareTo(r.LapScore);
            if (comp == 0)
            {
                comp = l.Index.CompareTo(r.Index);
            }

            return comp;
        }

        private static void SortRanksByPlace<T>(List<T> ranks) where T : PlaceRank
        {
            ranks.Sort((l, r) =>
            {
                int comp = l.Place.CompareTo(r.Place);
                if (comp == 0)
                {
                    comp = CompareLapScore(l, r);
                }

                return comp;
            });
        }

        private static void SortRanksByQualifiedPlace<T>(List<T> ranks) where T : PlaceRank
        {
            ranks.Sort((l, r) =>
            {
                int comp = l.QualifiedPlace.CompareTo(r.QualifiedPlace);
                if (comp == 0)
                {
                    comp = CompareLapScore(l, r);
                }

                return comp;
            });
        }
        #endregion
    }
}
