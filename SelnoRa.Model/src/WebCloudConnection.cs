using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Krystalware.UploadHelper;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    // Multiple instance implementation
    // All dialogues may have active WebCloudConnection objects in flight at the same time
    // Each instance has its own cookie container, seeded with the current session cookie
    // WebCloudConnection manages it's own thread creation, and invokes the delegate on the UI thread when complete
    public class WebCloudConnection : IDisposable
    {
        private string _serviceUrl;
        private HttpWebRequest _req;
        private string _appToken;
        private Task _task;
        private Action<WebCloudConnection> _delegate;
        private readonly CancellationTokenSource _cancelToken = new CancellationTokenSource();
        private readonly CookieContainer _container = new CookieContainer();
        /// <summary>
        /// The context is captured on the creating thread, so the callback is posted back to that
        /// thread, such as the UI thread. Without a context it runs on the task thread.
        /// </summary>
        private readonly SynchronizationContext _sync = SynchronizationContext.Current;

        public NameValueCollection NVC { get; private set; }

        public class FileInfo
        {
            private string _filePath;
            private string _fieldName;
            private string _contentType;

            public FileInfo(string filePath, string fieldName, string contentType)
            {
                _filePath = filePath;
                _fieldName = fieldName;
                _contentType = contentType;
            }

            public string FilePath { get { return _filePath; } }
            public string FieldName { get { return _fieldName; } }
            public string ContentType { get { return _contentType; } }
        }

        public FileInfo UploadFile { get; set; }
        // The response returned by WebDbServices.
        // Caller MUST close this object when it is no longer required.
        public HttpWebResponse Response { get; private set; }
        public int Id { get; private set; }
        public WebServer.ServiceType ServiceType { get; private set; }
        public string Description { get; private set; }
        public object Context { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public string Method { get; set; }
        public IGpsDataProgress ProgressDelegate { get; set; }
        private bool _cancelled;
        private bool _external;

        public WebCloudConnection(int id, WebServer.ServiceType serviceType, string description, string serviceUrl, bool isExternal = false)
        {
            Id = id;
            ServiceType = serviceType;
            Description = description;
            _serviceUrl = serviceUrl;
            _external = isExternal;
            Context = null;
            UploadFile = null;
            Response = null;
            ProgressDelegate = null;
            NVC = new NameValueCollection();

            if (!string.IsNullOrEmpty(WebServer.Session))
            {
                // Each instance gets its own copy of the session cookie, so connections running in
                // parallel do not share a cookie container.
                _container.Add(new Cookie(WebServer.SessionCookieName, WebServer.Session, WebServer.SessionCookiePath, WebServer.CookieDomain));
            }

            _appToken = WebServer.AppToken;
            Method = "POST";

            // Set TLS 1.2 for DotNet 4.0 which defaults to SSL3
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // needed for Windows7
        }

        public string GetStringResponse()
        {
            try
            {
                using (Stream stream = Response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
            }

            return string.Empty;        
        }

        /// <summary>
        /// Start the supplied HTTP request as a separate thread, and invoke the callback
        /// within the UI thread if/when it has completed. The request is buffered internally,
        /// so the raw request -and- HTTP response streams are completely independant of all
        /// other threads. Ensure that 'connection' is closed off in the callback delegate routine,
        /// otherwise the HTTP request may not succeed, especially on mobile devices.
        /// </summary>
        public int Start(string resource, string action, Action<WebCloudConnection> callback)
        {
            // An instance runs one request only. A second Start throws, even after the first has
            // finished.
            if (_task != null)
            {
                throw new InvalidOperationException("Cannot invoke multiple parallel tasks on same WebService object");
            }
            
            BuildRequest(resource, action);
            _delegate = callback;
            // The token only stops a task that has not yet started; a request already running
            // keeps going.
            _task = Task.Factory.StartNew(() => { RunTask(); }, _cancelToken.Token); // Mono seems to 'work'
            return Id;
        }

        public void Cancel()
        {
            _cancelToken.Cancel();
            _cancelled = true;
        }

        private void BuildRequest(string resource, string action)
        {
            string url = _serviceUrl + resource;
            
            if (action != null && action.Length > 0)
            {
                url += "/" + action;
            }
            
            Uri uri = new Uri(url);
            _req = (HttpWebRequest)WebRequest.Create(uri);

            if (!_external)
            {
                // External URLs get neither the session cookie nor the bearer token.
                _req.CookieContainer = _container; // pick up any session cookie which may have been read

                if (!string.IsNullOrEmpty(_appToken)) // Bearer token
                {
                    _req.Headers.Add("Authorization", "Bearer " + _appToken);
                }
            }

            _req.Method = Method;
        }

        private void RunTask()
        {
            try
            {   
                if (_req.Method == "GET")
                {
                    // Only GET goes straight to GetResponse; every other method goes through the
                    // multipart upload, with or without a file.
                    Response = (HttpWebResponse)_req.GetResponse();
                }
                else
                {
                    var files = (UploadFile != null) ? (new UploadFile[] { new UploadFile(UploadFile.FilePath, UploadFile.FieldName, UploadFile.ContentType) }) : new UploadFile[] { };
                    Response = HttpUploadHelper.Upload(_req, files, NVC);
                }
            
                StatusCode = Response.StatusCode;
                StatusDescription = Response.StatusDescription;
            }
            catch (Exception e)
            {
                // HTTP error responses keep the server's status. A failure with no response, such
                // as a network error or an unreadable upload file, is reported as 500 with the
                // exception message.
                Response = (e as WebException)?.Response as HttpWebResponse;

                if (Response != null)
                {
                    StatusCode = Response.StatusCode;
                    StatusDescription = Response.StatusDescription;
                }
                else
                {
                    StatusCode = HttpStatusCode.InternalServerError;
                    StatusDescription = e.Message;
                }
            }

            if (_sync != null)
            {
                _sync.Post(TaskCompleted, this);
            }
            else
            {
                TaskCompleted(this);
            }
        }

        private void TaskCompleted(object obj)
        {
            // A 403 response to a session request clears the shared session cookie, whether or not
            // the caller has cancelled.
            if (StatusCode == HttpStatusCode.Forbidden && !_external)
            {
                WebServer.ClearCookie();
            }

            // After Cancel the callback is skipped, so the caller never receives Response; it is
            // closed here, as a response left open holds one of the host's connections.
            if (_delegate != null && !_cancelled)
            {
                _delegate(this);
            }
            else if (_cancelled)
            {
                Dispose();
            }
        }

        // This is called when you call using() on the WebDbConnection object, but reliance on this
        // behaviour is not recommended. Always explicity close the connection.
        public void Dispose()
        {
            if (Response != null)
            {
                Response.Close();
                Response = null;
            }
        }
    }
}
