/*
 * Keeps this installation registered with the online service. A process-wide instance holds the
 * client id, licence id and trial licence id, stored one per line in a small file in the licence
 * directory. Creating the instance subscribes to the cloud and licence service completion events
 * and starts registration. Replies arrive in the handlers, which update the ids, rewrite the file,
 * install trial or updated licences and raise NewClientIdEvent or LicenseUpgradedEvent. Each
 * registration first rereads the file, so the file rather than memory is the starting point for
 * every request.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using SelnoRa.Framework;
using System.Diagnostics;
using System.Reflection;

namespace SelnoRa.Model
{
    public class WebClientId
    {
        #region TYPES
        public event EventHandler NewClientIdEvent;
        public event EventHandler LicenseUpgradedEvent;
        #endregion

        #region MEMBERS
        private int _clientId = 0;
        private int _licId = 0;
        private int _tlicId = 0;
        private int _daysLeft = 0;
        private bool _connected = false;
        private string _error = String.Empty;
        private WebLicenseService _licenseService = WebLicenseService.Instance();
        private static WebClientId _instance = null;
        private readonly string _clientFile = TrackLibrary.LicenseDir + "ClientId";
        #endregion

        #region CREATORS
        /// <summary>
        /// Created on first call, which also starts registration through the constructor.
        /// </summary>
        public static WebClientId Instance()
        {
            if (_instance == null)
            {
                _instance = new WebClientId();
            }

            return _instance;
        }

        private WebClientId()
        {
            var wcs = WebCloudService.Instance();
            // Handlers are attached before RegisterClient so that the reply to the first request
            // is received.
            wcs.RequestCompleteEvent += HandleWcsComplete;
            _licenseService.RequestCompleteEvent += HandleWlsComplete;
            RegisterClient();
        }
        #endregion

        #region ACCESSORS
        public WebLicenseService LicenseService { get { return _licenseService; } }

        public bool Connected
        {
            get
            {
                return _connected;
            }
        }

        /// <summary>
        /// A trial installation counts as validated whenever the server has answered. Otherwise the
        /// stored licence id must equal the registered id, with an unparsable id read as 0.
        /// </summary>
        public bool Validated
        {
            get
            {
                if (_tlicId != 0)    // This device is supposedly using a trial license
                {
                    return _connected;   // Clientid supplied by trial request
                }

                int id = 0;
                Int32.TryParse(Register.Id, out id);
                return (_licId == id);
            }
        }

        public int ClientId
        {
            get
            {
                return _clientId;
            }
        }

        public string Error
        {
            get
            {
                return _error;
            }
        }

        public int TlicId
        {
            get
            {
                return _tlicId;
            }
        }

        public int DaysLeft
        {
            get
            {
                return _daysLeft;
            }
        }

        public bool LicenseUpgradeAcknowledged { get; set; }
        #endregion

        #region METHODS
        public static string VersionString
        {
            get
            {
                var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                var split = version.Split('.');
                return split[0] + '.' + split[1] + '.' + split[2];
            }
        }

        /// <summary>
        /// Refused when any licence id is recorded. Otherwise the trial id is cached to the file
        /// and sent with an update request. The return value reflects _error as it stands when
        /// RegisterClient returns, and _error is not cleared here, so an earlier error message also
        /// yields false.
        /// </summary>
        public bool InstallTrialLicense(int trialLic)
        {
            if (_licId != 0)
            {
                _error = "You cannot install a trial license when you already have a current or expired license";
                return false;
            }

            ReadClientFile();               // Use stored _clientId if available 
            _tlicId = trialLic;
            WriteClientFile();              // Cache the trial license id
            RegisterClient();               // Advise server of intention to trial
            return String.IsNullOrEmpty(_error);        // True if no error returned
        }

        public void RemoveTrialLicense()
        {
            // Clears the trial id in memory and in the file only.
            _tlicId = 0;
            WriteClientFile();
            // Even if already registered, don't advise SelnoRa Online of server
            // license switch until license drops or need for sync with other devices
        }

        public void RegisterClient()
        {
            // Reloads the ids from the file, then asks for a new client id if none is stored, or
            // sends an update with the stored client and trial ids.
            ReadClientFile();

            var wcs = WebCloudService.Instance();
            if (_clientId == 0)             // Not yet registered
            {
                wcs.GetClientId(VersionString);
            }
            else
            {
                wcs.UpdateClientId(_clientId, _tlicId, VersionString);
            }
        }

        /// <summary>
        /// Any OK reply marks the service as connected. A GetClient reply with a non-zero id stores
        /// and persists it and raises NewClientIdEvent, and an UpdateClient reply is passed to
        /// UpdateClient. A non-OK reply only sets the error text.
        /// </summary>
        private void HandleWcsComplete(WebCloudConnection wcc, object context)
        {
            if (wcc.StatusCode == HttpStatusCode.OK)
            {
                _connected = true;

                if (wcc.ServiceType == WebServer.ServiceType.GetClient)
                {
                    var data = context as WebCloudService.GetClientData;
                    if (data != null && data.cid != 0)
                    {
                        _clientId = data.cid;
                        WriteClientFile();

                        if (NewClientIdEvent != null)
                        {
                            NewClientIdEvent(this, new EventArgs());
                        }
                    }
                }
                else if (wcc.ServiceType == WebServer.ServiceType.UpdateClient)
                {
                    var data = context as WebCloudService.UpdateClientData;
                    if (data != null)
                    {
                        UpdateClient(data.cid, data.tlic, data.appcode, data.first, data.last, data.expiry, data.days, data.newlic, data.error);
                    }
                }
            }
            else
            {
                _error = "Unable to reach SelnoRa Server";
            }
        }
        /// <summary>
        /// Writes an updated licence to the temporary folder under a name built from the holder's
        /// first and last names, then installs it from that path.
        /// </summary>
        private void HandleWlsComplete(WebCloudConnection wcc, object context)
        {
            if (wcc.ServiceType == WebServer.ServiceType.GetUpdatedLicense && context is WebLicenseService.LicenseData)
            {
                var data = context as WebLicenseService.LicenseData;
                var trialFN = ToFileName(data.firstname + '_' + data.lastname + ".lic");
                string path = Path.Combine(Path.GetTempPath(), trialFN);
                File.WriteAllText(path, data.data);
                TrackLibrary.InstallLicense(path);

                if (LicenseUpgradedEvent != null)
                {
                    LicenseUpgradedEvent(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Replaces each character not allowed in file names with an underscore, e.g. "a/b.lic"
        /// becomes "a_b.lic".
        /// </summary>
        private static string ToFileName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return name;
        }

        /// <summary>
        /// Applies the server's reply to an update request. A non-zero cid replaces the stored
        /// client id, and with no client id nothing else happens. tlic -1 drops the trial and tlic
        /// 0 means a full licence. Any other value installs the trial licence described by the
        /// reply and stores the days left.
        /// </summary>
        private void UpdateClient(int cid, int tlic, int appCode, string first, string last, string expiry, int days, int newLic, string error)
        {
            if (cid != 0 && cid != _clientId)
            {
                _clientId = cid;
            }

            if (_clientId == 0)
            {
                _error = "Cannot reach SelnoRa Online";
                return;
            }

            if (tlic == -1)
            {
                RemoveTrialLicense();
                return;
            }

            if (tlic == 0)
            {
                // With no error, the licence id is resynced to the registered id and persisted
                // only when it changes. A non-zero newLic then requests the updated licence file.
                if (String.IsNullOrEmpty(error))
                {
                    int id = 0;
                    Int32.TryParse(Register.Id, out id);
                    if (id != _licId)
                    {
                        _licId = id;
                        WriteClientFile();
                    }

                    if (newLic != 0)
                    {
                        _licenseService.GetUpdatedLicense(_clientId);
                    }
                }
                else
                {
                    // A server error clears the licence id and invalidates the registration with
                    // that message.
                    _error = error;
                    _licId = 0;
                    WriteClientFile();
                    Register.Invalidate(_error);
                    return;
                }
            }
            else
            {
                Register.InstallTrialLicense(appCode, first, last, expiry);
                _daysLeft = days;
                WriteClientFile();
            }
        }

        private void ReadClientFile()
        {
            // All three ids are reset first, so a missing file or missing lines leave them at 0,
            // as do lines that do not parse.
            _clientId = 0;
            _licId = 0;
            _tlicId = 0;

            if (File.Exists(_clientFile))
            {
                using (StreamReader sr = new StreamReader(_clientFile, Encoding.UTF8))
                {
                    string next;
                    if (!sr.EndOfStream)
                    {
                        next = sr.ReadLine().Trim();
                        Int32.TryParse(next, out _clientId);
                    }
                    if (!sr.EndOfStream)
                    {
                        next = sr.ReadLine().Trim();
                        Int32.TryParse(next, out _licId);
                    }
                    if (!sr.EndOfStream)
                    {
                        next = sr.ReadLine().Trim();
                        Int32.TryParse(next, out _tlicId);
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites the file with the client id and licence id. The trial id is written as a
        /// third line only while there is a trial and no licence. Any exception while writing is
        /// caught, and the in-memory ids stay as they are.
        /// </summary>
        private void WriteClientFile()
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(_clientFile, false, Encoding.UTF8))
                {
                    sw.WriteLine(_clientId);
                    sw.WriteLine(_licId);
                    if (_tlicId != 0 && _licId == 0)
                    {
                        sw.WriteLine(_tlicId);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }

    // Extensions
    public static class PlayerSettingsExtension
    {
        /// <summary>
        /// On first save, SavePath defaults to the backup directory plus SaveFile. The settings'
        /// own XML output is wrapped in a PlayerSettings element. Write failures are traced with
        /// the path and message rather than thrown.
        /// </summary>
        public static void Serialise(this PlayerSettings settings)
        {
            if (settings.SavePath == null)
            {
                settings.SavePath = Path.Combine(TrackLibrary.BackupDir, settings.SaveFile);
            }

            try
            {
                using (StreamingXmlWriter xw = new StreamingXmlWriter(settings.SavePath))
                {
                    xw.WriteStartElement("PlayerSettings");
                    settings.Serialise(xw);
                    xw.WriteEndElement();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("Unable to write PlayerSettings to {0} due to exception {1}", settings.SavePath, e.Message));
            }
        }
    }
}
