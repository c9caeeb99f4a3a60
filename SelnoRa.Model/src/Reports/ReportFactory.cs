/*
 * Names the reports offered for an event type and builds the matching ReportWriter from a name.
 * ListReports hands out the names, and CreateReporter maps a name back to one of the private
 * report classes. Each class fills its rows from the TrackDataList only when
 * ReportWriter.CreateReport runs. The same constants serve as list entries, switch labels and
 * report names, so those three stay in step.
 */
using System;
using System.Collections.Generic;
using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.Reports
{
    // The reports offered for an event type, built from the loaded race.
    public static class ReportFactory
    {
        private const string _results = "Results";
        private const string _legs = "Legs";

        public static string[] ListReports(EventData.EventType eventType)
        {
            // LogRally events are offered only the legs report. Every other event type gets both
            // reports.
            return eventType == EventData.EventType.LogRally ? new[] { _legs } : new[] { _results, _legs };
        }

        // null when there is no such report.
        public static ReportWriter CreateReporter(TrackDataList tdList, string name)
        {
            // The match is exact and case-sensitive, so only the names returned by ListReports
            // build a report.
            switch (name)
            {
                case _results: return new ResultsReport(tdList);
                case _legs: return new LegsReport(tdList);
                default: return null;
            }
        }

        private class ResultsReport : ReportWriter
        {
            private readonly TrackDataList _tdList;
            public ResultsReport(TrackDataList tdList) : base(_results) { _tdList = tdList; }

            protected override string[] Headers { get { return new[] { "Fleet", "Place", "Boat", "Finish Time", "Result" }; } }

            protected override void AddRows(List<string[]> rows)
            {
                // With no event data, or no fleets in use, the loop makes one pass with an empty
                // fleet name, so every ranking row has a blank Fleet cell.
                string[] fleets = _tdList.EventData == null ? new string[0] : _tdList.EventData.GetFleetsIfInUse();
                foreach (string fleet in fleets.Length == 0 ? new[] { "" } : fleets)
                    foreach (PlaceRank rank in _tdList.GetPlacings(fleet).Rankings)
                        rows.Add(new[] { fleet, rank.Place.ToString(), _tdList[rank.Index].Trackee.Name,
                            rank.Finished ? rank.FinishTime.ToString(@"hh\:mm\:ss") : "",
                            rank.Result.Code == ResultCode.None ? "" : rank.Result.Code.ToString() });
            }
        }

        private class LegsReport : ReportWriter
        {
            private readonly TrackDataList _tdList;
            public LegsReport(TrackDataList tdList) : base(_legs) { _tdList = tdList; }

            protected override string[] Headers
            {
                // The unit names come from Settings at the time the report is built. They match
                // the values, which are converted by LocalizedDistance and LocalizedSpeed.
                get { return new[] { "Boat", "Leg", "Time", "Distance (" + Settings.DefaultLengthUnitsName + ")", "Speed (" + Settings.DefaultSpeedUnitsName + ")" }; }
            }

            protected override void AddRows(List<string[]> rows)
            {
                foreach (TrackData td in _tdList.ActiveTracks())
                {
                    Track track = td.CurrentTrack;
                    for (int leg = 0; leg < track.Legs.Count; leg++)
                    {
                        LogTotals totals = track.GetLegTotals(leg);
                        // A leg with no totals is skipped. Distance is shown in whole units and
                        // speed to two decimals.
                        if (totals != null)
                            rows.Add(new[] { td.Trackee.Name, Track.GetLegName(track.Legs.Count, leg), totals.Time.ToString(@"hh\:mm\:ss"),
                                TtUtils.LocalizedDistance(totals.Distance).ToString("F0"), TtUtils.LocalizedSpeed(totals.SpeedKmh).ToString("F2") });
                    }
                }
            }
        }
    }
}
