using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Framework.Modules;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// About and licence box: version, licence holder, trial days and the licensed features. With
    /// disableClose it cannot be closed until SelnoRa Online has given this PC a client id.
    /// </summary>
    public class AboutTT : TTForm
    {
        private WebClientId _clientId = WebClientId.Instance();
        private bool _closeDisabled;
        private Button _btClose = new Button();
        private Label _lbStatus = new Label();

        public AboutTT(bool disableClose)
        {
            Text = "About SelnoRa";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 330);
            GradientBackground = true;

            PictureBox logo = new PictureBox { Image = Properties.Resources.logo, SizeMode = PictureBoxSizeMode.Zoom, Bounds = new Rectangle(12, 12, 64, 64), BackColor = Color.Transparent };
            Label lbVersion = new Label { Text = "SelnoRa " + WebClientId.VersionString, Font = new Font(Font.FontFamily, 14f, FontStyle.Bold), Bounds = new Rectangle(90, 12, 310, 30), BackColor = Color.Transparent };
            Label lbLicense = new Label { Text = LicenseText(), Bounds = new Rectangle(90, 44, 310, 50), BackColor = Color.Transparent };
            FeatureListBox features = new FeatureListBox { Bounds = new Rectangle(12, 100, 396, 150) };
            _lbStatus.Bounds = new Rectangle(12, 258, 396, 20);
            _lbStatus.BackColor = Color.Transparent;
            _btClose.Text = "Close";
            _btClose.Bounds = new Rectangle(320, 290, 88, 28);
            _btClose.Click += (s, e) => Close();
            Controls.AddRange(new Control[] { logo, lbVersion, lbLicense, features, _lbStatus, _btClose });

            // One line per licence feature; its AppCode bit says whether it is licensed.
            string[] names = Enum.GetNames(typeof(Feature)), licensed = Modules.CurrentLicensedFeatureNames(Register.AppCode);
            features.Populate(names.Select(n => licensed.Contains(n)).ToArray(), names);

            _closeDisabled = disableClose;
            if (_closeDisabled)
            {
                _clientId.NewClientIdEvent += HandleNewClientId;
                // A failed request gives no client id, only the error, which the status shows once
                // the reply is in (also one that came before the box was shown).
                WebCloudService.Instance().RequestCompleteEvent += HandleRequestComplete;
                Load += (s, e) => UpdateCloseState();
            }
            UpdateCloseState();
        }

        private static string LicenseText()
        {
            WebClientId clientId = WebClientId.Instance();
            string text = string.IsNullOrEmpty(Register.Name) ? "Unlicensed" : "Licensed to " + Register.Name + ", licence " + Register.Id;
            if (clientId.TlicId != 0)
                text += "\nTrial licence: " + clientId.DaysLeft + " days left";
            else if (!string.IsNullOrEmpty(Register.Name) && !clientId.Validated)
                text += "\nLicence not yet validated";
            return text;
        }

        /// <summary>
        /// Closing stays disabled while the client id is 0.
        /// </summary>
        private void UpdateCloseState()
        {
            if (_clientId.ClientId != 0)
                _closeDisabled = false;
            _btClose.Enabled = !_closeDisabled;
            ControlBox = !_closeDisabled;
            _lbStatus.Text = _closeDisabled ? "Connecting to SelnoRa Online ... " + _clientId.Error : "";
        }

        /// <summary>
        /// The client id arrives with the cloud reply, which need not be on the UI thread.
        /// </summary>
        private void HandleNewClientId(object sender, EventArgs e)
        {
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(UpdateCloseState));
            else
                UpdateCloseState();
        }

        // Posted, so it runs after WebClientId has taken the reply.
        private void HandleRequestComplete(WebCloudConnection wcc, object context)
        {
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(UpdateCloseState));
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = _closeDisabled;
            base.OnClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            _clientId.NewClientIdEvent -= HandleNewClientId;
            WebCloudService.Instance().RequestCompleteEvent -= HandleRequestComplete;
            base.Dispose(disposing);
        }
    }
}
