/*
 * Runs the steps of one cloud operation for a controller. The constructor takes the title and step
 * count from the controller, and OnShown hands the form to the controller's Start. The controller
 * then pushes step panels onto a stack whose top fills pnHost. It can also switch to the status
 * panel, which holds a message, a sub-message and a log. pnHost and pnStatus share one location,
 * and only one of them is visible at a time. Done marks the work finished, so closing no longer
 * reports a cancel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SelnoRa.View.Cloud
{
    /// <summary>
    /// The multi-step cloud dialog. A controller drives it: it pushes step panels, or clears them to
    /// show a message, errors and a log of results, and advances the progress bar one step at a
    /// time. Nothing is sent before the dialog is shown; Cancel or closing calls OnCancel.
    /// </summary>
    public class CloudServiceForm : TTForm
    {
        private readonly ICloudServiceController _controller;
        /// <summary>
        /// The top of this stack is the step on screen, and PrevPanel pops back to the step before
        /// it.
        /// </summary>
        private readonly Stack<Control> _panels = new Stack<Control>();
        /// <summary>
        /// Set by Done, which ShowError also calls; once true, closing the form does not call
        /// OnCancel.
        /// </summary>
        private bool _done;

        public CloudServiceForm(ICloudServiceController controller)
        {
            InitializeComponent();
            _controller = controller;
            Text = controller.Title;
            lbTitle.Text = controller.Title;
            // Math.Max keeps the bar's Maximum at least 1, so a NumSteps of 0 still gives a
            // Maximum of 1.
            progressBar.Maximum = Math.Max(1, controller.NumSteps);
        }

        /// <summary>
        /// Controllers cast this to their step's panel type to read the user's input; it is null
        /// when the stack is empty.
        /// </summary>
        public Control Panel { get { return _panels.Count == 0 ? null : _panels.Peek(); } }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Start runs only once the form is visible, so the controller can push panels or call
            // Close from inside it.
            _controller.Start(this);
        }

        public void NextPanel(Control panel)
        {
            _panels.Push(panel);
            ShowPanel();
        }

        public void PrevPanel()
        {
            // Popping an empty stack is skipped; once the last panel is popped, ShowPanel falls
            // back to the status panel.
            if (_panels.Count > 0) _panels.Pop();
            ShowPanel();
        }

        /// <summary>
        /// Empties the stack and pnHost but leaves the visibility of both panels as it was.
        /// </summary>
        public void Reset()
        {
            _panels.Clear();
            pnHost.Controls.Clear();
        }

        public void ClearPanel()
        {
            pnHost.Controls.Clear();
            pnHost.Visible = false;
            pnStatus.Visible = true;
        }

        public void ShowPanel()
        {
            ClearDialogError();
            pnHost.Controls.Clear();
            // An empty stack shows the status panel in place of a step.
            if (Panel == null) { ClearPanel(); return; }
            Panel.Dock = DockStyle.Fill;
            pnHost.Controls.Add(Panel);
            pnStatus.Visible = false;
            pnHost.Visible = true;
        }

        public void ShowMessage(string message, string subMessage = null)
        {
            ClearPanel();
            lbMessage.ForeColor = SystemColors.ControlText;
            lbMessage.Text = message;
            // A null sub-message clears the label instead of keeping the previous text.
            lbSubMessage.Text = subMessage ?? "";
        }

        public void ShowError(string message, string subMessage = null)
        {
            ShowMessage(message, subMessage);
            // Red is set after ShowMessage because ShowMessage resets the colour to ControlText.
            lbMessage.ForeColor = Color.Red;
            Done();
        }

        public void LogResult(string result)
        {
            lbLog.Items.Add(result);
            // Scrolls the list so that the newest entry is visible.
            lbLog.TopIndex = lbLog.Items.Count - 1;
        }

        public void AdvanceProgressBar()
        {
            // Calls past Maximum are ignored, because setting Value above Maximum would throw.
            if (progressBar.Value < progressBar.Maximum) progressBar.Value++;
        }

        public void Done()
        {
            _done = true;
            btCancel.Text = "Close";
        }

        public void ShowDialogError(string error)
        {
            lbError.Text = error;
        }

        public void ClearDialogError()
        {
            lbError.Text = "";
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Any close before Done tells the controller to cancel. That includes the Cancel
            // button, Escape (CancelButton), the title bar and a Close from the controller itself.
            if (!_done) _controller.OnCancel();
            base.OnFormClosing(e);
        }

        private void InitializeComponent()
        {
            this.lbTitle = new System.Windows.Forms.Label();
            this.pnHost = new System.Windows.Forms.Panel();
            this.pnStatus = new System.Windows.Forms.Panel();
            this.lbMessage = new System.Windows.Forms.Label();
            this.lbSubMessage = new System.Windows.Forms.Label();
            this.lbLog = new System.Windows.Forms.ListBox();
            this.lbError = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.btCancel = new System.Windows.Forms.Button();
            this.pnStatus.SuspendLayout();
            this.SuspendLayout();
            this.lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Location = new System.Drawing.Point(12, 9);
            this.lbTitle.Size = new System.Drawing.Size(520, 24);
            this.pnHost.Name = "pnHost";
            this.pnHost.Location = new System.Drawing.Point(12, 40);
            this.pnHost.Size = new System.Drawing.Size(520, 300);
            this.pnHost.Visible = false;
            this.pnStatus.Controls.Add(this.lbMessage);
            this.pnStatus.Controls.Add(this.lbSubMessage);
            this.pnStatus.Controls.Add(this.lbLog);
            this.pnStatus.Name = "pnStatus";
            this.pnStatus.Location = new System.Drawing.Point(12, 40);
            this.pnStatus.Size = new System.Drawing.Size(520, 300);
            this.lbMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.lbMessage.Name = "lbMessage";
            this.lbMessage.Location = new System.Drawing.Point(0, 0);
            this.lbMessage.Size = new System.Drawing.Size(520, 22);
            this.lbSubMessage.Name = "lbSubMessage";
            this.lbSubMessage.Location = new System.Drawing.Point(0, 24);
            this.lbSubMessage.Size = new System.Drawing.Size(520, 34);
            this.lbLog.Name = "lbLog";
            this.lbLog.Location = new System.Drawing.Point(0, 62);
            this.lbLog.Size = new System.Drawing.Size(520, 238);
            this.lbError.ForeColor = System.Drawing.Color.Red;
            this.lbError.Name = "lbError";
            this.lbError.Location = new System.Drawing.Point(12, 344);
            this.lbError.Size = new System.Drawing.Size(520, 18);
            this.progressBar.Name = "progressBar";
            this.progressBar.Location = new System.Drawing.Point(12, 370);
            this.progressBar.Size = new System.Drawing.Size(430, 23);
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.Location = new System.Drawing.Point(457, 370);
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.Text = "Cancel";
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(544, 404);
            this.Name = "CloudServiceForm";
            this.Controls.Add(this.lbTitle);
            this.Controls.Add(this.pnHost);
            this.Controls.Add(this.pnStatus);
            this.Controls.Add(this.lbError);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.pnStatus.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lbTitle;
        private System.Windows.Forms.Panel pnHost;
        private System.Windows.Forms.Panel pnStatus;
        private System.Windows.Forms.Label lbMessage;
        private System.Windows.Forms.Label lbSubMessage;
        private System.Windows.Forms.ListBox lbLog;
        private System.Windows.Forms.Label lbError;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button btCancel;
    }
}
