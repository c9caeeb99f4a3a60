/*
 * Singleton client for a license web service. Each public request method builds a
 * WebCloudConnection through NewConnection, adds name-value parameters, starts it with an action
 * and a completion callback, and returns the connection id. Each callback turns the HTTP response
 * into a typed object or a string, raises RequestCompleteEvent with the connection and that
 * payload, and then drops the connection from _services. Callers match a result to its request by
 * comparing wcc.Id with the id they got back. License text travels as Base64 of UTF-16 bytes in
 * both directions.
 */
namespace SelnoRa.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Net;
    using SelnoRa.Framework;


    public class WebLicenseService
    {
        public delegate void RequestComplete(WebCloudConnection wcc, object context);
        /// <summary>
        /// The context type depends on the request: LicenseData or a status/error string for
        /// get/search, ReserveNewLicenseData, CertificateData or CertificateList for the other
        /// lookups, and a string for upload and fulfill. The reserve and certificate callbacks pass
        /// null on a non-OK status or a parse failure.
        /// </summary>
        public event RequestComplete RequestCompleteEvent = null;

        #region Data Types
        /// <summary>
        /// Target type for SimpleJson deserialization, which fills the public fields from the
        /// response JSON by name. The data field arrives Base64-encoded and is decoded in
        /// OnGetLicense.
        /// </summary>
        public class LicenseData
        {
            public int licid = 0;
            public int appcode = 0;
            public int newsletter = 0;
            public string dateadded = "";
            public string firstname = "";
            public string lastname = "";
            public string email = "";
            public string country = "";
            public string expire = "";
            public string accesscode = "";
            public string data = "";
            public string source = "";
        }

        /// <summary>
        /// Result of a reservation: the license ids the server set aside.
        /// </summary>
        public class ReserveNewLicenseData
        {
            public int[] licids;
        }

        public class CertificateData
        {
            public string[] serialnumbers;
        }

        /// <summary>
        /// One entry of CertificateList.pending, filled from JSON in OnListCertificates.
        /// </summary>
        public class Certificate
        {
            public int licid = 0;
            public int paid = 0;
            public string source = "";
            public string code = "";
            public string dateadded = "";
            public string firstname = "";
            public string lastname = "";
            public string street = "";
            public string city = "";
            public string zip = "";
            public string email = "";
            public string country = "";
            public string distributor = "";
            public string itemid = "";
        }

        public class CertificateList
        {
            public Certificate[] pending;
        }
        #endregion
        #region static

        /// <summary>
        /// Created lazily by Instance and shared afterward.
        /// </summary>
        private static WebLicenseService _service = null;
        #endregion

        /// <summary>
        /// Request ids start at 1 and go up by one per connection. They are also the keys of
        /// _services.
        /// </summary>
        private int _nextId = 1;
        /// <summary>
        /// Connections that have been started but have not yet completed. Each callback removes its
        /// own entry after raising the event.
        /// </summary>
        private Dictionary<int, WebCloudConnection> _services = new Dictionary<int, WebCloudConnection>();

        private readonly string _serviceUrl = WebServer.WebSecureUrl + "license/";

        private WebLicenseService()
        {
        }

        /// <summary>
        /// Creates the instance on first call and returns the same object on every later call.
        /// </summary>
        public static WebLicenseService Instance()
        {
            if (_service == null)
            {
                _service = new WebLicenseService();
            }
            return _service;
        }

        /// <summary>
        /// The reply is handled by OnGetLicense, so the event context is a LicenseData on success.
        /// </summary>
        public int GetNewLicense(int clientId, string accessCode)
        {
            WebCloudConnection wcc = NewConnection(WebServer.ServiceType.GetNewLicense);

            wcc.NVC.Add("cid", clientId.ToString());
            wcc.NVC.Add("accesscode", accessCode);

            int id = wcc.Start("get", "new", OnGetLicense);
            return id;
        }

        public int GetUpdatedLicense(int clientId)
        {
            WebCloudConnection wcc = NewConnection(WebServer.ServiceType.GetUpdatedLicense);

            wcc.NVC.Add("cid", clientId.ToString());
            // Sends Register.Id as the license to refresh, alongside the client id.
            wcc.NVC.Add("lic", Register.Id);

            int id = wcc.Start("get", "update", OnGetLicense);
            return id;
        }

        /// <summary>
        /// Shares OnGetLicense with the other license lookups, so search results arrive in the same
        /// form.
        /// </summary>
        public int FindLicense(int licNum, string firstName, string lastName, string email)
        {
            WebCloudConnection wcc = NewConnection(WebServer.ServiceType.GetMatchingLicense);

            wcc.NVC.Add("cid", "YOUR_CLIENT_ID");
            wcc.NVC.Add("lic", licNum.ToString());
            wcc.NVC.Add("fn", firstName);
            wcc.NVC.Add("ln", lastName);
            wcc.NVC.Add("email", email);

            int id = wcc.Start("get", "search", OnGetLicense);
            return id;
        }

        private void OnGetLicense(WebCloudConnection wcc)
        {
            // Starts with the status description, so a non-OK reply passes that description as the
            // context instead of license data.
            object status = wcc.StatusDescription;
            if (wcc.StatusCode == HttpStatusCode.OK)
            {
                string response = wcc.GetStringResponse();
                try
                {
                    var data = SimpleJson.SimpleJson.DeserializeObject<LicenseData>(response);
                    // FromBase64String throws on malformed input. That exception, like a JSON
                    // error, is caught below and becomes a "Received Corrupted License Data"
                    // message.
                    data.data = DecodeFrom64(data.data);
                    status = data;
                }
                catch (Exception exc)
                {
                    status = "Received Corrupted License Data: " + exc.Message;
                }
            }

            if (RequestCompleteEvent != null)
            {
                RequestCompleteEvent(wcc, status);
            }

            // Removal comes after the event, so handlers still see the connection registered in
            // _services.
            _services.Remove(wcc.Id);
        }

        /// <summary>
        /// Get one or more new license ids
        /// </summary>
        /// <param name="quantity">1 or more</param>
        /// <returns>id of the request</returns>
        public int ReserveNewLicenses(int quantity)
        {
            // Reserves quantity license ids. The source sent is the local operating-system user
            // name.
            WebCloudConnection wcc = NewConnection(WebServer.ServiceType.ReserveNewLicense);

            wcc.NVC.Add("cid", "YOUR_CLIENT_ID");
            wcc.NVC.Add("source", Environment.UserName);
            wcc.NVC.Add("qty", quantity.ToString());

            int id = wcc.Start("reserve", "", OnReserveLicense);
            return id;
        }

        private void OnReserveLicense(WebCloudConnection wcc)
        {
            // Stays null when the status is not OK or the JSON cannot be parsed.
            object data = null;
            if (wcc.StatusCode == HttpStatusCode.OK)
            {
                string response = wcc.GetStringResponse();
                try
                {
                    data = SimpleJson.SimpleJson.DeserializeObject<ReserveNewLicenseData>(response);
                }
                catch (Exception)
                { 
                }
            }

            if (RequestCompleteEvent != null)
            {
                RequestCompleteEvent(wcc, data);
            }

            _services.Remove(wcc.Id);
        }

        public int UploadLicense(
            string licId,
            string firstName,
            string lastName,
            string email,
            string country,
            int appCode,
            string expire,
            string license,
            bool notifyClient,
            int numPublishCredits)
        {
            // Sends a full license record. The license text is Base64-encoded first, and the reply
            // is handled by OnUploadLicense.
            WebCloudConnection wcc = NewConnection(WebServer.ServiceType.UploadLicense);

            // encode license into base64
            string license64 = EncodeTo64(license);

            wcc.NVC.Add("cid", "YOUR_CLIENT_ID");
            wcc.NVC.Add("licid", licId);
            wcc.NVC.Add("fn", firstName);
            wcc.NVC.Add("ln", lastName);
            wcc.NVC.Add("email", email);
            wcc.NVC.Add("country", country);
            wcc.NVC.Add("appcode", appCode.ToString());
            wcc.NVC.Add("expire", expire);
            wcc.NVC.Add("license", license64);
            // Booleans go over the wire as "1" or "0".
            wcc.NVC.Add("notifyclient", notifyClient ? "1" : "0");
            wcc.NVC.Add("pubcredits", numPublishCredits.ToString());

            int id = wcc.Start("add", "", OnUploadLicense);
            return id;
        }

        private void OnUploadLicense(WebCloudConnection wcc)
        {
            // A non-OK reply yields an empty string here, unlike OnFulfillPending, which passes
            // the status description.
            string response = string.Empty;
            if (wcc.StatusCode == HttpStatusCode.OK)
            {
                response = wcc.GetStringResponse();
            }

            if (RequestCompleteEvent != null)
            {
                RequestCompleteEvent(wcc, response);
            }

            _services.Remove(wcc.Id);
        }

        public int CreateCertificates(string reseller, string product, int appCode, bool isPrePaid, int[] licenseNumbers)
        {
            WebCloudConnection wcc = NewConnection(WebServer.ServiceType.CreateCertificate);

            wcc.NVC.Add("cid", "YOUR_CLIENT_ID");
            wcc.NVC.Add("reseller", reseller);
            wcc.NVC.Add("product", product);
            wcc.NVC.Add("appcode", appCode.ToString());
            wcc.NVC.Add("prepaid", isPrePaid ? "1" : "0");
            // Ids are joined with spaces. For example, {101, 102} becomes "101 102", and an empty
            // array sends "".
            wcc.NVC.Add("licids", string.Join(" ", licenseNumbers));

            int id = wcc.Start("createcerts", "", OnCreateCertificates);
            return id;
        }

        private void OnCreateCertificates(WebCloudConnection wcc)
        {
            // Null on a non-OK status or a parse failure, otherwise a CertificateData with the
            // serial numbers.
            object data = null;
            if (wcc.StatusCode == HttpStatusCode.OK)
            {
                string incomingResponse = wcc.GetStringResponse();
                try
                {
                    data = SimpleJson.SimpleJson.DeserializeObject<CertificateData>(incomingResponse);
                }
                catch (Exception)
                {
                }
            }

            if (RequestCompleteEvent != null)
            {
                RequestCompleteEvent(wcc, data);
            }

            _services.Remove(wcc.Id);
        }

        public int ListPendingCertificates()
        {
            WebCloudConnection wcc = NewConnection(WebServer.ServiceType.ListPendingCertificates);

            wcc.NVC.Add("cid", "YOUR_CLIENT_ID");

            int id = wcc.Start("listpending", "", OnListCertificates);
            return id;
        }

        private void OnListCertificates(WebCloudConnection wcc)
        {
            // Null on failure. On success, pending holds the certificates returned.
            object data = null;
            if (wcc.StatusCode == HttpStatusCode.OK)
            {
                string response = wcc.GetStringResponse();
                try
                {
                    data = SimpleJson.SimpleJson.DeserializeObject<CertificateList>(response);
                }
                catch (Exception)
                {
                }
            }

            if (RequestCompleteEvent != null)
            {
                RequestCompleteEvent(wcc, data);
            }

            _services.Remove(wcc.Id);
        }

        public int FulfillPendingCertificate(string code, int licid)
        {
            WebCloudConnection wcc = NewConnection(WebServer.ServiceType.FulfillCertificate);

            wcc.NVC.Add("cid", "YOUR_CLIENT_ID");
            wcc.NVC.Add("code", code);
            wcc.NVC.Add("licid", licid.ToString());

            int id = wcc.Start("fulfillpending", "", OnFulfillPending);
            return id;
        }

        private void OnFulfillPending(WebCloudConnection wcc)
        {
            // The context is the status description on failure, or the raw response body on OK.
            object data = wcc.StatusDescription;
            if (wcc.StatusCode == HttpStatusCode.OK)
            {
                data = wcc.GetStringResponse();
            }

            if (RequestCompleteEvent != null)
            {
                RequestCompleteEvent(wcc, data);
            }

            _services.Remove(wcc.Id);
        }

        private WebCloudConnection NewConnection(WebServer.ServiceType serviceType)
        {
            // The connection is registered under the current id before _nextId is incremented, so
            // the id returned by Start-calling methods and the dictionary key match.
            WebCloudConnection wcc = new WebCloudConnection(_nextId, serviceType, serviceType.ToString(), _serviceUrl, false);
            _services.Add(_nextId, wcc);
            _nextId++;
            return wcc;
        }

        private static string EncodeTo64(string toEncode)
        {
            // Encoding.Unicode is UTF-16 little-endian. For example, "A" becomes the bytes 41 00,
            // which encode to "QQA=".
            byte[] toEncodeAsBytes
                  = System.Text.Encoding.Unicode.GetBytes(toEncode);
            string returnValue
                  = System.Convert.ToBase64String(toEncodeAsBytes);
            return returnValue;
        }

        private static string DecodeFrom64(string encodedData)
        {
            // The inverse of EncodeTo64. The input must be Base64 of UTF-16 bytes, or the decoded
            // text will not match what was sent.
            byte[] encodedDataAsBytes
                = System.Convert.FromBase64String(encodedData);
            string returnValue =
               System.Text.Encoding.Unicode.GetString(encodedDataAsBytes);
            return returnValue;
        }
    }
}
