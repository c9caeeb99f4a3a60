using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    /// <summary>
    /// Class that contains a list of all the RawTrack contained in files.
    /// This file knows where all the raw files lives.
    /// </summary>
    public class RawTracks
    {
        private int _lastBatch = 0;
        private bool _holdBatch = false;

        public RawTracks()
        {
            LoadMetadata();
            LoadTracks();
        }
        
        /// <summary>
        /// Save the uploaded and downloaded track metadata
        /// </summary>
        public void SaveMetadata()
        {
            // Both sets are rebuilt from the current flags, so tracks deleted from the list drop
            // out of the metadata. A track that is both uploaded and downloaded is saved only as
            // uploaded.
            _uploaded.Clear();
            _downloaded.Clear();
            foreach (RawTrack rawTrack in _tracks)
            {
                string file;
                if (rawTrack.Uploaded || rawTrack.Downloaded)
                {
                    file = Path.GetFileName(rawTrack.FilePath);
                    if (rawTrack.Uploaded)
                        _uploaded.Add(file);
                    else
                        _downloaded.Add(file);
                }
            }

            string filepath = Path.Combine(TrackLibrary.LoadedTracksDir, "RawTrackMetadata.xml");
            try
            {
                using (XmlWriter writer = XmlWriter.Create(filepath))
                {
                    writer.WriteStartElement("RawTracks");
                    foreach (string file in _uploaded)
                    {
                        writer.WriteElementString("uploaded", file);
                    }
                    foreach (string file in _downloaded)
                    {
                        writer.WriteElementString("downloaded", file);
                    }
                    writer.WriteEndElement();
                }
            }
            catch (Exception)
            {
                // Do not care, fail quietly
            }
        }

        /// <summary>
        /// Load the uploaded and downloaded track metadata
        /// </summary>
        private void LoadMetadata()
        {
            _uploaded.Clear();
            _downloaded.Clear();
            string filepath = Path.Combine(TrackLibrary.LoadedTracksDir, "RawTrackMetadata.xml");
            // Metadata has to be loaded before the tracks, because AddTrack reads the flags from
            // these sets.
            if (!File.Exists(filepath))
            {
                return;
            }

            try
            {
                using (XmlReader reader = XmlReader.Create(filepath))
                {
                    reader.Read();
                    while (!reader.EOF)
                    {
                        if (reader.IsStartElement() && (reader.Name == "uploaded"))
                        {
                            // ReadElementContentAsString moves the reader past the element, so
                            // Read is called only in the other branch.
                            _uploaded.Add(reader.ReadElementContentAsString());
                        }
                        else if (reader.IsStartElement() && (reader.Name == "downloaded"))
                        {
                            _downloaded.Add(reader.ReadElementContentAsString());
                        }
                        else
                        {
                            reader.Read();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Do not care, start again
                File.Delete(filepath);
            }
        }

        /// <summary>
        /// Load all the raw tracks from the standard place.
        /// Start with the last ones.
        /// </summary>
        private void LoadTracks()
        {
            _tracks.Clear();
            if (Directory.Exists(TrackLibrary.LoadedTracksDir))
            {
                string[] files = Directory.GetFiles(TrackLibrary.LoadedTracksDir, "*.csv");
                // Sorting and then reversing adds the files newest-first when the names sort by
                // time. All loaded files take the current batch number, which is 0 at start-up.
                Array.Sort(files);

                foreach (string file in files.Reverse())
                {
                    AddTrack(file);
                }
            }
        }

        public int LastBatch
        {
            get
            {
                return _lastBatch;
            }
        }

        /// <summary>
        /// While a batch is held, every added track shares one batch number until CompleteBatch is
        /// called.
        /// </summary>
        public void StartBatch()
        {
            _lastBatch++;
            _holdBatch = true;
        }

        public void CompleteBatch()
        {
            _holdBatch = false;
        }

        // Number of tracks in the list
        public int Count
        {
            get
            {
                return _tracks.Count;
            }
        }

        /// <summary>
        /// Add an existing track from file to the list.
        /// </summary>
        /// <param name="file"></param>
        public void AddTrack(string file)
        {
            // Check the file is not rubbish
            RawTrack rawTrack = new RawTrack(file);
            // RawTrack leaves FilePath null for a file it cannot read. Such a file is silently
            // ignored.
            if (rawTrack.FilePath != null)
            {
                AddTrack(rawTrack);
            }
        }

        /// <summary>
        /// Add tracks to the lits from a list of TrackData
        /// </summary>
        public void AddTracksFromTrackData(TrackData trackData, TrackSplitMode splitMode = TrackSplitMode.AutoSplit)
        {
            if (trackData.Records.Count == 0)
            {
                return;
            }

            // Outside a held batch, each call opens a new batch.
            if (!_holdBatch)
            {
                _lastBatch++;
            }

            // Convert to one TrackData per split distance as required
            TrackData td = trackData;
            if (splitMode != TrackSplitMode.None)
            {
                td = new TrackData(trackData.Source, trackData.GpsFile, trackData.Records, splitMode);
                td.Trackee = trackData.Trackee;
            }

            // Add each track
            for (int i = 0; i < td.TrackCount; i++)
            {
                AddTrack(td, i); 
            }
        }

        /// <summary>
        /// Add tracks to the lits from a list of TrackData
        /// </summary>
        public void AddTracksFromTrackDataList(TrackDataList tdList, TrackSplitMode splitMode)
        {
            if (tdList.Count == 0)
            {
                return;
            }

            // Each nested call increments again, so decrementing first keeps the whole list in the
            // one batch opened here.
            if (!_holdBatch)
            {
                _lastBatch++;
            }

            // Add each track
            for (int i = 0; i < tdList.Count; i++)
            {
                TrackData td = tdList[i];
                if (!_holdBatch && td.Records.Count != 0)
                {
                    _lastBatch--;
                }
                AddTracksFromTrackData(td, splitMode);
            }
        }

        /// <summary>
        /// Add a track to the list from trackdata
        /// </summary>
        /// <param name="trackData"></param>
        /// <param name="trackIndex"></param>
        private void AddTrack(TrackData trackData, int trackIndex)
        {
            Track track = trackData[trackIndex];
            RawTrack rawTrack = new RawTrack(trackData.Trackee, track);
            if (trackData.Source == TrackData.GpsSource.Cloud)
            {
                rawTrack.Downloaded = true;
            }

            // The track is written out as CSV at the RawTrack's path before it is listed.
            ConvertCsv convert = new ConvertCsv(rawTrack.FilePath);
            trackData.CurrentTrackIndex = trackIndex;
            convert.ConvertFromTrackData(trackData);

            AddTrack(rawTrack);
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="rawTrack"></param>
        private void AddTrack(RawTrack rawTrack)
        {
            rawTrack.Batch = _lastBatch;
            string file = Path.GetFileName(rawTrack.FilePath);
            // Stored metadata takes effect through the file name only, so renamed files lose their
            // flags.
            if (_uploaded.Contains(file))
            {
                rawTrack.Uploaded = true;
            }
            else if (_downloaded.Contains(file))
            {
                rawTrack.Downloaded = true;
            }

            _tracks.Add(rawTrack);
        }

        /// <summary>
        /// Delete the track - both file and from the list
        /// </summary>
        /// <param name="file"></param>
        public void DeleteTrack(string file)
        {
            try
            {
                // If the delete throws, the entry stays in the list. Only the first entry with a
                // matching path is removed.
                File.Delete(file);

                // And from the list
                for (int ix = 0; ix < _tracks.Count; ix++)
                {
                    if (_tracks[ix].FilePath == file)
                    {
                        _tracks.RemoveAt(ix);
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // Perhaps in use, but continue
            }
        }

        // Select and sort entries according to criteria
        public IList<RawTrack> SelectTracks(bool filterLastBatch, bool filterByDate, DateTime date, string search)
        {
            // List all the tracks, forming the array of indices taking the criteria into account
            List<RawTrack> entries = new List<RawTrack>();
            // search must not be null. The comparison is case-insensitive through ToLower.
            string comp = search.ToLower();

            foreach (RawTrack rawTrack in _tracks)
            {
                // With filterLastBatch set, the date and search criteria are ignored.
                if (filterLastBatch)
                {
                    // Not a batch download for this one. Should not happen in a usual environment
                    if (rawTrack.Batch == 0)
                        continue;

                    // Only the last batch downloaded applies
                    if (rawTrack.Batch == _lastBatch)
                    {
                        entries.Add(rawTrack);
                        continue;
                    }
                }
                else
                {
                    // See if the filter date applies
                    if (filterByDate && (rawTrack.FirstTime.Date != date))
                    {
                        continue;
                    }

                    // See if the search string and date apply
                    if (comp.Length == 0 ||
                        rawTrack.Trackee.Name.ToLower().Contains(comp) ||
                        rawTrack.Trackee.Details.ToLower().Contains(comp))
                    {
                        entries.Add(rawTrack);
                    }
                }
            }

            return entries;
        }

        // The tracks that have been loaded
        private List<RawTrack> _tracks = new List<RawTrack>();

        private HashSet<string> _uploaded = new HashSet<string>();
        private HashSet<string> _downloaded = new HashSet<string>();
    }
}
