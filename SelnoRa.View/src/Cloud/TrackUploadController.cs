/*
 * Uploads local raw tracks to the cloud service, first offering to attach each one to races that
 * the server reports as matching. Start logs in and requests the matching races. The reply drives
 * ProcessNextStep, which asks one yes/no question per race through the question panel. Each answer
 * comes back through ReportResponse, which records race ids and calls ProcessNextStep again. After
 * the races comes the access question, and then every track is uploaded. The dialog closes once no
 * upload requests remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelnoRa.Model;
using static SelnoRa.Model.WebCloudService;
using MapServer = SelnoRa.Model.MapServer;

namespace SelnoRa.View.Cloud
{
  public class TrackUploadController : CloudControllerBase, ICloudServiceController
  {
    /// <summary>
    /// Parallel to _raceIds: index i in one list refers to the same track as index i in the other.
    /// </summary>
    private IList<RawTrack>     _rawTracks;
    /// <summary>
    /// One race-id array per raw track, empty until the user adds that track to a race; an empty
    /// array is what marks a track as unmatched.
    /// </summary>
    private List<int[]>         _raceIds = new List<int[]>();
    private TrackDataList       _tdList;
    private MatchingRaces       _matchingRaces;
    /// <summary>
    /// Index of the race currently being asked about; it only moves forward, so each race is asked
    /// about at most once.
    /// </summary>
    private int                 _matchingRacesIndex;
    /// <summary>
    /// Stays false, meaning public access, unless the access question is asked and answered with
    /// Friends Only.
    /// </summary>
    private bool                _private;
    private bool                _askedPrivate;

    /// <summary>
    /// The step count is 3 + tracks: the matching-races reply, finishing the race questions,
    /// starting the uploads, and one step per completed upload.
    /// </summary>
    public TrackUploadController(IList<RawTrack> rawTracks, TrackDataList tdList)
      : base(3 + rawTracks.Count, "Send Tracks to the SelnoRa Cloud")
    {
      _rawTracks = rawTracks;
      _tdList    = tdList;

      foreach (RawTrack track in _rawTracks)
      {
        _raceIds.Add(new Int32[0]);
      }
    }

    public override void Start(CloudServiceForm form)
    {
      base.Start(form);

      if (!LoginIfNeeded())
      {
        return;
      }

      // A fresh start drops any requests still pending from an earlier run.
      if (Reqs.Count > 0)
      {
        OnCancel();
      }

      Form.ShowMessage("Looking for Matching Races...");

      Reqs.Add(Wcs.GetMatchingRaces(_rawTracks));
    }

    protected override void ReportRequestComplete(WebCloudConnection wcc, Object context)
    {
      if (wcc.ServiceType == WebServer.ServiceType.MatchingRaces)
      {
        Form.AdvanceProgressBar();

        // A reply that is not a MatchingRaces leaves this null, which makes ProcessNextStep skip
        // straight to the access question.
        _matchingRaces = context as MatchingRaces;

        if (_matchingRaces == null)
        {
          Form.LogResult("No matching races found");
        }

        ProcessNextStep();
      }
      else if (wcc.ServiceType == WebServer.ServiceType.UploadTrack)
      {
        // The upload's context is its raw track, which the Track Loader then lists as uploaded.
        ((RawTrack)context).Uploaded = true;
        Form.LogResult(wcc.Description + " - DONE");
        Form.AdvanceProgressBar();

        if (Reqs.Count == 0)
        {
          Form.Close();
        }
      }
    }
    
    public void ReportResponse(bool response)
    {
      Form.ClearPanel();

      if (_askedPrivate)
      {
        // The first button, Public, answers true, so private is its negation.
        _private = !response;

        if (_private)
        {
          Form.LogResult("Tracks will be accessible to friends only");
        }
        else
        {
          Form.LogResult("Tracks will have public access");
        }
      }
      else
      {
        // Any answer other than the access question belongs to the race at the current index.
        MatchingRaces.RaceMeta race = _matchingRaces.races[_matchingRacesIndex];

        if (response)
        {
          // Tracks are matched to race entries by name, so every raw track sharing a name gets the
          // race id.
          foreach (String trackName in race.tracks)
          {
            for (int i = 0; i < _rawTracks.Count; i++)
            {
              String name = _rawTracks[i].Name;
              
              if (name == trackName)
              {
                Form.LogResult("Will add track " + trackName + " to race " + race.name);

                int[] ids = _raceIds[i];
                if (ids == null)
                {
                  _raceIds[i] = new int[] { race.raceid };
                }
                else if (!System.Linq.Enumerable.Contains<int>(ids, race.raceid))
                {
                  int[] nids = new int[ids.Length + 1];
                  Array.Copy(ids, nids, ids.Length);
                  nids[ids.Length] = race.raceid;

                  _raceIds[i] = nids;
                }
              }
            }
          }
        }
        // The progress bar advances only when the last race has been answered.
        if (++_matchingRacesIndex == _matchingRaces.races.Length)
        {
          Form.AdvanceProgressBar();
        }
      }
      ProcessNextStep();
    }

    private void ProcessNextStep()
    {
      // Worked out before any race question, so the access question sees which tracks are still
      // unmatched.
      IList<RawTrack> ntm = GetNonMatchedTracks();

      if (_matchingRaces != null && _matchingRacesIndex < _matchingRaces.races.Length)
      {
        MatchingRaces.RaceMeta race = _matchingRaces.races[_matchingRacesIndex];

        // Filter for tracks that are really close.
        for (int i = race.tracks.Length - 1; i >= 0; i--)
        {
          string trkname = race.tracks[i];
          RawTrack rt = _rawTracks.FirstOrDefault<RawTrack>(R => R.Name == trkname);
          if (rt == null || !InBounds(rt, race.mintilex, 
              race.maxtilex, race.mintiley, race.maxtiley))
          {
            if (race.tracks.Length == 1)
            {
              race.tracks = new String[0];
            }
            else
            {
              // Removing index 1 from [A,B,C] copies A, then copies C into slot 1, giving [A,C].
              String[] newTracks = new String[race.tracks.Length - 1];
              Array.Copy(race.tracks, newTracks, i);
              Array.Copy(race.tracks, i + 1, newTracks, i, newTracks.Length - i);
              race.tracks = newTracks;
            }
          }
        }

        // A race with no close tracks left is skipped without asking, and the next race is tried
        // recursively.
        if (race.tracks.Length == 0)
        {
          _matchingRacesIndex++;
          ProcessNextStep();
          return;
        }

        List<String> trackmsgs = new List<String>();
        Int32 idx = 0;
        // Groups names three per line, so [A,B,C,D] becomes "A B C" and "D".
        foreach (String track in race.tracks)
        {
          if (idx % 3 == 0)
          {
            trackmsgs.Add(track);
          }
          else
          {
            trackmsgs[trackmsgs.Count - 1] += " " + track;
          }
          ++idx;
        }

        string question = "Add this track to the race?";
        if (race.tracks.Length > 1)
        {
          question = "Add these tracks to the race?";
        }
        String tracks   = "Candidate tracks:\n" + trackmsgs.Aggregate((String a, String b) => a + "\n" + b);
        QuestionPanel.AskQuestion("Found matching race: " + race.name,
          tracks, question, "Add to Race", "Don't Add");
        this.Form.ShowPanel();
      }
      else if (!_askedPrivate && ntm.Count > 0)
      {
        if (_rawTracks.Count == 1)
        {
          QuestionPanel.AskQuestion("Specify access to your track", "If Public, anyone can access your track,\notherwise only friends can find your track", "Specify access:", "Public", "Friends Only");
        }
        else if (_rawTracks.Count == ntm.Count)
        {
          QuestionPanel.AskQuestion("Specify access to your tracks", "If Public, anyone can access your tracks,\notherwise only friends can find your tracks", "Specify access:", "Public", "Friends Only");
        }
        else if (ntm.Count == 1)
        {
          QuestionPanel.AskQuestion("Specify access for track not added to a race", "Track " + ntm[0].Name + " is not added to a race\nIf Public, anyone can access this track,\notherwise only friends can find this track", "Specify access:", "Public", "Friends Only");
        }
        else
        {
          QuestionPanel.AskQuestion("Specify access for tracks not added to a race", "Some tracks were not added to a race\nIf Public, anyone can access these tracks,\notherwise only friends can find these tracks.", "Specify access:", "Public", "Friends Only");
        }
        this.Form.ShowPanel();
        _askedPrivate = true;
      }
      else
      {
        Form.ShowMessage("Uploading Tracks...");
        for (int i = 0; i < _rawTracks.Count; i++)
        {
          Form.LogResult("Uploading track: " + _rawTracks[i].Name);
          int handle = Wcs.UploadTrack(_rawTracks[i], _private, _raceIds[i]);
          // A zero handle means the request could not be created, so uploading stops and later
          // tracks are not sent.
          if (handle == 0)
          {
            Form.ShowError("Unable to process raw track: " + _rawTracks[i].Name);
            break;
          }

          Reqs.Add(handle);
        }
        Form.AdvanceProgressBar();
      }
    }

    private CloudServicePanelQuestion QuestionPanel
    {
      // Reuses the shown panel if it is already a question panel; otherwise creates one bound to
      // this controller and moves the form to it.
      get
      {
        CloudServicePanelQuestion panel = this.Form.Panel as CloudServicePanelQuestion;
        if (panel == null)
        {
          panel = new CloudServicePanelQuestion(this);
          this.Form.NextPanel(panel);
        }
        return panel;
      }
    }

    private IList<RawTrack> GetNonMatchedTracks()
    {
      var ntm = new List<RawTrack>();
      for (int i = 0; i < _raceIds.Count; i++)
      {
        if (_raceIds[i].Length == 0)
        {
          ntm.Add(_rawTracks[i]);
        }
      }
      return ntm;
    }
    
    /// <summary>
    /// Converts the track file and samples about eleven points, using a step of one tenth of the
    /// span, at least 1. Returns true as soon as any sampled point's tile at WebServer.TileZoom
    /// lies inside the inclusive tile box.
    /// </summary>
    private Boolean InBounds(RawTrack rawTrack, Int32 minTilex, Int32 maxTilex, Int32 minTiley, Int32 maxTiley)
    {
      ConvertCsv csvConvert = new ConvertCsv(rawTrack.FilePath);
      TrackData trackData = csvConvert.ConvertToTrackData(TrackSplitMode.Interpolate);
      if (trackData == null)
      {
        return false;
      }
      Track trk = trackData.CurrentTrack;
      if (trk == null || trk.Count == 0)
      {
        return false;
      }
      // For indexes 0 to 105 the step is 10, so points 0, 10 … 100 are tested and 105 is not.
      int div = (trk.LastIndex - trk.FirstIndex) / 10;
      if (div < 1)
      {
        div = 1;
      }
      int i = trk.FirstIndex;
      while (i <= trk.LastIndex)
      {
        MapServer.TilePos tp = MapServer.TilePos.CreateFromLatLon(trk[i].lat, trk[i].lon, WebServer.TileZoom);
        int tilex = (Int32)tp.XIndex;
        int tiley = (Int32)tp.YIndex;
        if (tilex >= minTilex && tilex <= maxTilex && tiley >= minTiley && tiley <= maxTiley)
        {
          return true;
        }
        i += div;
      }
      return false;
    }
  }
}
