/*
 * A combo box that lets the user pick a track plot mode, writes the chosen mode into the track
 * list's player settings, and redraws the plot; Initialize must run before selections take effect.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View
{
    class PlotModeCombo : ComboBox
    {
        private TrackDataList _tdList;
        private Control _trackPlot;

        public PlotModeCombo()
        {
        }

        public void Initialize(TrackDataList trackDataList, Control trackPlot)
        {
            Items.Clear();
            Items.AddRange(new string[] { "None", "Short", "Leader", "Long", "Full Path" });
            // Set while _tdList is still null on the first call, so the change handler writes
            // nothing back.
            SelectedIndex = (int)PlayerSettings.ePlotMode.LongTail;
            _tdList = trackDataList;
            _trackPlot = trackPlot;

            // The item list's order must match the ePlotMode values, since the index is cast
            // straight to the enum.
            SelectedIndex = (int)_tdList.PlayerSettings.PlotMode;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);

            // The index is -1 when nothing is selected, for example after Items.Clear.
            if (SelectedIndex != -1 && _tdList != null)
            {
                _tdList.PlayerSettings.PlotMode = (PlayerSettings.ePlotMode)SelectedIndex;
                _trackPlot.Invalidate();
            }
        }
    }
}
