using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Modeless settings window. Only what MainForm uses is here so far; the settings pages are
    /// still to come.
    /// </summary>
    internal class SettingsDialog : TTForm
    {
        private TrackDataList _tdList;
        private TrackLibrarian _trackLibrarian;
        private TrackeeSchedule _trackeeSchedule;
        private TrackPlotter _trackPlot;
        private SaveData _saveData;

        public SettingsDialog(TrackDataList tdList, TrackLibrarian trackLibrarian, TrackeeSchedule trackeeSchedule,
            TrackPlotter trackPlot, SaveData saveData)
        {
            _tdList = tdList;
            _trackLibrarian = trackLibrarian;
            _trackeeSchedule = trackeeSchedule;
            _trackPlot = trackPlot;
            _saveData = saveData;
            Text = "Settings";
        }
    }
}
