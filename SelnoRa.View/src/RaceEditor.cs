using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Go-between from the race editor panels to the Track Loader window that holds them.
    /// </summary>
    public class RaceEditor
    {
        private readonly TrackLoader _trackLoader;

        public RaceEditor(TrackLoader trackLoader)
        {
            _trackLoader = trackLoader;
        }

        public TrackLoader TrackLoader { get { return _trackLoader; } }
        public TrackDataList TrackDataList { get { return _trackLoader.TrackDataList; } }
        public TrackLibrarian TrackLibrarian { get { return _trackLoader.TrackLibrarian; } }
        internal TrackPlotter TrackPlotter { get { return _trackLoader.TrackPlotter; } }

        public void ShowPanel(TrackLoader.PanelType panel)
        {
            _trackLoader.ShowPanel(panel);
        }

        /// <summary>
        /// A race editor panel was pushed over another one, which PopPanel brings back.
        /// </summary>
        public bool HasSavedPanel
        {
            get { return _trackLoader.HasSavedPanel(TrackLoader.PanelGroup.RaceEditor); }
        }

        public void PopPanel()
        {
            _trackLoader.RestoreSavedPanel();
        }

        public static TrackLoader.PanelType DefaultPanelType(EventData eventData)
        {
            return eventData == null ? TrackLoader.PanelType.NoRace : TrackLoader.PanelType.EditRace;
        }
    }
}
