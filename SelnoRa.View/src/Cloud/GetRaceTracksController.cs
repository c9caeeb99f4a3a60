/*
 * Downloads tracks for a race from the cloud service and merges them into the local track list.
 * Start logs in if needed and shows the options panel. ReportResponse reads the panel's choices,
 * builds an optional rename map from a CSV, works out the map tile area and time window from the
 * local tracks, and queues the request. ReportRequestComplete then either replaces the list and
 * its library event, or adds only tracks with new names, and saves. _replaceExisting and _nameMap
 * carry the panel's choices from ReportResponse to ReportRequestComplete, so ReportResponse must
 * run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using SelnoRa.Model;
using SelnoRa.Model.MapServer;

namespace SelnoRa.View.Cloud
{
    internal class GetRaceTracksController : CloudControllerBase, ICloudServiceController
    {
        private TrackDataList _tdList;
        private EventData _eventData;
        private TrackLibrarian _trackLibrarian;
        private bool _replaceExisting;

        /// <summary>
        /// Maps a downloaded trackee name to the name it should take locally. When it is empty
        /// nothing is renamed and every downloaded track is a candidate.
        /// </summary>
        private Dictionary<string, string> _nameMap = new Dictionary<string, string>();

        /// <summary>
        /// _eventData is captured here, before ReportRequestComplete may clear _tdList, so the
        /// event can be handed back to the list afterwards.
        /// </summary>
        public GetRaceTracksController(TrackDataList tdList, TrackLibrarian trackLibrarian, string raceName)
                                : base(1, "Get Tracks for " + raceName)
        {
            _tdList = tdList;
            _eventData = _tdList.EventData;
            _trackLibrarian = trackLibrarian;
        }
        public override void Start(CloudServiceForm form)
        {
            base.Start(form);
            // If LoginIfNeeded returns false, the dialog closes without showing the panel.
            if (!LoginIfNeeded()) { Form.Close(); return; }

            // raceId stays 0 when the event or its upload parameters are missing.
            int raceId = 0;
            if (_eventData != null && _eventData.UploadParms != null) raceId = _eventData.UploadParms.RaceId;

            CloudServicePanelGetRaceTracks panel = new CloudServicePanelGetRaceTracks(this, raceId);
            Form.NextPanel(panel);
        }
        public void ReportResponse(bool response)
        {
            CloudServicePanelGetRaceTracks panel = Form.Panel as CloudServicePanelGetRaceTracks;
            // Stored for ReportRequestComplete, which uses it to choose between replace and merge.
            _replaceExisting = panel.ReplaceExisting;

            // The map is rebuilt on each response. It stays empty unless mapping is on and two
            // different columns are chosen.
            _nameMap.Clear();
            if (panel.MapNames && panel.SourceColumn != panel.TargetColumn)
            {
                foreach (List<string> line in panel.CsvReader.Data)
                {
                    // Rows too short to hold both columns are skipped; with columns 1 and 3, for
                    // example, a row needs at least four cells.
                    if (line.Count > Math.Max(panel.SourceColumn, panel.TargetColumn))
                    {
                        string source = line[panel.SourceColumn].Trim();
                        string target = line[panel.TargetColumn].Trim();
                        // Blank cells are ignored, and a repeated source name keeps the target
                        // from its last row.
                        if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(target)) _nameMap[source] = target;
                    }
                }
            }

            Form.ShowMessage("Looking For Matching Tracks...");

            EventData ed = _tdList.EventData;
            // The bounds cover all local tracks and set the area the request asks about.
            TrackBounds bounds = new TrackBounds();
            bounds.Initialize();
            bounds.AddTdList(_tdList);

            TilePos tp1 = TilePos.CreateFromLatLon(bounds.MinLat, bounds.MinLon, WebServer.TileZoom);
            TilePos tp2 = TilePos.CreateFromLatLon(bounds.MaxLat, bounds.MaxLon, WebServer.TileZoom);
            // The request is centred on the midpoint of the two corner tiles, truncated to int.
            int x = (int)((tp1.X + tp2.X) / 2.0);
            int y = (int)((tp1.Y + tp2.Y) / 2.0);
            // span counts tiles along the longer side: corners with XIndex 10 and 13 and YIndex 5
            // and 6 give 1 + 3 = 4.
            int span = 1 + (int)Math.Max(Math.Abs(tp2.YIndex - tp1.YIndex), Math.Abs(tp2.XIndex - tp1.XIndex));

            // A fresh list is handed to the request; ReportRequestComplete reads a TrackDataList
            // back from the connection's Context.
            TrackDataList tdList = new TrackDataList();
            if (ed != null)
            {
                // With event data, the window starts at the event start minus the prior trim and
                // lasts the event span plus both trims. For example, start 10:00, 15 minutes
                // before, 2 hours span and 10 minutes after gives 09:45 for 2 h 25 min.
                TimeSpan before = TimeSpan.FromMinutes(ed.TrimMinutesPriorStart);
                TimeSpan after = TimeSpan.FromMinutes(ed.TrimMinutesAfterFinish);
                Reqs.Add(Wcs.GetTracks(tdList, ed.StartTime - before, ed.Span + before + after, x, y, span));
            }
            else
            {
                // Without event data, the window runs from the earliest to the latest first-fix
                // time of the local tracks. The seeds (now and 2001) are replaced by any first-fix
                // time that lies beyond them.
                DateTime utc = DateTime.UtcNow;
                DateTime utcEnd = new DateTime(2001, 1, 1);
                for (int i = 0; i < _tdList.Count; i++)
                {
                    Track track = _tdList[i].CurrentTrack;
                    if (track != null)
                    {
                        // Only each track's first fix is read, so the window ends at the latest
                        // track start, not the latest end.
                        DateTime u = track[track.FirstIndex].utc;
                        if (u < utc) utc = u;
                        if (u > utcEnd) utcEnd = u;
                    }
                }
                Reqs.Add(Wcs.GetTracks(tdList, utc, utcEnd - utc, x, y, span));
            }
        }
        protected override void ReportRequestComplete(WebCloudConnection wcc, object context)
        {
            // These are the downloaded tracks; an empty list ends the dialog with a message.
            TrackDataList tdList = wcc.Context as TrackDataList;
            int count;

            if (tdList.Count == 0) Form.ShowMessage("No matching tracks were found");
            else if (_replaceExisting)
            {
                // The race id and the event data saved in the constructor are handed back to the
                // cleared list.
                int raceId = _eventData != null && _eventData.UploadParms != null ? _eventData.UploadParms.RaceId : 0;
                _tdList.Clear(raceId, "");
                _tdList.EventData = _eventData;
                count = 0;
                for (int i = 0; i < tdList.Count; i++)
                {
                    TrackData td = tdList[i];
                    // With a rename map, only downloaded tracks whose name is mapped are kept,
                    // renamed to their target. Without one, every track is added.
                    if (_nameMap.Count > 0)
                    {
                        string name = td.Trackee.Name;
                        if (_nameMap.ContainsKey(name))
                        {
                            td.Trackee.Name = _nameMap[name];
                            _tdList.Add(td);
                            // The log shows the downloaded name next to the new moniker.
                            Form.LogResult("Added track: " + name + " -> " + td.Trackee.Moniker);
                            count++;
                        }
                    }
                    else
                    {
                        _tdList.Add(td);
                        Form.LogResult("Added track: " + td.Trackee.Moniker);
                        count++;
                    }
                }

                string s = count == 1 ? "" : "s";
                Form.ShowMessage("Added " + count + " matching track" + s);

                // Analysis runs on the rebuilt list before it is written to the library.
                _tdList.AnalyseFull();
                // Without event data there is no library folder to replace, so the tracks are
                // only listed.
                if (_eventData != null)
                {
                    // The old event folder is deleted before the rebuilt list is saved as that
                    // event.
                    string event_path = TrackLibrarian.GetEventPath(_eventData, true);
                    SelnoRa.Framework.TrackLibrary.DeleteEvent(event_path);
                    _trackLibrarian.SaveEvent(_tdList);
                }
            }
            else
            {
                // Merge mode. names holds only the local names from before the merge and is not
                // updated while adding, so two downloaded tracks with the same (mapped) name are
                // both added.
                List<string> names = new List<string>();
                for (int i = 0; i < _tdList.Count; i++) names.Add(_tdList[i].Trackee.Name);

                count = 0;
                for (int i = 0; i < tdList.Count; i++)
                {
                    TrackData td = tdList[i];
                    Trackee trackee = td.Trackee;
                    if (_nameMap.Count > 0)
                    {
                        string name = trackee.Name;
                        if (_nameMap.ContainsKey(name))
                        {
                            string targetName = _nameMap[name];
                            // A mapped track is skipped when its target name already exists
                            // locally.
                            if (!names.Contains(targetName))
                            {
                                td.Trackee.Name = targetName;
                                _tdList.Add(td);
                                Form.LogResult("Added new track: " + name + " -> " + td.Trackee.Moniker);
                                count++;
                            }
                        }
                    }
                    else
                    {
                        if (!names.Contains(trackee.Name))
                        {
                            _tdList.Add(td);
                            Form.LogResult("Added new track: " + td.Trackee.Moniker);
                            count++;
                        }
                    }
                }
                // Nothing is analysed or saved when no track was new.
                if (count == 0) Form.ShowMessage("No new matching tracks were found");
                else
                {
                    string s = count == 1 ? "" : "s";
                    Form.ShowMessage("Added " + count + " new matching track" + s);
                    _tdList.AnalyseFull();
                    // Unlike replace mode, no library folder is deleted before saving.
                    _trackLibrarian.SaveAllTracks(_tdList);
                }
            }
            // Done runs on every path, including an empty result.
            Form.Done();
        }
    }
}
