/*
 * Reads and writes a track file through one ConvertTtxStream, choosing from the file extension
 * whether to go through gzip. ImportTtx fills a TrackDataList from an XML reader over either the
 * file or its inflated contents. ExportTtx writes one through an XML writer over either a new file
 * or a deflating stream. MetaData and MaxExportRecordCount pass straight through to the stream
 * converter, so they carry over between calls on the same instance.
 */
using System;
using System.Linq;
using System.IO;

using SelnoRa.Framework;


namespace SelnoRa.Model
{
    public class ConvertTtx
    {
        static readonly string[] _suffixes = new string[] { "ttx", "ttz" };

        public static string[] SuffixList
        {
            get
            {
                return _suffixes;
            }
        }

        string _ttxFile;
        bool _isCompressed;
        ConvertTtxStream _ttxStreamConverter;

        public int MaxExportRecordCount
        {
            get { return _ttxStreamConverter.MaxExportRecordCount; }
            set { _ttxStreamConverter.MaxExportRecordCount = value; }
        }

        public ConvertTtx(string ttxFile)
        {
            _ttxFile = ttxFile;
			// Any extension containing "z" counts as compressed: "data.ttz" goes through gzip and
			// "data.ttx" does not. A path with no extension gives an empty string and is read as
			// plain.
			_isCompressed = Path.GetExtension(_ttxFile).ToLower().Contains("z");
            _ttxStreamConverter = new ConvertTtxStream();
        }

        public ConvertTtxStream.TtxMetaData MetaData
        {
            get { return _ttxStreamConverter.MetaData; }
        }

        public void ImportTtx(TrackDataList trackDataList)
        {
            if (_isCompressed)
            {
                using (FileStream fileStream = new FileStream(_ttxFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (Stream inflatedStream = GzipStreamFactory.CreateInflator(fileStream))
                        using (StreamingXmlReader sxr = new StreamingXmlReader(inflatedStream))
                            _ttxStreamConverter.ImportTtx(trackDataList, _ttxFile, false, sxr, TrackData.GpsSource.Import);
            }
            else
            {
                using (StreamingXmlReader sxr = new StreamingXmlReader(_ttxFile))
                    _ttxStreamConverter.ImportTtx(trackDataList, _ttxFile, false, sxr, TrackData.GpsSource.Import);
            }
        }

        public void ExportTtx(TrackDataList tdl)
        {
            StreamingXmlWriter sxw = null;

            if (_isCompressed == true)
            {
                // FileMode.Create overwrites an existing file, and FileShare.None keeps others
                // from opening it while the compressed output is being written.
                using (FileStream fileStream = new FileStream(_ttxFile, FileMode.Create, FileAccess.Write, FileShare.None))
                    using (Stream deflatedStream = GzipStreamFactory.CreateDeflator(fileStream))
                    {
                        sxw = new StreamingXmlWriter(deflatedStream);
                        _ttxStreamConverter.ExportTtx(tdl, sxw);
                        // The writer is closed inside the using blocks, so it is closed before the
                        // deflating stream and the file beneath it are disposed.
                        sxw.Close();
                    }
            }
            else
            {
                sxw = new StreamingXmlWriter(_ttxFile);
                _ttxStreamConverter.ExportTtx(tdl, sxw);
                sxw.Close();
            }
        }
    }
}
