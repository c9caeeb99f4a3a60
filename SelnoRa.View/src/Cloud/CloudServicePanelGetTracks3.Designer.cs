using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelnoRa.View.Cloud
{
    public partial class CloudServicePanelGetTracks3
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private Panel pnDialog;
        private Button btNext;
        private Label label3;
        private Button btBack;
        private Label lbHoursOld;
        private NumericUpDown nudNumHours;
        private RadioButton rbTimePeriod;
        private RadioButton rbTimeHrs;
        private DateTimePicker dtStart;
        private Label label2;
        private Label label5;
        private Label label4;
        private TextBox tbSpan;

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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnDialog = new System.Windows.Forms.Panel();
            this.dtStart = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tbSpan = new System.Windows.Forms.TextBox();
            this.lbHoursOld = new System.Windows.Forms.Label();
            this.nudNumHours = new System.Windows.Forms.NumericUpDown();
            this.rbTimePeriod = new System.Windows.Forms.RadioButton();
            this.rbTimeHrs = new System.Windows.Forms.RadioButton();
            this.btBack = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.btNext = new System.Windows.Forms.Button();
            this.pnDialog.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumHours)).BeginInit();
            this.SuspendLayout();
            // 
            // pnDialog
            // 
            this.pnDialog.BackColor = System.Drawing.Color.Transparent;
            this.pnDialog.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnDialog.Controls.Add(this.dtStart);
            this.pnDialog.Controls.Add(this.label2);
            this.pnDialog.Controls.Add(this.label5);
            this.pnDialog.Controls.Add(this.label4);
            this.pnDialog.Controls.Add(this.tbSpan);
            this.pnDialog.Controls.Add(this.lbHoursOld);
            this.pnDialog.Controls.Add(this.nudNumHours);
            this.pnDialog.Controls.Add(this.rbTimePeriod);
            this.pnDialog.Controls.Add(this.rbTimeHrs);
            this.pnDialog.Controls.Add(this.btBack);
            this.pnDialog.Controls.Add(this.label3);
            this.pnDialog.Controls.Add(this.btNext);
            this.pnDialog.Dock = DockStyle.Fill;
            this.pnDialog.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnDialog.Location = new System.Drawing.Point(0, 0);
            this.pnDialog.Name = "pnDialog";
            this.pnDialog.Size = new System.Drawing.Size(520, 220);
            this.pnDialog.TabIndex = 0;
            // 
            // dtStart
            // 
            this.dtStart.CustomFormat = "yyyy-MM-dd HH:mm";
            this.dtStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtStart.Location = new System.Drawing.Point(86, 115);
            this.dtStart.MaxDate = new System.DateTime(2099, 12, 31, 0, 0, 0, 0);
            this.dtStart.MinDate = new System.DateTime(2009, 1, 1, 0, 0, 0, 0);
            this.dtStart.Name = "dtStart";
            this.dtStart.Size = new System.Drawing.Size(167, 22);
            this.dtStart.TabIndex = 16;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(45, 118);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(38, 16);
            this.label2.TabIndex = 18;
            this.label2.Text = "Start:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label5.Location = new System.Drawing.Point(379, 118);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 16);
            this.label5.TabIndex = 17;
            this.label5.Text = "HH:MM";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(269, 118);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(43, 16);
            this.label4.TabIndex = 17;
            this.label4.Text = "Span:";
            // 
            // tbSpan
            // 
            this.tbSpan.Location = new System.Drawing.Point(314, 115);
            this.tbSpan.Name = "tbSpan";
            this.tbSpan.Size = new System.Drawing.Size(59, 22);
            this.tbSpan.TabIndex = 19;
            // 
            // lbHoursOld
            // 
            this.lbHoursOld.AutoSize = true;
            this.lbHoursOld.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbHoursOld.Location = new System.Drawing.Point(240, 54);
            this.lbHoursOld.Name = "lbHoursOld";
            this.lbHoursOld.Size = new System.Drawing.Size(72, 16);
            this.lbHoursOld.TabIndex = 15;
            this.lbHoursOld.Text = "hours old";
            // 
            // nudNumHours
            // 
            this.nudNumHours.Location = new System.Drawing.Point(188, 52);
            this.nudNumHours.Maximum = new decimal(new int[] {
            48,
            0,
            0,
            0});
            this.nudNumHours.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudNumHours.Name = "nudNumHours";
            this.nudNumHours.Size = new System.Drawing.Size(46, 22);
            this.nudNumHours.TabIndex = 14;
            this.nudNumHours.Value = new decimal(new int[] {
            6,
            0,
            0,
            0});
            // 
            // rbTimePeriod
            // 
            this.rbTimePeriod.AutoSize = true;
            this.rbTimePeriod.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbTimePeriod.Location = new System.Drawing.Point(29, 92);
            this.rbTimePeriod.Name = "rbTimePeriod";
            this.rbTimePeriod.Size = new System.Drawing.Size(215, 20);
            this.rbTimePeriod.TabIndex = 13;
            this.rbTimePeriod.Text = "Specify search time period:";
            this.rbTimePeriod.UseVisualStyleBackColor = true;
            // 
            // rbTimeHrs
            // 
            this.rbTimeHrs.AutoSize = true;
            this.rbTimeHrs.Checked = true;
            this.rbTimeHrs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbTimeHrs.Location = new System.Drawing.Point(29, 52);
            this.rbTimeHrs.Name = "rbTimeHrs";
            this.rbTimeHrs.Size = new System.Drawing.Size(162, 20);
            this.rbTimeHrs.TabIndex = 12;
            this.rbTimeHrs.TabStop = true;
            this.rbTimeHrs.Text = "Get tracks less than\r\n";
            this.rbTimeHrs.UseVisualStyleBackColor = true;
            this.rbTimeHrs.CheckedChanged += new System.EventHandler(this.rbTimeHrs_CheckedChanged);
            // 
            // btBack
            // 
            this.btBack.BackgroundImageLayout = ImageLayout.None;
            this.btBack.Image = SelnoRa.View.Properties.Resources.prev;
            this.btBack.ImageAlign = ContentAlignment.MiddleLeft;
            this.btBack.Location = new System.Drawing.Point(18, 176);
            this.btBack.Name = "btBack";
            this.btBack.Size = new System.Drawing.Size(75, 26);
            this.btBack.TabIndex = 10;
            this.btBack.Text = "Back";
            this.btBack.UseVisualStyleBackColor = true;
            this.btBack.Click += new System.EventHandler(this.btBack_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(14, 8);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(109, 20);
            this.label3.TabIndex = 5;
            this.label3.Text = "Search Period";
            // 
            // btNext
            // 
            this.btNext.Image = SelnoRa.View.Properties.Resources.next;
            this.btNext.ImageAlign = ContentAlignment.MiddleRight;
            this.btNext.Location = new System.Drawing.Point(427, 176);
            this.btNext.Name = "btNext";
            this.btNext.Size = new System.Drawing.Size(75, 26);
            this.btNext.TabIndex = 0;
            this.btNext.Text = "Get";
            this.btNext.UseVisualStyleBackColor = true;
            this.btNext.Click += new System.EventHandler(this.btNext_Click);
            // 
            // CloudServicePanelGetTracks3
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.pnDialog);
            this.Name = "CloudServicePanelGetTracks3";
            this.Size = new System.Drawing.Size(520, 220);
            this.pnDialog.ResumeLayout(false);
            this.pnDialog.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumHours)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
