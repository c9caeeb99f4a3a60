/*
 * Shows the progress of reading the log from the GPS driver's device manager. Showing the form
 * subscribes to the driver's percent event and starts the read. Each event updates the bar and the
 * label on the UI thread, and 100% or more sets Complete and closes the form with OK. The Cancel
 * button closes it with Cancel and leaves Complete false.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SelnoRa.Device;

namespace SelnoRa.View
{
    /// <summary>
    /// Downloads the log from the connected GPS, showing its progress. Ready means the device
    /// holds a log to download; Complete means the whole log came in.
    /// </summary>
    public class UploadForm : TTForm
    {
        private readonly GPSDriver _driver;
        private bool _complete;

        public UploadForm(GPSDriver driver)
        {
            InitializeComponent();
            _driver = driver;
        }

        public bool Ready
        {
            // Checks each link in turn, so a missing driver or device manager reads as not ready
            // rather than throwing.
            get { return _driver != null && _driver.DeviceManager != null && _driver.DeviceManager.LogCount > 0; }
        }

        public bool Complete { get { return _complete; } }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Subscribing before GetLog means no progress event raised by the read is lost.
            _driver.LogPercentLoadedEvent += HandleLogPercentLoaded;
            _driver.DeviceManager.GetLog();
        }

        private void HandleLogPercentLoaded(int percent)
        {
            if (IsDisposed) return;
            // BeginInvoke posts the update to the form's UI thread, so the driver may raise the
            // event from any thread.
            BeginInvoke((MethodInvoker)delegate
            {
                // The bar is clamped to 0..100, so 120 shows as 100, while the label shows the raw
                // number.
                progressBar.Value = Math.Max(0, Math.Min(100, percent));
                lbStatus.Text = "Loading log from GPS: " + percent + "%";
                if (percent >= 100)
                {
                    _complete = true;
                    DialogResult = DialogResult.OK;
                }
            });
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Detaching here stops the driver from calling into a closed form.
            _driver.LogPercentLoadedEvent -= HandleLogPercentLoaded;
            base.OnFormClosed(e);
        }

        private void InitializeComponent()
        {
            this.lbStatus = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lbStatus.AutoSize = true;
            this.lbStatus.Location = new System.Drawing.Point(12, 12);
            this.lbStatus.Text = "Loading log from GPS...";
            this.progressBar.Location = new System.Drawing.Point(12, 34);
            this.progressBar.Size = new System.Drawing.Size(330, 20);
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(267, 64);
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.Text = "Cancel";
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(354, 98);
            this.Controls.Add(this.lbStatus);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Upload from GPS";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbStatus;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button btCancel;
    }
}
