/*
 * Keeps two chart-type combos in step with a ChartPanel. Both lists are rebuilt from
 * ChartSelection when the track data changes or when the first choice changes. The second list is
 * built without the first chart's type. A choice in either combo is written back to the panel as
 * its plot type. The _inOperation flag stops the combos' own SelectedIndexChanged events from
 * writing back while they are being refilled.
 */
using System;
using System.Windows.Forms;
using SelnoRa.Framework.Modules;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Tab page with two charts picked in two combos; the second chart's list leaves out the
    /// first chart's type.
    /// </summary>
    internal class ChartTabPage : TabPageBase
    {
        private TrackDataList _tdList;
        private ComboBox _cbChart1;
        private ComboBox _cbChart2;
        private ChartPanel _pnChart;
        /// <summary>
        /// True while PopulateCombos refills the lists. Both change handlers return at once while
        /// it is set.
        /// </summary>
        private bool _inOperation;

        public ChartTabPage(TabControl tabControl, TabPage tabPage, TrackDataList trackDataList,
                            ComboBox cbChart1Select, ComboBox cbChart2Select, ChartAxisPanel pnChartY, ChartPanel pnChart)
            : base(tabControl, tabPage)
        {
            _tdList = trackDataList;
            // Custom stats come with the event data, and they add chart types.
            _tdList.TrackDataChangedEvent += PopulateCombos;
            _cbChart1 = cbChart1Select;
            _cbChart2 = cbChart2Select;
            _cbChart1.SelectedIndexChanged += HandleChart1Changed;
            _cbChart2.SelectedIndexChanged += HandleChart2Changed;
            _pnChart = pnChart;
            _pnChart.Initialise(_tdList, pnChartY);
            PopulateCombos();
        }

        public override void TabPageSelected()
        {
            // ChartPanel builds its charts only while visible.
            _pnChart.Populate();
        }

        protected override Feature[] Feature()
        {
            return new Feature[] { SelnoRa.Framework.Modules.Feature.Track };
        }

        private void PopulateCombos()
        {
            _inOperation = true;
            // The first combo must be filled before the second, because the second list is built
            // from PlotChart1Type.
            Fill(_cbChart1, ChartSelection.SelectionData(_tdList, Chart.ChartType.None), _pnChart.PlotChart1Type);
            Fill(_cbChart2, ChartSelection.SelectionData(_tdList, _pnChart.PlotChart1Type), _pnChart.PlotChart2Type);
            _inOperation = false;
        }

        private static void Fill(ComboBox combo, ChartSelection[] items, Chart.ChartType selected)
        {
            combo.Items.Clear();
            combo.Items.AddRange(items);
            // If the panel's type is not among the items, no index is set, so the combo is left
            // with no selection after the Clear.
            for (int i = 0; i < items.Length; i++)
                if (items[i].ChartType == selected)
                    combo.SelectedIndex = i;
        }

        private void HandleChart1Changed(object sender, EventArgs e)
        {
            if (_inOperation || _cbChart1.SelectedItem == null) return;
            _pnChart.PlotChart1Type = ((ChartSelection)_cbChart1.SelectedItem).ChartType;
            // Refilling both combos lets the second list drop the newly chosen first type.
            PopulateCombos();
        }

        private void HandleChart2Changed(object sender, EventArgs e)
        {
            if (_inOperation || _cbChart2.SelectedItem == null) return;
            // No refill is needed here, because the first list does not depend on the second
            // chart's type.
            _pnChart.PlotChart2Type = ((ChartSelection)_cbChart2.SelectedItem).ChartType;
        }
    }
}
