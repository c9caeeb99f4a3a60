using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SelnoRa.Framework;

namespace SelnoRa.Model {
	/// <summary>
	/// Convert from sbp format to TrackData
	/// </summary>
	public class ConvertSbp : IGpsDataConverter {

		// read sbp recorded data file
		// decode sbp format
		// create a TrackData instance

		public static string[] SuffixList { get { return _suffixes; } }
		private static readonly string[] _suffixes = new string[] { "sbp" };

		private const int SbpHeaderLength = 64;
		private const int SbpRecordLength = 32;

		// ------------------------------------------------------------------------------
		// Members
		// ------------------------------------------------------------------------------

		private string _sbpFile;

		public GpsSourceType SourceType { get { return GpsSourceType.SBP; } }

		// ------------------------------------------------------------------------------
		// Construction
		// ------------------------------------------------------------------------------

		public ConvertSbp( string sbpFile ) {
			_sbpFile = sbpFile;
		}

		/// <summary>
		/// Convert the SBP file to TrackMetaData
		/// </summary>
		public TrackMetaData GetTrackMetaData() {
			// read the data file and create meta-information, but can not set the session id
			var metaData = new TrackMetaData();

			List<LogRecord> records = new List<LogRecord>();

			ReadGpsData( metaData, records );


			return metaData;
		}

		public TrackData ConvertToTrackData( TrackSplitMode splitMode ) {
			var metaData = new TrackMetaData();

			List<LogRecord> records = new List<LogRecord>();

			ReadGpsData( metaData, records );

			// An empty or unreadable file gives null rather than an empty TrackData, so callers
			// must check for null.
			if( records.Count == 0 ) {
				return null;
			}
			var trackData = new TrackData( TrackData.GpsSource.File, _sbpFile, records, splitMode ) {
				Trackee = { Name = metaData.Trackee }
			};

			return trackData;
		}

		/// <summary>
		/// Read SBP records into records list and meta-data
		/// </summary>
		public void ReadGpsData( TrackMetaData metaData, List<LogRecord> records ) {
			metaData.Bounds.Initialize();
			records.Clear();
			int index = 0;
			BinaryReader reader = null;
			try {
				// open exclusively to notify if file in use
				reader = new BinaryReader( File.Open( _sbpFile, FileMode.Open, FileAccess.Read, FileShare.None ) );

				// read header
				byte[] buffer = reader.ReadBytes( SbpHeaderLength );

				// The header is read once and never inspected; the loop runs only if a full
				// 64-byte header was present, so a shorter file yields no records.
				while( buffer.Length == SbpHeaderLength ) {

					byte[] record = reader.ReadBytes( SbpRecordLength );
					// A trailing partial record ends the read; only whole 32-byte records are
					// decoded.
					if( record.Length != SbpRecordLength ) {
						break;
					}

					// process the SBP record into a TtLog record
					LogRecord logRecord = ProcessSbpRecord( record, index );
					// Records that fail to build or carry no data are skipped without advancing
					// index, so index counts kept records only and the first kept record sets the
					// start times.
					if( logRecord != null && logRecord.Count > 0 ) {
						records.Add( logRecord );
						if( index == 0 ) {
							// first record
							metaData.FirstTimeUtc = logRecord.utc;
							metaData.StartTimeUtc = logRecord.utc;
						}
						++index;
						metaData.LastTimeUtc = logRecord.utc;
						metaData.Bounds.AddLatLon( logRecord.lat, logRecord.lon );
					}
				}
				// Closed here and again in finally; a second Close on a BinaryReader has no
				// effect.
				reader.Close();
				metaData.Count = index;

				// no session or sailor
				metaData.Trackee = TrackeeFromFilename();

			} catch( Exception ex ) {
				// Any read or decode failure is only traced; records and metaData keep whatever
				// was gathered before the exception, and Count and Trackee stay unset.
				Trace.WriteLine( ex.Message );
			} finally {
				if( reader != null ) {
					reader.Close();
				}
			}
		}

		/// <summary>
		/// Not supported
		/// </summary>
		public void ConvertFromTrackData( TrackData trackData ) {
			throw new NotImplementedException( "SelnoRa does not support creation of SBP files" );
		}

		public bool CanConvertFromTrackData() {
			return false;
		}

		private string TrackeeFromFilename() {

			string filename = Path.GetFileName( _sbpFile );
			// anything before the first '_' is the tracker-id
			int ix = filename.IndexOf( '_' );
			// "boat7_0612.sbp" gives "boat7"; with no '_' the suffix is dropped, so "boat7.sbp"
			// also gives "boat7".
			if( ix != -1 ) {
				return filename.Substring( 0, ix );
			}
			// remove suffix
			int ix2 = filename.LastIndexOf( '.' );
			if( ix2 != -1 ) {
				return filename.Substring( 0, ix2 );
			}
			return filename;

		}

		/// <summary>
		/// Decode one SBP record to create a LogRecord
		/// </summary>
		private LogRecord ProcessSbpRecord( Byte[] sbpRecord, int index ) {

			// extract the datetime from 4 bytes
			LogRecordBuilder logRecordBuilder = new LogRecordBuilder( index, index == 0 );

			uint dateTimeBits = BitConverter.ToUInt32( sbpRecord, 4 );
			int second = (int)((dateTimeBits & 0x0000003f) >> 0);	// Seconds:   6 bits
			int minute = (int)((dateTimeBits & 0x00000FC0) >> 6);	// Minutes:   6 bits
			int hour = (int)((dateTimeBits & 0x0001F000) >> 12);	// Hours:     5 bits
			int day = (int)((dateTimeBits & 0x003E0000) >> 17);	// Days:      5 bits
			// The top 10 bits hold months counted from January 2000; 30 gives year 2002, month 6.
			int monthDays = (int)((dateTimeBits & 0xFFC00000) >> 22);
			// A month count that is a multiple of 12 is December of the year before; a count of 0
			// gives month 0, and DateTime then throws, which ReadGpsData catches and ends the read.
			int month = (monthDays - 1) % 12 + 1;						// Months:    4 bits
			int year = 2000 + (monthDays - 1) / 12;				//	Years:	  10 bits

			logRecordBuilder.utc = new DateTime( year, month, day, hour, minute, second, DateTimeKind.Utc );

			// latitude and longitude
			logRecordBuilder.lat = (double)BitConverter.ToInt32( sbpRecord, 12 ) / 10000000.0;
			logRecordBuilder.lon = (double)BitConverter.ToInt32( sbpRecord, 16 ) / 10000000.0;

			// activity flag, range 0..?
			int activity = BitConverter.ToChar( sbpRecord, 30 );
			if( activity != 0 ) {
				logRecordBuilder.IsStart = true;
			}

			return logRecordBuilder.Build();
		}

	}
}
