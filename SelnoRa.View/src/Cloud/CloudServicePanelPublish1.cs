/*
 * Publishing step that offers a regatta or the personal home page. Next reports true to the
 * controller, which reads the choice from PublishRegatta.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelnoRa.View.Cloud
{
    /// <summary>
    /// First step of publishing: into one of the user's regattas, or onto the personal home page.
    /// </summary>
    public class CloudServicePanelPublish1 : UserControl
    {
        private readonly ICloudServiceController _controller;

        public CloudServicePanelPublish1(ICloudServiceController controller)
        {
            InitializeComponent();
            _controller = controller;
        }

        /// <summary>
        /// True for the regatta option, which starts checked; false means the home page.
        /// </summary>
        public bool PublishRegatta { get { return rbRegatta.Checked; } }

        private void btNext_Click(object sender, EventArgs e)
        {
            // This panel only ever reports true; leaving it is done through the form's Cancel.
            _controller.ReportResponse(true);
        }

        private void InitializeComponent()
        {
            this.lbTitle = new System.Windows.Forms.Label();
            this.rbRegatta = new System.Windows.Forms.RadioButton();
            this.rbHomePage = new System.Windows.Forms.RadioButton();
            this.btNext = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Location = new System.Drawing.Point(0, 0);
            this.lbTitle.Size = new System.Drawing.Size(460, 22);
            this.lbTitle.Text = "Where do you want to publish this race?";
            this.rbRegatta.AutoSize = true;
            this.rbRegatta.Checked = true;
            this.rbRegatta.Name = "rbRegatta";
            this.rbRegatta.Location = new System.Drawing.Point(10, 40);
            this.rbRegatta.Text = "Publish into one of my regattas";
            this.rbHomePage.AutoSize = true;
            this.rbHomePage.Name = "rbHomePage";
            this.rbHomePage.Location = new System.Drawing.Point(10, 70);
            this.rbHomePage.Text = "Publish on my personal home page";
            this.btNext.Name = "btNext";
            this.btNext.Location = new System.Drawing.Point(340, 240);
            this.btNext.Size = new System.Drawing.Size(120, 26);
            this.btNext.Text = "Next >";
            this.btNext.Click += new System.EventHandler(this.btNext_Click);
            this.Controls.Add(this.lbTitle);
            this.Controls.Add(this.rbRegatta);
            this.Controls.Add(this.rbHomePage);
            this.Controls.Add(this.btNext);
            this.Name = "CloudServicePanelPublish1";
            this.Size = new System.Drawing.Size(460, 300);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbTitle;
        private System.Windows.Forms.RadioButton rbRegatta;
        private System.Windows.Forms.RadioButton rbHomePage;
        private System.Windows.Forms.Button btNext;
    }
}
