/*
 * Collects a boat's name, details and line colour, prefilled from a proposed trackee when one is
 * given. OK validates the trimmed name and only then builds the Trackee and sets DialogResult to
 * OK; Cancel closes with Cancel and leaves Trackee null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Asks for the boat of a track whose trackee is unknown: name, details and line colour.
    /// </summary>
    public class NewTrackee : TTForm
    {
        private Trackee _trackee;

        public NewTrackee() : this(null) { }

        public NewTrackee(Trackee proposed)
        {
            InitializeComponent();
            cmbColor.Items.AddRange(Trackee.Colors);
            if (proposed != null)
            {
                tbName.Text = proposed.Name;
                tbDetails.Text = proposed.Details;
            }
            // A proposed colour wins; otherwise Trackee.RandomColor picks one from the name box
            // text.
            cmbColor.SelectColor(proposed != null && !string.IsNullOrEmpty(proposed.LineColor)
                                 ? proposed.LineColor : Trackee.RandomColor(tbName.Text));
        }

        public DialogResult Result { get { return DialogResult; } }

        public Trackee Trackee { get { return _trackee; } }

        /// <summary>
        /// True, after telling the user, when the name holds characters a file name cannot hold.
        /// </summary>
        public static bool HasInvalidCharsMessage(string name)
        {
            // Replacing nothing leaves the string equal, which means the name is usable and no
            // message appears.
            if (TrackLibrary.ReplaceInvalidChars(name, '_', true) == name) return false;
            MessageBox.Show("The name may not contain any of these characters: \\ / : * ? \" < > |",
                            "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return true;
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            string name = tbName.Text.Trim();
            // Returning without setting DialogResult keeps the dialog open for correction. The
            // reserved unknown-trackee name is refused, and the invalid-character message appears
            // only after the first two checks pass.
            if (name.Length == 0 || name == Trackee.UnknownTrackee || HasInvalidCharsMessage(name))
            {
                return;
            }
            // If no colour is selected, one is picked from the name.
            _trackee = new Trackee(name, tbDetails.Text, cmbColor.SelectedColorName ?? Trackee.RandomColor(name));
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lbName = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.lbDetails = new System.Windows.Forms.Label();
            this.tbDetails = new System.Windows.Forms.TextBox();
            this.lbColor = new System.Windows.Forms.Label();
            this.cmbColor = new ColorListBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lbName.AutoSize = true;
            this.lbName.Location = new System.Drawing.Point(12, 15);
            this.lbName.Text = "Boat name:";
            this.tbName.Location = new System.Drawing.Point(90, 12);
            this.tbName.Size = new System.Drawing.Size(200, 20);
            this.lbDetails.AutoSize = true;
            this.lbDetails.Location = new System.Drawing.Point(12, 41);
            this.lbDetails.Text = "Details:";
            this.tbDetails.Location = new System.Drawing.Point(90, 38);
            this.tbDetails.Size = new System.Drawing.Size(200, 20);
            this.lbColor.AutoSize = true;
            this.lbColor.Location = new System.Drawing.Point(12, 67);
            this.lbColor.Text = "Colour:";
            this.cmbColor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbColor.Location = new System.Drawing.Point(90, 64);
            this.cmbColor.Size = new System.Drawing.Size(200, 21);
            this.btOK.Location = new System.Drawing.Point(134, 96);
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(215, 96);
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.Text = "Cancel";
            this.AcceptButton = this.btOK;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(304, 130);
            this.Controls.Add(this.lbName);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.lbDetails);
            this.Controls.Add(this.tbDetails);
            this.Controls.Add(this.lbColor);
            this.Controls.Add(this.cmbColor);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Name the Boat";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbName;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.Label lbDetails;
        private System.Windows.Forms.TextBox tbDetails;
        private System.Windows.Forms.Label lbColor;
        private ColorListBox cmbColor;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
    }
}
