using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Microsoft.Win32;
using System.Collections.Specialized;
using System.Reflection;
using SelnoRa.Framework;
using SelnoRa.Framework.Modules;
using System.Diagnostics;

namespace SelnoRa.Model {
	/// <summary>
	/// Generate an error report
	/// </summary>
	public class WebReportError {

		/// <summary>
		/// Version dots become underscores to form a single path segment, e.g. "2.1.3" gives
		/// "2_1_3".
		/// </summary>
		private static string _url = WebServer.WebSecureUrl + "update/error_report/WIN/"
				+ WebClientId.VersionString.Replace('.', '_');

		/// <summary>
		/// Create a report from an excption, plus description and user email if present
		/// </summary>
		public static string GenerateReport(Exception exception, string description, string email) {

			WebClientId webClientId = WebClientId.Instance();

			// Seconds resolution: two reports in the same second share a file, and append mode
			// adds the second to the first.
			string now = DateTime.Now.ToString( "dd-MM-yyyy HHmmss", TtMath.DateTimeFormat );
			string reportFilepath = TrackLibrary.ErrorDir + "ErrorReport_" + now + ".txt";

			using( StreamWriter writer = new StreamWriter( reportFilepath, true, Encoding.UTF8 ) ) {

				writer.WriteLine( "TrackTracker problem report " + now );
				// %UPGRADE_MESSAGE% and %LICENSE% are written as literal text; nothing in this
				// method fills them.
				writer.WriteLine( "Version: " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + " %UPGRADE_MESSAGE%" );
				writer.WriteLine( "Client: " + webClientId.ClientId.ToString() );
				writer.WriteLine( "Lic: %LICENSE%" );
				string[] modules = Modules.CurrentLicensedFeatureNames(Register.AppCode);
				writer.WriteLine("Modules: " + string.Join(", ", modules));

				if( !string.IsNullOrEmpty( email ) ) {
					writer.WriteLine( "Email: " + email );
				}
				writer.WriteLine();

				writer.WriteLine( "Description:" );
				writer.WriteLine( description );

				if( exception != null ) {
					// The message comes from the innermost exception, while the trace shows the
					// whole chain.
					Exception baseException = exception.GetBaseException();
					writer.WriteLine();
					writer.WriteLine( "Exception Message:" );
					writer.WriteLine( baseException.Message );
					writer.WriteLine();
					writer.WriteLine( "Stack Trace:" );
					writer.WriteLine( exception.ToString() );
				}
			}

			return reportFilepath;
		}

		/// <summary>
		/// Return an array of files ready to send
		/// </summary>
		static public string[] ListReports() {
			// The pattern must match the names GenerateReport makes, or reports are never sent or
			// deleted.
			return Directory.GetFiles( TrackLibrary.ErrorDir, "ErrorReport_*.txt", SearchOption.TopDirectoryOnly );
		}

		/// <summary>
		/// Send the set of error reports, delete if all reports sent.
		/// </summary>
		static public bool SendReports() {
			// Returns false if any report fails; sent reports are still deleted, and failed ones
			// stay for a later attempt.
			bool success = true;
			string[] reportPaths = ListReports();
			foreach( string reportPath in reportPaths ) {
				if( SendReport( reportPath ) ) {
					// success, delete the report
					try {
						File.Delete( reportPath );
					} catch( Exception ) {
						// nothing we can do
					}
				} else {
					// failure
					success = false;
				}
			}
			return success;
		}

		/// <summary>
		/// Delete reports regardless, e.g. if user refuses to send
		/// </summary>
		static public void DeleteReports() {
			string[] reportPaths = ListReports();
			foreach( string reportPath in reportPaths ) {
				try {
					File.Delete( reportPath );
				} catch( Exception ) {
					// nothing we can do
				}
			}
		}

		/// <summary>
		/// Send one error report
		/// </summary>
		static public bool SendReport( string reportPath ) {

			string report = "empty";

			// Opened outside the try, so a missing or locked file throws to the caller instead of
			// returning false.
			using( StreamReader reader = new StreamReader( reportPath ) ) {
				report = reader.ReadToEnd();
			}

			try {
				WebClient webClient = new WebClient();
				webClient.Headers.Add( "Content-Type", "application/x-www-form-urlencoded" );
				webClient.Encoding = Encoding.UTF8;

				NameValueCollection parameters = new NameValueCollection();
				parameters.Add( "name", Path.GetFileName( reportPath ) );
				parameters.Add( "report", report );
				parameters.Add( "lic", Register.Id );

				byte[] response = webClient.UploadValues( _url, "POST", parameters );
				string responseString = Encoding.UTF8.GetString( response );
				// Only the exact body "ok" counts as delivered; anything else keeps the file.
				if( responseString == "ok" ) {
					return true;
				}
			} catch( Exception ) {
				// fail silently
			}
			return false;
		}
	}
}
