using System;
using System.Diagnostics;
using System.IO;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Describes a logger track file on disk: its start time, its length and the trackee.
    /// </summary>
    public class RawTrack
    {
        #region Public Properties
        public string FilePath { get; private set; } // location of raw GPX file
        public DateTime FirstTime { get; set; } // what loggerTime time the raw track started at
        public TimeSpan Duration { get; set; } // how long is the raw track file
        public int Batch { get; set; } // to support downloader/uploader
        public bool Uploaded { get; set; } // to support downloader/uploader
        public bool Downloaded { get; set; } // to suppor downloader/uploader

        private Trackee _trkee;
        public Trackee Trackee 
        {
            get
            {
                return _trkee;
            }
            set
            {
                // Renames the file only when a different trackee replaces an existing one. The
                // first assignment keeps FilePath as given.
                if (_trkee != null && value != null && value.Name != _trkee.Name)
                {
                    // we need to (re)name the raw track file. We do it based on loggerTime start time.
                    FilePath = TrackLibrary.LoadedTrackPath(FirstTime, value.Name);
                }
                _trkee = value;
            }
        }

        public string Name
        {
            get
            {
                // If the file was not recognised, FilePath is null and this returns null.
                return Path.GetFileNameWithoutExtension(FilePath);
            }
        }
        #endregion

        #region Create
        public RawTrack(string trackFile)
        {
            FilePath = null;
            Batch = 0;
            Uploaded = false; // init these false so we reupload old files after a crash/exit
            Downloaded = false; // codebase upgrades
            // Only CSV loggers are read. For any other file, FilePath stays null and FirstTime,
            // Duration and Trackee keep their defaults.
            if (File.Exists(trackFile))
            {
                GpsSourceType type = ConverterFactory.GetGpsSourceType(trackFile);
                if (type == GpsSourceType.CSV)
                {
                    FilePath = trackFile;
                    ConvertCsv cc = new ConvertCsv(trackFile);   
                    TrackMetaData metaData = cc.GetTrackMetaData();
                    // Times are kept in local time, and the stored file name is derived from them.
                    this.FirstTime = metaData.FirstTimeUtc.ToLocalTime();
                    this.Duration = metaData.LastTimeUtc - metaData.FirstTimeUtc;
                    // Trackee is set after FilePath, and _trkee was null until now, so the
                    // original file path is kept.
                    this.Trackee = new Trackee(metaData.Trackee);
                    return;
                }
            }
            Trace.WriteLine("unexpected raw track file: " + trackFile);
        }
        public RawTrack(Trackee trackee, Track track)
        {
            // Trackee must be set before FilePath because the setter's rename branch does not
            // apply here. The path is then built explicitly.
            this.FirstTime = track[track.FirstIndex].utc.ToLocalTime();
            this.Duration = track[track.LastIndex].utc.Subtract(track[track.FirstIndex].utc);
            this.Trackee = trackee;
            this.FilePath = TrackLibrary.LoadedTrackPath(FirstTime, trackee.Name);
            this.Batch = 0;
            this.Uploaded = false;
            this.Downloaded = false;
        }
        #endregion
    }
}
