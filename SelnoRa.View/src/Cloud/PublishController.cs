/*
 * Runs a step-by-step wizard that uploads the current race to the cloud service, either into a
 * regatta the user picks or on its own. Start logs in, then either jumps straight to the final
 * upload panel or begins the regatta steps. Panels call ReportResponse with the user's OK (true)
 * or back/cancel (false), and it branches on the type of the panel on show. Server requests are
 * queued in Reqs, and their results come back through ReportRequestComplete. _regattaData and
 * _uploadParms carry state between steps: the regatta list is fetched once and reused, and
 * _uploadParms names an existing race to replace.
 */
using System;
using SelnoRa.Model;

namespace SelnoRa.View.Cloud
{
    /// <summary>
    /// Populate RegattaData.
    /// Upload race
    /// </summary>
    class PublishController : CloudControllerBase, ICloudServiceController
    {
        /// <summary>
        /// Passed as the last argument to every UploadRaceParms built here; nothing in this class
        /// sets it to anything but empty.
        /// </summary>
        String _message = "";
        /// <summary>
        /// Set once in the constructor; when false, Start skips the regatta steps and opens the
        /// upload panel directly.
        /// </summary>
        bool _canPublishRegatta;
        TrackDataList _tdList;
        String _raceName;
        /// <summary>
        /// Kept after the first GetRegattaData result so going back to panel 1 and forward again
        /// reuses it without another request; its null state also decides how cancel on panel 4
        /// behaves.
        /// </summary>
        WebRegattaData _regattaData;
        /// <summary>
        /// When not null, it names an existing target race, either from saved event data or chosen
        /// in panel 3, and panel 4 takes seq and race ID from it.
        /// </summary>
        UploadRaceParms _uploadParms;
        /// <summary>
        /// Taken from saved parameters when present, otherwise Public; it is only passed into the
        /// parameters built from panel 3.
        /// </summary>
        PublishState _state;

        public PublishController(TrackDataList trackDataList, String raceName)
            : base(6, "Publish Race")
        {
            _tdList = trackDataList;
            // Both levels are checked; if either is null there is no saved target, and
            // _uploadParms stays null.
            if (_tdList.EventData != null && _tdList.EventData.UploadParms != null)
            {
                _uploadParms = _tdList.EventData.UploadParms;
                _state = _uploadParms.State;
            }
            else
                _state = PublishState.Public;

            _raceName = raceName;
            // Either of two AppCode bits enables the regatta steps; for example, 32 or 96 gives
            // true and 16 gives false.
            _canPublishRegatta = (SelnoRa.Framework.Register.AppCode & 32) != 0 || (SelnoRa.Framework.Register.AppCode & 64) != 0;
        }

        public override void Start(CloudServiceForm form)
        {
            base.Start(form);

            // If login fails the form closes and no panel is shown.
            if (!LoginIfNeeded()) { Form.Close(); return; }

            // Saved parameters from an earlier upload send the user straight to the upload panel,
            // targeting the same race.
            if (_uploadParms != null)
	        {
                Form.AdvanceProgressBar();
                CloudServicePanelPublish4 panel4 = new CloudServicePanelPublish4(this, _raceName, null, _uploadParms);
                Form.NextPanel(panel4);
            }
            else if (_canPublishRegatta == false)
            {
                Form.AdvanceProgressBar();
                CloudServicePanelPublish4 panel4 = new CloudServicePanelPublish4(this, _raceName, null, null);
                Form.NextPanel(panel4);
            }
            else
                StartRegattaWizard();
        }

        private void StartRegattaWizard()
        {
            // Cleared so that an upload after a restart from panel 4 computes a new sequence
            // number instead of reusing a saved target.
            _uploadParms = null;

            WebProfile userProfile = WebServer.Profile;
            // An empty user name means the profile has not been loaded yet; its QueryProfile
            // completion below opens panel 1.
            if (userProfile.UserName == String.Empty)
            {
                Form.ShowMessage("Getting user profile...", null);
                Reqs.Add(Wcs.GetProfile());
            }
            else
            {
                Form.NextPanel(new CloudServicePanelPublish1(this));
            }
        }

        /// <summary>
        /// context holds the request's result, which is cast according to the service type.
        /// </summary>
        protected override void ReportRequestComplete(SelnoRa.Model.WebCloudConnection wcc, object context)
        {
            switch (wcc.ServiceType)
            {
                case SelnoRa.Model.WebServer.ServiceType.QueryProfile:
                    Form.NextPanel(new CloudServicePanelPublish1(this));
                    break;
                case SelnoRa.Model.WebServer.ServiceType.GetRegattaData:
                    _regattaData = context as WebRegattaData;

                    // With nothing to choose from, an error is shown and the wizard stays on its
                    // current panel.
                    if (_regattaData == null || _regattaData.regattas == null || _regattaData.regattas.Length == 0)
                    {
                        Form.ShowError("No regattas found", "Go to selnora.com/cloud/manage/races in your browser to create a regatta");
                        break;
                    }

                    Form.NextPanel(new CloudServicePanelPublish2(this, _regattaData));
                    break;
                case SelnoRa.Model.WebServer.ServiceType.Upload:
                    String responseText = context as String;
                    String subMessage = null;
                    Form.LogResult(responseText);
                    // A result of 0 means no ID was found, and saved event data is then left
                    // untouched.
                    int raceId = ParseRaceId(responseText);
                    // Only a new positive ID is stored and saved, so the next Start reuses that
                    // race as its target.
                    if (raceId > 0 && raceId != _tdList.EventData.UploadParms.RaceId)
                    {
                        _tdList.EventData.UploadParms.RaceId = raceId;
                        TrackLibrarian.SaveEventData(_tdList.EventData);
                        subMessage = String.Format(" (Race ID {0}) {1}", raceId, _tdList.EventData.UploadParms.StateName);
                    }

                    Form.ShowMessage("Upload Successful", subMessage);
                    Form.Done();
                    break;
            }
        }

        /// <summary>
        /// Returns the integer between the first '(' and the first ')'; for example, "Uploaded
        /// (1234)" gives 1234. It returns 0 for null, for '(' missing or at index 0, for ')' before
        /// '(', or for non-numeric text, because TryParse sets rid to 0 on failure.
        /// </summary>
        public static int ParseRaceId(String response)
        {
            int rid = 0;
            if (response != null)
            {
                int leftParenIndex = response.IndexOf('(');
                int rightParenIndex = response.IndexOf(')');

                if (leftParenIndex > 0 && rightParenIndex > leftParenIndex)
                {
                    Int32.TryParse(response.Substring(leftParenIndex + 1, rightParenIndex - (leftParenIndex + 1)), out rid);
                }
            }

            return rid;
        }

        public void ReportResponse(bool response)
        {
            if (Form.Panel is CloudServicePanelPublish1)
            {
                CloudServicePanelPublish1 panel1 = Form.Panel as CloudServicePanelPublish1;
                // Panel 1's branch ignores response and goes by the user's regatta choice.
                if (panel1.PublishRegatta)
                {
                    // The first time through, the regatta list is requested; its completion opens
                    // panel 2.
                    if (_regattaData == null)
                    {
                        Form.ShowMessage("Getting Regatta Information...", null);
                        Form.AdvanceProgressBar();
                        Reqs.Add(Wcs.GetRegattaData(0));
                    }
                    else
                    {
                        Form.NextPanel(new CloudServicePanelPublish2(this, _regattaData));
                    }
                }
                else
                {
                    Form.NextPanel(new CloudServicePanelPublish4(this, _raceName, null, null));
                }
            }
            else if (Form.Panel is CloudServicePanelPublish2)
            {
                CloudServicePanelPublish2 panel2 = Form.Panel as CloudServicePanelPublish2;
                if (response == false)
                {
                    Form.PrevPanel();
                    return;
                }

                WebRegattaData.RegattaInfo regatta = panel2.SelectedRegatta;

                // A regatta with no races skips race selection, and the race is uploaded as a new
                // one in that regatta.
                if (regatta.races == null || regatta.races.Length == 0)
                {
                    Form.NextPanel(new CloudServicePanelPublish4(this, _raceName, regatta, null));
                    return;
                }

                // Preselects the first race whose name and _raceName match by suffix in either
                // direction; for example, "Day1 Race 3" matches "Race 3". With no match the first
                // race is selected.
                int selectedRaceIndex = 0;
                for (int i = 0; i < regatta.races.Length; i++)
                {
                    if (_raceName.EndsWith(regatta.races[i].name) ||
                        regatta.races[i].name.EndsWith(_raceName))
                    {
                        selectedRaceIndex = i;
                        break;
                    }
                }

                Form.NextPanel(new CloudServicePanelPublish3(this, regatta, _raceName, selectedRaceIndex));
            }
            else if (Form.Panel is CloudServicePanelPublish3)
            {
                CloudServicePanelPublish3 panel3 = Form.Panel as CloudServicePanelPublish3;
                if (response == false)
                {
                    Form.PrevPanel();
                    return;
                }

                // A new race leaves _uploadParms unset, so panel 4 picks the next sequence number.
                if (panel3.NewRace)
                {
                    Form.NextPanel(new CloudServicePanelPublish4(this, _raceName, panel3.Regatta, null));
                    return;
                }

                // Records the chosen race's ID, regatta ID and sequence so the upload replaces
                // that race.
                _uploadParms = new UploadRaceParms(WebClientId.Instance().ClientId, 
                                                     panel3.SelectedRace.name, "", false, false,
                                                     panel3.SelectedRace.raceid, panel3.Regatta.rgmeta.rgid,
                                                     panel3.SelectedRace.seq, false, _state, _message);

                Form.NextPanel(new CloudServicePanelPublish4(this, _raceName, panel3.Regatta, _uploadParms));
            }
            else if (Form.Panel is CloudServicePanelPublish4)
            {
                CloudServicePanelPublish4 panel4 = Form.Panel as CloudServicePanelPublish4;
                if (response == false)
                {
                    // Without regatta data, panel 4 was reached straight from Start or through
                    // panel 1 without a regatta, so the wizard restarts from panel 1 instead of
                    // stepping back.
                    if (_regattaData == null)
                    {
                        _uploadParms = null;
                        Form.Reset();
                        StartRegattaWizard();
                    }
                    else
                        Form.PrevPanel();
                }
                else
                {
                    Form.ShowMessage("Uploading Race " + panel4.RaceName + "...", null);
                    int seq = 1;
                    int raceId = 0;
                    // For a new race, seq becomes one past the highest existing seq in the regatta
                    // and raceId stays 0; for example, seqs 1, 3, 2 give 4, and no races give 1.
                    if (_uploadParms == null)
                    {
                        if (panel4.Regatta != null && panel4.Regatta.races != null)
                        {
                            foreach (WebRegattaData.RaceMeta race in panel4.Regatta.races)
                            {
                                if (race.seq >= seq)
                                {
                                    seq = race.seq + 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        seq = _uploadParms.Seq;
                        raceId = _uploadParms.RaceId;
                    }

                    UploadRaceParms uploadParms = new UploadRaceParms(WebClientId.Instance().ClientId, panel4.RaceName, panel4.Comment.Trim(), panel4.Locked, panel4.Private,
                                                                   raceId, panel4.Rgid, seq, panel4.Replace, panel4.State, _message);

                    // The queued upload completes through the Upload case of
                    // ReportRequestComplete.
                    Reqs.Add(Wcs.UploadRace(_tdList, uploadParms));

                    if (TrackLibrarian.HasEventData(_tdList.EventData))
                    {
                        TrackLibrarian.SaveEventData(_tdList.EventData);
                    }

                    LogRaceTime();
                }
            }
        }

        /// <summary>
        /// Writes the race's local start time to the form's log, and does nothing when there is no
        /// event data.
        /// </summary>
        private void LogRaceTime()
        {
            if (_tdList.EventData == null)
                return;

            DateTime raceTime = _tdList.EventData.StartLocalTime;
            Form.LogResult("Race start: " + raceTime.ToShortTimeString() + " on " + raceTime.ToShortDateString());
        }
    } // Class PublishController
} // Namespace
