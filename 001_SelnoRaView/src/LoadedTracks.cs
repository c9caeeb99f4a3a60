using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// The Track Loader panel listing the loaded tracks. Only the declaration TrackLoader needs is
    /// here so far; the panel itself is still to come.
    /// </summary>
    public class LoadedTracks : UserControl, ITrackLoaderPanel
    {
        public LoadedTracks(TrackLoader trackLoader)
        {
        }

        public TrackLoader.PanelType Type { get { return TrackLoader.PanelType.LoadedTracks; } }
        public TrackLoader.PanelGroup Group { get { return TrackLoader.PanelGroup.TrackLoader; } }

        public void Cleanup()
        {
            Dispose();
        }

        public RawTrack SelectedTrack { get; private set; }

        public void Populate(bool reload)
        {
        }
    }
}
