/*
 * Event handlers of the race-editing panel: they keep the shared _eventData, the course-type
 * choice and the tracks tab in step with the race editor's track list, and they save, publish or
 * fetch race tracks. PrepareSave trims every track to the race window and sets the event's default
 * location, and both saving and publishing call it first. The _inOperation flag stops navigation
 * and track-change handlers from re-entering while they refresh controls. Cloud work runs through
 * controllers shown in a CloudServiceForm, and re-publish results arrive in HandleWcsComplete.
 */
using System;
using System.Net;
using System.Windows.Forms;

using SelnoRa.Model;
using SelnoRa.View.Cloud;

namespace SelnoRa.View
{
    public partial class EditRace : UserControl, ITrackLoaderPanel
    {
        private void cmbCourseType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means nothing is selected. The index is cast straight to CourseType,
            // so the combo's item order must match the enum's order.
            if (_eventData != null && cmbCourseType.SelectedIndex != -1)
            {
                _eventData.HandicapCourseType = (EventData.CourseType)cmbCourseType.SelectedIndex;
                PopulateTracksTab();
            }
        }

        private void HandleEventDataChanged()
        {
            EventData eventData = _raceEditor.TrackDataList.EventData;
            // With no event loaded, the editor switches to the NoRace panel, and the cached
            // _eventData keeps its old value.
            if (eventData == null)
            {
                _raceEditor.ShowPanel(TrackLoader.PanelType.NoRace);
                return;
            }
            _eventData = eventData;
            Populate();
        }

        private void HandleTrackNavigation(
            TrackData trackData, int oldIndex,
            int oldLeg, int oldTack, int newLeg, int newTack)
        {
            // The button text changes only when the current record index actually moved.
            if (!_inOperation && oldIndex != trackData.CurrentTrack.CurrentIndex)
            {
                _inOperation = true;
                Track currentTrack = trackData.CurrentTrack;
                SelnoRa.Framework.LogRecord currentRecord = currentTrack.CurrentRecord;
                // The shown time is the current record's UTC time plus the track's current
                // interval, in local time.
                DateTime time = (currentRecord.utc + currentTrack.CurrentInterval).ToLocalTime();
                btSetStart.Text = "Set to " + time.ToString("HH:mm:ss");
                _inOperation = false;
            }
        }

        private void HandleCurrentTrackChanged()
        {
            if (!_inOperation)
            {
                _inOperation = true;
                PopulateTracksTab();
                _inOperation = false;
            }
        }
        private void btSaveEvent_Click(object sender, EventArgs e)
        {
            // A saved panel takes priority: the editor just returns to it, and nothing is saved or
            // closed.
            if (_raceEditor.HasSavedPanel)
                _raceEditor.PopPanel();
            else
            {
                PrepareSave();
                SaveEvent();
                _raceEditor.TrackLoader.Close();
            }
        }

        #region ~~~~~~~~~~~~~~~ Save and Publish Events
        private void PrepareSave()
        {
            // Notifications stay off while every track is resized, then resume once the location
            // is set.
            _raceEditor.TrackDataList.StopNotifications();
            // Trimming happens only for spans over ten minutes. For example, a 10:00 start, 5 trim
            // minutes and a 60-minute span keep 09:55 to 10:55, a 65-minute window.
            if (_eventData.Span > TimeSpan.FromMinutes(10))
            {
                // Trim tracks
                DateTime start = _eventData.StartTime - TimeSpan.FromMinutes(_eventData.TrimMinutesPriorStart);
                for (int i = 0; i < _raceEditor.TrackDataList.Count; i++)
                {
                    TrackData td = _raceEditor.TrackDataList[i];
                    td.Resize(start, _eventData.Span + TimeSpan.FromMinutes(_eventData.TrimMinutesPriorStart));
                }
            }
            TrackBounds cb = _eventData.CourseBounds;
            _eventData.SetDefaultLocation(cb.CenterLat, cb.CenterLon);
            _raceEditor.TrackDataList.ResumeNotifications();
        }

        private void SaveEvent()
        {
            _raceEditor.TrackLibrarian.SaveEvent(_raceEditor.TrackDataList);
        }

        private void PublishEvent()
        {
            if (!WebServer.LoggedIn)
            {
                using (CloudWebForm loginForm = new CloudWebForm(CloudWebForm.Mode.Login))
                {
                    loginForm.ShowDialog();
                }
            }
            // The login state is checked again because the user may close the login dialog without
            // logging in.
            if (!WebServer.LoggedIn)
                return;
            PrepareSave();
            string nameContext = _eventData.NameContext;
            // Tracks are trimmed for every publish, but a local copy is saved only in club-tools
            // or logged-tracking mode.
            if (_isClubTools || _isLoggedTracking)
                SaveEvent();  // Save to local drive
            PublishController pc = new PublishController(_raceEditor.TrackDataList, nameContext);
            using (CloudServiceForm csf = new CloudServiceForm(pc))
            {
                csf.ShowDialog(_raceEditor.TrackLoader);
            }
        }
        private void btPublish_Click(object sender, EventArgs e)
        {
            PublishEvent();
        }

        private void btGetRaceTracks_Click(object sender, EventArgs e)
        {
            // Without event data, fetched tracks go under the default "Race" context.
            String subdir = "Race";
            EventData ed = _raceEditor.TrackDataList.EventData;
            if (ed != null)
                subdir = ed.NameContext;
            GetRaceTracksController gatc = new GetRaceTracksController(_raceEditor.TrackDataList,
                _raceEditor.TrackLibrarian, subdir);
            using (CloudServiceForm csf = new CloudServiceForm(gatc))
            {
                // When not logged in, the form is created and disposed but never shown.
                if (WebServer.LoggedIn)
                    csf.ShowDialog(_raceEditor.TrackLoader);
            }
        }
        #endregion ~~~~~~~~~~~~ Save and Publish Events

        private void btTrkTools_Click(object sender, EventArgs e)
        {
            using (TrackTools trkTools = new TrackTools(_raceEditor))
            {
                trkTools.ShowDialog(_raceEditor.TrackLoader);
                // Deleting tracks in the tools dialog makes this panel repopulate.
                if (trkTools.Deleted)
                    Populate();
            }
        }

        private void HandleWcsComplete(WebCloudConnection wcc, object context)
        {
            // Completions whose Id differs from the pending _reqId are ignored.
            if (wcc.Id == _reqId)
            {
                if (wcc.StatusCode == HttpStatusCode.OK)
                    MessageBox.Show("Re-Publish Successful");
                else
                    MessageBox.Show("Re-Publish Failed: " + wcc.StatusDescription);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
