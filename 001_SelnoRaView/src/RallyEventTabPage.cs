using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Framework.Modules;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Tab page that builds and edits a navigation rally event. Only what MainForm uses is here so
    /// far; the rally editing itself is still to come.
    /// </summary>
    internal class RallyEventTabPage : TabPageBase
    {
        private TrackDataList _tdList;
        private TrackLibrarian _trackLibrarian;
        private SaveData _saveData;
        private TrackPlotter _trackPlot;

        public RallyEventTabPage(TabControl tabControl, TabPage tabPage, TrackDataList tdList, TrackLibrarian trackLibrarian,
            SaveData saveData, TrackPlotter trackPlot,
            Label lbRallyEventName, Button btRallyRename, DateTimePicker dtRallyStart, ComboBox cmbRallyInterval,
            Button btRallyAddTurn, Button btRallyAddGate, Button btRallyDeleteLast,
            Label lbRallyCourse, CheckBox cbRallyFinishAtStart, Label lbRallyTask, Label lbRallyLat, Label lbRallyLon,
            Label lbRallyDist, Label lbRallyBearing, Label lbRallyDistTurn,
            Button btRallyApplyLatLong, Button btRallyApplyDistBrng, Button btRallyApplyDistTurn, RadioButton rbTrue, RadioButton rbMagnetic,
            TextBox tbRallyLat, TextBox tbRallyLon, TextBox tbRallyDist, TextBox tbRallyBearing, TextBox tbRallyGateDistFromTurn,
            Button btRallyLay, Button btRallySchedule, Button btRallyRules, Button btSimulate, Button btRallySaveEvent)
            : base(tabControl, tabPage)
        {
            _tdList = tdList;
            _trackLibrarian = trackLibrarian;
            _saveData = saveData;
            _trackPlot = trackPlot;
        }

        public override void TabPageSelected()
        {
            Populate();
        }

        protected override Feature[] Feature()
        {
            return new Feature[] { SelnoRa.Framework.Modules.Feature.LogEdit };
        }

        public void Populate()
        {
        }
    }
}
