/*
 * Plain holder of one track's summary: event and trackee names, first, last and start UTC times,
 * record count and bounds.
 */
using System;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    public class TrackMetaData
    {
        public String Event;
        public String Trackee;
        public DateTime FirstTimeUtc;
        public DateTime LastTimeUtc;
        public DateTime StartTimeUtc;
        public int Count;
        public TrackBounds Bounds;

        public TrackMetaData()
        {
            this.Event = "";
            this.Trackee = "";
            this.Count = 0;
            // Bounds is initialised here, while the DateTime fields keep their default values.
            Bounds.Initialize();
        }
    }
}
