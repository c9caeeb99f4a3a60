/*
 * Callbacks for reporting load errors, finished downloads and loaded trackee data.
 */
namespace SelnoRa.Model
{
    public interface IGpsDataProgress
    {
        void LoadError(string error);
        bool DownloadComplete();
        bool LoadedTrackData(Trackee trkee);
    }

}
