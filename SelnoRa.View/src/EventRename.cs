/*
 * Asks for a name and returns it trimmed. When built with the librarian plus a race's year, month
 * and name, the dialog also renames that race itself and closes with OK only after the rename
 * succeeds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Asks for a name. Built with the librarian, the dialog renames the library event itself on OK.
    /// </summary>
    public class EventRename : TTForm
    {
        private readonly TrackLibrarian _trackLibrarian;
        private readonly string _year, _month, _eventName;

        public EventRename(string currentName, string prompt)
        {
            InitializeComponent();
            tbName.Text = currentName;
            // A null or empty prompt keeps the default "Name" label.
            if (!string.IsNullOrEmpty(prompt)) lbPrompt.Text = prompt;
        }

        public EventRename(TrackLibrarian trackLibrarian, string year, string month, string eventName)
            : this(eventName, "New name for the race")
        {
            _trackLibrarian = trackLibrarian;
            _year = year;
            _month = month;
            _eventName = eventName;
        }

        public string NewName
        {
            get { return tbName.Text.Trim(); }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // The OK button has no DialogResult of its own, so returning here leaves the dialog
            // open when the name is empty or has invalid characters.
            if (NewName.Length == 0 || NewTrackee.HasInvalidCharsMessage(NewName))
            {
                return;
            }
            // Renames only when a librarian was given and the name changed. An unchanged name
            // closes with OK without calling the librarian, and a failed rename warns and keeps
            // the dialog open.
            if (_trackLibrarian != null && NewName != _eventName && !_trackLibrarian.RenameEvent(_year, _month, _eventName, NewName))
            {
                MessageBox.Show(this, "A race of that name already exists, or the race could not be renamed.",
                                "Unable to Rename Race", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lbPrompt = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lbPrompt.AutoSize = true;
            this.lbPrompt.Location = new System.Drawing.Point(12, 9);
            this.lbPrompt.Text = "Name";
            this.tbName.Location = new System.Drawing.Point(12, 28);
            this.tbName.Size = new System.Drawing.Size(260, 20);
            this.btOK.Location = new System.Drawing.Point(116, 58);
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.Text = "OK";
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(197, 58);
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.Text = "Cancel";
            this.AcceptButton = this.btOK;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(284, 92);
            this.Controls.Add(this.lbPrompt);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Rename";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbPrompt;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
    }
}
