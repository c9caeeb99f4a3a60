/*
 * A wizard step that asks whether a race is published as a new race or as an update to one of the
 * regatta's existing races. The constructor fills the combo with the regatta's races and
 * preselects one, but it starts in "new" mode with the combo disabled. Toggling either radio
 * button re-syncs the combo's enabled state. Next copies the choice into NewRace and SelectedRace
 * before reporting true to the controller, while Back reports false and leaves them unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static SelnoRa.Model.WebRegattaData;

namespace SelnoRa.View.Cloud
{
    public partial class CloudServicePanelPublish3 : UserControl
    {
        private ICloudServiceController _controller;

        public Boolean  NewRace { get; private set; }
        public RegattaInfo Regatta { get; private set; }
        public RaceMeta SelectedRace { get; private set; }

        public CloudServicePanelPublish3(ICloudServiceController controller, RegattaInfo regatta, String raceName, int selectedRace)
        {
            InitializeComponent();
            _controller = controller;
            this.Regatta = regatta;
            this.lbTitle.Text = regatta.rgmeta.name;
            this.lbRaceName.Text = raceName;
            cmbSelectRace.Items.Clear();

            if (regatta.races.Length > 0)
            {
                cmbSelectRace.Items.AddRange(regatta.races);
                // selectedRace must be a valid index into regatta.races, or setting SelectedIndex
                // throws; when races is empty the combo stays empty.
                cmbSelectRace.SelectedIndex = selectedRace;
            }

            rbNew.Checked = true;
            cmbSelectRace.Enabled = false;
        }

        private void rbNew_CheckedChanged(object sender, EventArgs e)
        {
            // Both radios run the same handler, so the combo follows rbExisting whichever button
            // raised the event.
            rbExisting_CheckedChanged(sender, e);
        }

        private void rbExisting_CheckedChanged(object sender, EventArgs e)
        {
            cmbSelectRace.Enabled = rbExisting.Checked;
        }

        private void btNext_Click(object sender, EventArgs e)
        {
            this.NewRace = rbNew.Checked;
            // SelectedRace is captured even when NewRace is true, and it is null when the combo
            // has no items.
            this.SelectedRace = cmbSelectRace.SelectedItem as RaceMeta;
            _controller.ReportResponse(true);
        }

        private void btBack_Click(object sender, EventArgs e)
        {
            _controller.ReportResponse(false);
        }
    
    }
}
