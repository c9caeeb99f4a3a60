using System.Windows.Forms;

namespace SelnoRa.View
{
    /// <summary>
    /// The second version of the Create Races panel. Only the declaration TrackLoader needs is here
    /// so far; the panel itself is still to come.
    /// </summary>
    public class CreateRaces2 : UserControl, ITrackLoaderPanel
    {
        public CreateRaces2(RaceEditor raceEditor, TrackLoader.PanelType nextPanel)
        {
        }

        public TrackLoader.PanelType Type { get { return TrackLoader.PanelType.CreateRaces2; } }
        public TrackLoader.PanelGroup Group { get { return TrackLoader.PanelGroup.RaceEditor; } }

        public void Cleanup()
        {
            Dispose();
        }
    }
}
