namespace SelnoRa.View.Cloud
{
    partial class CloudServicePanelPublish3
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.pnDialog = new System.Windows.Forms.Panel();
            this.lbRaceName = new System.Windows.Forms.Label();
            this.cmbSelectRace = new System.Windows.Forms.ComboBox();
            this.btBack = new System.Windows.Forms.Button();
            this.rbExisting = new System.Windows.Forms.RadioButton();
            this.rbNew = new System.Windows.Forms.RadioButton();
            this.lbTitle = new System.Windows.Forms.Label();
            this.btNext = new System.Windows.Forms.Button();
            this.pnDialog.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnDialog
            // 
            this.pnDialog.BackColor = System.Drawing.Color.Transparent;
            this.pnDialog.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnDialog.Controls.Add(this.lbRaceName);
            this.pnDialog.Controls.Add(this.cmbSelectRace);
            this.pnDialog.Controls.Add(this.btBack);
            this.pnDialog.Controls.Add(this.rbExisting);
            this.pnDialog.Controls.Add(this.rbNew);
            this.pnDialog.Controls.Add(this.lbTitle);
            this.pnDialog.Controls.Add(this.btNext);
            this.pnDialog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnDialog.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnDialog.Location = new System.Drawing.Point(0, 0);
            this.pnDialog.Name = "pnDialog";
            this.pnDialog.Size = new System.Drawing.Size(520, 220);
            this.pnDialog.TabIndex = 2;
            // 
            // lbRaceName
            // 
            this.lbRaceName.AutoSize = true;
            this.lbRaceName.Location = new System.Drawing.Point(206, 74);
            this.lbRaceName.Name = "lbRaceName";
            this.lbRaceName.Size = new System.Drawing.Size(72, 16);
            this.lbRaceName.TabIndex = 11;
            this.lbRaceName.Text = "race name";
            // 
            // cmbSelectRace
            // 
            this.cmbSelectRace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSelectRace.FormattingEnabled = true;
            this.cmbSelectRace.Location = new System.Drawing.Point(209, 108);
            this.cmbSelectRace.Name = "cmbSelectRace";
            this.cmbSelectRace.Size = new System.Drawing.Size(249, 24);
            this.cmbSelectRace.TabIndex = 0;
            // 
            // btBack
            // 
            this.btBack.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btBack.Image = global::SelnoRa.View.Properties.Resources.prev;
            this.btBack.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btBack.Location = new System.Drawing.Point(17, 176);
            this.btBack.Name = "btBack";
            this.btBack.Size = new System.Drawing.Size(75, 26);
            this.btBack.TabIndex = 10;
            this.btBack.Text = "Back";
            this.btBack.UseVisualStyleBackColor = true;
            this.btBack.Click += new System.EventHandler(this.btBack_Click);
            // 
            // rbExisting
            // 
            this.rbExisting.AutoSize = true;
            this.rbExisting.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbExisting.Location = new System.Drawing.Point(33, 109);
            this.rbExisting.Name = "rbExisting";
            this.rbExisting.Size = new System.Drawing.Size(173, 20);
            this.rbExisting.TabIndex = 8;
            this.rbExisting.Text = "Update existing race:";
            this.rbExisting.UseVisualStyleBackColor = true;
            this.rbExisting.CheckedChanged += new System.EventHandler(this.rbExisting_CheckedChanged);
            // 
            // rbNew
            // 
            this.rbNew.AutoSize = true;
            this.rbNew.Checked = true;
            this.rbNew.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbNew.Location = new System.Drawing.Point(33, 72);
            this.rbNew.Name = "rbNew";
            this.rbNew.Size = new System.Drawing.Size(120, 20);
            this.rbNew.TabIndex = 8;
            this.rbNew.TabStop = true;
            this.rbNew.Text = "Add new race";
            this.rbNew.UseVisualStyleBackColor = true;
            this.rbNew.CheckedChanged += new System.EventHandler(this.rbNew_CheckedChanged);
            // 
            // lbTitle
            // 
            this.lbTitle.AutoSize = true;
            this.lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbTitle.Location = new System.Drawing.Point(14, 8);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new System.Drawing.Size(122, 20);
            this.lbTitle.TabIndex = 5;
            this.lbTitle.Text = "Add or Update?";
            // 
            // btNext
            // 
            this.btNext.Image = global::SelnoRa.View.Properties.Resources.next;
            this.btNext.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btNext.Location = new System.Drawing.Point(427, 176);
            this.btNext.Name = "btNext";
            this.btNext.Size = new System.Drawing.Size(75, 26);
            this.btNext.TabIndex = 0;
            this.btNext.Text = "Next";
            this.btNext.UseVisualStyleBackColor = true;
            this.btNext.Click += new System.EventHandler(this.btNext_Click);
            // 
            // CloudServicePanelPublish3
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.pnDialog);
            this.Name = "CloudServicePanelPublish3";
            this.Size = new System.Drawing.Size(520, 220);
            this.pnDialog.ResumeLayout(false);
            this.pnDialog.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnDialog;
        private System.Windows.Forms.RadioButton rbExisting;
        private System.Windows.Forms.RadioButton rbNew;
        private System.Windows.Forms.Label lbTitle;
        private System.Windows.Forms.Button btNext;
        private System.Windows.Forms.ComboBox cmbSelectRace;
        private System.Windows.Forms.Button btBack;
        private System.Windows.Forms.Label lbRaceName;
    }
}
