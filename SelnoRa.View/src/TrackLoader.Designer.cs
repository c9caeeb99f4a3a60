using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;
using SelnoRa.View.Cloud;

namespace SelnoRa.View
{
    partial class TrackLoader
    {
        #region Component Designer generated code

        private IContainer components = null;

        private TableLayoutPanel tlpTrackLoader;
        private Button btLoadFile;
        private Button btGps;
        private FlowLayoutPanel flowLayoutPanel1;
        private SplitContainer splitterMain;
        private TableLayoutPanel tlpRaceEditor;
        private Button btLoadCloud;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrackLoader));
            this.tlpTrackLoader = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.btGps = new System.Windows.Forms.Button();
            this.btLoadFile = new System.Windows.Forms.Button();
            this.btLoadCloud = new System.Windows.Forms.Button();
            this.splitterMain = new System.Windows.Forms.SplitContainer();
            this.tlpRaceEditor = new System.Windows.Forms.TableLayoutPanel();
            this.tlpTrackLoader.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitterMain)).BeginInit();
            this.splitterMain.Panel1.SuspendLayout();
            this.splitterMain.Panel2.SuspendLayout();
            this.splitterMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpTrackLoader
            // 
            this.tlpTrackLoader.BackColor = System.Drawing.Color.Transparent;
            this.tlpTrackLoader.ColumnCount = 1;
            this.tlpTrackLoader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTrackLoader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tlpTrackLoader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tlpTrackLoader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tlpTrackLoader.Controls.Add(this.flowLayoutPanel1, 0, 0);
            this.tlpTrackLoader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpTrackLoader.Location = new System.Drawing.Point(0, 0);
            this.tlpTrackLoader.Margin = new System.Windows.Forms.Padding(0);
            this.tlpTrackLoader.Name = "tlpTrackLoader";
            this.tlpTrackLoader.Padding = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.tlpTrackLoader.RowCount = 2;
            this.tlpTrackLoader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 98F));
            this.tlpTrackLoader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTrackLoader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tlpTrackLoader.Size = new System.Drawing.Size(605, 507);
            this.tlpTrackLoader.TabIndex = 0;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.btGps);
            this.flowLayoutPanel1.Controls.Add(this.btLoadFile);
            this.flowLayoutPanel1.Controls.Add(this.btLoadCloud);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(12, 11);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(4);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(581, 90);
            this.flowLayoutPanel1.TabIndex = 2;
            // 
            // btGps
            // 
            this.btGps.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btGps.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.btGps.Image = global::SelnoRa.View.Properties.Resources.xt32;
            this.btGps.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btGps.Location = new System.Drawing.Point(4, 4);
            this.btGps.Margin = new System.Windows.Forms.Padding(4, 4, 0, 7);
            this.btGps.Name = "btGps";
            this.btGps.Size = new System.Drawing.Size(160, 62);
            this.btGps.TabIndex = 0;
            this.btGps.Text = "Load Tracks\r\nfrom GPS";
            this.btGps.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btGps.UseVisualStyleBackColor = true;
            this.btGps.Click += new System.EventHandler(this.btGps_Click);
            // 
            // btLoadFile
            // 
            this.btLoadFile.AllowDrop = true;
            this.btLoadFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.btLoadFile.Image = global::SelnoRa.View.Properties.Resources.gpsfile32;
            this.btLoadFile.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btLoadFile.Location = new System.Drawing.Point(204, 4);
            this.btLoadFile.Margin = new System.Windows.Forms.Padding(40, 4, 0, 7);
            this.btLoadFile.Name = "btLoadFile";
            this.btLoadFile.Size = new System.Drawing.Size(160, 62);
            this.btLoadFile.TabIndex = 0;
            this.btLoadFile.Text = "Load Tracks\r\nfrom Files";
            this.btLoadFile.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btLoadFile.UseVisualStyleBackColor = true;
            this.btLoadFile.Click += new System.EventHandler(this.btLoadFile_Click);
            this.btLoadFile.DragDrop += new System.Windows.Forms.DragEventHandler(this.btOpen_DragDrop);
            this.btLoadFile.DragEnter += new System.Windows.Forms.DragEventHandler(this.btOpen_DragEnter);
            // 
            // btLoadCloud
            // 
            this.btLoadCloud.AllowDrop = true;
            this.btLoadCloud.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            this.btLoadCloud.Image = global::SelnoRa.View.Properties.Resources.cloudget32;
            this.btLoadCloud.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btLoadCloud.Location = new System.Drawing.Point(404, 4);
            this.btLoadCloud.Margin = new System.Windows.Forms.Padding(40, 4, 0, 7);
            this.btLoadCloud.Name = "btLoadCloud";
            this.btLoadCloud.Size = new System.Drawing.Size(160, 62);
            this.btLoadCloud.TabIndex = 0;
            this.btLoadCloud.Text = "Load Tracks\r\nfrom Cloud";
            this.btLoadCloud.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btLoadCloud.UseVisualStyleBackColor = true;
            this.btLoadCloud.Click += new System.EventHandler(this.btLoadCloud_Click);
            this.btLoadCloud.DragDrop += new System.Windows.Forms.DragEventHandler(this.btOpen_DragDrop);
            this.btLoadCloud.DragEnter += new System.Windows.Forms.DragEventHandler(this.btOpen_DragEnter);
            // 
            // splitterMain
            // 
            this.splitterMain.BackColor = System.Drawing.Color.Transparent;
            this.splitterMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitterMain.Location = new System.Drawing.Point(0, 0);
            this.splitterMain.Margin = new System.Windows.Forms.Padding(4);
            this.splitterMain.Name = "splitterMain";
            // 
            // splitterMain.Panel1
            // 
            this.splitterMain.Panel1.Controls.Add(this.tlpTrackLoader);
            // 
            // splitterMain.Panel2
            // 
            this.splitterMain.Panel2.Controls.Add(this.tlpRaceEditor);
            this.splitterMain.Size = new System.Drawing.Size(1019, 507);
            this.splitterMain.SplitterDistance = 605;
            this.splitterMain.SplitterWidth = 5;
            this.splitterMain.TabIndex = 1;
            // 
            // tlpRaceEditor
            // 
            this.tlpRaceEditor.ColumnCount = 1;
            this.tlpRaceEditor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpRaceEditor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tlpRaceEditor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tlpRaceEditor.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 27F));
            this.tlpRaceEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpRaceEditor.Location = new System.Drawing.Point(0, 0);
            this.tlpRaceEditor.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.tlpRaceEditor.Name = "tlpRaceEditor";
            this.tlpRaceEditor.RowCount = 1;
            this.tlpRaceEditor.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpRaceEditor.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 507F));
            this.tlpRaceEditor.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 507F));
            this.tlpRaceEditor.Size = new System.Drawing.Size(409, 507);
            this.tlpRaceEditor.TabIndex = 0;
            // 
            // TrackLoader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.GhostWhite;
            this.ClientSize = new System.Drawing.Size(1019, 507);
            this.Controls.Add(this.splitterMain);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1035, 545);
            this.Name = "TrackLoader";
            this.Text = "Track Loader";
            this.tlpTrackLoader.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.splitterMain.Panel1.ResumeLayout(false);
            this.splitterMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitterMain)).EndInit();
            this.splitterMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
