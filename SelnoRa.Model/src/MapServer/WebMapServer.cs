using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using SelnoRa.Framework;

namespace SelnoRa.Model.MapServer
{
    /// <summary>
    /// Fetches map tiles asynchronously. GetTile returns null until a tile arrives in the cache, so
    /// callers poll again later.
    /// </summary>
    public class WebMapServer<BitmapT> where BitmapT : class
    {
        #region Types
        /// <summary>
        /// Passed straight to the TileCache. This class never calls it itself, so how bytes become
        /// a BitmapT is decided there.
        /// </summary>
        public delegate BitmapT ConvertBytes(byte[] bytes);
        #endregion


        #region Private members
        /// <summary>
        /// Each TileRequestData carries this same instance, so the static callbacks can complete or
        /// cancel entries without a reference to the server.
        /// </summary>
        private TileCache<BitmapT> _tileCache;
        private MapDefs.eTileSource _tileSource;
        private HereCopyright _copyright;

        private static readonly string HereRequestBase = "https://maps.hereapi.com/v3";
        private static readonly string HereMapBase = HereRequestBase + "/base/mc";
        /// <summary>
        /// Passes tile requests through the application's server cache instead of calling HERE
        /// directly.
        /// </summary>
        private static readonly string ServerMapBase = WebServer.ApiSecureUrl + "maptiles/heretiles/v3/base/mc";
        /// <summary>
        /// It is appended after the key parameter, so it begins with "&amp;". GetTileUrlString adds
        /// it only for the aerial source.
        /// </summary>
        public static readonly string HereSateliteQuery = "&style=satellite.day";
        /// <summary>
        /// Used as the last path segment, after zoom, x and y.
        /// </summary>
        private static readonly string HerePostfix = "png8";
        /// <summary>
        /// The {0} placeholder receives HereAPIKey. The string ends with "&amp;q=", so a caller
        /// appends its search text directly.
        /// </summary>
        private static readonly string HereGeocode = "https://geocode.search.hereapi.com/v1/geocode{0}&q=";
        private static readonly string ServerGeocode = WebServer.ApiSecureUrl + "geocode/v1/geocode{0}&q=";
        private static readonly string HereAPIKey = "?apiKey=YOUR_HERE_API_KEY";
        #endregion

        #region Types
        /// <summary>
        /// Carries everything a tile callback needs, because TileResponseCallback is static and
        /// receives only this object through AsyncState.
        /// </summary>
        private class TileRequestData<DataT> where DataT : class
        {
            #region Public Properties

            /// <summary>
            /// Set in RequestTile just before BeginGetResponse, because the callback needs it to
            /// call EndGetResponse.
            /// </summary>
            public HttpWebRequest Request { get; set; }
            public Uri TileUri { get; private set; }
            public TilePos Info { get; private set; }
            public TileCache<DataT> TileCache { get; private set; }
            #endregion
            #region Creation
            public TileRequestData(Uri uri, TilePos info, TileCache<DataT> cache)
            {
                TileUri = uri;
                Info = info;
                TileCache = cache;
            }
            #endregion
        }
        #endregion

        #region Creation
        public WebMapServer(MapDefs.eTileSource tileSource, int maxCacheSize, ISecondaryCache secondaryCache, ConvertBytes byteConverter)
        {
            _tileSource = tileSource;
            _tileCache = new TileCache<BitmapT>(maxCacheSize, secondaryCache, byteConverter);
            // Only whether the SELNORA_SERVER variable exists matters here; its value is ignored.
            // The property is public and can be changed later, and tile URLs built afterwards
            // follow the new value.
            UseServerCache = Environment.GetEnvironmentVariable("SELNORA_SERVER") != null;
            RequestCopyright();
        }

        #endregion

        #region Public Methods
        public MapDefs.eTileSource MapSource
        {
            get
            {
                return _tileSource;
            }
        }

        public bool UseServerCache
        {
            get;
            set;
        }

        public void ClearPrimary()
        {
            _tileCache.ClearPrimary();
        }

        public void ClearSecondary()
        {
            _tileCache.ClearSecondary();
        }

        public TileCache<BitmapT> PrimaryCache
        {
            get
            {
                return _tileCache;
            }
        }

        public string CopyrightFetchUrl
        {
            get
            {
                switch (_tileSource)
                {
                    case MapDefs.eTileSource.HereMaps:
                    case MapDefs.eTileSource.HereMapsAerial:
                        return UseServerCache ? null : HereRequestBase + "/copyright" + HereAPIKey;
                }
                return null;
            }
        }

        private void RequestCopyright()
        {
            CopyrightRequestData crd = new CopyrightRequestData();
            crd.Parent = this;
            ThreadPool.QueueUserWorkItem(new WaitCallback(RequestCopyright), crd);
        }
        #endregion

        #region Location Service
        public static string LocationSearchUrl
        {
            get
            {
                // Reads the environment variable directly rather than UseServerCache, since this
                // property is static and has no instance to ask.
                return string.Format(Environment.GetEnvironmentVariable("SELNORA_SERVER") != null ? ServerGeocode : HereGeocode, HereAPIKey);
            }
        }
        #endregion

        #region Copyright
        public string GetCopyright(LatLon locn, int zoom)
        {
            if (_copyright == null)
            {
                return HereCopyright.BaseCopyright(_tileSource);
            }
            return _copyright.GetCopyright(_tileSource, locn, zoom);
        }

        public void SetCopyrightData(string json)
        {
            // Replaces any earlier data with a single reference assignment, and the next
            // GetCopyright call uses the new object.
            _copyright = new HereCopyright(json);
        }
        #endregion

        #region Tile Fetch
        public BitmapT GetTile(TilePos tilePos)
        {
            bool lookup;
            // lookup is true only when the cache wants a network fetch. This prevents repeated
            // requests for a tile that is already pending.
            BitmapT tileBitmap = _tileCache.FindTile(tilePos, out lookup);
            // A null result means a fetch is pending or has just been started. Callers can't tell
            // these cases apart and simply poll again.
            if (tileBitmap == null)
            {
                if (lookup)
                {
                    string uriStr = GetTileUrlString(tilePos);
                    Uri uri = new Uri(uriStr);
                    ThreadPool.QueueUserWorkItem(RequestTile, new TileRequestData<BitmapT>(uri, tilePos, _tileCache));
                }
            }
            return tileBitmap;
        }

        private string GetTileUrlString(TilePos tilePos)
        {
            // Example: zoom 5, x 10, y 12 on the direct path gives HereMapBase + "/5/10/12/png8"
            // followed by the key query, plus HereSateliteQuery for the aerial source.
            string mapBase = UseServerCache ? ServerMapBase : HereMapBase;
            // The key is appended as the first query parameter, so the satellite style has to
            // follow with "&".
            string str = String.Format("{0}/{1}/{2}/{3}/{4}{5}",
                mapBase, tilePos.Zoom, tilePos.XIndex, tilePos.YIndex, HerePostfix, HereAPIKey);
            if (_tileSource == MapDefs.eTileSource.HereMapsAerial)
            {
                str = str + HereSateliteQuery;
            }
            return str;
        }
        #endregion
        #region Internal methods
        private void RequestTile(object tileRequest)
        {
            TileRequestData<BitmapT> tileRequestData = (TileRequestData<BitmapT>)tileRequest;
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(tileRequestData.TileUri);

            webRequest.UserAgent = "SelnoRa Player support@player.example";
            // Start-up errors are dropped. The cache entry is then never completed or cancelled
            // here.
            try
            {
                tileRequestData.Request = webRequest;
                webRequest.BeginGetResponse(new AsyncCallback(TileResponseCallback), tileRequestData);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Static, so all of its state comes from AsyncState. It runs on a thread-pool thread, not
        /// the thread that called GetTile.
        /// </summary>
        private static void TileResponseCallback(IAsyncResult asyncResult)
        {
            TileRequestData<BitmapT> requestData = (TileRequestData<BitmapT>)asyncResult.AsyncState;
            try
            {
                HttpWebResponse response = (HttpWebResponse)requestData.Request.EndGetResponse(asyncResult);
                // Anything that is not an image, such as an error page, cancels the request so the
                // tile can be asked for again.
                if (response.StatusCode == HttpStatusCode.OK && response.ContentType.StartsWith("image", StringComparison.OrdinalIgnoreCase))
                {
                    using (Stream webStream = response.GetResponseStream())
                    {
                        byte[] fetchBuffer = new byte[0x8000];
                        byte[] localBuffer = null;
                        using (MemoryStream memStream = new MemoryStream())
                        {
                            while (true)
                            {
                                // The response length is not known in advance, so the data is read
                                // in 32 KB chunks until the stream ends.
                                int hasRead = webStream.Read(fetchBuffer, 0, fetchBuffer.Length);
                                // An empty body ends the loop at once and yields a zero-length
                                // array, which is still passed to AddTile.
                                if (hasRead <= 0)
                                {
                                    // The bytes are copied out before the MemoryStream is disposed
                                    // at the end of its using block.
                                    localBuffer = memStream.ToArray();
                                    break;
                                }
                                memStream.Write(fetchBuffer, 0, hasRead);
                            }
                        }
                        requestData.TileCache.AddTile(requestData.Info, localBuffer);
                    }
                }
                else
                {
                    requestData.TileCache.CancelRequest(requestData.Info);
                }
            }
            catch (Exception )
            {
                // Every failure cancels the pending request so a later GetTile can retry.
                requestData.TileCache.CancelRequest(requestData.Info);
            }
        }
        #endregion

        #region Copyright (Internal)
        private class CopyrightRequestData
        {
            #region Public Properties
            public HttpWebRequest Request { get; set; }
            public WebMapServer<BitmapT> Parent { get; set; }
            #endregion
        }

        private void RequestCopyright(object crdArg)
        {
            // Returns early, with no request, when the source is not a HERE source or the server
            // cache is on.
            string url = CopyrightFetchUrl;
            if (url == null)
            {
                return;
            }
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
            // Fetch the proxy information from the environment
            IWebProxy proxy = WebRequest.GetSystemWebProxy();
            proxy.Credentials = CredentialCache.DefaultCredentials;
            webRequest.Method = "GET";
            webRequest.Proxy = proxy;
            webRequest.PreAuthenticate = true;
            webRequest.KeepAlive = true;
            webRequest.Timeout = 5000;
            webRequest.Accept = "application/json";
            webRequest.UserAgent = "SelnoRa Player support@player.example";

            CopyrightRequestData crd = (CopyrightRequestData)crdArg;
            crd.Request = webRequest;
            try
            {
                webRequest.BeginGetResponse(new AsyncCallback(CopyrightResponseCallback), crd);
            }
            catch (Exception)
            {
            }
        }

        private static void CopyrightResponseCallback(IAsyncResult asyncResult)
        {
            CopyrightRequestData requestData = (CopyrightRequestData)asyncResult.AsyncState;
            try
            {
                HttpWebResponse response = (HttpWebResponse)requestData.Request.EndGetResponse(asyncResult);
                // Any failure leaves _copyright null, and the base notice is used from then on.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    using (Stream webStream = response.GetResponseStream())
                    {
                        using (StreamReader stream = new StreamReader(webStream, Encoding.UTF8))
                        {
                            string contents = stream.ReadToEnd();
                            // Parsing happens inside the HereCopyright constructor. If it throws,
                            // the catch below swallows the error and _copyright keeps its previous
                            // value.
                            requestData.Parent.SetCopyrightData(contents);
                        }
                    }
                }
            }
            catch (Exception) 
            {
            }
        }
        #endregion
    }
}
