/*
 * Reusable yes/no step. The controller fills in its texts with AskQuestion, and each button
 * reports the user's choice through ReportResponse. The controller decides what each answer means.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelnoRa.View.Cloud
{
    /// <summary>
    /// A yes/no step: Yes reports true to the controller, No reports false. The same panel may be
    /// asked again with a new question.
    /// </summary>
    public class CloudServicePanelQuestion : UserControl
    {
        private readonly ICloudServiceController _controller;

        public CloudServicePanelQuestion(ICloudServiceController controller)
        {
            InitializeComponent();
            _controller = controller;
        }

        /// <summary>
        /// Only sets text. The buttons have no caption until this is called, and calling it again
        /// on the same panel replaces every text.
        /// </summary>
        public void AskQuestion(string title, string details, string question, string yesText, string noText)
        {
            lbTitle.Text = title;
            lbDetails.Text = details;
            lbQuestion.Text = question;
            btYes.Text = yesText;
            btNo.Text = noText;
        }

        private void btYes_Click(object sender, EventArgs e)
        {
            _controller.ReportResponse(true);
        }

        private void btNo_Click(object sender, EventArgs e)
        {
            // No reports false, so that panel is answered in the same method as Yes.
            _controller.ReportResponse(false);
        }

        private void InitializeComponent()
        {
            this.lbTitle = new System.Windows.Forms.Label();
            this.lbDetails = new System.Windows.Forms.Label();
            this.lbQuestion = new System.Windows.Forms.Label();
            this.btYes = new System.Windows.Forms.Button();
            this.btNo = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Location = new System.Drawing.Point(0, 0);
            this.lbTitle.Size = new System.Drawing.Size(460, 22);
            this.lbDetails.Name = "lbDetails";
            this.lbDetails.Location = new System.Drawing.Point(0, 26);
            this.lbDetails.Size = new System.Drawing.Size(460, 180);
            this.lbQuestion.Name = "lbQuestion";
            this.lbQuestion.Location = new System.Drawing.Point(0, 214);
            this.lbQuestion.Size = new System.Drawing.Size(460, 20);
            this.btYes.Name = "btYes";
            this.btYes.Location = new System.Drawing.Point(0, 240);
            this.btYes.Size = new System.Drawing.Size(120, 26);
            this.btYes.Click += new System.EventHandler(this.btYes_Click);
            this.btNo.Name = "btNo";
            this.btNo.Location = new System.Drawing.Point(130, 240);
            this.btNo.Size = new System.Drawing.Size(120, 26);
            this.btNo.Click += new System.EventHandler(this.btNo_Click);
            this.Controls.Add(this.lbTitle);
            this.Controls.Add(this.lbDetails);
            this.Controls.Add(this.lbQuestion);
            this.Controls.Add(this.btYes);
            this.Controls.Add(this.btNo);
            this.Name = "CloudServicePanelQuestion";
            this.Size = new System.Drawing.Size(460, 300);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lbTitle;
        private System.Windows.Forms.Label lbDetails;
        private System.Windows.Forms.Label lbQuestion;
        private System.Windows.Forms.Button btYes;
        private System.Windows.Forms.Button btNo;
    }
}
