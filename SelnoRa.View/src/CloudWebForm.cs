/*
 * Shows a cloud web page in an embedded browser for logging in, editing the profile or publishing
 * credits, and shares the app's session with that browser through WinINet cookies. In login mode,
 * each navigation to an applogin path is checked for a code in the fragment or query. A code is
 * exchanged through WebCloudService; otherwise the page's cookies are handed to WebServer. Once
 * logged in, the username is saved to the current user's registry, the profile and picture are
 * requested and the form closes. The saved username prefills the next login URL.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using SelnoRa.Model;

namespace SelnoRa.View
{
    public partial class CloudWebForm : TTForm
    {
        /// <summary>
        /// Chooses the start page, window title and size; only Login reacts to navigations.
        /// </summary>
        public enum Mode
        {
            Login,
            EditProfile,
            PublishCredits
        }

        // Windows native API wiring
        private const int INTERNET_OPTION_END_BROWSER_SESSION = 42;
        private const int INTERNET_COOKIE_HTTPONLY = 0x00002000;

        /// <summary>
        /// These calls write to the WinINet cookie store that the embedded WebBrowser reads, so
        /// cookies set here travel with its requests.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool InternetSetCookieEx(string lpszUrl, string lpszCookieName, string lpszCookieData, Int32 dwFlags, IntPtr dwReserved);

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, Int32 dwOption, IntPtr lpBuffer, Int32 dwBufferLength);

        public static void SetSessionCookie()
        {
            if (!string.IsNullOrEmpty(WebServer.Session))
            {
                InternetSetCookie(WebServer.CookieBaseUrl, WebServer.SessionCookieName, WebServer.Session);
            }
        }

        /// <summary>
        /// Ends the WinINet browser session, then overwrites two cookies with a past expiry so they
        /// are deleted. The HttpOnly flag lets the call replace HttpOnly cookies, and each path
        /// must match the path the cookie was set with.
        /// </summary>
        public static void ClearBrowserSession()
        {
            InternetSetOption(IntPtr.Zero, INTERNET_OPTION_END_BROWSER_SESSION, IntPtr.Zero, 0);
            InternetSetCookieEx(WebServer.BaseSecureUrl, WebServer.AspNetCookieName, "; expires=Thu, 01-Jan-1970 00:00:01 GMT; path=/", INTERNET_COOKIE_HTTPONLY, IntPtr.Zero);
            InternetSetCookieEx(WebServer.BaseSecureUrl, WebServer.LegacyCookieName, "; expires=Thu, 01-Jan-1970 00:00:01 GMT; path=" + WebServer.CloudPath, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero);
        }

        private Mode _mode;
        private Uri _profileUrl = new Uri(WebServer.CloudSecureUrl + "profile/dialog");
        private Uri _creditsUrl = new Uri(WebServer.CloudSecureUrl + "profile/credits/dialog");
        /// <summary>
        /// Sent as the app query parameter of the login URL.
        /// </summary>
        private const int AppProtocol = 2;
        private const string SettingsKey = @"HKEY_CURRENT_USER\Software\SelnoRa";
        private const string LastUserValue = "LastUsername";

        public CloudWebForm(Mode mode)
        {
            InitializeComponent();

            _mode = mode;
            Uri loginUrl;
            if (_mode == Mode.Login)
            {
                loginUrl = BuildLoginUrl();
                Text = "SelnoRa Cloud";
            }
            else if (mode == Mode.PublishCredits)
            {
                loginUrl = _creditsUrl;
                Text = "Publish Credits";
                // The profile and credits pages get a larger 900x700 window.
                Size = new Size(900, 700);
            }
            else
            {
                loginUrl = _profileUrl;
                Text = "Edit Profile";
                Size = new Size(900, 700);
            }

            // The session cookie is stored before the first navigation, so that request carries it.
            SetSessionCookie();
            wbCloud.Url = loginUrl;
            wbCloud.AllowWebBrowserDrop = false;
            wbCloud.IsWebBrowserContextMenuEnabled = false;
            wbCloud.WebBrowserShortcutsEnabled = false;
        }

        /// <summary>
        /// The fragment is tried before the query, so #code=x wins over ?code=y. With a code,
        /// LoginComplete is passed as the exchange's callback. Without one, the page's cookies may
        /// already carry a login, which is checked through WebServer.LoggedIn.
        /// </summary>
        private void wbLogin_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            string path = e.Url.AbsolutePath;
            if (_mode != Mode.Login || !path.Contains("applogin"))
            {
                return;
            }

            string code = FindUrlParameter(e.Url.Fragment, "code");
            if (string.IsNullOrEmpty(code))
            {
                code = FindUrlParameter(e.Url.Query, "code");
            }

            if (!string.IsNullOrEmpty(code))
            {
                WebCloudService.Instance().ExchangeAppLoginCode(code, LoginComplete);
                return;
            }

            WebServer.SetCookie(wbCloud.Document.Cookie);
            if (!WebServer.LoggedIn)
            {
                return;
            }

            LoginComplete();
        }

        private static Uri BuildLoginUrl()
        {
            // A saved user "a b" gives ...?app=2&user=a%20b; with no saved user, the user
            // parameter is left out.
            var url = WebServer.CloudSecureUrl + "auth/applogin/dialog?app=" + AppProtocol;
            string lastUser = LoadLastUsername();
            if (!string.IsNullOrEmpty(lastUser))
            {
                url += "&user=" + Uri.EscapeDataString(lastUser);
            }
            return new Uri(url);
        }

        private static string LoadLastUsername()
        {
            try
            {
                // Yields null when the key or value is missing, when the value is not a string, or
                // when the read throws.
                return Registry.GetValue(SettingsKey, LastUserValue, null) as string;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Empty names are not stored, and write failures are ignored so they cannot stop login
        /// completion.
        /// </summary>
        private static void SaveLastUsername(string userName)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return;
            }

            try
            {
                Registry.SetValue(SettingsKey, LastUserValue, userName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing until WebServer reports a login, so a callback that arrives without a login
        /// leaves the form open.
        /// </summary>
        private void LoginComplete()
        {
            if (!WebServer.LoggedIn)
            {
                return;
            }

            SaveLastUsername(WebServer.LoginUserName);
            WebCloudService.Instance().GetProfile();
            WebCloudService.Instance().GetPicture(MakePicture, 0);
            Close();
        }

        /// <summary>
        /// Strips one leading ? or # and returns the unescaped value of the first matching
        /// name=value pair. For example, "#state=s&amp;code=a%2Bb" gives "a+b", while a missing
        /// name or an empty part gives null.
        /// </summary>
        private static string FindUrlParameter(string urlPart, string name)
        {
            if (string.IsNullOrEmpty(urlPart))
            {
                return null;
            }

            string q = urlPart.StartsWith("?") || urlPart.StartsWith("#") ? urlPart.Substring(1) : urlPart;
            string prefix = name + "=";
            foreach (var param in q.Split('&'))
            {
                if (param.StartsWith(prefix))
                {
                    return Uri.UnescapeDataString(param.Substring(prefix.Length));
                }
            }

            return null;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Login mode is excluded because LoginComplete already requested the profile and
            // picture before closing; after editing, both are requested again.
            if (_mode == Mode.EditProfile)
            {
                WebCloudService.Instance().GetProfile();
                WebCloudService.Instance().GetPicture(MakePicture, 0);
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Factory handed to GetPicture to turn the downloaded stream into a Bitmap.
        /// </summary>
        private static object MakePicture(System.IO.Stream pictureStream)
        {
            return new Bitmap(pictureStream);
        }
    }
}
