/*
 * Downloads boat rating data from the public ORC service by reference number, by country, or by
 * country and boat name. Each query method escapes its inputs, builds a WPub.dll query path and
 * starts a GET connection. All queries complete through OnGetOrcData, which parses the reply into
 * TrackeeOrcData or an error string, raises RequestCompleteEvent and drops the connection from the
 * registry. Instances come from the public constructor, so each has its own id counter and
 * registry.
 */
using System;
using System.Collections.Generic;

namespace SelnoRa.Model
{
  public class WebOrcService
  {
    public delegate void RequestComplete(WebCloudConnection aWcc, object aContext);
    public event RequestComplete RequestCompleteEvent;
    /// <summary>
    /// Connection ids are per instance, starting at 1.
    /// </summary>
    private int mNextId = 1;
    private Dictionary<int, WebCloudConnection> mServices = new Dictionary<int, WebCloudConnection>();
    private readonly string mServiceUrl = "http://data.orc.org/public/";

    public WebOrcService()
    {
    }

    /// <summary>
    /// Contact the ORC web site, downloading the data for the boat with the given reference number
    /// </summary>
    public int GetDataByRefNumber(string aReferenceNumber)
    {
      WebCloudConnection wcc = NewConnection(WebServer.ServiceType.OrcGetRefNumber);
      // Escaping stops characters such as spaces, & or = in the input from breaking the query
      // string.
      string refurl = System.Uri.EscapeDataString(aReferenceNumber);

      string url = "WPub.dll?action=DownBoatRMS&RefNo=" + refurl;
      // The whole action and query go in the first argument, with null as the second.
      return wcc.Start(url, null, OnGetOrcData);
    }

    public int GetDataByCountry(string aCountry)
    {
      WebCloudConnection wcc = NewConnection(WebServer.ServiceType.OrcGetCountry);
      string countryurl = System.Uri.EscapeDataString(aCountry);

      string url = "WPub.dll?action=DownRMS&CountryId=" + countryurl;
      return wcc.Start(url, null, OnGetOrcData);
    }

    public int GetDataByBoatName(string aCountry, string aBoatName)
    {
      WebCloudConnection wcc = NewConnection(WebServer.ServiceType.OrcGetBoatName);
      string country = System.Uri.EscapeDataString(aCountry);
      string boatnameurl = System.Uri.EscapeDataString(aBoatName);

      // The escaped name is wrapped in literal "%%" on each side, e.g. GBR and "Sea Wolf" give
      // CountryId=GBR&YachtName=%%Sea%20Wolf%%.
      string url = "WPub.dll?action=DownBoatRMS&CountryId=" + country + "&YachtName=%%" + boatnameurl + "%%";
      return wcc.Start(url, null, OnGetOrcData);
    }

    private void OnGetOrcData(WebCloudConnection aWcc)
    {
      object context = aWcc.StatusDescription;

      // The status code is not checked, so listeners tell success from failure by type:
      // TrackeeOrcData on success, a string otherwise.
      try
      {
        // Get the returned JSON from the response
        // Bad response should be html. We will catch that.
        string results = aWcc.GetStringResponse();
        context = new TrackeeOrcData(results);
      }
      catch (Exception x)
      {
        context = "Received bad data: " + x.Message;
      }

      // Report it to anyone who is listening
      if (RequestCompleteEvent != null)
        RequestCompleteEvent(aWcc, context);

      mServices.Remove(aWcc.Id);
    }

    private WebCloudConnection NewConnection(WebServer.ServiceType aServiceType)
    {
      // The service type's name doubles as the description, and GET suits requests whose
      // parameters are all in the URL.
      WebCloudConnection wcc = new WebCloudConnection(mNextId, aServiceType, aServiceType.ToString(), mServiceUrl);
      wcc.Method = "GET";
      mServices.Add(mNextId, wcc);
      mNextId++;

      return wcc;
    }

  }
}
