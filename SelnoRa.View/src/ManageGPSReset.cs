/*
 * Starts erasing the device log as soon as the panel is built, then waits for the driver's
 * EraseCompleteEvent. The handler is attached and the loader's Resetting flag is raised before
 * ClearLog is called, so a completion raised during that call still finds both in place. Cleanup
 * is the only place the handler is detached, so it must run before the panel is dropped.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelnoRa.View
{
    /// <summary>
    /// Erases the GPS log with the driver's interval and stop-on-full settings. The loader refuses
    /// to close while the erase runs; once the device reports it complete the next panel is shown,
    /// or, after a manual reset (the next panel is this one), the panel says it is done.
    /// </summary>
    public class ManageGPSReset : UserControl, ITrackLoaderPanel
    {
        private readonly TrackLoader _trackLoader;
        private readonly TrackLoader.PanelType _nextPanel;

        public ManageGPSReset(TrackLoader trackLoader, TrackLoader.PanelType nextPanel)
        {
            _trackLoader = trackLoader;
            _nextPanel = nextPanel;
            InitializeComponent();
            _trackLoader.Driver.EraseCompleteEvent += HandleEraseComplete;
            _trackLoader.Resetting = true;
            _trackLoader.Driver.DeviceManager.ClearLog(_trackLoader.Driver.TimeInterval, _trackLoader.Driver.StopOnFull);
        }

        public TrackLoader.PanelType Type { get { return TrackLoader.PanelType.GpsReset; } }
        public TrackLoader.PanelGroup Group { get { return TrackLoader.PanelGroup.TrackLoader; } }

        public void Cleanup()
        {
            // Detaching first keeps a later completion from reaching this disposed control.
            _trackLoader.Driver.EraseCompleteEvent -= HandleEraseComplete;
            Dispose();
        }

        private void HandleEraseComplete()
        {
            _trackLoader.Resetting = false;
            // A marquee bar ignores Value, so the style is switched first for the full bar to
            // show.
            progressBar.Style = ProgressBarStyle.Continuous;
            progressBar.Value = progressBar.Maximum;
            lbStatus.Text = "The GPS log has been erased.";
            if (_nextPanel != TrackLoader.PanelType.GpsReset)
                _trackLoader.ShowPanel(_nextPanel);
        }

        private void InitializeComponent()
        {
            this.lbStatus = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            this.lbStatus.AutoSize = true;
            this.lbStatus.BackColor = System.Drawing.Color.Transparent;
            this.lbStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.lbStatus.Location = new System.Drawing.Point(20, 20);
            this.lbStatus.Text = "Erasing the GPS log. Please wait and do not disconnect the GPS...";
            this.progressBar.Location = new System.Drawing.Point(20, 50);
            this.progressBar.MarqueeAnimationSpeed = 50;
            this.progressBar.Size = new System.Drawing.Size(400, 20);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.lbStatus);
            this.Controls.Add(this.progressBar);
            this.Name = "ManageGPSReset";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbStatus;
        private System.Windows.Forms.ProgressBar progressBar;
    }
}
