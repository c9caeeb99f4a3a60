using System.Collections.Generic;
using SelnoRa.Framework;

namespace SelnoRa.Model
{
    public enum GpsSourceType
    {
        /// <summary>
        /// Invalid is the default value, so an unset source type reads as Invalid rather than as a
        /// real format.
        /// </summary>
        Invalid,
        CSV,
        GPX,
        VCC,
        NMEA,
        KML,
        SBP,
        TTX, TTZ, // SelnoRa file Xml or Zip compressed!
        TFR,    // TrackPoint - Replay File - ( Down Load)
        TFZ,    // TrackPoint - Zip compressed!
        NONE = Invalid, Ttx = TTX,
    }

    /// <summary>
    /// Tells ConvertToTrackData whether and how to divide the imported records into separate
    /// tracks.
    /// </summary>
    public enum TrackSplitMode
    {
        NoSplit,
        AutoSplit,
        SplitPerDay,
        RawTrack,
        None = NoSplit, Interpolate = NoSplit,
        Standard = AutoSplit, Legs = AutoSplit, AtNewBoat = AutoSplit, Default = AutoSplit, SplitByGpsGap = AutoSplit,
    }

    /// <summary>
    /// Provides methods for converting between GPS data and SelnoRa trackData.
    /// </summary>
    public interface IGpsDataConverter
    {
        /// <summary>
        /// Identifies which file format this converter handles.
        /// </summary>
        GpsSourceType SourceType { get; }

        /// <summary>
        /// Retrieves GPS data meta-data.
        /// </summary>
        TrackMetaData GetTrackMetaData();

        /// <summary>
        /// Converts GPS data to trackData.
        /// </summary>
        TrackData ConvertToTrackData(TrackSplitMode splitMode);

        /// <summary>
        /// Prepares to convert GPS data by reading logger records.
        /// </summary>
        void ReadGpsData(TrackMetaData metaData, List<LogRecord> records);

        /// <summary>
        /// Converts trackdata to GPS data.
        /// </summary>
        void ConvertFromTrackData(TrackData trackData);

        /// <summary>
        /// Returns true if this converter implements ConvertFromTrackData.
        /// </summary>
        bool CanConvertFromTrackData();
        
    }
}
