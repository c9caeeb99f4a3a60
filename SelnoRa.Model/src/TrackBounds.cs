/*
 * A mutable latitude/longitude box that grows to hold points, other boxes or the active tracks of
 * a track list, with margin and centre helpers. An empty box is inverted, with minimums at 90/180
 * and maximums at -90/-180, so the first point sets all four edges. A default-constructed struct
 * is all zeros and would always include 0,0, so Create or Initialize must come first. Being a
 * struct, it is copied on assignment, so growing a copy leaves the original unchanged.
 */
using System;

namespace SelnoRa.Model
{
    public struct TrackBounds
    {
        public double MinLat;
        public double MinLon;
        public double MaxLat;
        public double MaxLon;

        #region Creation

        public void Initialize()
        {
            MinLat = 90;
            MinLon = 180;
            MaxLat = -90;
            MaxLon = -180;
        }

        public static TrackBounds Create()
        {
            TrackBounds bounds = new TrackBounds();
            bounds.Initialize();
            return bounds;
        }

        #endregion

        #region Public
        public bool IsEmpty
        {
            get
            {
                // Only the minimums are checked: after Initialize, any added point lowers at least
                // one of them unless it lies at both latitude 90 and longitude 180.
                return (MinLat == 90 && MinLon == 180);
            }
        }

        public void AddBounds(TrackBounds tb)
        {
            if (tb.MinLat < MinLat)
            {
                MinLat = tb.MinLat;
            }
            if (tb.MaxLat > MaxLat)
            {
                MaxLat = tb.MaxLat;
            }
            if (tb.MinLon < MinLon)
            {
                MinLon = tb.MinLon;
            }
            if (tb.MaxLon > MaxLon)
            {
                MaxLon = tb.MaxLon;
            }
        }

        /// <summary>
        /// An edge moves out only when tb's edge lies strictly inside the constraint; an edge
        /// beyond the constraint is ignored rather than cut to it, so with constraint MinLat 49.7,
        /// a track MinLat of 49.5 leaves MinLat as it was.
        /// </summary>
        public void AddWithConstraint(TrackBounds tb, TrackBounds constraint)
        {
            if (tb.MinLat < MinLat && tb.MinLat > constraint.MinLat)
            {
                MinLat = tb.MinLat;
            }
            if (tb.MaxLat > MaxLat && tb.MaxLat < constraint.MaxLat)
            {
                MaxLat = tb.MaxLat;
            }
            if (tb.MinLon < MinLon && tb.MinLon > constraint.MinLon)
            {
                MinLon = tb.MinLon;
            }
            if (tb.MaxLon > MaxLon && tb.MaxLon < constraint.MaxLon)
            {
                MaxLon = tb.MaxLon;
            }
        }

        public void AddLatLon(double lat, double lon)
        {
            if (lat < MinLat)
            {
                MinLat = lat;
            }
            if (lat > MaxLat)
            {
                MaxLat = lat;
            }
            if (lon < MinLon)
            {
                MinLon = lon;
            }
            if (lon > MaxLon)
            {
                MaxLon = lon;
            }
        }

        public void AddTdList(TrackDataList tdList)
        {
            EventData eventData = tdList.EventData;
            // The first option allows us to clip really foundering tracks.
            if (eventData != null)
            {
                // Course bounds merge into whatever this box already holds, and the spans below
                // come from the merged box.
                AddBounds(eventData.CourseBounds);
                // The larger span is used for both axes, so the allowance is square: course lat 50
                // to 50.1 and lon 1 to 1.3 give 0.3 for each, and the constraint spans lat 49.7 to
                // 50.4 and lon 0.7 to 1.6.
                double lon = MaxLon - MinLon;
                double lat = MaxLat - MinLat;
                if (lon < lat)
                {
                    lon = lat;
                }
                else if (lat < lon)
                {
                    lat = lon;
                }
                TrackBounds constraint = Create();
                constraint.AddLatLon(MinLat - lat, MinLon - lon);
                constraint.AddLatLon(MinLat - lat, MaxLon + lon);
                constraint.AddLatLon(MaxLat + lat, MinLon - lon);
                constraint.AddLatLon(MaxLat + lat, MaxLon + lon);
                for (int i = 0; i < tdList.Count; i++)
                {
                    TrackData td = tdList[i];
                    if (td.IsActive)
                    {
                        Track t1 = td.CurrentTrack;
                        AddWithConstraint(t1.GetTrackBounds(), constraint);
                    }
                }
            }
            else
            {
                for (int i = 0; i < tdList.Count; i++)
                {
                    TrackData td = tdList[i];
                    if (td.IsActive)
                    {
                        Track t1 = td.CurrentTrack;
                        AddBounds(t1.GetTrackBounds());
                    }
                }
            }
            // The current landmark is added in both branches and is never constrained.
            if (tdList.CurrentLandMark != null)
            {
                AddLatLon(tdList.CurrentLandMark.Lat, tdList.CurrentLandMark.Lon);
            }
        }

        public void AddMargin(int percentMargin, double minSpan)
        {
            if (percentMargin != 0 || minSpan != 0)
            {
                // Each side moves out by percentMargin of the span, with the span floored at
                // minSpan: span 0.02, minSpan 0.1 and 10 percent give 0.01 on each side.
                double latMargin = (Math.Max(MaxLat - MinLat, minSpan) * percentMargin / 100.0);
                MinLat -= latMargin;
                MaxLat += latMargin;
                double lonMargin = (Math.Max(MaxLon - MinLon, minSpan) * percentMargin / 100.0);
                MinLon -= lonMargin;
                MaxLon += lonMargin;
            }
        }

        public double CenterLat
        {
            get
            {
                return (MinLat + MaxLat) / 2;
            }
        }

        public double CenterLon
        {
            get
            {
                return (MinLon + MaxLon) / 2;
            }
        }
        #endregion
    }
}
