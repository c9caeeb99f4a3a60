/*
 * Runs a single shared client for the cloud web service. Each public request method creates a
 * WebCloudConnection, fills its name-value collection, can attach an upload file or a context
 * object, and starts it with a completion handler. Open connections sit in a dictionary keyed by
 * an increasing id, so they can be cancelled or disposed. The handlers read the status and
 * response and parse the JSON with SimpleJson or import a gzip-compressed TTZ stream. Where
 * relevant they update shared WebServer or Settings state. Except when a download is stopped
 * through its progress delegate, they then raise RequestCompleteEvent with a result object and
 * remove the connection.
 */
using SimpleJson;
namespace SelnoRa.Model
{
   using System;
   using System.Collections.Generic;
   using System.IO;
   using System.Linq;
   using System.Net;
   using System.Text;
   using SelnoRa.Framework;
   using SelnoRa.Model.MapServer;

   public class WebCloudService
   {
      /// <summary>
      /// The context argument carries the handler's result. Depending on the request, it is a
      /// deserialized reply, an error message, a picture object, the uploaded RawTrack, a response
      /// string, or null.
      /// </summary>
      public delegate void RequestComplete(WebCloudConnection wcc, object context);

      /// <summary>
      /// UploadTrackeeSchedule passes the member's name as the second argument to Start, so
      /// renaming a member changes what is sent.
      /// </summary>
      public enum UploadTrackeeScheduleAction
      {
         update,
         add,
         replace,
         delete,
      }

      /// <summary>
      /// One event serves every request type, so a subscriber tells completions apart through the
      /// connection passed in, such as its Id or service type.
      /// </summary>
      public event RequestComplete RequestCompleteEvent;

      #region Getting user profile & client

      public class GetClientData
      {
         public int     cid;
      }

      /// <summary>
      /// This is the reply to UpdateClientId, deserialized by field name; its string fields start
      /// out empty rather than null.
      /// </summary>
      public class UpdateClientData
      {
         public int     cid;
         public int     tlic;
         public int     days;
         public int     appcode;
         public int     newlic;
         public string  first = "";
         public string  last = "";
         public string  expiry = "";
         public string  error = "";
      }

      /// <summary>
      /// This is deserialized from the token exchange reply. A null reply or an empty token leaves
      /// the stored app token and user name as they were.
      /// </summary>
      public class AppTokenData
      {
         public string token { get; set; }
         public string expires { get; set; }
         public string username { get; set; }
      }

      /// <summary>
      /// OnGetProfile hands these fields, in this order, to WebServer.Profile.SetProfile.
      /// </summary>
      public class ProfileData
      {
         public int     uid;
         public string  username = string.Empty;
         public string  firstname = string.Empty;
         public string  lastname = string.Empty;
         public string  country = string.Empty;
         public string  club = string.Empty;
      }

      #region TrackUpload

      /// <summary>
      /// ToString turns this into a JSON object whose start and end are quoted numbers. For
      /// example, name "a", start 100 and end 160 give {"filename":"a","start":"100","end":"160"}.
      /// </summary>
      private struct TrackMeta
      {
         public string FileName;
         public long TrackStart;
         public long TrackEnd;

         public override string ToString ()
         {
            var s = "{\"filename\":\"" + FileName + "\"," +
                    "\"start\":\"" + TrackStart.ToString() + "\"," +
                    "\"end\":\"" + TrackEnd.ToString() + "\"}";
            return s;
         }
      }

      /// <summary>
      /// This is the shape of the GetMatchingRaces reply; SimpleJson fills the nested races array
      /// by field name.
      /// </summary>
      public class MatchingRaces
      {
         public class RaceMeta
         {
            public int raceid;
            public string name;
            public int mintilex;
            public int maxtilex;
            public int mintiley;
            public int maxtiley;
            public string[] tracks;
            public string startutc = string.Empty;
         }

         public RaceMeta[] races;
      }

      /// <summary>
      /// OnGetUserRaceData parses this shape for both GetUserRaceData and GetScheduledRaces.
      /// </summary>
      public class RaceData
      {
         public WebRegattaData.RaceMeta[] races;
      }

      #endregion

      #endregion

      // Singleton instance
      public static WebCloudService Instance ()
      {
         // The instance is created on the first call and reused afterwards; the private
         // constructor leaves this as the only way to obtain one.
         if (_service == null)
         {
            _service = new WebCloudService ();
         }
         return _service;
      }

      // Private constructor for singleton class
      private WebCloudService ()
      {
      }

      // Cancel an outstanding request. Ids are unique across all requests.
      public void Cancel (int id)
      {
         WebCloudConnection conn;
         // An unknown or already finished id is ignored. A found connection is cancelled and
         // dropped from the table without going through RemoveConnection.
         if (_services.TryGetValue (id, out conn))
         {
            conn.Cancel ();
            _services.Remove (id);
         }
      }
      
      #region GetClient

      // Get a client id from the server. This is where the device first learns about its client id.
      public int GetClientId (string versionString)
      {
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.GetClient, "Get Client");
         // lic carries the registration id. The reply reaches subscribers as a GetClientData
         // holding cid.
         wcc.NVC.Add ("lic", SelnoRa.Framework.Register.Id);
         wcc.NVC.Add ("ver", versionString);
         return wcc.Start ("client", "get", OnGetClient);
      }

      private void OnGetClient (WebCloudConnection wcc)
      {
         // reply stays null when the status is not OK or deserialization throws, so subscribers
         // get null for any failure and must check the connection's status for details.
         GetClientData reply = null;

         if (wcc.StatusCode == HttpStatusCode.OK)
         {
            string response = wcc.GetStringResponse();
            try
            {
               reply = SimpleJson.SimpleJson.DeserializeObject<WebCloudService.GetClientData>(response);
            }
            catch (Exception)
            {
            }
         }
         if (RequestCompleteEvent != null)
         {
            RequestCompleteEvent(wcc, reply);
         }

         RemoveConnection (wcc.Id);
      }
      #endregion

      #region UpdateClientId

      // When a client is assigned an id (the very first time the device runs),
      // the device asks the server for the client id and reports the assigned id
      // back to the server with this call.
      public int UpdateClientId (int clientId, int tlicId, string versionString)
      {
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.UpdateClient, "Update Client");
         wcc.NVC.Add ("cid", clientId.ToString());
         wcc.NVC.Add ("lic", SelnoRa.Framework.Register.Id);
         wcc.NVC.Add ("ver", versionString);
         // The assigned client id and tlic id are reported back in a "post" request, which pairs
         // with the earlier GetClientId.
         wcc.NVC.Add("tlic", tlicId.ToString());
         return wcc.Start ("client", "post", OnUpdateClient);
      }

      private void OnUpdateClient (WebCloudConnection wcc)
      {
         // This follows the same pattern as OnGetClient: the reply is null on a non-OK status or
         // unparsable JSON.
         UpdateClientData reply = null;

         if (wcc.StatusCode == HttpStatusCode.OK)
         {
            string response = wcc.GetStringResponse();
            try
            {
               reply = SimpleJson.SimpleJson.DeserializeObject<WebCloudService.UpdateClientData>(response);
            }
            catch (Exception)
            {
            }
         }
         if (RequestCompleteEvent != null)
         {
            RequestCompleteEvent(wcc, reply);
         }

         RemoveConnection (wcc.Id);
      }
      #endregion

      #region Login

      public int Login(string username, string password)
      {
         // The connection is built directly, not through NewConnection, because it targets the
         // auth/ path instead of service/. It still draws its id from _nextId and is registered in
         // _services, so Cancel and RemoveConnection find it.
         var wcc = new WebCloudConnection(_nextId, WebServer.ServiceType.Login, "Login", WebServer.CloudSecureUrl + "auth/", false);
         // The post-increment stores the connection under the same id it was constructed with,
         // then moves the counter on for the next request.
         _services.Add(_nextId++, wcc);

         wcc.NVC.Add("username", username);
         wcc.NVC.Add("password", password);
         return wcc.Start("login", "", OnLogin);
      }

      private void OnLogin(WebCloudConnection wcc)
      {
         // Session cookies are copied into WebServer only on an OK reply. Each cookie is matched
         // by name against the legacy and ASP.NET names, and any other cookie is skipped. The
         // event gets null, so subscribers judge success from the connection's status.
         if (wcc.StatusCode == HttpStatusCode.OK)
         {
            // Assign login cookies
            foreach (Cookie sessionCookie in wcc.Response.Cookies)
            {
               if (sessionCookie.Name == WebServer.LegacyCookieName)
               {
                  WebServer.SetLegacySessionCookie(sessionCookie.Value);
               }
               else if (sessionCookie.Name == WebServer.AspNetCookieName)
               {
                  WebServer.SetAspNetSessionCookie(sessionCookie.Value);
               }
            }
         }

         if (RequestCompleteEvent != null)
         {
            RequestCompleteEvent(wcc, null);
         }

         RemoveConnection(wcc.Id);
      }
      #endregion

      public int ExchangeAppLoginCode(string code, Action onComplete)
      {
         // Like Login, this uses the auth/ base URL and registers itself in the connection table.
         // The onComplete callback travels as the connection's Context until the reply arrives.
         var wcc = new WebCloudConnection(_nextId, WebServer.ServiceType.ExchangeAppToken, "Login",
            WebServer.CloudSecureUrl + "auth/", false);
         _services.Add(_nextId++, wcc);
         wcc.Context = onComplete;

         wcc.NVC.Add("code", code);
         return wcc.Start("token", "", OnExchangeAppLoginCode);
      }

      private void OnExchangeAppLoginCode(WebCloudConnection wcc)
      {
         if (wcc.StatusCode == System.Net.HttpStatusCode.OK)
         {
            var response = wcc.GetStringResponse();
            try
            {
               var token = SimpleJson.SimpleJson.DeserializeObject<WebCloudService.AppTokenData>(response);
               // Only a non-empty token updates the stored app token and login user name; a failed
               // parse is swallowed and leaves both unchanged.
               if (token != null && !string.IsNullOrEmpty(token.token))
               {
                  WebServer.SetAppToken(token.token);
                  WebServer.SetLoginUserName(token.username);
               }
            }
            catch (Exception)
            {
            }
         }

         // onComplete runs on every outcome, failures included, and before RequestCompleteEvent,
         // so it cannot assume a token was stored.
         var onComplete = wcc.Context as Action;
         if (onComplete != null)
         {
            onComplete();
         }

         if (RequestCompleteEvent != null)
         {
            RequestCompleteEvent(wcc, null);
         }

         RemoveConnection(wcc.Id);
      }

      #region Logout
      public int Logout ()
      {
         // Clear the session cookie, then notify the server
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.Logout, "Logout");
         // The cookie is cleared locally before the request starts, whatever the server then
         // answers. OnLogout only reports completion, with a null result.
         WebServer.ClearCookie();
         return wcc.Start ("logout", "", OnLogout);
      }

      private void OnLogout(WebCloudConnection wcc)
      {
         if ( RequestCompleteEvent != null )
         {
            RequestCompleteEvent( wcc, null );
         }

         RemoveConnection( wcc.Id );
      }
      #endregion

      #region Profile

      #region GetPicture
      public int GetPicture(Func<Stream,object> imageGenerator, int uid = 0)
      {
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.GetPicture, "Get Picture");
         // The caller's generator is stored as Context so OnGetPicture can turn the response
         // stream into an image object.
         wcc.Context = imageGenerator;
         // A uid of 0, the default, sends no uid parameter at all.
         if (uid != 0)
         {
            wcc.NVC.Add("uid", uid.ToString());
         }
         return wcc.Start ("mugshot", "get", OnGetPicture);
      }

      private void OnGetPicture (WebCloudConnection wcc)
      {
         object profile = null;

         if (wcc.StatusCode == HttpStatusCode.OK)
         {
            using (Stream inputStream = wcc.Response.GetResponseStream ())
            {
               try
               {
                   var imageGenerator = wcc.Context as Func<Stream, object>;
                  profile = imageGenerator(inputStream);
               }
               catch (Exception)
               {
               }
               // If the generator throws, profile stays null and SetPhoto is still called, with
               // null. On a non-OK status SetPhoto is not called.
               WebServer.Profile.SetPhoto (profile);
            }
         }
         if (RequestCompleteEvent != null)
         {
            RequestCompleteEvent (wcc, profile);
         }

         RemoveConnection (wcc.Id);
      }
      #endregion

      #region GetProfile
      public int GetProfile()
      {
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.GetProfile, "Get Profile");
         return wcc.Start ("profile", "get", OnGetProfile);
      }

      private void OnGetProfile(WebCloudConnection wcc)
      {
         // The event's result is an exception message, or null both on success and on a non-OK
         // status. A null reply object fails inside the try and is reported as a message too.
         string error = null;

         if (wcc.StatusCode == System.Net.HttpStatusCode.OK)
         {
            string response = wcc.GetStringResponse();
            try
            {
               var obj = SimpleJson.SimpleJson.DeserializeObject<ProfileData>(response);
               WebServer.Profile.SetProfile(obj.uid, obj.username, obj.firstname, obj.lastname, obj.country, obj.club);
            }
            catch (Exception ex)
            {
               error = ex.Message;
            }
         }

         if (RequestCompleteEvent != null)
         {
            RequestCompleteEvent (wcc, error);
         }

         RemoveConnection (wcc.Id);
      }

      #endregion

      #endregion

      #region UploadTrack

      public int UploadTrack(RawTrack rawTrack, bool isPrivate, int[] raceIds)
      {
         // First we convert the track to a tempfile (TFZ)

         var c = new ConvertCsv(rawTrack.FilePath);
         // When the CSV cannot be converted, the method returns 0 before any connection exists.
         // Because _nextId starts at 1, 0 never names a connection.
         TrackData trackData = c.ConvertToTrackData(TrackSplitMode.NoSplit);
         if (trackData == null)
         {
            return 0;
         }

         var random = new Random();
         // The temporary TFZ goes into the backup directory under a random name; OnUploadTrack
         // deletes it once the request finishes, whatever the status.
         string filename = Path.Combine(TrackLibrary.BackupDir, "temp_" + random.Next() + ".tfz");

         var cTfr = new ConvertTfr(filename);
         cTfr.ConvertFromTrackData(trackData);

         Track track = trackData.CurrentTrack;

         WebCloudConnection wcc = NewConnection(WebServer.ServiceType.UploadTrack, "Upload Track: " + rawTrack.Name);
         wcc.Context = rawTrack;
         // firstutc and endutc come from the first and last records of the converted current
         // track.
         wcc.NVC.Add("firstutc", DateUtils.ToUxTimeUtc(track[track.FirstIndex].utc).ToString());
         wcc.NVC.Add("endutc", DateUtils.ToUxTimeUtc(track[track.LastIndex].utc).ToString());
         // The race ids are sent as a JSON array, for example [12,34], or [] when raceIds is null.
         wcc.NVC.Add("raceids", MakeJSONArray(raceIds));
         wcc.NVC.Add("privacy", isPrivate ? "1" : "0");

         // The converted file is attached under the form name "tfz" with a gzip content type.
         wcc.UploadFile = new WebCloudConnection.FileInfo(filename, "tfz", "application/x-gzip");

         return wcc.Start("upload_track", "", OnUploadTrack);
      }

      private void OnUploadTrack (WebCloudConnection wcc)
      {
         // The temp path is read back from UploadFile, so no other copy of it needs to be kept.
         var tempfile = wcc.UploadFile.FilePath;
         if (File.Exists(tempfile))
         {
            File.Delete(tempfile);
         }

         if (RequestCompleteEvent != null)
         {
            // The RawTrack stored as Context is the result, which tells subscribers which track
            // finished.
            RequestCompleteEvent( wcc, wcc.Context );
         }

         RemoveConnection (wcc.Id);
      }
      #endregion

      #region LoadRace and GetTracks
      // Get a list of tracks around a tile within a time span
      public int GetTracks (TrackDataList tdList, DateTime startUtc, TimeSpan span, int tileX, int tileY, int tileRadius)
      {
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.GetTracks, "Get Tracks");
         wcc.Context = tdList;
         wcc.NVC.Add("utc", Framework.DateUtils.UtcToStringNoMs(startUtc));
         // The span is sent as whole seconds, truncated; for example, 90.9 seconds sends "90".
         wcc.NVC.Add("span", ((int) span.TotalSeconds).ToString());
         wcc.NVC.Add("tilex", tileX.ToString());
         wcc.NVC.Add("tiley", tileY.ToString());
         wcc.NVC.Add("tileradius", tileRadius.ToString());
         return wcc.Start ("get_tracks", "get", OnGetTracksOrLoadRace);
      }

      public int GetMyTracks(TrackDataList tdList, DateTime startUtc, TimeSpan span)
      {
         var wcc = NewConnection(WebServer.ServiceType.GetMyTracks, "Get my tracks");
         wcc.Context = tdList;
         wcc.NVC.Add("utc", Framework.DateUtils.UtcToStringNoMs(startUtc));
         wcc.NVC.Add("span", ((int)span.TotalSeconds).ToString());
         return wcc.Start("get_my_tracks", "get", OnGetTracksOrLoadRace);
      }

      public int GetDeviceTracks (TrackDataList tdList, string deviceId)
      {
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.GetDeviceTracks, "Get Device Tracks");
         wcc.Context = tdList;
         // The list is reset to race 0 and this device before the download imports into it.
         tdList.Clear (0, deviceId);
         return wcc.Start ("device_ttz", deviceId, OnGetTracksOrLoadRace);
      }

      // Load a TTZ-encoded race and split it into individual tracks
      public int LoadRace (TrackDataList tdList, int raceId, string raceName, IGpsDataProgress progressDelegate)
      {
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.LoadRace, raceName);
         wcc.Context = tdList;
         // Only this path sets a progress delegate, which lets OnGetTracksOrLoadRace stop when the
         // user cancels. LoadRaceWithAPI sets none and differs only in the viewer value.
         wcc.ProgressDelegate = progressDelegate;
         wcc.NVC.Add ("raceid", raceId.ToString());
         wcc.NVC.Add("viewer", "pc");
         // The list is reset to this race id with no device before the import fills it.
         tdList.Clear (raceId, "");
         return wcc.Start ("race_ttz", "get", OnGetTracksOrLoadRace);
      }

      // Load a TTZ-encoded race and split it into individual tracks, using API to get ttz
      public int LoadRaceWithAPI(TrackDataList tdList, int raceId, string raceName)
      {
         WebCloudConnection wcc = NewConnection(WebServer.ServiceType.LoadRace, raceName);
         wcc.Context = tdList;
         wcc.NVC.Add("raceid", raceId.ToString());
         wcc.NVC.Add("viewer", "api");
         tdList.Clear(raceId, "");
         return wcc.Start("race_ttz", "get", OnGetTracksOrLoadRace);
      }

      private void OnGetTracksOrLoadRace (WebCloudConnection wcc)
      {
         string error = null;

         if (wcc.StatusCode == HttpStatusCode.OK)
         {
            // If DownloadComplete reports false, the handler ends here, before the headers, the
            // import and the event.
            if (wcc.ProgressDelegate != null && !wcc.ProgressDelegate.DownloadComplete())
            {
               // The user stopped the operation from the progress dialog.
               return;
            }

            // Server headers can change update settings. Values are in seconds, so a header value
            // of 30 sets 30 s. A value of 0 or a non-numeric value leaves the setting unchanged.
            WebHeaderCollection headers = wcc.Response.Headers;
            foreach (string key in headers.AllKeys)
            {
               if (key == "SelnoRa-Update-Interval")
               {
                  int interval = 0;
                  if (int.TryParse(headers[key], out interval) && interval != 0)
                  {
                     Settings.UpdateInterval = TimeSpan.FromSeconds(interval);
                  }
               }
               else if (key == "SelnoRa-Update-Window")
               {
                  int window = 0;
                  if (int.TryParse(headers[key], out window) && window != 0)
                  {
                     Settings.UpdateWindow = TimeSpan.FromSeconds(window);
                  }
               }
            }

            var tdList = wcc.Context as TrackDataList;
            // Here the import runs with append false, while OnGetTtzUpdate imports with append
            // true.
            bool append = false;
            try
            {
               // The streams chain from response to gzip inflater to streaming XML reader, and the
               // nested using blocks dispose them in reverse order.
               using (var responseStream = wcc.Response.GetResponseStream())
               {
                  using (var inflateStream = GzipStreamFactory.CreateInflator(responseStream))
                  {
                     using (var xmlstream = new StreamingXmlReader(inflateStream))
                     {
                        var to = new ConvertTtxStream
                        {
                           ProgressDelegate = wcc.ProgressDelegate
                        };
                        to.ImportTtx(tdList, wcc.Description + ".ttz", append, xmlstream, TrackData.GpsSource.Cloud);
                     }
                  }
               }
            }
            catch (Exception ex)
            {
               error = ex.Message;
               // Import errors also go to the progress delegate so its dialog can show them; the
               // same message becomes the event's result.
               if (wcc.ProgressDelegate != null)
               {
                  wcc.ProgressDelegate.LoadError(error);
               }
            }
         }
         if (RequestCompleteEvent != null)
         {
            RequestCompleteEvent( wcc, error );
         }

         RemoveConnection (wcc.Id);
      }

      #endregion

      #region UpdateRace and UpdateDevice

      public int GetRaceUpdate(TrackDataList tdList, DateTime raceUtc, DateTime updateUtc)
      {
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.GetRaceUpdate, "Race Update");
         wcc.Context = tdList;
         wcc.NVC.Add("raceutc", DateUtils.UtcToStringNoMs(raceUtc));
         wcc.NVC.Add("updateutc", DateUtils.UtcToStringNoMs(updateUtc));
         // The path argument joins race id and event data version; for example, race 12 at version
         // 3 gives "12/3".
         return wcc.Start("race_update_ttz",
            tdList.RaceId.ToString() + "/" + tdList.EventDataVersion.ToString(),
            OnGetTtzUpdate);
      }

      public int GetDeviceUpdate(TrackDataList tdList, string deviceId, DateTime startUtc)
      {
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.GetDeviceTracks, "Device Update");
         wcc.Context = tdList;
         // The centre of the current tracks is sent only when the list has tracks, formatted with
         // TtMath.NumberFormat. An empty list sends just startutc.
         if (tdList.Count > 0)
         {
            TrackBounds bounds = new TrackBounds ();
            bounds.Initialize ();
            bounds.AddTdList (tdList);

            wcc.NVC.Add ("centerlat", bounds.CenterLat.ToString(Framework.TtMath.NumberFormat));
            wcc.NVC.Add ("centerlon", bounds.CenterLon.ToString(Framework.TtMath.NumberFormat));
         }
         wcc.NVC.Add("startutc", DateUtils.UtcToStringNoMs(startUtc));
         return wcc.Start ("device_ttz", deviceId, OnGetTtzUpdate);
      }

      private void OnGetTtzUpdate(WebCloudConnection wcc)
      {
         string error = null;
         var tdList = wcc.Context as TrackDataList;
         TrackDataList newListData = null;

         if (wcc.StatusCode == HttpStatusCode.OK)
         {
            // Download and process the results
            try
            {
               newListData = new TrackDataList ();
               // The list's race id fills an event's unset one as it is read, for ApplyUpdate to take.
               newListData.Clear (tdList.RaceId, tdList.DeviceId);
               using (var responseStream = wcc.Response.GetResponseStream ())
               {
                  using (var inflateStream = GzipStreamFactory.CreateInflator(responseStream))
                  {
                     using (var xmlstream = new StreamingXmlReader(inflateStream))
                     {
                        var to = new ConvertTtxStream ();
                        // The update is imported with append true and tagged as a live-update
                        // source into a fresh list, not into tdList itself.
                        to.ImportTtx (newListData, wcc.Description + ".ttz", true, xmlstream, TrackData.GpsSource.LiveUpdate);
                     }
                  }
               }
            }
            catch (Exception ex)
            {
               error = ex.Message;
               newListData = null;
            }
         }
         // UpdateRace runs on every path. It receives null when the status was not OK or the
         // import threw, and the parsed list otherwise.
         tdList.UpdateRace (wcc, newListData);

         if (RequestCompleteEvent != null)
         {
            RequestCompleteEvent(wcc, error);
         }

         RemoveConnection (wcc.Id);
      }

      #endregion

      #region GetMatchingRaces

      public int GetMatchingRaces (IEnumerable<RawTrack> rawTracks)
      {
         string metastart = "{\"trackmeta\":";
         TrackMeta[] meta = rawTracks.Select(rt =>
         {
             var tm = new TrackMeta();

             tm.FileName = rt.Name;
             // The start is converted to universal time before becoming a number. The end adds the
             // duration's whole seconds, so a start of 1000 with a duration of 95.8 s gives an end
             // of 1095.
             tm.TrackStart = DateUtils.ToUxTimeUtc(rt.FirstTime.ToUniversalTime());
             tm.TrackEnd = tm.TrackStart + (long)rt.Duration.TotalSeconds;
             return tm;
         }).ToArray();

         // TrackMeta.ToString supplies each element, so the body reads
         // {"trackmeta":[{"filename":...},...]}, sent as the single parameter "trackmeta".
         string body = metastart + MakeJSONArray(meta) + "}";

         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.GetMatchingRaces, "Get Matching Races");
         wcc.NVC.Add("trackmeta", body);
         return wcc.Start ("matching_races", "", OnGetMatchingRaces);
      }

      private void OnGetMatchingRaces(WebCloudConnection wcc)
      {
         HttpStatusCode rc = wcc.StatusCode;
         string description = wcc.StatusDescription;
         MatchingRaces matches = null;

         // A null or unparsable reply is turned into status 500 with a description on the
         // connection itself, so subscribers need only check StatusCode. A non-OK status passes
         // through unchanged with null matches.
         if (rc == HttpStatusCode.OK)
         {
            string response = wcc.GetStringResponse();
            try
            {
               matches = SimpleJson.SimpleJson.DeserializeObject<WebCloudService.MatchingRaces>(response);
               if (matches == null)
               {
                  rc = HttpStatusCode.InternalServerError;
                  description = "Invalid response from server";
               }
            }
            catch (Exception ex)
            {
               rc = HttpStatusCode.InternalServerError;
               description = ex.Message;
            }
         }
         wcc.StatusCode = rc;
         wcc.StatusDescription = description;

         if (RequestCompleteEvent != null)
         {
            RequestCompleteEvent(wcc, matches);
         }

         RemoveConnection(wcc.Id);
      }
      #endregion

      #region GetRegattaData and GetUserRaceData and GetAllRaceData
      public int GetRegattaData(int rgid = 0)
      {
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.GetRegattaData, "Get Regatta Data");
         wcc.NVC.Add("lic", SelnoRa.Framework.Register.Id);
         // The default rgid of 0 is sent as "0".
         wcc.NVC.Add("rgid", rgid.ToString());
         return wcc.Start ("regatta_data", "get", OnGetRegattaData);
      }

      private void OnGetRegattaData(WebCloudConnection wcc)
      {
         // This uses the same status rewriting as OnGetMatchingRaces: a missing or unparsable
         // WebRegattaData becomes 500 with a description.
         HttpStatusCode rc = wcc.StatusCode;
         string description = wcc.StatusDescription;
         WebRegattaData regattaData = null;

         if (wcc.StatusCode == HttpStatusCode.OK)
         {
            string response = wcc.GetStringResponse();
            try
            {
               regattaData = SimpleJson.SimpleJson.DeserializeObject<WebRegattaData>(response);
               if (regattaData == null)
               {
                  rc = HttpStatusCode.InternalServerError;
                  description = "Invalid response from server";
               }
            }
            catch (Exception ex)
            {
               rc = HttpStatusCode.InternalServerError;
               description = ex.Message;
            }
         }
         wcc.StatusCode = rc;
         wcc.StatusDescription = description;

         if (RequestCompleteEvent != null)
         {
            RequestCompleteEvent (wcc, regattaData);
         }

         RemoveConnection (wcc.Id);
      }

      public int GetUserRaceData(string ownerName, bool includeRegattas = false, int maxDaysOld = 0)
      {
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.GetUserRaceData, "Get race data for " + ownerName);
         wcc.NVC.Add("user", ownerName);
         // includeRegattas is sent as "1" or "0", and maxDaysOld is sent as given, 0 by default.
         wcc.NVC.Add("rgs", includeRegattas ? "1" : "0");
         wcc.NVC.Add("maxdays", maxDaysOld.ToString());
         return wcc.Start("user_race_data", "get", OnGetUserRaceData);
      }

      private void OnGetUserRaceData(WebCloudConnection wcc)
      {
         // GetScheduledRaces shares this handler, so both requests deliver a RaceData or null
         // together with a possibly rewritten status.
         HttpStatusCode rc = wcc.StatusCode;
         string description = wcc.StatusDescription;
         RaceData raceData = null;

         if (wcc.StatusCode == HttpStatusCode.OK)
         {
            string response = wcc.GetStringResponse();
            try
            {
               raceData = SimpleJson.SimpleJson.DeserializeObject<WebCloudService.RaceData>(response);
               if (raceData == null)
               {
                  rc = HttpStatusCode.InternalServerError;
                  description = "Invalid response from server";
               }
            }
            catch (Exception ex)
            {
               rc = HttpStatusCode.InternalServerError;
               description = ex.Message;
            }
         }
         wcc.StatusCode = rc;
         wcc.StatusDescription = description;

         if (RequestCompleteEvent != null)
         {
            RequestCompleteEvent(wcc, raceData);
         }

         RemoveConnection(wcc.Id);
      }

      public int GetScheduledRaces()
      {
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.GetScheduledRaces, "Get Scheduled Races");
         return wcc.Start("scheduled_race_data", "", OnGetUserRaceData);
      }

      #endregion

      #region UploadRace
      public int UploadRace(TrackDataList tdList, UploadRaceParms parms)
      {
         EventData ed = tdList.EventData;
         if (ed == null)
         {
            // Without event data nothing is sent and 0 is returned, a value no connection ever
            // has.
            return 0;
         }
         // The upload parameters are stored on the event data once it is known to exist.
         ed.UploadParms = parms;

         // Compute bounds
         TrackBounds bounds = new TrackBounds ();
         bounds.Initialize ();
         bounds.AddTdList (tdList);
         // The bounding box's corners are converted to tile positions at WebServer.TileZoom.
         TilePos min = TilePos.CreateFromLatLon (bounds.MinLat, bounds.MinLon, WebServer.TileZoom);
         TilePos max = TilePos.CreateFromLatLon (bounds.MaxLat, bounds.MaxLon, WebServer.TileZoom);

         // Main NVCs
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.UploadRace, "Publish Race");
         wcc.NVC.Add("raceid", parms.RaceId.ToString());
         wcc.NVC.Add("cid", parms.ClientId.ToString());
         wcc.NVC.Add("lic", SelnoRa.Framework.Register.Id);

         DateTime startTime = ed.StartTime;
         // The window runs from the start minus the trim before the start to the start plus span
         // plus the trim after the finish. For example, a 10:00 start, 5 trim minutes before, a
         // 60-minute span and 10 trim minutes after give 09:55 and 11:10.
         long beginUtc = DateUtils.ToUxTimeUtc(startTime - TimeSpan.FromMinutes (ed.TrimMinutesPriorStart));
         long goUtc = DateUtils.ToUxTimeUtc(startTime);
         long endUtc = DateUtils.ToUxTimeUtc(startTime + ed.Span + TimeSpan.FromMinutes(ed.TrimMinutesAfterFinish));
         // With a zero span, endutc becomes the latest last record among the tracks, never earlier
         // than the start time, and no after-finish trim is added.
         if (ed.Span.TotalMinutes == 0)
         {
            // Run until the end
            DateTime last = ed.StartTime;
            for (int i=0; i<tdList.Count; ++i)
            {
               Track track = tdList [i].CurrentTrack;
               if (track != null)
               {
                  DateTime trackLast = track.LastRecord.utc;
                  if (trackLast > last)
                  {
                     last = trackLast;
                  }
               }
            }
            endUtc = DateUtils.ToUxTimeUtc(last);
         }

         wcc.NVC.Add ("firstutc", beginUtc.ToString());
         wcc.NVC.Add("startutc", goUtc.ToString());
         wcc.NVC.Add("endutc", endUtc.ToString());

         // Min and Max put each pair of indexes in order, since the tile from the minimum corner
         // need not hold the smaller index on each axis.
         wcc.NVC.Add ("mintilex", Math.Min (min.XIndex, max.XIndex).ToString ());
         wcc.NVC.Add ("maxtilex", Math.Max (min.XIndex, max.XIndex).ToString ());
         wcc.NVC.Add ("mintiley", Math.Min (min.YIndex, max.YIndex).ToString ());
         wcc.NVC.Add ("maxtiley", Math.Max (min.YIndex, max.YIndex).ToString ());
            
         // Race properties
         wcc.NVC.Add("rgid", parms.Rgid.ToString());
         wcc.NVC.Add("evttype", tdList.EventType.ToString ());
         wcc.NVC.Add("state", parms.StateName);
         wcc.NVC.Add("name", parms.RaceName);
         wcc.NVC.Add("comment", parms.Comment);
         wcc.NVC.Add("seq", parms.Seq.ToString());
         wcc.NVC.Add("locked", parms.Locked ? "1" : "0");
         wcc.NVC.Add ("private", parms.Private ? "1" : "0");
         wcc.NVC.Add ("replace", parms.Replace ? "1" : "0");

         var random = new Random();
         // The TTZ export goes to a temp file that is attached as "racettz". Its path is kept in
         // Context so OnUploadRace can delete it.
         string filename = Path.Combine(TrackLibrary.BackupDir, "temp_" + random.Next() + ".ttz");

         var ttz = new ConvertTtx(filename);
         ttz.ExportTtx(tdList);

         wcc.UploadFile = new WebCloudConnection.FileInfo(filename, "racettz", "application/x-gzip");
         wcc.Context = filename;

         return wcc.Start ("upload_race", "put", OnUploadRace);
      }

      private void OnUploadRace(WebCloudConnection wcc)
      {
         // The response text is passed on only for an OK status; otherwise subscribers get an
         // empty string.
         string response = string.Empty;
         if (wcc.StatusCode == HttpStatusCode.OK)
         {
            response = wcc.GetStringResponse ();
         }
         
         // The temp file is deleted on every outcome, before subscribers are notified.
         var tempfile = wcc.Context as string;
         if (tempfile != null && File.Exists(tempfile))
         {
            File.Delete (tempfile);
         }

         if (RequestCompleteEvent != null)
         {
            RequestCompleteEvent (wcc, response);
         }

         RemoveConnection (wcc.Id);
      }

      #region UploadTrackeeSchedule

      public int UploadTrackeeSchedule (int raceId, UploadTrackeeScheduleAction action, string scheduleJson)
      {
         WebCloudConnection wcc = NewConnection (WebServer.ServiceType.UploadTrackeeSchedule, "Upload Schedule");
         wcc.NVC.Add("raceid", raceId.ToString());
         wcc.NVC.Add("schedule", scheduleJson);
         // The enum member name, such as "replace", becomes the second argument to Start.
         return wcc.Start ("upload_schedule", action.ToString (), OnUploadTrackeeSchedule);
      }

      private void OnUploadTrackeeSchedule(WebCloudConnection wcc)
      {
         if (RequestCompleteEvent != null)
         {
            RequestCompleteEvent( wcc, null );
         }
         RemoveConnection( wcc.Id );
      }

      #endregion
      #endregion

      #region Helpers

      /// <summary>
      /// Each element is written with its ToString, joined by commas. A null or empty array gives
      /// "[]", and ints 1 and 2 give "[1,2]".
      /// </summary>
      public static string MakeJSONArray (Array array)
      {
         if (array == null)
         {
            return "[]";
         }
         bool first = true;
         var builder = new StringBuilder ("[");
         foreach (var ai in array)
         {
            if (first)
            {
               first = false;
            }
            else
            {
               builder.Append (",");
            }
            builder.Append (ai.ToString());
         }
         builder.Append ("]");
         return builder.ToString ();
      }
      #endregion

      #region ConnectionManagement

      private WebCloudConnection NewConnection (WebServer.ServiceType serviceType, string description)
      {
         // Service connections use the service/ base URL; the id is registered before the counter
         // advances, so each connection's id is unique.
         var wcc = new WebCloudConnection (_nextId, serviceType, description, _serviceUrl, false);
         _services.Add (_nextId++, wcc);
         return wcc;
      }

      private void RemoveConnection (int id)
      {
         WebCloudConnection wcc = null;
         // This disposes the connection and drops it from the table; an id that is unknown or
         // already removed is ignored.
         if (_services.TryGetValue (id, out wcc) && wcc != null)
         {
            wcc.Dispose ();
            _services.Remove (id);
         }
      }
      #endregion

      #region Data members

      /// <summary>
      /// The counter is shared by every request type, Login and ExchangeAppLoginCode included, and
      /// only ever grows.
      /// </summary>
      private int _nextId = 1;
      private static WebCloudService _service;

      /// <summary>
      /// This table maps request ids to open connections; Cancel, RemoveConnection and the request
      /// methods all read or change it.
      /// </summary>
      private Dictionary<int, WebCloudConnection> _services = new Dictionary<int, WebCloudConnection>();

      private readonly string _serviceUrl = WebServer.CloudSecureUrl + "service/";
      #endregion
   }
}
