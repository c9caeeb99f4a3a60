using System.ComponentModel;
using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View
{
    partial class CloudWebForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private WebBrowser wbCloud;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CloudWebForm));
            this.wbCloud = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // wbCloud
            // 
            this.wbCloud.AllowWebBrowserDrop = false;
            this.wbCloud.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbCloud.IsWebBrowserContextMenuEnabled = false;
            this.wbCloud.Location = new System.Drawing.Point(0, 0);
            this.wbCloud.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbCloud.Name = "wbCloud";
            this.wbCloud.ScriptErrorsSuppressed = true;
            this.wbCloud.Size = new System.Drawing.Size(414, 451);
            this.wbCloud.TabIndex = 0;
            this.wbCloud.WebBrowserShortcutsEnabled = false;
            this.wbCloud.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.wbLogin_Navigated);
            // 
            // CloudWebForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(414, 451);
            this.Controls.Add(this.wbCloud);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(420, 480);
            this.Name = "CloudWebForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Login to SelnoRa Cloud";
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        #endregion
    }
}
