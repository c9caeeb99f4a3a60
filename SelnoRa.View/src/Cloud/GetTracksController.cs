/*
 * Loads cloud tracks into a TrackDataList in two progress steps. Start logs in, then pushes a
 * panel preset with an hour count and a period. On Next, ReportResponse works out the time window
 * and queues one request. With no selected raw track the request is for the user's own tracks;
 * otherwise it asks for tracks in a tile radius around the selected track's bounds.
 * ReportRequestComplete advances the bar a second time, shows the outcome and ends the dialog.
 */
using System;
using SelnoRa.Model;
using SelnoRa.Model.MapServer;

namespace SelnoRa.View.Cloud
{
    /// <summary>
    /// Loads tracks from the cloud into the track list: the user's own tracks of the last hours or
    /// of a period, or, for a selected raw track, every track near it in that period.
    /// </summary>
    public class GetTracksController : CloudControllerBase, ICloudServiceController
    {
        private readonly TrackDataList _tdList;
        /// <summary>
        /// Null when built from a start and span; a null value picks the own-tracks query.
        /// </summary>
        private readonly RawTrack _selected;
        private readonly DateTime _startUtc;
        private readonly TimeSpan _span;

        public GetTracksController(TrackDataList tdList, RawTrack selected)
            : this(tdList, selected.FirstTime, selected.Duration)
        {
            _selected = selected;
        }

        public GetTracksController(TrackDataList tdList, DateTime start, TimeSpan span)
            : base(2, "Load Tracks from the SelnoRa Cloud")
        {
            _tdList = tdList;
            // DateTime.ToUniversalTime treats an Unspecified kind as local time.
            _startUtc = start.ToUniversalTime();
            _span = span;
        }

        public override void Start(CloudServiceForm form)
        {
            base.Start(form);
            // A failed or declined login closes the form before Done, so OnCancel is called.
            if (!LoginIfNeeded()) { Form.Close(); return; }
            // Rounds the span up to whole hours and clamps it to 1 to 48. For example, 90 minutes
            // gives 2, three days give 48, and a zero span gives 1.
            int hours = Math.Max(1, Math.Min(48, (int)Math.Ceiling(_span.TotalHours)));
            Form.NextPanel(new CloudServicePanelGetTracks3(this, _selected == null, hours, _startUtc, _span));
        }

        public void ReportResponse(bool response)
        {
            CloudServicePanelGetTracks3 panel = Form.Panel as CloudServicePanelGetTracks3;
            // No closes the form, and OnFormClosing reports the cancel.
            if (!response) { Form.Close(); return; }

            DateTime utc = panel.Utc;
            TimeSpan span = panel.Span;
            // The hours-old mode ignores the panel's period: 6 hours gives a window from six hours
            // ago up to now.
            if (panel.UseHoursOld)
            {
                span = TimeSpan.FromHours(panel.NumHours);
                utc = DateTime.UtcNow - span;
            }
            Form.ShowMessage("Loading Tracks...");
            Form.AdvanceProgressBar();
            if (_selected == null)
            {
                Reqs.Add(Wcs.GetMyTracks(_tdList, utc, span));
                return;
            }
            TrackBounds bounds = new ConvertCsv(_selected.FilePath).GetTrackMetaData().Bounds;
            // The two corners of the track's bounding box, as tiles at the server's tile zoom.
            TilePos tp1 = TilePos.CreateFromLatLon(bounds.MinLat, bounds.MinLon, WebServer.TileZoom);
            TilePos tp2 = TilePos.CreateFromLatLon(bounds.MaxLat, bounds.MaxLon, WebServer.TileZoom);
            // One more than the larger tile-index gap: corners 3 tiles apart in Y and 1 in X give
            // a radius of 4. The centre passed on is the midpoint of the corners' X and Y,
            // truncated.
            int radius = 1 + (int)Math.Max(Math.Abs(tp2.YIndex - tp1.YIndex), Math.Abs(tp2.XIndex - tp1.XIndex));
            Reqs.Add(Wcs.GetTracks(_tdList, utc, span, (int)((tp1.X + tp2.X) / 2.0), (int)((tp1.Y + tp2.Y) / 2.0), radius));
        }

        protected override void ReportRequestComplete(WebCloudConnection wcc, object context)
        {
            Form.AdvanceProgressBar();
            // The context carries an error string, and a null or empty string means success.
            string error = context as string;
            if (!string.IsNullOrEmpty(error)) Form.ShowError("Unable to load the tracks", error);
            else if (_tdList.Count == 0) Form.ShowMessage("No tracks were found");
            else Form.ShowMessage("Loaded " + _tdList.Count + " track" + (_tdList.Count == 1 ? "" : "s"));
            // Safe to repeat after ShowError; from here, closing no longer calls OnCancel.
            Form.Done();
        }
    }
}
