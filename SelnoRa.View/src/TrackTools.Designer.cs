namespace SelnoRa.View
{
    partial class TrackTools
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrackTools));
            this.lbTrackPoints = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.btThinAll = new System.Windows.Forms.Button();
            this.btStripAllPOI = new System.Windows.Forms.Button();
            this.btCopyTlAll = new System.Windows.Forms.Button();
            this.btSmoothAll = new System.Windows.Forms.Button();
            this.btThinTrack = new System.Windows.Forms.Button();
            this.btStripPOI = new System.Windows.Forms.Button();
            this.btCopyTl = new System.Windows.Forms.Button();
            this.btSmoothTrack = new System.Windows.Forms.Button();
            this.btClose = new System.Windows.Forms.Button();
            this.gbTools = new System.Windows.Forms.GroupBox();
            this.btDeleteTrack = new System.Windows.Forms.Button();
            this.gbTools.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbTrackPoints
            // 
            this.lbTrackPoints.AutoSize = true;
            this.lbTrackPoints.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbTrackPoints.Location = new System.Drawing.Point(101, 22);
            this.lbTrackPoints.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbTrackPoints.Name = "lbTrackPoints";
            this.lbTrackPoints.Size = new System.Drawing.Size(40, 16);
            this.lbTrackPoints.TabIndex = 3;
            this.lbTrackPoints.Text = "1000";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(4, 22);
            this.label15.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(91, 17);
            this.label15.TabIndex = 2;
            this.label15.Text = "Track Points:";
            // 
            // btThinAll
            // 
            this.btThinAll.Location = new System.Drawing.Point(355, 62);
            this.btThinAll.Margin = new System.Windows.Forms.Padding(4);
            this.btThinAll.Name = "btThinAll";
            this.btThinAll.Size = new System.Drawing.Size(95, 28);
            this.btThinAll.TabIndex = 1;
            this.btThinAll.Text = "Thin All";
            this.btThinAll.UseVisualStyleBackColor = true;
            this.btThinAll.Click += new System.EventHandler(this.btThinAll_Click);
            // 
            // btStripAllPOI
            // 
            this.btStripAllPOI.Location = new System.Drawing.Point(355, 133);
            this.btStripAllPOI.Margin = new System.Windows.Forms.Padding(4);
            this.btStripAllPOI.Name = "btStripAllPOI";
            this.btStripAllPOI.Size = new System.Drawing.Size(95, 28);
            this.btStripAllPOI.TabIndex = 1;
            this.btStripAllPOI.Text = "Strip All";
            this.btStripAllPOI.UseVisualStyleBackColor = true;
            this.btStripAllPOI.Click += new System.EventHandler(this.btStripAllPOI_Click);
            // 
            // btCopyTlAll
            // 
            this.btCopyTlAll.Location = new System.Drawing.Point(355, 169);
            this.btCopyTlAll.Margin = new System.Windows.Forms.Padding(4);
            this.btCopyTlAll.Name = "btCopyTlAll";
            this.btCopyTlAll.Size = new System.Drawing.Size(95, 28);
            this.btCopyTlAll.TabIndex = 1;
            this.btCopyTlAll.Text = "Copy All";
            this.btCopyTlAll.UseVisualStyleBackColor = true;
            this.btCopyTlAll.Click += new System.EventHandler(this.btCopyTlAll_Click);
            // 
            // btSmoothAll
            // 
            this.btSmoothAll.Location = new System.Drawing.Point(355, 97);
            this.btSmoothAll.Margin = new System.Windows.Forms.Padding(4);
            this.btSmoothAll.Name = "btSmoothAll";
            this.btSmoothAll.Size = new System.Drawing.Size(95, 28);
            this.btSmoothAll.TabIndex = 1;
            this.btSmoothAll.Text = "Smth All";
            this.btSmoothAll.UseVisualStyleBackColor = true;
            this.btSmoothAll.Click += new System.EventHandler(this.btSmoothAll_Click);
            // 
            // btThinTrack
            // 
            this.btThinTrack.Location = new System.Drawing.Point(105, 62);
            this.btThinTrack.Margin = new System.Windows.Forms.Padding(4);
            this.btThinTrack.Name = "btThinTrack";
            this.btThinTrack.Size = new System.Drawing.Size(245, 28);
            this.btThinTrack.TabIndex = 1;
            this.btThinTrack.Text = "Thin Track";
            this.btThinTrack.UseVisualStyleBackColor = true;
            this.btThinTrack.Click += new System.EventHandler(this.btThinTrack_Click);
            // 
            // btStripPOI
            // 
            this.btStripPOI.Location = new System.Drawing.Point(105, 133);
            this.btStripPOI.Margin = new System.Windows.Forms.Padding(4);
            this.btStripPOI.Name = "btStripPOI";
            this.btStripPOI.Size = new System.Drawing.Size(245, 28);
            this.btStripPOI.TabIndex = 1;
            this.btStripPOI.Text = "Strip POI Marks";
            this.btStripPOI.UseVisualStyleBackColor = true;
            this.btStripPOI.Click += new System.EventHandler(this.btStripPOI_Click);
            // 
            // btCopyTl
            // 
            this.btCopyTl.Location = new System.Drawing.Point(105, 169);
            this.btCopyTl.Margin = new System.Windows.Forms.Padding(4);
            this.btCopyTl.Name = "btCopyTl";
            this.btCopyTl.Size = new System.Drawing.Size(245, 28);
            this.btCopyTl.TabIndex = 1;
            this.btCopyTl.Text = "Copy Track To Track Loader";
            this.btCopyTl.UseVisualStyleBackColor = true;
            this.btCopyTl.Click += new System.EventHandler(this.btCopyTl_Click);
            // 
            // btSmoothTrack
            // 
            this.btSmoothTrack.Location = new System.Drawing.Point(105, 97);
            this.btSmoothTrack.Margin = new System.Windows.Forms.Padding(4);
            this.btSmoothTrack.Name = "btSmoothTrack";
            this.btSmoothTrack.Size = new System.Drawing.Size(245, 28);
            this.btSmoothTrack.TabIndex = 1;
            this.btSmoothTrack.Text = "Smooth Track";
            this.btSmoothTrack.UseVisualStyleBackColor = true;
            this.btSmoothTrack.Click += new System.EventHandler(this.btSmoothTrack_Click);
            // 
            // btClose
            // 
            this.btClose.BackColor = System.Drawing.Color.CornflowerBlue;
            this.btClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btClose.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btClose.ForeColor = System.Drawing.Color.White;
            this.btClose.Location = new System.Drawing.Point(359, 258);
            this.btClose.Margin = new System.Windows.Forms.Padding(4);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(100, 28);
            this.btClose.TabIndex = 41;
            this.btClose.Text = "Close";
            this.btClose.UseVisualStyleBackColor = false;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // gbTools
            // 
            this.gbTools.Controls.Add(this.lbTrackPoints);
            this.gbTools.Controls.Add(this.label15);
            this.gbTools.Controls.Add(this.btThinAll);
            this.gbTools.Controls.Add(this.btStripAllPOI);
            this.gbTools.Controls.Add(this.btCopyTlAll);
            this.gbTools.Controls.Add(this.btSmoothAll);
            this.gbTools.Controls.Add(this.btThinTrack);
            this.gbTools.Controls.Add(this.btStripPOI);
            this.gbTools.Controls.Add(this.btCopyTl);
            this.gbTools.Controls.Add(this.btSmoothTrack);
            this.gbTools.Location = new System.Drawing.Point(9, 18);
            this.gbTools.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.gbTools.Name = "gbTools";
            this.gbTools.Padding = new System.Windows.Forms.Padding(4);
            this.gbTools.Size = new System.Drawing.Size(464, 226);
            this.gbTools.TabIndex = 40;
            this.gbTools.TabStop = false;
            this.gbTools.Text = "Track: ";
            // 
            // btDeleteTrack
            // 
            this.btDeleteTrack.BackColor = System.Drawing.Color.Red;
            this.btDeleteTrack.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btDeleteTrack.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btDeleteTrack.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btDeleteTrack.ForeColor = System.Drawing.Color.White;
            this.btDeleteTrack.Location = new System.Drawing.Point(114, 255);
            this.btDeleteTrack.Margin = new System.Windows.Forms.Padding(4);
            this.btDeleteTrack.Name = "btDeleteTrack";
            this.btDeleteTrack.Size = new System.Drawing.Size(133, 28);
            this.btDeleteTrack.TabIndex = 42;
            this.btDeleteTrack.Text = "Delete Track";
            this.btDeleteTrack.UseVisualStyleBackColor = false;
            this.btDeleteTrack.Click += new System.EventHandler(this.btDeleteTrack_Click);
            // 
            // TrackTools
            // 
            this.AcceptButton = this.btClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(485, 299);
            this.Controls.Add(this.btDeleteTrack);
            this.Controls.Add(this.btClose);
            this.Controls.Add(this.gbTools);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrackTools";
            this.Text = "Track Tools";
            this.gbTools.ResumeLayout(false);
            this.gbTools.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private RaceEditor _raceEditor;

        private System.Windows.Forms.Label lbTrackPoints;

        private System.Windows.Forms.Label label15;

        private System.Windows.Forms.Button btThinAll;

        private System.Windows.Forms.Button btStripAllPOI;

        private System.Windows.Forms.Button btCopyTlAll;

        private System.Windows.Forms.Button btSmoothAll;

        private System.Windows.Forms.Button btThinTrack;

        private System.Windows.Forms.Button btStripPOI;

        private System.Windows.Forms.Button btCopyTl;

        private System.Windows.Forms.Button btSmoothTrack;

        private System.Windows.Forms.Button btClose;

        private System.Windows.Forms.GroupBox gbTools;

        private System.Windows.Forms.ToolTip _ttSmooth = new System.Windows.Forms.ToolTip();

        private System.Windows.Forms.ToolTip _ttThin = new System.Windows.Forms.ToolTip();

        private System.Windows.Forms.ToolTip _ttCopyTl = new System.Windows.Forms.ToolTip();
        private System.Windows.Forms.Button btDeleteTrack;
    }
}
