/*
 * Starts one asynchronous place lookup when built, then lists the returned hits that carry a
 * position. On OK it keeps the selected hit. Name, LmName, Lat and Lon all read that hit, giving
 * empty text or 0 when nothing was chosen, as after Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Runs a place search and lets the user pick one hit. Name stays empty when nothing is chosen.
    /// </summary>
    public class LocationSearchDialog : TTForm
    {
        private readonly WebLocationService _service = new WebLocationService();
        private readonly int _requestId;
        private WebLocationService.LocationItem _chosen;

        public LocationSearchDialog(string query)
        {
            InitializeComponent();
            Text = "Search: " + query;
            // The handler is attached before the request starts so the reply cannot be missed. The
            // returned id is kept to recognise that reply.
            _service.RequestCompleteEvent += HandleRequestComplete;
            _requestId = _service.FindLocation(query);
        }

        /// <summary>
        /// Hides Control.Name and returns the chosen hit's full title.
        /// </summary>
        public new string Name { get { return _chosen == null ? string.Empty : _chosen.title; } }

        public string LmName
        {
            get
            {
                if (_chosen == null) return string.Empty;
                // Returns the text before the first comma, so "Harbour Park, Kent" gives "Harbour
                // Park". With no comma, or a comma first, the whole title is returned.
                int comma = _chosen.title.IndexOf(',');
                return comma > 0 ? _chosen.title.Substring(0, comma) : _chosen.title;
            }
        }

        public double Lat { get { return _chosen == null ? 0 : TtMath.ParseDouble(_chosen.position.lat); } }

        public double Lon { get { return _chosen == null ? 0 : TtMath.ParseDouble(_chosen.position.lng); } }

        private void HandleRequestComplete(WebCloudConnection wcc, object context)
        {
            // Ignores replies to other requests and any reply after disposal, when BeginInvoke
            // would fail. BeginInvoke then moves the list update onto the UI thread.
            if (wcc.Id != _requestId || IsDisposed) return;
            BeginInvoke((MethodInvoker)delegate
            {
                WebLocationService.LocationResult result = context as WebLocationService.LocationResult;
                if (result != null && result.items != null)
                {
                    // Hits without a position are left out, since Lat and Lon read it.
                    foreach (WebLocationService.LocationItem item in result.items)
                        if (item.position != null) lbResults.Items.Add(item);
                }
                lbStatus.Text = lbResults.Items.Count == 0 ? "No places found." : "";
            });
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // Runs before the button's DialogResult closes the form. OK is enabled only while a
            // hit is selected.
            _chosen = lbResults.SelectedItem as WebLocationService.LocationItem;
        }

        private void lbResults_SelectedIndexChanged(object sender, EventArgs e)
        {
            btOK.Enabled = lbResults.SelectedIndex != -1;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Detaches so the service no longer calls into the closed form.
            _service.RequestCompleteEvent -= HandleRequestComplete;
            base.OnFormClosed(e);
        }

        private void InitializeComponent()
        {
            this.lbResults = new System.Windows.Forms.ListBox();
            this.lbStatus = new System.Windows.Forms.Label();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lbResults.DisplayMember = "title";
            this.lbResults.Location = new System.Drawing.Point(12, 12);
            this.lbResults.Size = new System.Drawing.Size(360, 160);
            this.lbResults.SelectedIndexChanged += new System.EventHandler(this.lbResults_SelectedIndexChanged);
            this.lbStatus.AutoSize = true;
            this.lbStatus.Location = new System.Drawing.Point(12, 180);
            this.lbStatus.Text = "Searching...";
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Enabled = false;
            this.btOK.Location = new System.Drawing.Point(216, 200);
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(297, 200);
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.Text = "Cancel";
            this.AcceptButton = this.btOK;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(384, 234);
            this.Controls.Add(this.lbResults);
            this.Controls.Add(this.lbStatus);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox lbResults;
        private System.Windows.Forms.Label lbStatus;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
    }
}
