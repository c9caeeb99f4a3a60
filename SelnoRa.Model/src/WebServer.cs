/*
 * Holds process-wide web server settings and login state in static members. The base URL comes
 * from the SELNORA_SERVER environment variable or a default, and the cloud, web and API URLs and
 * the cookie domain are derived from it once, during type initialisation. SetCookie parses a
 * cookie header into a session value plus the cookie name and path matching its format, while the
 * app token and user name are set separately. LoggedIn is true once a session or an app token is
 * present, and ClearCookie drops both along with the profile.
 */
using System;

namespace SelnoRa.Model
{
    public class WebServer
    {
        private static readonly string _cloudPath = "/cloud/";
        private static readonly string _webPath = "/web/";
        private static readonly string _apiPath = "/api/";

        /// <summary>
        /// Static initialisers run in textual order, so this must stay above the fields built from
        /// it; a value that is not an absolute URI makes the Uri constructor below throw during
        /// type initialisation.
        /// </summary>
        private static readonly string _baseSecureUrl = Environment.GetEnvironmentVariable("SELNORA_SERVER") ?? "https://regattalog.example";
        private static readonly string _cookieDomain = new Uri(_baseSecureUrl).Host;

        /// <summary>
        /// Plain concatenation: the base string followed directly by the path, with no separator
        /// handling.
        /// </summary>
        private static readonly string _cloudSecureUrl = _baseSecureUrl + _cloudPath;
        private static readonly string _webSecureUrl = _baseSecureUrl + _webPath;
        private static readonly string _apiSecureUrl = _baseSecureUrl + _apiPath;

        private static string _session = null;
        private static string _appToken = null;
        private static string _loginUserName = string.Empty;

        private static string _legacyCookieName = "tt8473";

        // The new ASP.NETCore cookie is '.AspNetCore.Identity.Application'
        private static string _aspNetCookieName = ".AspNetCore.Identity.Application";

        private static WebProfile _profile = new WebProfile();

        /// <summary>
        /// Members take implicit values from 0 upward, so inserting one shifts the value of every
        /// later member; the aliases on the last line share the values of the members they name.
        /// </summary>
        public enum ServiceType
        {
            Null,
            GetClient,
            UpdateClient,
            Login,
            ExchangeAppToken,
            Logout,
            GetPicture,
            GetProfile,
            UploadTrack,
            GetTracks,
            GetMyTracks,
            GetDeviceTracks,
            GetMatchingRaces,
            LoadRace,
            GetRaceUpdate,
            UploadRace,
            GetRegattaData,
            GetRegattaImage,
            GetUserRaceData,
            GetPublishQuota,
            GetScheduledRaces,
            ListDevices,
            AddDevice,
            GetDevice,
            GetDeviceImage,
            UploadTrackeeSchedule,
            ListRaceSchedule,
            ClearRaceSchedule,
            AddRaceSchedule,
            CountTrackersScheduled,
            ReserveNewLicense,
            GetNewLicense,
            GetUpdatedLicense,
            GetMatchingLicense,
            UploadLicense,
            CreateCertificate,
            ListPendingCertificates,
            FulfillCertificate,
            LocationFind,
            LocationReverseLookup,
            OrcGetRefNumber,
            OrcGetCountry,
            OrcGetBoatName,
            GeomagGetDeclination,
            Profile = GetPicture, QueryProfile = GetProfile, Upload = UploadRace, MatchingRaces = GetMatchingRaces, PutCompetitorTrackers = UploadTrackeeSchedule,
        }
        public static int TileZoom { get { return 15; } }

        public static string BaseSecureUrl { get { return _baseSecureUrl; } }
        /// <summary>
        /// SessionCookiePath is null until a cookie is set, and concatenation treats null as empty,
        /// so this is then just the base URL; after a legacy cookie it ends in /cloud/, after an
        /// ASP.NET Core cookie in /.
        /// </summary>
        public static string CookieBaseUrl { get { return BaseSecureUrl + SessionCookiePath; } }
        public static string CookieDomain { get { return _cookieDomain; } }
        public static string CloudPath { get { return _cloudPath; } }
        public static string CloudSecureUrl { get { return _cloudSecureUrl; } }
        public static string ApiSecureUrl { get { return _apiSecureUrl; } }
        public static string WebSecureUrl { get { return _webSecureUrl; } }
        /// <summary>
        /// Reads Profile.UserName on every call, so it follows whatever the profile currently
        /// holds.
        /// </summary>
        public static string HomePageUrl { get { return CloudSecureUrl + "home/" + Profile.UserName; } }
        public static string Session { get { return _session; } }
        public static string SessionCookieName { get; private set; }
        public static string SessionCookiePath { get; private set; }
        public static string AppToken { get { return _appToken; } }
        public static void SetAppToken(string appToken)
        {
            // A null token stays null rather than becoming empty; surrounding whitespace is
            // removed.
            _appToken = (appToken == null) ? null : appToken.Trim();
        }
        public static string LoginUserName { get { return _loginUserName; } }
        public static void SetLoginUserName(string userName)
        {
            // Null becomes empty, so LoginUserName never returns null.
            _loginUserName = (userName == null) ? string.Empty : userName.Trim();
        }

        public static void SetCookie(string cookieArg)
        {
            // Clearing first means a null or empty argument logs out, and the app token and
            // profile are dropped even when a new session cookie is found.
            ClearCookie();
            if (!string.IsNullOrEmpty(cookieArg))
            {
                // Each pair looks like name=value; skipping the name plus one character drops the
                // equals sign, so tt8473=abc yields abc. When several pairs match, the last one
                // wins.
                string[] pairs = cookieArg.Split(new [] {';'});
                foreach (string pair in pairs)
                {
                    string trimmed = pair.Trim();

                    // Old cookie name, with apiToken cookie included
                    if (trimmed.StartsWith(_legacyCookieName))
                        SetLegacySessionCookie(trimmed.Substring(_legacyCookieName.Length + 1));

                    // New ASP.NETCore session token. apiToken cookie is NOT included - needs api hit to get it separately
                    else if (trimmed.StartsWith(_aspNetCookieName))
                        SetAspNetSessionCookie(trimmed.Substring(_aspNetCookieName.Length + 1));
                }
            }
        }

        public static void SetLegacySessionCookie(string sessionCookie)
        {
            _session = sessionCookie.Trim();
            // Legacy sessions are scoped to the cloud path, ASP.NET Core ones to the site root.
            SessionCookieName = LegacyCookieName;
            SessionCookiePath = CloudPath;
        }

        public static void SetAspNetSessionCookie(string sessionCookie)
        {
            _session = sessionCookie.Trim();
            SessionCookieName = _aspNetCookieName;
            SessionCookiePath = "/";
        }

        /// <summary>
        /// SessionCookiePath and the login user name are left as they were.
        /// </summary>
        public static void ClearCookie()
        {
            _session = null;
            _appToken = null;
            SessionCookieName = string.Empty;
            _profile.Clear();
        }

        public static string LegacyCookieName { get { return _legacyCookieName; } }
        public static string AspNetCookieName { get { return _aspNetCookieName; } }
        /// <summary>
        /// Either credential alone counts as logged in.
        /// </summary>
        public static bool LoggedIn { get { return !string.IsNullOrEmpty(_session) || !string.IsNullOrEmpty(_appToken); } }
        public static WebProfile Profile { get { return _profile; } }
    }
}
