namespace SelnoRa.View.Cloud
{
    partial class CloudServicePanelPublish4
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
            this.rbPublic = new System.Windows.Forms.RadioButton();
            this.rbFriends = new System.Windows.Forms.RadioButton();
            this.rbHidden = new System.Windows.Forms.RadioButton();
            this.lbVisibility = new System.Windows.Forms.Label();
            this.cbReplace = new System.Windows.Forms.CheckBox();
            this.cbLocked = new System.Windows.Forms.CheckBox();
            this.tbComment = new System.Windows.Forms.TextBox();
            this.tbName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lbName = new System.Windows.Forms.Label();
            this.lbTitle = new System.Windows.Forms.Label();
            this.btBack = new System.Windows.Forms.Button();
            this.btNext = new System.Windows.Forms.Button();
            this.pnDialog.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnDialog
            // 
            this.pnDialog.BackColor = System.Drawing.Color.Transparent;
            this.pnDialog.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnDialog.Controls.Add(this.rbPublic);
            this.pnDialog.Controls.Add(this.rbFriends);
            this.pnDialog.Controls.Add(this.rbHidden);
            this.pnDialog.Controls.Add(this.lbVisibility);
            this.pnDialog.Controls.Add(this.cbReplace);
            this.pnDialog.Controls.Add(this.cbLocked);
            this.pnDialog.Controls.Add(this.tbComment);
            this.pnDialog.Controls.Add(this.tbName);
            this.pnDialog.Controls.Add(this.label1);
            this.pnDialog.Controls.Add(this.lbName);
            this.pnDialog.Controls.Add(this.lbTitle);
            this.pnDialog.Controls.Add(this.btBack);
            this.pnDialog.Controls.Add(this.btNext);
            this.pnDialog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnDialog.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnDialog.Location = new System.Drawing.Point(0, 0);
            this.pnDialog.Name = "pnDialog";
            this.pnDialog.Size = new System.Drawing.Size(520, 220);
            this.pnDialog.TabIndex = 3;
            // 
            // rbPublic
            // 
            this.rbPublic.AutoSize = true;
            this.rbPublic.Location = new System.Drawing.Point(324, 109);
            this.rbPublic.Name = "rbPublic";
            this.rbPublic.Size = new System.Drawing.Size(83, 20);
            this.rbPublic.TabIndex = 16;
            this.rbPublic.TabStop = true;
            this.rbPublic.Text = "everyone";
            this.rbPublic.UseVisualStyleBackColor = true;
            // 
            // rbFriends
            // 
            this.rbFriends.AutoSize = true;
            this.rbFriends.Location = new System.Drawing.Point(176, 109);
            this.rbFriends.Name = "rbFriends";
            this.rbFriends.Size = new System.Drawing.Size(142, 20);
            this.rbFriends.TabIndex = 15;
            this.rbFriends.TabStop = true;
            this.rbFriends.Text = "only me and friends";
            this.rbFriends.UseVisualStyleBackColor = true;
            // 
            // rbHidden
            // 
            this.rbHidden.AutoSize = true;
            this.rbHidden.Location = new System.Drawing.Point(97, 109);
            this.rbHidden.Name = "rbHidden";
            this.rbHidden.Size = new System.Drawing.Size(73, 20);
            this.rbHidden.TabIndex = 14;
            this.rbHidden.TabStop = true;
            this.rbHidden.Text = "only me";
            this.rbHidden.UseVisualStyleBackColor = true;
            // 
            // lbVisibility
            // 
            this.lbVisibility.AutoSize = true;
            this.lbVisibility.Location = new System.Drawing.Point(26, 111);
            this.lbVisibility.Name = "lbVisibility";
            this.lbVisibility.Size = new System.Drawing.Size(66, 16);
            this.lbVisibility.TabIndex = 13;
            this.lbVisibility.Text = "Visible to:";
            // 
            // cbReplace
            // 
            this.cbReplace.AutoSize = true;
            this.cbReplace.Location = new System.Drawing.Point(155, 170);
            this.cbReplace.Name = "cbReplace";
            this.cbReplace.Size = new System.Drawing.Size(135, 20);
            this.cbReplace.TabIndex = 12;
            this.cbReplace.Text = "Replace all tracks";
            this.cbReplace.UseVisualStyleBackColor = true;
            // 
            // cbLocked
            // 
            this.cbLocked.AutoSize = true;
            this.cbLocked.Location = new System.Drawing.Point(155, 144);
            this.cbLocked.Name = "cbLocked";
            this.cbLocked.Size = new System.Drawing.Size(216, 20);
            this.cbLocked.TabIndex = 11;
            this.cbLocked.Text = "Locked - others can't add tracks";
            this.cbLocked.UseVisualStyleBackColor = true;
            // 
            // tbComment
            // 
            this.tbComment.Location = new System.Drawing.Point(96, 72);
            this.tbComment.MaxLength = 500;
            this.tbComment.Multiline = true;
            this.tbComment.Name = "tbComment";
            this.tbComment.Size = new System.Drawing.Size(354, 22);
            this.tbComment.TabIndex = 10;
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(96, 39);
            this.tbName.MaxLength = 40;
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(354, 22);
            this.tbName.TabIndex = 8;
            this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(26, 75);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(68, 16);
            this.label1.TabIndex = 7;
            this.label1.Text = "Comment:";
            // 
            // lbName
            // 
            this.lbName.AutoSize = true;
            this.lbName.Location = new System.Drawing.Point(14, 42);
            this.lbName.Name = "lbName";
            this.lbName.Size = new System.Drawing.Size(84, 16);
            this.lbName.TabIndex = 6;
            this.lbName.Text = "Race Name:";
            // 
            // lbTitle
            // 
            this.lbTitle.AutoSize = true;
            this.lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbTitle.Location = new System.Drawing.Point(14, 8);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new System.Drawing.Size(115, 20);
            this.lbTitle.TabIndex = 5;
            this.lbTitle.Text = "Add New Race";
            // 
            // btBack
            // 
            this.btBack.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btBack.Image = global::SelnoRa.View.Properties.Resources.prev;
            this.btBack.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btBack.Location = new System.Drawing.Point(17, 176);
            this.btBack.Name = "btBack";
            this.btBack.Size = new System.Drawing.Size(75, 26);
            this.btBack.TabIndex = 0;
            this.btBack.Text = "Back";
            this.btBack.UseVisualStyleBackColor = true;
            this.btBack.Click += new System.EventHandler(this.btBack_Click);
            // 
            // btNext
            // 
            this.btNext.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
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
            // CloudServicePanelPublish4
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.pnDialog);
            this.Name = "CloudServicePanelPublish4";
            this.Size = new System.Drawing.Size(520, 220);
            this.pnDialog.ResumeLayout(false);
            this.pnDialog.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnDialog;
        private System.Windows.Forms.Label lbTitle;
        private System.Windows.Forms.Button btNext;
        private System.Windows.Forms.TextBox tbComment;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbName;
        private System.Windows.Forms.CheckBox cbLocked;
        private System.Windows.Forms.Button btBack;
        private System.Windows.Forms.CheckBox cbReplace;
        private System.Windows.Forms.Label lbVisibility;
        private System.Windows.Forms.RadioButton rbPublic;
        private System.Windows.Forms.RadioButton rbFriends;
        private System.Windows.Forms.RadioButton rbHidden;
    }
}
