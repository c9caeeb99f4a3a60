/*
 * Sends race-schedule requests to the cloud devices endpoint to list, add, clear and count the
 * devices scheduled for a race. Each public request method gets a connection from NewConnection,
 * fills its name/value fields with the race id (and device ids for add), sets the race id as
 * Context, and starts it with its own completion callback. The int it returns is whatever Start
 * returns. Each callback turns the response into a result object, raises RequestCompleteEvent with
 * the connection and that object, then disposes and unregisters the connection. Callers share one
 * instance through Instance().
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace SelnoRa.Model
{
  public class WebDeviceService
  {
    /// <summary>
    /// One entry of the list response, filled by SimpleJson matching the JSON keys to these field
    /// names; ToString gives the nickname wherever the entry is shown as text.
    /// </summary>
    public class RaceSchedule
    {
      public string deviceid;
      public string nickname;
      public int scheduled;

      public override string ToString()
      {
        return nickname;
      }
    }

    /// <summary>
    /// The type of aContext depends on the request: RaceSchedule[] or null for list, a string for
    /// add, null for clear and an int for count.
    /// </summary>
    public delegate void RequestComplete(WebCloudConnection aWcc, object aContext);
    public event RequestComplete RequestCompleteEvent;

    /// <summary>
    /// Ids start at 1 and rise by one per connection, so no id repeats for the life of the
    /// instance.
    /// </summary>
    private int mNextId = 1;
    private Dictionary<int, WebCloudConnection> mServices = new Dictionary<int, WebCloudConnection>();
    private readonly string mServiceUrl = WebServer.CloudSecureUrl + "devices/";
    private static WebDeviceService mService;

    private WebDeviceService()
    {
    }

    /// <summary>
    /// Creates the instance lazily on first call; the private constructor makes all callers share
    /// one registry and one event.
    /// </summary>
    public static WebDeviceService Instance()
    {
      if (mService == null)
      {
        mService = new WebDeviceService();
      }

      return mService;
    }

    public int ListRaceSchedule(int raceid)
    {
      WebCloudConnection wcc = NewConnection(WebServer.ServiceType.ListRaceSchedule, "List Race Schedule");
      wcc.NVC.Add("raceid", raceid.ToString());
      wcc.Context = raceid;

      return wcc.Start("schedule", "list", OnListRaceSchedule);
    }

    private void OnListRaceSchedule(WebCloudConnection aWcc)
    {
      // Stays null when the status is not OK or deserializing throws, so listeners get null
      // instead of an exception.
      RaceSchedule[] objs = null;
      if (aWcc.StatusCode == HttpStatusCode.OK)
      {
        // Get the returned JSON from the response
        string results = aWcc.GetStringResponse();

        try
        {
          objs = SimpleJson.SimpleJson.DeserializeObject<RaceSchedule[]>(results);
        }
        catch (Exception)
        {
        }
      }

      // Report it to anyone who is listening
      if (RequestCompleteEvent != null)
        RequestCompleteEvent(aWcc, objs);

      // The connection is disposed only after the event, so handlers can still read aWcc while
      // they run.
      RemoveConnection(aWcc.Id);
    }

    public int AddRaceSchedule(int raceid, string[] deviceids)
    {
      WebCloudConnection wcc = NewConnection(WebServer.ServiceType.AddRaceSchedule, "Add Race Schedule");
      wcc.NVC.Add("raceid", raceid.ToString());
      // Builds a JSON array of quoted ids, e.g. {"A1","B2"} gives ["A1","B2"]; with no ids the
      // join is skipped and the value is "[]".
      string json = "[";
      if (deviceids.Length > 0)
      {
        json += "\"" + string.Join("\",\"", deviceids) + "\"";
      }
      json += "]";
      wcc.NVC.Add("deviceids", json);
      wcc.Context = raceid;

      return wcc.Start("schedule", "add", OnAddRaceSchedule);
    }

    private void OnAddRaceSchedule(WebCloudConnection aWcc)
    {
      // Listeners get the status description on failure and the raw response text on OK.
      string context = aWcc.StatusDescription;

      if (aWcc.StatusCode == HttpStatusCode.OK)
      {
        // Get the returned JSON from the response
        context = aWcc.GetStringResponse();
      }

      // Report it to anyone who is listening
      if (RequestCompleteEvent != null)
        RequestCompleteEvent(aWcc, context);

      RemoveConnection(aWcc.Id);
    }

    public int ClearRaceSchedule(int raceid)
    {
      WebCloudConnection wcc = NewConnection(WebServer.ServiceType.ClearRaceSchedule, "Clear Race Schedule");
      wcc.NVC.Add("raceid", raceid.ToString());
      wcc.Context = raceid;

      return wcc.Start("schedule", "clear", OnClearRaceSchedule);
    }

    /// <summary>
    /// Nothing is read from the response; listeners must inspect aWcc for the outcome.
    /// </summary>
    private void OnClearRaceSchedule(WebCloudConnection aWcc)
    {
      // Report it to anyone who is listening
      if (RequestCompleteEvent != null)
        RequestCompleteEvent(aWcc, null);

      RemoveConnection(aWcc.Id);
    }

    public int CountTrackersScheduled(int raceid)
    {
      WebCloudConnection wcc = NewConnection(WebServer.ServiceType.CountTrackersScheduled, "Count Trackers Scheduled");
      wcc.NVC.Add("raceid", raceid.ToString());
      wcc.Context = raceid;

      return wcc.Start("schedule", "count", OnCountTrackerScheduled);
    }

    private void OnCountTrackerScheduled(WebCloudConnection aWcc)
    {
      int results = 0;
      if (aWcc.StatusCode == HttpStatusCode.OK)
      {
        // Get the returned JSON from the response
        string scheduled = aWcc.GetStringResponse();
        // TryParse leaves results at 0 on bad text, e.g. "12" gives 12 but "abc" gives 0, so 0 can
        // mean none scheduled or an unreadable reply.
        int.TryParse(scheduled, out results);
      }

      // Report it to anyone who is listening
      if (RequestCompleteEvent != null)
        RequestCompleteEvent(aWcc, results);

      RemoveConnection(aWcc.Id);
    }

    private WebCloudConnection NewConnection(WebServer.ServiceType aServiceType, string aDescription)
    {
      // The connection is registered under the current id, which it also carries, so callbacks can
      // find the entry again through aWcc.Id.
      WebCloudConnection wcc = new WebCloudConnection(mNextId, aServiceType, aDescription, mServiceUrl);

      mServices.Add(mNextId, wcc);
      mNextId++;

      return wcc;
    }

    private void RemoveConnection(int aId)
    {
      WebCloudConnection wcc = null;
      // An unknown or null entry makes removal a no-op.
      if (mServices.TryGetValue(aId, out wcc) && wcc != null)
      {
        wcc.Dispose();
        mServices.Remove(aId);
      }
    }
  }
}
