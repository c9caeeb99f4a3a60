/*
 * Asks the cloud service for the user's scheduled races and lets the user pick one race and one of
 * the caller's actions. ListScheduledRaces subscribes to the shared service's completion event and
 * then sends the request, keeping its id. HandleWcsComplete fills the list only for that reply, on
 * the UI thread. OK stays disabled until a race is selected. The caller reads SelectedAction and
 * SelectedRaceId after the dialog closes, and closing unsubscribes from the service.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Lists the user's scheduled cloud races to pick one, with one radio option per action.
    /// </summary>
    public class RaceListForm : TTForm
    {
        /// <summary>
        /// Id of the pending request. Completions carrying any other id come from other requests on
        /// the same service and are ignored.
        /// </summary>
        private int _requestId;
        private readonly RadioButton[] _actions;

        public RaceListForm(string title, string header, string[] actions)
        {
            InitializeComponent();
            Text = title;
            lbHeader.Text = header;
            _actions = new RadioButton[actions.Length];
            for (int i = 0; i < actions.Length; i++)
            {
                // Only the first action starts checked, so SelectedAction is 0 until the user
                // picks another. With an empty actions array it is -1.
                _actions[i] = new RadioButton { Text = actions[i], AutoSize = true, Checked = (i == 0) };
                flpActions.Controls.Add(_actions[i]);
            }
        }

        public void ListScheduledRaces()
        {
            WebCloudService.Instance().RequestCompleteEvent += HandleWcsComplete;
            _requestId = WebCloudService.Instance().GetScheduledRaces();
        }

        public int SelectedAction
        {
            get { return Array.FindIndex(_actions, rb => rb.Checked); }
        }

        public int SelectedRaceId
        {
            get
            {
                WebRegattaData.RaceMeta race = lbRaces.SelectedItem as WebRegattaData.RaceMeta;
                // 0 means no race is selected.
                return race == null ? 0 : race.raceid;
            }
        }

        private void HandleWcsComplete(WebCloudConnection wcc, object context)
        {
            if (wcc.Id != _requestId || IsDisposed) return;
            // BeginInvoke moves the list update onto the form's thread. The IsDisposed check above
            // drops replies that arrive after the form is gone.
            BeginInvoke((MethodInvoker)delegate
            {
                WebCloudService.RaceData data = context as WebCloudService.RaceData;
                lbRaces.Items.Clear();
                if (data != null && data.races != null) lbRaces.Items.AddRange(data.races);
                lbStatus.Text = lbRaces.Items.Count == 0 ? "No scheduled races found." : "";
            });
        }

        private void lbRaces_SelectedIndexChanged(object sender, EventArgs e)
        {
            btOK.Enabled = lbRaces.SelectedIndex != -1;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Detaches from the singleton service so it stops calling into this closed form.
            WebCloudService.Instance().RequestCompleteEvent -= HandleWcsComplete;
            base.OnFormClosed(e);
        }

        private void InitializeComponent()
        {
            this.lbHeader = new System.Windows.Forms.Label();
            this.lbRaces = new System.Windows.Forms.ListBox();
            this.lbStatus = new System.Windows.Forms.Label();
            this.flpActions = new System.Windows.Forms.FlowLayoutPanel();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lbHeader.AutoSize = true;
            this.lbHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.lbHeader.Location = new System.Drawing.Point(12, 9);
            this.lbRaces.DisplayMember = "name";
            this.lbRaces.Location = new System.Drawing.Point(12, 32);
            this.lbRaces.Size = new System.Drawing.Size(360, 134);
            this.lbRaces.SelectedIndexChanged += new System.EventHandler(this.lbRaces_SelectedIndexChanged);
            this.lbStatus.AutoSize = true;
            this.lbStatus.Location = new System.Drawing.Point(12, 170);
            this.lbStatus.Text = "Fetching scheduled races...";
            this.flpActions.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpActions.Location = new System.Drawing.Point(12, 190);
            this.flpActions.Size = new System.Drawing.Size(360, 80);
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Enabled = false;
            this.btOK.Location = new System.Drawing.Point(216, 280);
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.Text = "OK";
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(297, 280);
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.Text = "Cancel";
            this.AcceptButton = this.btOK;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(384, 314);
            this.Controls.Add(this.lbHeader);
            this.Controls.Add(this.lbRaces);
            this.Controls.Add(this.lbStatus);
            this.Controls.Add(this.flpActions);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbHeader;
        private System.Windows.Forms.ListBox lbRaces;
        private System.Windows.Forms.Label lbStatus;
        private System.Windows.Forms.FlowLayoutPanel flpActions;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
    }
}
