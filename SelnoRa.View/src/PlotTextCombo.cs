/*
 * A drop-down that chooses which text is drawn beside the tracks in a plot. It builds its items
 * from the track data list's player settings and writes each choice back into those settings. It
 * rebuilds its items on the list's data-changed event and invalidates the plot after every
 * selection. For rally events it adds toggle entries for gates and gate labels. Initialize must be
 * called before use, and selection changes are ignored until it is.
 */
using System;
using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View
{
    internal class PlotTextCombo : System.Windows.Forms.ComboBox
    {
        public PlotTextCombo()
        {
        }

        public void Initialize(TrackDataList trackDataList, Control trackPlot)
        {
            _tdList = trackDataList;
            _trackPlot = trackPlot;
            // Each call to Initialize adds another handler, so calling it twice makes Populate run
            // twice per change.
            _tdList.EventDataChangedEvent += new TrackDataList.TrackDataChanged(Populate);
            Populate();
        }

        private void Populate()
        {
            Items.Clear();
            // The position of each item is the index that OnSelectedIndexChanged switches on.
            // Entries 0 and 1 both map to BoatName, and entries 2 to 6 map to the other plot
            // modes.
            Items.AddRange( new string[] {"Name", "Details", "Speed", "VMG Course", "VMG Wind", "Bearing", "All"});
            if (_tdList.EventType == EventData.EventType.LogRally)
            {
                if (_tdList.PlayerSettings.ShowRallyGates)
                {
                    Items.Add("No Gates");
                    if (_tdList.PlayerSettings.ShowRallyGateLabels)
                    {
                        Items.Add("No Labels");
                    }
                    else
                    {
                        Items.Add("Labels");
                    }
                }
                else
                {
                    // Hiding the gates resets labels to shown, so when the gates come back the
                    // label entry reads "No Labels".
                    _tdList.PlayerSettings.ShowRallyGateLabels = true;
                    Items.Add("Show Gates");
                }
            }

            // Setting SelectedIndex here raises OnSelectedIndexChanged, which writes the same
            // settings back and redraws the plot.
            switch (_tdList.PlayerSettings.PlotText)
            {
                case PlayerSettings.ePlotText.BoatName:
                    if (_tdList.PlayerSettings.NameMode == PlayerSettings.eNameMode.Name)
                    {
                        SelectedIndex = 0;
                    }
                    else
                    {
                        SelectedIndex = 1;
                    }
                    break;
                default:
                    // The enum's numeric value is used directly as the item index. It is clamped
                    // to at least 0, so a negative value selects "Name".
                    SelectedIndex = Math.Max(0, (int)_tdList.PlayerSettings.PlotText);
                    break;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // Items.Clear and Populate can change the selection before Initialize has stored the
            // list.
            if (_tdList == null)
                return;
            switch (SelectedIndex)
            {
                case 0:
                    _tdList.PlayerSettings.PlotText = PlayerSettings.ePlotText.BoatName;
                    _tdList.PlayerSettings.NameMode = PlayerSettings.eNameMode.Name;
                    break;
                case 1:
                    _tdList.PlayerSettings.PlotText = PlayerSettings.ePlotText.BoatName;
                    _tdList.PlayerSettings.NameMode = PlayerSettings.eNameMode.Details;
                    break;
                case 2:
                    _tdList.PlayerSettings.PlotText = PlayerSettings.ePlotText.Speed;
                    break;
                case 3:
                    _tdList.PlayerSettings.PlotText = PlayerSettings.ePlotText.VmgCourse;
                    break;
                case 4:
                    _tdList.PlayerSettings.PlotText = PlayerSettings.ePlotText.VmgWind;
                    break;
                case 5:
                    _tdList.PlayerSettings.PlotText = PlayerSettings.ePlotText.Bearing;
                    break;
                case 6:
                    _tdList.PlayerSettings.PlotText = PlayerSettings.ePlotText.All;
                    break;
                // Entries 7 and 8 exist only for rally events, and 7 reads "No Gates" or "Show
                // Gates" depending on the setting. For example, picking "No Gates" clears
                // ShowRallyGates. Populate then relists the items with "Show Gates" and reselects
                // the current plot-text entry, so the toggle item does not stay selected.
                case 7:
                    _tdList.PlayerSettings.ShowRallyGates = !_tdList.PlayerSettings.ShowRallyGates;
                    Populate();
                    break;
                case 8:
                    _tdList.PlayerSettings.ShowRallyGateLabels = !_tdList.PlayerSettings.ShowRallyGateLabels;
                    Populate();
                    break;
            }
            _trackPlot.Invalidate();
        }

        TrackDataList _tdList = null;
        Control _trackPlot = null;
    }
}
