using System.Windows.Forms;
using SelnoRa.Framework.Modules;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Tab page with the rally results grid and its two report links. Only what MainForm uses is
    /// here so far; the results themselves are still to come.
    /// </summary>
    internal class RallyResultsTabPage : TabPageBase
    {
        private TrackDataList _tdList;
        private TrackLibrarian _trackLibrarian;
        private DataGridView _grid;

        public RallyResultsTabPage(TabControl tabControl, TabPage tabPage, TrackDataList tdList, TrackLibrarian trackLibrarian,
            DataGridView rallyResultsDataGrid, LinkLabel lnkRptCourse, LinkLabel lnkRptResults)
            : base(tabControl, tabPage)
        {
            _tdList = tdList;
            _trackLibrarian = trackLibrarian;
            _grid = rallyResultsDataGrid;
        }

        public override void TabPageSelected()
        {
        }

        protected override Feature[] Feature()
        {
            return new Feature[] { SelnoRa.Framework.Modules.Feature.LogReview };
        }
    }
}
