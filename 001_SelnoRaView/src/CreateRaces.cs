using System.Windows.Forms;

namespace SelnoRa.View
{
    /// <summary>
    /// The Race Editor panel that creates races from the loaded tracks. Only the declaration
    /// TrackLoader needs is here so far; the panel itself is still to come.
    /// </summary>
    public class CreateRaces : UserControl, ITrackLoaderPanel
    {
        public CreateRaces(RaceEditor raceEditor, TrackLoader.PanelType nextPanel)
        {
        }

        public TrackLoader.PanelType Type { get { return TrackLoader.PanelType.CreateRaces; } }
        public TrackLoader.PanelGroup Group { get { return TrackLoader.PanelGroup.RaceEditor; } }

        public void Cleanup()
        {
            Dispose();
        }
    }
}
