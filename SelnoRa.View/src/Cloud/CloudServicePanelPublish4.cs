/*
 * A wizard step that collects the race name, comment, visibility, lock and replace options for
 * publishing. The constructor works in one of three modes. When urp is given it re-publishes and
 * prefills from urp. When only regatta is given it adds the race to that regatta. When neither is
 * given it publishes to the home page. The replace box is shown only in re-publish mode. Next
 * checks that the name is not empty, copies the controls into the public properties and reports
 * true. Rgid is fixed at construction, and Back reports false without copying anything.
 */
using System;
using System.Windows.Forms;
using SelnoRa.Model;
using static SelnoRa.Model.WebRegattaData;
using SelnoRa.View.Cloud;

namespace SelnoRa.View.Cloud
{
    public partial class CloudServicePanelPublish4 : UserControl
    {
        private ICloudServiceController _controller;
        private ToolTip _lockTip = new ToolTip();
        private ToolTip _replaceTip = new ToolTip();

        public RegattaInfo Regatta { get; private set; }
        public String RaceName { get; private set; }
        public String Comment { get; private set; }

        // if 0 publish to personal page, otherwise it is the rgid to
        // publish race to (it might be a newly created regatta as well)
        public int Rgid { get; private set; }

        public bool Locked { get; private set; }
        public bool Private { get; private set; }
        /// <summary>
        /// Published unless "only me" was chosen when Next was clicked.
        /// </summary>
        public PublishState State { get; private set; }

        public bool Replace { get; private set; }

        public CloudServicePanelPublish4(ICloudServiceController controller, String raceName,
            RegattaInfo regatta = null, UploadRaceParms urp = null)
        {
            InitializeComponent();
            _controller = controller;
            _lockTip.SetToolTip(cbLocked,
                "Check to not allow additional tracks to be uploaded to this race");
            _replaceTip.SetToolTip(cbReplace,
                "Check to replace all tracks when re-publishing to an existing race.");
          
            Regatta = regatta;
            tbName.Text = raceName;

            if (urp != null)
            {
                // update
                tbComment.Text = urp.Comment;

                // Three stored states map onto three radios: Unpublished gives "only me",
                // published and Private gives "friends", and anything else gives "everyone".
                if (urp.State == PublishState.Unpublished)
                    rbHidden.Checked = true;
                else if (urp.Private == true)
                    rbFriends.Checked = true;
                else
                    rbPublic.Checked = true;

                cbLocked.Checked = urp.Locked;
                cbReplace.Checked = false;
                // A regatta passed in overrides the rgid stored in urp; for example, urp.Rgid 0
                // with a regatta whose rgid is 42 gives 42 and the regatta title.
                this.Rgid = (regatta == null) ? urp.Rgid : regatta.rgmeta.rgid;

                if (this.Rgid != 0)
                    lbTitle.Text = "Re-publish race to regatta";
                else
                    lbTitle.Text = "Re-publish race to my home page";
                
            }
            else if (regatta != null)
            {
                this.Rgid = regatta.rgmeta.rgid;
                lbTitle.Text = "Add new race to regatta";
                cbReplace.Checked = false;
                // Replacing tracks only applies when re-publishing, so for a new race the box is
                // unchecked and hidden.
                cbReplace.Hide();
                rbPublic.Checked = true;
            }
            else
            {
                this.Rgid = 0;
                lbTitle.Text = "Publish race to my home page";
                cbReplace.Checked = false;
                // Same as the regatta case: a new race has no tracks to replace.
                cbReplace.Hide();
                rbPublic.Checked = true;
            }
        }

        public void HideBackButton()
        {
            btBack.Hide();
        }

        private void tbName_TextChanged(object sender, EventArgs e)
        {
            // This gives live feedback only and blocks nothing; Next repeats the check before
            // accepting.
            if (String.IsNullOrEmpty(tbName.Text))
            {
                _controller.ShowDialogError("Race Name cannot be empty");
            }
            else
            {
                _controller.ClearDialogError();
            }
        }

        private void btNext_Click(object sender, EventArgs e)
        {   
            this.RaceName = tbName.Text;

            if (String.IsNullOrEmpty(this.RaceName))
            {
                _controller.ShowDialogError("Race Name cannot be empty");
                return;
            }

            this.Comment = tbComment.Text;
            this.Locked = cbLocked.Checked;
            // Private is true only for the friends radio; "only me" is carried by State instead,
            // giving Private false and State Unpublished.
            this.Private = rbFriends.Checked;
            this.State = (rbHidden.Checked) ? PublishState.Unpublished : PublishState.Published;
            this.Replace = cbReplace.Checked;
            // The properties are all set before the controller hears true, so they hold the user's
            // choices from that point on.
            _controller.ReportResponse(true);

        }

        private void btBack_Click(object sender, EventArgs e)
        {
            _controller.ReportResponse(false);
        }
    }
}
