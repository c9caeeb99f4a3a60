/*
 * Shows the user's cloud races page in an embedded WebBrowser and lets the page's script open
 * races in the application. WebCallback registers itself as the browser's scripting object, so
 * page script can call ViewRace. ViewRace splits the argument into an ID and a name, and
 * RacesTabPage opens a modal view-race dialog for it. The page loads once a nonzero client ID
 * exists, either at once or when the client-ID event fires, and the refresh link reloads it.
 */
using System;
using System.Windows.Forms;
using SelnoRa.Model;
using SelnoRa.Framework;
using SelnoRa.Framework.Modules;

namespace SelnoRa.View
{
    /// <summary>
    /// The WebBrowser control only accepts a COM-visible object as ObjectForScripting.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class WebCallback
    {
        RacesTabPage _raceTabPage;

        public WebCallback(WebBrowser browser, RacesTabPage raceTabPage)
        {
            browser.ObjectForScripting = this;
            _raceTabPage = raceTabPage;
        }

        /// <summary>
        /// The argument is an ID, optionally followed by a space and a name; for example, "42
        /// Saturday Race" gives "42" and "Saturday Race", while "42" alone gives the name "race".
        /// </summary>
        public void ViewRace(String arg)
        {
            String raceId = arg;
            String raceName = "race";
            int spaceLocation = arg.IndexOf(' ');

            if (spaceLocation != -1)
            {
                raceId = arg.Substring(0, spaceLocation).Trim();
                raceName = arg.Substring(spaceLocation).Trim();
            }
            _raceTabPage.ViewRace(raceId, raceName);
        }

    }

    public class RacesTabPage : TabPageBase
    {
        TrackDataList _tdList;
        WebBrowser _raceBrowser;
        WebClientId _clientId;
        LinkLabel _lbRefresh;
        WebCallback _webCallback;
        /// <summary>
        /// True until the first posted navigation; later refreshes reload the current page instead
        /// of posting again.
        /// </summary>
        bool _urlChanged = true;

        public RacesTabPage(TabControl tabControl, TabPage tabPage, TrackDataList trackDataList, WebBrowser webBrowser, LinkLabel refreshLink)
            : base(tabControl, tabPage)
        {
            _tdList = trackDataList;
            _raceBrowser = webBrowser;
            _raceBrowser.AllowWebBrowserDrop = false;
            _raceBrowser.IsWebBrowserContextMenuEnabled = false;
            _raceBrowser.WebBrowserShortcutsEnabled = true;
            _webCallback = new WebCallback(_raceBrowser, this);

            _clientId = WebClientId.Instance();
            _lbRefresh = refreshLink;
            _lbRefresh.LinkClicked += new LinkLabelLinkClickedEventHandler(HandleRefresh);

            // A client ID of 0 means none is assigned yet, so loading waits for the event.
            if (_clientId.ClientId == 0)
                _clientId.NewClientIdEvent += new EventHandler(HandleClientUpdated);
            else
                Refresh();
        }

        private void HandleClientUpdated(object sender, EventArgs e)
        {
            // If the event fires while the ID is still 0, nothing is loaded.
            if (_clientId.ClientId != 0)
                Refresh();
        }

        public override void TabPageSelected()
        {
        }

        protected override Feature[] Feature()
        {
            Feature[] features = new Feature[1];

            return features;
        }

        public void Populate()
        {
        }

        /// <summary>
        /// A non-numeric ID shows an error box; otherwise the view dialog is modal and is disposed
        /// when it closes.
        /// </summary>
        public void ViewRace(String raceIdStr, String raceName)
        {
            int raceId;
            if (Int32.TryParse(raceIdStr, out raceId))
            {
                Cloud.ViewRaceController controller = new Cloud.ViewRaceController(_tdList, raceId, raceName);
                using (Cloud.CloudServiceForm form = new Cloud.CloudServiceForm(controller))
                {
                    form.ShowDialog();
                }
            }
            else
            {
                MessageBox.Show("Invalid race id " + raceIdStr, "View Race Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ViewDone(String error)
        {
            if (error.Length != 0)
                MessageBox.Show(error, "View Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        void HandleRefresh(object sender, LinkLabelLinkClickedEventArgs e)
        {
            _lbRefresh.LinkVisited = true;
            Refresh();
        }

        private void Refresh()
        {
            try
            {
                // With no client ID there is nothing to load.
                if (_clientId.ClientId == 0)
                    return;
                
                if (_urlChanged)
                {
                    String shellUrl = WebServer.CloudSecureUrl + "regattas/show/dialog";
                    _raceBrowser.Navigate(shellUrl);

                    // The form-encoded body is posted as UTF-8; for example, client 17 gives
                    // "id=17&pub=0", sent with a matching Content-Type header.
                    String id = "id=" + _clientId.ClientId.ToString()
                              + "&pub=0";
                    byte[] postData = System.Text.Encoding.UTF8.GetBytes(id);
                    // The session cookie is set before each navigation or reload of the page.
                    CloudWebForm.SetSessionCookie();
                    _raceBrowser.Navigate(shellUrl, string.Empty, postData, "Content-Type: application/x-www-form-urlencoded" + Environment.NewLine);
                    _urlChanged = false;
                }
                else
                {
                    CloudWebForm.SetSessionCookie();
                    // Completely forces a full reload rather than using cached content.
                    _raceBrowser.Refresh(WebBrowserRefreshOption.Completely);
                }
            }
            catch (Exception)
            {
            }

        }
    } // Class
}
