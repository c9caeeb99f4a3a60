/*
 * Drives the Reports tab. It lists the reports available for the loaded event and the output
 * formats, then builds and opens the chosen report. Populate runs whenever the track list or event
 * data changes and whenever the tab is selected. It disables the tab unless Register.AppCode has
 * bit 128 or bit 32 set. Report creation goes through a single _reporter slot: HandleCreateReport
 * fills it, then ShowReport either runs at once or waits for a one-second timer to see the
 * reporter become Ready. ShowReport clears the slot, so only one report is pending at a time.
 */
using System;
using System.Windows.Forms;
using SelnoRa.Model;
using static SelnoRa.Model.EventData;
using SelnoRa.Reports;
using SelnoRa.Framework;
using System.Diagnostics;
using SelnoRa.Framework.Modules;

namespace SelnoRa.View
{
    class ReportsTabPage : TabPageBase
    {
        private TrackDataList _tdList;
        private ListBox _listBoxReports;
        private ComboBox _cmbReportType;
        private ReportWriter _reporter;
        private Button _btCreateReport;
        private Label _lbReportsHeader;
        private Button _btAdjustResults; 
        private String _defaultHeaderText;
        /// <summary>
        /// Polls the pending reporter; it starts disabled and is only started when a reporter is
        /// not ready at once.
        /// </summary>
        private Timer _timer = new Timer();

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="tabControl"></param>
        /// <param name="tabPage"></param>
        /// <param name="tdList"></param>
        /// <param name="listBoxReports"></param>
        public ReportsTabPage(TabControl tabControl, TabPage tabPage, TrackDataList tdList, ListBox listBoxReports, 
            ComboBox cmbReportType, Button btCreateReport, Label reportsHeader, Button btAdjustResults)
            : base(tabControl, tabPage)
        {
            _tdList = tdList;
            // Both change events refresh the lists, so the tab stays in step with the loaded data.
            _tdList.TrackDataChangedEvent += Populate;
            _tdList.EventDataChangedEvent += Populate;

            _listBoxReports = listBoxReports;
            _listBoxReports.DoubleClick += HandleCreateReport;

            _cmbReportType = cmbReportType;
            _cmbReportType.SelectedIndex = 0;

            btCreateReport.Click += HandleCreateReport;
            _btCreateReport = btCreateReport;
            _lbReportsHeader = reportsHeader;

            _btAdjustResults = btAdjustResults;
            // The header text is captured once, so Populate can restore it after showing the "load
            // a race" hint.
            _defaultHeaderText = _lbReportsHeader.Text;

            _timer.Tick += OnTimer_Tick;
            _timer.Enabled = false;
            _timer.Interval = 1000;

            _btAdjustResults.Click += HandleAdjustResults;
            Populate();
        }

        /// <summary>
        /// Populate the listBox with available reports
        /// </summary>
        public override void TabPageSelected()
        {
            Populate();
        }

        #region Internals

        protected override Feature[] Feature()
        {
            return new Feature[1];
        }


        private void HandleAdjustResults(object sender, EventArgs e)
        {
            // The dialog opens only when event data is loaded; otherwise the click does nothing.
            if (_tdList != null && _tdList.EventData != null)
            {
                using (AdjustResultsDialog ard = new AdjustResultsDialog(_tdList))
                {
                    ard.ShowDialog();
                }
            }
        }

        public void Populate()
        {
            // Enabled only when AppCode has bit 128 or bit 32 set.
            if ((Register.AppCode & 128) == 0 && (Register.AppCode & 32) == 0)
            {
                // For example, an AppCode of 64 has neither bit set and disables the tab, while 32
                // or 160 enables it.
                this.Disable();
                return;
            }

            this.Enable();

            _listBoxReports.Items.Clear();

            // Reports need at least one active track.
            if (_tdList.ActiveCount > 0)
                _listBoxReports.Items.AddRange(ReportFactory.ListReports(_tdList.EventType));

            // An empty list, whether from no active tracks or no reports for the event type, hides
            // Adjust Results and disables Create.
            if (_listBoxReports.Items.Count > 0)
            {
                _btAdjustResults.Visible = true;
                _listBoxReports.SelectedIndex = 0;
                _btCreateReport.Enabled = true;
                _lbReportsHeader.Text = _defaultHeaderText;
            }
            else
            {
                _btAdjustResults.Hide();
                _lbReportsHeader.Text = "Load a race to view available reports";
                _btCreateReport.Enabled = false;
            }

            // Formats are rebuilt on each call, and index 0 is selected, which needs
            // AvailableFormats to yield at least one entry.
            _cmbReportType.Items.Clear();

            foreach (ReportOutputFormat format in DesktopReportFormatter.AvailableFormats)
            {
                _cmbReportType.Items.Add(format.ToString());
            }
            
            _cmbReportType.SelectedIndex = 0;

        }

        private void HandleCreateReport(object sender, EventArgs e)
        {
            // A non-null _reporter means a report is still pending, so further clicks and
            // double-clicks are ignored until it finishes.
            if (_listBoxReports.SelectedIndex != -1 && _reporter == null)
            {
                String reportName = _listBoxReports.SelectedItem as String;
                _reporter = ReportFactory.CreateReporter(_tdList, reportName);

                if (_reporter != null)
                {
                    if (!_reporter.Ready)
                    {
                        _timer.Start();
                    }
                    else
                    {
                        ShowReport();
                    }
                }
                else
                {
                    MessageBox.Show("Report " + reportName + " is not available", "Report Not Available",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void ShowReport()
        {
            if (_reporter == null)
                return;

            try
            {
                String t = _cmbReportType.SelectedItem as String;
                ReportOutputFormat format = ReportOutputFormat.Xml;
                // The combo holds each format's ToString name, so parsing the selected text turns
                // it back into the enum value.
                Enum.TryParse<ReportOutputFormat>(t, out format);
                String report = _reporter.CreateReport(format);
                // The string returned by CreateReport is passed to Process.Start to be opened.
                Process.Start(report);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Unable to Create Report " + _reporter.Name,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // The slot is cleared whether the report opened or threw, which lets the next request
            // through.
            _reporter = null;
        }

        private void OnTimer_Tick(object sender, EventArgs e)
        {
            if (_reporter != null)
            {
                if (_reporter.Ready)
                {
                    // The timer is stopped before ShowReport, so ticks during a slow report or an
                    // open error box cannot show the same report again.
                    _timer.Stop();
                    ShowReport();
                }
            }
            else
            {
                // With no pending reporter there is nothing to poll.
                _timer.Stop();
            }
        }

        #endregion

    }
}
