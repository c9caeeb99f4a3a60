namespace SelnoRa.View.Cloud
{
    partial class CloudServicePanelPublish2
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
            this.btBack = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbRegattas = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btNext = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.llManageRaces = new System.Windows.Forms.LinkLabel();
            this.pnDialog.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnDialog
            // 
            this.pnDialog.BackColor = System.Drawing.Color.Transparent;
            this.pnDialog.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnDialog.Controls.Add(this.llManageRaces);
            this.pnDialog.Controls.Add(this.label4);
            this.pnDialog.Controls.Add(this.btBack);
            this.pnDialog.Controls.Add(this.label2);
            this.pnDialog.Controls.Add(this.cmbRegattas);
            this.pnDialog.Controls.Add(this.label1);
            this.pnDialog.Controls.Add(this.label3);
            this.pnDialog.Controls.Add(this.btNext);
            this.pnDialog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnDialog.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnDialog.Location = new System.Drawing.Point(0, 0);
            this.pnDialog.Name = "pnDialog";
            this.pnDialog.Size = new System.Drawing.Size(520, 220);
            this.pnDialog.TabIndex = 2;
            // 
            // btBack
            // 
            this.btBack.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btBack.Image = global::SelnoRa.View.Properties.Resources.prev;
            this.btBack.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btBack.Location = new System.Drawing.Point(17, 176);
            this.btBack.Name = "btBack";
            this.btBack.Size = new System.Drawing.Size(75, 26);
            this.btBack.TabIndex = 9;
            this.btBack.Text = "Back";
            this.btBack.UseVisualStyleBackColor = true;
            this.btBack.Click += new System.EventHandler(this.btBack_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(18, 69);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 16);
            this.label2.TabIndex = 8;
            this.label2.Text = "Select Regatta:";
            // 
            // cmbRegattas
            // 
            this.cmbRegattas.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRegattas.FormattingEnabled = true;
            this.cmbRegattas.Location = new System.Drawing.Point(127, 66);
            this.cmbRegattas.Name = "cmbRegattas";
            this.cmbRegattas.Size = new System.Drawing.Size(289, 24);
            this.cmbRegattas.TabIndex = 7;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label1.Location = new System.Drawing.Point(124, 104);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(117, 16);
            this.label1.TabIndex = 6;
            this.label1.Text = "Create regattas at:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(14, 8);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(182, 20);
            this.label3.TabIndex = 5;
            this.label3.Text = "Publish Race to Regatta";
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
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label4.Location = new System.Drawing.Point(124, 129);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(0, 16);
            this.label4.TabIndex = 10;
            // 
            // llManageRaces
            // 
            this.llManageRaces.AutoSize = true;
            this.llManageRaces.Location = new System.Drawing.Point(124, 129);
            this.llManageRaces.Name = "llManageRaces";
            this.llManageRaces.Size = new System.Drawing.Size(232, 16);
            this.llManageRaces.TabIndex = 11;
            this.llManageRaces.TabStop = true;
            this.llManageRaces.Text = "sailing.example/cloud/manage/races";
            this.llManageRaces.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llManageRaces_LinkClicked);
            // 
            // CloudServicePanelPublish2
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.pnDialog);
            this.Name = "CloudServicePanelPublish2";
            this.Size = new System.Drawing.Size(520, 220);
            this.pnDialog.ResumeLayout(false);
            this.pnDialog.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnDialog;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btNext;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbRegattas;
        private System.Windows.Forms.Button btBack;
        private System.Windows.Forms.LinkLabel llManageRaces;
        private System.Windows.Forms.Label label4;
    }
}
