/*
 * Shows the regattas from the given regatta data in a drop-down list as one step of a cloud
 * publish sequence. Next stores the chosen regatta in SelectedRegatta before reporting true to the
 * controller, so the controller can read it. Back reports false. The link opens the cloud site's
 * race management page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View.Cloud
{
    public partial class CloudServicePanelPublish2 : UserControl
    {
        public CloudServicePanelPublish2(ICloudServiceController controller, WebRegattaData regattaData)
        {
            InitializeComponent();
            _controller = controller;
            cmbRegattas.Items.Clear();
            cmbRegattas.Items.AddRange(regattaData.regattas);
            // The regattas array must not be empty, because selecting index 0 in an empty list
            // throws.
            cmbRegattas.SelectedIndex = 0;
        }

        public WebRegattaData.RegattaInfo SelectedRegatta { get; private set; }

        private void btNext_Click(object sender, EventArgs e)
        {
            SelectedRegatta = cmbRegattas.SelectedItem as WebRegattaData.RegattaInfo;
            _controller.ReportResponse(true);
        }

        private void btBack_Click(object sender, EventArgs e)
        {
            _controller.ReportResponse(false);
        }

        private ICloudServiceController _controller;

        private void llManageRaces_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(WebServer.CloudSecureUrl + "/manage/races");
        }
    }
}
