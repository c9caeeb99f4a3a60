using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.IO;
using System.Text;

namespace Krystalware.UploadHelper {
	/// <summary>
	/// Static helpers only, so the constructor is private.
	/// </summary>
	public class HttpUploadHelper {
		#region Constructor
		private HttpUploadHelper() { }
		#endregion

		#region Upload
		/// <summary>
		/// Uploads the HTTP request with the specified request, files, and form data.
		/// </summary>
		/// <param name="url">The url.</param>
		/// <param name="files">The files.</param>
		/// <param name="form">The form.</param>
		/// <returns>A string representing the HTTP response.</returns>
		public static string Upload(string url, UploadFile[] files, NameValueCollection form) {
			HttpWebResponse response = Upload((HttpWebRequest)HttpWebRequest.Create(url), files, form);

			using(Stream s = response.GetResponseStream()) {
				using(StreamReader sr = new StreamReader(s)) {
					return sr.ReadToEnd();
				}
			}
		}

		/// <summary>
		/// Uploads the HTTP request with the specified request.
		/// </summary>
		/// <param name="req">The req.</param>
		/// <param name="files">The files.</param>
		/// <param name="form">The form.</param>
		/// <remarks>
		/// The form values and files to upload are passed in as a request header Mime part.
		/// </remarks>
		public static HttpWebResponse Upload(HttpWebRequest req, UploadFile[] files, NameValueCollection form) {
			System.Collections.Generic.List<MimePart> mimeParts = new System.Collections.Generic.List<MimePart>();

			try {
				foreach(string key in form.AllKeys) {
                    StringMimePart part = new StringMimePart();
					part.Headers["Content-Disposition"] = "form-data; name=\"" + key + "\"";
					part.StringData = form[key];
					mimeParts.Add(part);
				}

				int j = 0;
				foreach(UploadFile file in files) {
					StreamMimePart part = new StreamMimePart();

					// Files without a field name are named file0, file1 and so on in order, and
					// the name is written back into the UploadFile.
					if(string.IsNullOrEmpty(file.FieldName))
						file.FieldName = "file" + j++;

					part.Headers["Content-Disposition"] = "form-data; name=\"" + file.FieldName + "\"; filename=\"" + file.FileName + "\"";
					part.Headers["Content-Type"] = file.ContentType;
					part.SetStream(file.Data);
					mimeParts.Add(part);
				}


				// The boundary comes from the current tick count in hex.
				string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
				req.ContentType = "multipart/form-data; boundary=" + boundary;
				req.Method = "POST";


				// size of mime content
				long len = 0;
                byte[] bpostfix = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
                
                foreach(MimePart part in mimeParts) {
					len += part.GenerateHeaderFooterData(boundary);
                }
                req.ContentLength = len + bpostfix.Length;					// Data body


                // Part data is copied in 8 KB chunks.
                byte[] buffer = new byte[8192];
                byte[] bseperator = Encoding.UTF8.GetBytes("\r\n");

				using(Stream rs = req.GetRequestStream()) {
					int read;
					foreach(MimePart part in mimeParts) {
					    rs.Write(part.Header, 0, part.Header.Length);
					    while((read = part.Data.Read(buffer, 0, buffer.Length)) > 0) {
				            rs.Write(buffer, 0, read);
					    }
					    // Each part is disposed as soon as it has been sent. On any failure the
					    // catch disposes every part.
					    part.Dispose();
					    rs.Write(bseperator, 0, bseperator.Length);
					}
                    rs.Write(bpostfix, 0, bpostfix.Length);
				}
				return (HttpWebResponse)req.GetResponse();
			} catch(Exception ex) {
                foreach(MimePart part in mimeParts) {
                    part.Dispose();
                }
                throw ex;
			}
		}
		#endregion
	}
}
