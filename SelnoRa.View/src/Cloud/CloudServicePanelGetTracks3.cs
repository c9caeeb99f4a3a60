/*
 * Lets the user choose the track search window as either tracks younger than a number of hours or
 * a start time plus an HH:MM span, then reports Get or Back to the controller. Ask loads all four
 * values through the properties. Their setters keep the radio buttons, the enabled inputs and the
 * span text in step. Both buttons reparse the span text before reporting.
 */
using System;
using System.Windows.Forms;
using SelnoRa.Framework;

namespace SelnoRa.View.Cloud
{
    public partial class CloudServicePanelGetTracks3 : UserControl
    {
        public bool UseHoursOld
        {
            get { return rbTimeHrs.Checked; }
            // Choosing one mode enables its inputs and disables the other mode's inputs.
            set {
                rbTimeHrs.Checked = value;
                rbTimePeriod.Checked = !value;
                nudNumHours.Enabled = value;
                dtStart.Enabled = !value;
                tbSpan.Enabled = !value;
            }
        }

        public int NumHours
        {
            get { return (int)nudNumHours.Value; }
            // The picker's range of 1 to 48 applies here, so a value outside it throws.
            set { nudNumHours.Value = value; }
        }

        public DateTime Utc
        {
            get { return dtStart.Value.ToUniversalTime(); }
            // The picker shows local time, while callers pass and read UTC.
            private set { dtStart.Value = value.ToLocalTime(); }
        }

        private TimeSpan _span = TimeSpan.FromHours(6);
        public TimeSpan Span
        {
            get { return _span; }
            private set {
                // Whole seconds are dropped, so 1:30:45 becomes 1:30:00 and shows as 01:30. Hours
                // come from TotalHours, so a 26-hour span shows as 26:00 rather than 02:00.
                _span = value - TimeSpan.FromSeconds(value.Seconds + value.Milliseconds / 1000);
                tbSpan.Text = String.Format("{0:00}:{1:00}", Math.Floor(_span.TotalHours), _span.Minutes);
            }
        }

        public CloudServicePanelGetTracks3(ICloudServiceController controller, bool useHoursOld, int numHours, DateTime start, TimeSpan span)
        {
            InitializeComponent();
            _controller = controller;

            Ask(useHoursOld, numHours, start, span);
        }

        public void Ask(bool useHoursOld, int numHours, DateTime utc, TimeSpan span)
        {
            UseHoursOld = useHoursOld;
            NumHours = numHours;
            Utc = utc;
            Span = span;
        }

        private void btNext_Click(object sender, EventArgs e)
        {
            if (!UseHoursOld)
            {
                var span = DateUtils.RefIntervalFromTimeString(tbSpan.Text);
                // A span of zero minutes, as parsed from the text, is rejected and the step stays
                // open.
                if (span.TotalMinutes == 0)
                {
                    _controller.ShowDialogError("Invalid span.  Format is HH:MM");
                    return;
                }
                Span = span;
            }
            _controller.ReportResponse(true);
        }

        private void btBack_Click(object sender, EventArgs e)
        {
            if (!UseHoursOld)
            {
                var span = DateUtils.RefIntervalFromTimeString(tbSpan.Text);
                if (span.TotalMinutes != 0)
                {
                    Span = span;
                }
            }
            _controller.ReportResponse(false);
        }

        private ICloudServiceController _controller;

        private void rbTimeHrs_CheckedChanged(object sender, EventArgs e)
        {
            UseHoursOld = rbTimeHrs.Checked;
        }
    }
}
