/*
 * Loads one published race in a single progress step. Start shows a message and queues LoadRace
 * with itself as the progress receiver. Its callbacks then log each track or show an error. A
 * completion without error closes the form.
 */
using System;
using SelnoRa.Model;

namespace SelnoRa.View.Cloud
{
    /// <summary>
    /// Loads a published race from the cloud into the track list, showing the tracks as they load.
    /// </summary>
    public class ViewRaceController : CloudControllerBase, ICloudServiceController, IGpsDataProgress
    {
        private readonly TrackDataList _tdList;
        private readonly int _raceId;
        private readonly string _raceName;

        public ViewRaceController(TrackDataList tdList, int raceId, string raceName)
            : base(1, "View Race " + raceName)
        {
            _tdList = tdList;
            _raceId = raceId;
            _raceName = raceName;
        }

        public override void Start(CloudServiceForm form)
        {
            base.Start(form);
            Form.ShowMessage("Loading Race " + _raceName + "...");
            // Passing this routes the download's LoadError, DownloadComplete and LoadedTrackData
            // calls to this controller.
            Reqs.Add(Wcs.LoadRace(_tdList, _raceId, _raceName, this));
        }

        public void ReportResponse(bool response)
        {
        }

        protected override void ReportRequestComplete(WebCloudConnection wcc, object context)
        {
            string error = context as string;
            // On error the form stays open; LoadError's ShowError is what shows the error and ends
            // the dialog.
            if (!string.IsNullOrEmpty(error)) return;
            Form.AdvanceProgressBar();
            Form.Close();
        }

        public void LoadError(string error)
        {
            Form.ShowError("Unable to load race " + _raceName, error);
        }

        public bool DownloadComplete()
        {
            Form.LogResult("Race downloaded");
            return true;
        }

        public bool LoadedTrackData(Trackee trkee)
        {
            // Each track is logged as it loads, so the user sees progress before the form closes.
            Form.LogResult("Loaded track: " + trkee.Name);
            return true;
        }
    }
}
