/*
 * Sends location search text to a web map service with GET requests and reports the parsed JSON
 * result through RequestCompleteEvent. FindLocation creates a numbered connection, records it in
 * _services under its id and starts it with the escaped text. When the connection calls back into
 * OnGetLocation, the response is deserialized, the event is raised with the connection and the
 * result, and the connection is then dropped from the map.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using SelnoRa.Model.MapServer;

namespace SelnoRa.Model
{
    /// <summary>
    /// Handles location search requests to the web map service
    /// </summary>
    public class WebLocationService
    {
        private readonly string _serviceUrl;
        /// <summary>
        /// Starts at 1 and goes up by one for each connection, so each tracked request has its own
        /// key.
        /// </summary>
        private int _nextId = 1;
        private Dictionary<int, WebCloudConnection> _services = new Dictionary<int, WebCloudConnection>();

        public delegate void RequestComplete(WebCloudConnection wcc, object context);
        public event RequestComplete RequestCompleteEvent;

        public WebLocationService()
        {
            _serviceUrl = WebMapServer<string>.LocationSearchUrl;
        }

        public int FindLocation(string location)
        {
            WebCloudConnection wcc = NewConnection(WebServer.ServiceType.LocationFind);
            // EscapeDataString percent-encodes spaces and reserved characters, for example "Lake
            // Geneva" becomes "Lake%20Geneva".
            string escaped = Uri.EscapeDataString(location);
            return wcc.Start(escaped, null, OnGetLocation);
        }

        private void OnGetLocation(WebCloudConnection wcc)
        {
            LocationResult result = null;
            // Any failure while reading or parsing the response leaves result null. Handlers then
            // receive a null context instead of an exception and must check for it.
            try
            {
                string jsonResult = wcc.GetStringResponse();
                result = SimpleJson.SimpleJson.DeserializeObject<LocationResult>(jsonResult);
            }
            catch (Exception) { }

            if (RequestCompleteEvent != null)
                RequestCompleteEvent(wcc, result);

            // The connection is removed only after all handlers have returned.
            _services.Remove(wcc.Id);
        }

        private WebCloudConnection NewConnection(WebServer.ServiceType serviceType)
        {
            WebCloudConnection wcc = new WebCloudConnection(_nextId, serviceType, serviceType.ToString(), _serviceUrl, true);
            wcc.Method = "GET";
            _services.Add(_nextId, wcc);
            _nextId++;
            return wcc;
        }

        /// <summary>
        /// Field names match the JSON keys that SimpleJson fills in; coordinates are kept as
        /// strings.
        /// </summary>
        public class LocationResult
        {
            public List<LocationItem> items;
        }

        public class LocationItem
        {
            public string title;
            public string id;
            public string resultType;
            public string localityType;
            public LocationAddress address;
            public LocationPos position;
        }

        public class LocationAddress
        {
            public string label;
            public string countryCode;
            public string countryName;
            public string city;
        }

        public class LocationPos
        {
            public string lat;
            public string lng;
        }
    }
}
