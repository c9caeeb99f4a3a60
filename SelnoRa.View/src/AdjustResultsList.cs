/*
 * Keeps result rows in a bindable list and re-ranks them in place, using the event data from the
 * TrackDataList given at construction. SortPlaces orders the rows with Placings. When the track
 * data has handicaps, it also builds a second ranking per row, sorts that ranking, and copies the
 * handicap place and finish back onto the matching rows. It then tells bound controls to reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelnoRa.Model;

namespace SelnoRa.View
{
    class AdjustResultsList : BindingList<AdjustResultsDataSource>
    {
        TrackDataList _tdList;

        public AdjustResultsList(TrackDataList tdList)
        {
            _tdList = tdList;
        }

        public string Fleet
        {
            get;
            set;
        }

        public void SortPlaces()
        {
            // Sorting works on the raw Items list. If Items is not a List, nothing is sorted and
            // no reset event is raised.
            List<AdjustResultsDataSource> list = this.Items as List<AdjustResultsDataSource>;
            if (list == null)
            {
                return;
            }

            bool isDistanceRace = _tdList.EventData.Type == EventData.EventType.VariableLapsRace;
            Placings.SortPlaceRanks(list, true, isDistanceRace, Placings.ZFlagPenalty(_tdList.EventData, list.Count));

            // now handle handicaps
            if (_tdList.HasHandicaps)
            {
                List<PlaceRank> placeRanks = new List<PlaceRank>();
                foreach(AdjustResultsDataSource ds in list)
                {
                    Track ct = ds.TrackData.CurrentTrack;
                    // Each handicap rank is computed up to the last index of that row's current
                    // track.
                    PlaceRank pr = Placings.ComputeHandicapPlaceRank(ds, _tdList.EventData, ds.TrackData, ct.LastIndex);
                    placeRanks.Add(pr);
                }
                Placings.SortPlaceRanks(placeRanks, true, isDistanceRace, Placings.ZFlagPenalty(_tdList.EventData, placeRanks.Count));

                // update handicap finishes 
                foreach(PlaceRank ran in placeRanks)
                {
                    // Sorting reorders placeRanks, so each rank is matched back to its row through
                    // its Index.
                    AdjustResultsDataSource ds = Placings.FindPlace<AdjustResultsDataSource>(ran.Index, list);
                    ds.HcapPlace = ran.QualifiedPlace;
                    // Score is taken as a number of seconds; for example, 3725 becomes 1:02:05.
                    ds.HcapFinish = TimeSpan.FromSeconds(ran.Score);
                }
            }

            // Changing Items directly raises no BindingList events, so a Reset with index -1 makes
            // bound views re-read the whole list.
            this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
    }
}
