namespace SelnoRa.View
{
    partial class ManageGPSConnect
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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            panel1 = new System.Windows.Forms.Panel();
            lbErrorWrongPort = new System.Windows.Forms.Label();
            lbInstr = new System.Windows.Forms.Label();
            lbErrorNoPorts = new System.Windows.Forms.Label();
            lbTitle = new System.Windows.Forms.Label();
            lbLocation = new System.Windows.Forms.ListBox();
            tableLayoutPanel1.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 430F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanel1.Controls.Add(panel1, 1, 1);
            tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 3;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 190F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tableLayoutPanel1.Size = new System.Drawing.Size(750, 320);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // panel1
            // 
            panel1.Controls.Add(lbErrorWrongPort);
            panel1.Controls.Add(lbInstr);
            panel1.Controls.Add(lbErrorNoPorts);
            panel1.Controls.Add(lbTitle);
            panel1.Controls.Add(lbLocation);
            panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            panel1.Location = new System.Drawing.Point(163, 53);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(424, 184);
            panel1.TabIndex = 0;
            // 
            // lbErrorWrongPort
            // 
            lbErrorWrongPort.AutoSize = true;
            lbErrorWrongPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lbErrorWrongPort.ForeColor = System.Drawing.Color.DarkRed;
            lbErrorWrongPort.Location = new System.Drawing.Point(152, 32);
            lbErrorWrongPort.Name = "lbErrorWrongPort";
            lbErrorWrongPort.Size = new System.Drawing.Size(242, 17);
            lbErrorWrongPort.TabIndex = 3;
            lbErrorWrongPort.Text = "Try selecting a different port or drive.\r\n";
            // 
            // lbInstr
            // 
            lbInstr.AutoSize = true;
            lbInstr.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lbInstr.ForeColor = System.Drawing.Color.Black;
            lbInstr.Location = new System.Drawing.Point(152, 90);
            lbInstr.Name = "lbInstr";
            lbInstr.Size = new System.Drawing.Size(263, 68);
            lbInstr.TabIndex = 3;
            lbInstr.Text = "Serial USB devices (e.g. BT-Q1000XT) \r\nmust be switched ON before connecting.\r\nUSB drive devices (e.g. BL-1000ST) \r\nmust be switched OFF!\r\n";
            // 
            // lbErrorNoPorts
            // 
            lbErrorNoPorts.AutoSize = true;
            lbErrorNoPorts.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lbErrorNoPorts.ForeColor = System.Drawing.Color.DarkRed;
            lbErrorNoPorts.Location = new System.Drawing.Point(152, 32);
            lbErrorNoPorts.Name = "lbErrorNoPorts";
            lbErrorNoPorts.Size = new System.Drawing.Size(91, 13);
            lbErrorNoPorts.TabIndex = 3;
            lbErrorNoPorts.Text = "No devices found\r\n";
            // 
            // lbTitle
            // 
            lbTitle.AutoSize = true;
            lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lbTitle.Location = new System.Drawing.Point(4, 4);
            lbTitle.Name = "lbTitle";
            lbTitle.Size = new System.Drawing.Size(202, 20);
            lbTitle.TabIndex = 2;
            lbTitle.Text = "Waiting for GPS to connect";
            // 
            // lbLocation
            // 
            lbLocation.BackColor = System.Drawing.SystemColors.Window;
            lbLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lbLocation.FormattingEnabled = true;
            lbLocation.ItemHeight = 16;
            lbLocation.Location = new System.Drawing.Point(41, 32);
            lbLocation.Name = "lbLocation";
            lbLocation.Size = new System.Drawing.Size(87, 132);
            lbLocation.TabIndex = 0;
            lbLocation.Click += lbLocation_Click;
            lbLocation.SelectedIndexChanged += lbLocation_SelectedIndexChanged;
            // 
            // ManageGPSConnect
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.Color.Transparent;
            Controls.Add(tableLayoutPanel1);
            Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            Name = "ManageGPSConnect";
            Size = new System.Drawing.Size(750, 320);
            tableLayoutPanel1.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
        
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lbTitle;
        private System.Windows.Forms.ListBox lbLocation;
        private System.Windows.Forms.Label lbErrorNoPorts;
        private System.Windows.Forms.Label lbInstr;
        private System.Windows.Forms.Label lbErrorWrongPort;

    }
}
