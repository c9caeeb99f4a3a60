/*
 * Holds a name box and two buttons set up by the caller; the second is the accept button and is
 * enabled only while the trimmed name is non-empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelnoRa.View
{
    /// <summary>
    /// Names a new hazard or shows an existing one. The two buttons return the results given by
    /// the caller; closing the window gives Cancel. An existing hazard's name cannot be edited.
    /// </summary>
    public class NewHazard : TTForm
    {
        public NewHazard(string title, string hazardName, bool existing,
                         string btn1Text, DialogResult btn1Result, string btn2Text, DialogResult btn2Result)
        {
            InitializeComponent();
            Text = title;
            tbName.Text = hazardName;
            tbName.ReadOnly = existing;
            bt1.Text = btn1Text;
            // Whichever button is pressed, its DialogResult closes a modal dialog with that value.
            bt1.DialogResult = btn1Result;
            bt2.Text = btn2Text;
            bt2.DialogResult = btn2Result;
        }

        public string HazardName
        {
            // Surrounding spaces are dropped, so a name of only spaces counts as empty.
            get { return tbName.Text.Trim(); }
        }

        private void tbName_TextChanged(object sender, EventArgs e)
        {
            // Runs on each edit, so typing only spaces disables bt2.
            bt2.Enabled = HazardName.Length != 0;
        }

        private void InitializeComponent()
        {
            this.lbName = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.bt1 = new System.Windows.Forms.Button();
            this.bt2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lbName.AutoSize = true;
            this.lbName.Location = new System.Drawing.Point(12, 15);
            this.lbName.Text = "Name:";
            this.tbName.Location = new System.Drawing.Point(60, 12);
            this.tbName.Size = new System.Drawing.Size(200, 20);
            this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
            this.bt1.Location = new System.Drawing.Point(104, 45);
            this.bt1.Size = new System.Drawing.Size(75, 23);
            this.bt2.Location = new System.Drawing.Point(185, 45);
            this.bt2.Size = new System.Drawing.Size(75, 23);
            this.AcceptButton = this.bt2;
            this.ClientSize = new System.Drawing.Size(274, 80);
            this.Controls.Add(this.lbName);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.bt1);
            this.Controls.Add(this.bt2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbName;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.Button bt1;
        private System.Windows.Forms.Button bt2;
    }
}
