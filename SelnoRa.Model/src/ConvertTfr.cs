/*
 * Reads and writes a fixed-width track format in which every block is 48 bytes. A header block
 * ends in eight 'T' characters. Two or more blocks follow, holding a 4-character name length and
 * then the UTF-8 trackee name. After that comes one block per track point. ConvertToTrackData and
 * ConvertFromTrackData open the file given to the constructor, wrap it in a gzip inflator or
 * deflator when the extension contains 'z', and pass the stream to ImportTfr or ExportTfr.
 * GetTrackMetaData and ReadGpsData reuse the full import, so every record is read even when only
 * metadata is wanted.
 */
using System;
using System.Collections.Generic;
using System.IO;

using SelnoRa.Framework;

namespace SelnoRa.Model
{
    public class ConvertTfr : IGpsDataConverter
    {
        /// <summary>
        /// The two extensions this converter handles; the constructor's test for a 'z' in the
        /// extension tells them apart.
        /// </summary>
        private static readonly string[] _suffixes = { "tfr", "tfz" };
        private string _tfrFile;
        private bool _isCompressed;

        /// <summary>
        /// Upper bound on points written by ConvertFromTrackData; 0 writes every point.
        /// </summary>
        public int MaxExportRecordCount { get; set; }

        public static string[] SuffixList // "tfr" or "tfz"
        {
            get { return _suffixes; }
        }
	
        // Construct
        public ConvertTfr(string tfrFile)
        {
            _tfrFile = tfrFile;
            // Any extension containing a 'z', in either case, selects gzip handling for both
            // reading and writing.
            _isCompressed = Path.GetExtension(_tfrFile).ToLower().Contains("z");
            MaxExportRecordCount = Settings.MaxExportRecords;
        }

        public TrackData ImportTfr(Stream inStrm, TrackSplitMode splitMode)
        {
            // One reusable 48-byte block buffer; each read fills it whole, and a short read marks
            // the end of the stream.
            var buffer = new byte[48];
            ReadBlock(inStrm, buffer);
            string tag = System.Text.Encoding.UTF8.GetString(buffer, 40, 8);
            // Only the last 8 bytes of the header are checked; the export writes 48 'T'
            // characters, so they always match.
            if (tag != "TTTTTTTT")
            {
                throw new InvalidDataException("Bad Tfr file - bad header: " + tag);
            }
            ReadBlock(inStrm, buffer);
            string recs = System.Text.Encoding.UTF8.GetString(buffer, 0, 48);
            int trackeeLen;
            // The length is the first 4 characters, padded with trailing spaces by the export; an
            // unparsable length makes the whole import return null, which ReadGpsData treats as an
            // empty file.
            if (! Int32.TryParse(recs.Substring(0,4), out trackeeLen))
            {
                return null;
            }
            // Trackee names can exceed 44 characters
            int trackeeParts = NumTrackeeParts(trackeeLen);
            // The first name block gives 44 bytes of name after the 4-char length; later blocks
            // add 48 bytes each and the UTF-8 bytes are cut to the stated length.
            var nameBytes = new byte[48 * trackeeParts];
            // The block already read is name part 0, so the loop reads only parts 1 onward; since
            // there are at least two parts, at least one more block is always consumed before the
            // records start.
            Array.Copy(buffer, 0, nameBytes, 0, 48);
            for (int i = 1; i < trackeeParts; i++ )
            {
                ReadBlock(inStrm, buffer);
                Array.Copy(buffer, 0, nameBytes, 48 * i, 48);
            }
            // The name starts after the 4 length characters, and trackeeLen counts bytes, matching
            // the UTF-8 byte length written by the export.
            string trackee = System.Text.Encoding.UTF8.GetString(nameBytes, 4, trackeeLen);

            var records = new List<LogRecord>();
            int index = 0;
            // A final block shorter than 48 bytes ends the loop and is dropped.
            while (ReadBlock(inStrm, buffer) == 48)
            {
                recs = System.Text.Encoding.UTF8.GetString(buffer , 0 , 48);
                // The second argument is true only for the first record in the file.
                var builder = new LogRecordBuilder(index , index == 0);
                index++;
                // Date and time: 24 chars
                builder.SetDateTime(recs.Substring(0,24));
                // Columns: 0-23 time, 24-34 latitude, 35-45 longitude, 46 point-of-interest flag,
                // and 47 the trailing 'T' written by the export, which is not read here.
                builder.lat = Double.Parse(recs.Substring(24, 11), TtMath.NumberFormat);
                builder.lon = Double.Parse(recs.Substring(35, 11), TtMath.NumberFormat);
                // Any character other than '0' marks a point of interest, though the export writes
                // only '0' or '1'.
                if (recs[46] != '0')
                {
                    builder.Poi = 1;
                }
                records.Add( builder.Build() );
            }
            return new TrackData(TrackData.GpsSource.Cloud, "SelnoRa Cloud" , records, splitMode)
                  { Trackee = new Trackee(trackee) };
        }

        // 48-char buffer at the front carries a tag and trackee name length.
        // Trackee name can exceed 44 characters.  Allow for 44 characters in
        // each extended 48-character buffer, and return the count of 48 chars
        // that are needed.
        private int NumTrackeeParts( int trackeeLen)
        {
            // Ceiling of (4 + length) / 48, raised to at least 2: a 10-byte name gives 14/48 = 0
            // remainder 14, so 1, then 2; a 100-byte name gives 104/48 = 2 remainder 8, so 3
            // blocks.
            int trackeeParts = (4 + trackeeLen) / 48;
            if ((4 + trackeeLen) % 48 != 0)
            {
                trackeeParts++;
            }
            // Even a short name takes two blocks, and import and export both use this same count,
            // so the record blocks stay aligned.
            if (trackeeParts == 1)
            {
                trackeeParts = 2;
            }
            return trackeeParts;
        }

        // Reads until the buffer is full or the stream ends; returns the bytes read.
        private static int ReadBlock(Stream strm, byte[] buffer)
        {
            int total = 0;
            while (total < buffer.Length)
            {
                // Stream.Read may return fewer bytes than requested, so the loop keeps reading
                // until the block is full or Read returns nothing.
                int n = strm.Read(buffer, total, buffer.Length - total);
                if (n <= 0)
                {
                    break;
                }
                total += n;
            }
            return total;
        }

        public void ExportTfr(Stream outStrm, TrackData trkData, int maxRecordCount)
        {
            // Start with 48 T's
            string s = new string('T', 48);
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(s);
            outStrm.Write(buffer, 0, 48);
            // Trackee. Name may be longer than 44 characters.
            string pn = trkData.Trackee.ToString();
            // The name length and block count are measured in UTF-8 bytes, not characters, so
            // multi-byte names are sized correctly.
            byte[] pnBytes = System.Text.Encoding.UTF8.GetBytes(pn);
            int nameParts = NumTrackeeParts(pnBytes.Length);
            // The length prefix is padded to 4 chars, so a name longer than 9999 bytes would shift
            // every later column.
            pn = pnBytes.Length.ToString().PadRight(4).PadRight(48 * nameParts);
            // pn is all ASCII here, so buffer is exactly 48 * nameParts bytes of length digits and
            // spaces before the name bytes overwrite it from offset 4.
            buffer = System.Text.Encoding.UTF8.GetBytes(pn);
            Array.Copy(pnBytes, 0, buffer, 4, pnBytes.Length);
            for (int nameIndex = 0; nameIndex < nameParts; nameIndex++)
            {
                outStrm.Write(buffer, 48 * nameIndex, 48);
            }

            // Each record to be 48
            Track trk = trkData.CurrentTrack;
            int trkSkip = 1; // Number of trackpoints to skip before exporting
            int trkOffs = 0;
            // A maxRecordCount of 0 turns thinning off; otherwise trkSkip is the smallest step
            // that keeps the output within the limit.
            if (maxRecordCount != 0 && maxRecordCount < trk.Count)
            {
                // trkSkip = Ceiling(trk.Count / maxRecordCount)
                trkSkip = trk.Count/maxRecordCount + ((trk.Count % maxRecordCount == 0) ? 0 : 1);
            }
            for (int index = trk.FirstIndex; index <= trk.LastIndex; index++)
            {
                trkOffs++;
                // Only every trkSkip-th point is written, starting with the trkSkip-th one: with
                // trkSkip 4, points FirstIndex+3, +7, +11 and so on are kept, and with trkSkip 1
                // every point is kept.
                if (trkOffs < trkSkip)
                {
                    continue;
                }
                trkOffs = 0;
                LogRecord rec = trk[index];
                // Coordinates are formatted with 8 decimals and then padded or cut to 11
                // characters; for example, 51.12345678 fits exactly, and -123.45678901 becomes
                // -123.456789.
                string recdes = DateUtils.UtcToStringWithMs(rec.utc) +
                      rec.lat.ToString("F8", TtMath.NumberFormat).PadRight(11).Substring(0, 11) +
                      rec.lon.ToString("F8", TtMath.NumberFormat).PadRight(11).Substring(0, 11) +
                      ((rec.Poi == 0) ? "0" : "1") + "T";
                buffer = System.Text.Encoding.UTF8.GetBytes(recdes);
                // The two coordinate columns and the two flag characters make 24, so the time
                // string must also be 24 bytes for a 48-byte block; anything else stops the export
                // partway through the stream.
                if (buffer.Length != 48)
                {
                    throw new InvalidProgramException("Expected 48 bytes, got " + buffer.Length);
                }
                outStrm.Write(buffer, 0, 48);
            }
        }

        #region IGpsImporter
        public GpsSourceType SourceType 
        {
            get
            {
                return _isCompressed ? GpsSourceType.TFZ : GpsSourceType.TFR;
            }
        }

        public TrackData ConvertToTrackData(TrackSplitMode splitMode)
        {
            TrackData trkData = null;
            // FileShare.Read lets other readers open the file while it is being imported.
            using (FileStream inStrm = new FileStream(_tfrFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (_isCompressed)
                {
                    using (Stream ugzstrm = GzipStreamFactory.CreateInflator(inStrm))
                    {
                        trkData = ImportTfr(ugzstrm, splitMode);
                    }
                }
                else
                {
                    trkData = ImportTfr(inStrm, splitMode);
                }
            }
            return trkData;
        }

        public TrackMetaData GetTrackMetaData()
        {
            var metaData = new TrackMetaData();
            // A throwaway list receives the records; only the metadata is returned.
            ReadGpsData(metaData, new List<LogRecord>());
            return metaData;
        }

        public void ReadGpsData(TrackMetaData metaData, List<LogRecord> records)
        {
            records.Clear();
            // A null result, from an unparsable name length, leaves records empty and metaData
            // unchanged.
            TrackData trkData = ConvertToTrackData(TrackSplitMode.NoSplit);
            if (trkData == null)
                return;
            records.AddRange(trkData.Records);
            metaData.Trackee = trkData.Trackee.ToString();
            metaData.Count = records.Count;
            foreach (LogRecord rec in records)
                metaData.Bounds.AddLatLon(rec.lat, rec.lon);
            if (records.Count > 0)
            {
                // Start and end times come from the first and last records in file order; no
                // sorting is done.
                metaData.FirstTimeUtc = metaData.StartTimeUtc = records[0].utc;
                metaData.LastTimeUtc = records[records.Count - 1].utc;
            }
        }
        #endregion

        #region IGpsExporter
        public void ConvertFromTrackData(TrackData trackData)
        {
            // FileMode.Create truncates any existing file before writing.
            using (FileStream outStrm = new FileStream(_tfrFile, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                if (_isCompressed)
                {
                    // The nested using disposes the deflating stream while the file stream is
                    // still open, before the outer using closes the file.
                    using (Stream gzstrm = GzipStreamFactory.CreateDeflator(outStrm))
                    {
                        ExportTfr(gzstrm, trackData, MaxExportRecordCount);
                    }
                }
                else
                {
                    ExportTfr(outStrm, trackData, MaxExportRecordCount);
                }
            }
        }

        public bool CanConvertFromTrackData() { return true; }
        #endregion
    }
}
