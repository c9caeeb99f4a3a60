/*
 * A Race Editor panel whose two buttons each ask the RaceEditor to swap in another panel,
 * CreateRaces or LoadedTracks. Cleanup detaches both click handlers before disposing the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SelnoRa.Framework;

namespace SelnoRa.View
{
    /// <summary>
    /// Race editor panel shown while no race is loaded: create races from the loaded tracks, or go
    /// back to the Track Loader to load some where the licence allows it.
    /// </summary>
    public class NoRace : UserControl, ITrackLoaderPanel
    {
        private readonly RaceEditor _raceEditor;

        public NoRace(RaceEditor raceEditor)
        {
            _raceEditor = raceEditor;
            InitializeComponent();
            // The loader is offered only with the licence bits that show the main window's Track Loader button.
            btLoadTracks.Visible = (Register.AppCode & 16) != 0 || (Register.AppCode & 64) != 0 || (Register.AppCode & 256) != 0;
        }

        /// <summary>
        /// Type and Group identify this panel and the editor it belongs to.
        /// </summary>
        public TrackLoader.PanelType Type { get { return TrackLoader.PanelType.NoRace; } }
        public TrackLoader.PanelGroup Group { get { return TrackLoader.PanelGroup.RaceEditor; } }

        public void Cleanup()
        {
            // The handlers wired in InitializeComponent are removed so no click reaches a disposed
            // panel.
            btCreateRaces.Click -= btCreateRaces_Click;
            btLoadTracks.Click -= btLoadTracks_Click;
            Dispose();
        }

        private void btCreateRaces_Click(object sender, EventArgs e)
        {
            _raceEditor.ShowPanel(TrackLoader.PanelType.CreateRaces);
        }

        private void btLoadTracks_Click(object sender, EventArgs e)
        {
            // The button labelled Track Loader opens the LoadedTracks panel, going through the
            // RaceEditor rather than a TrackLoader.
            _raceEditor.ShowPanel(TrackLoader.PanelType.LoadedTracks);
        }

        private void InitializeComponent()
        {
            this.lbTitle = new System.Windows.Forms.Label();
            this.lbInfo = new System.Windows.Forms.Label();
            this.btCreateRaces = new System.Windows.Forms.Button();
            this.btLoadTracks = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lbTitle.AutoSize = true;
            this.lbTitle.BackColor = System.Drawing.Color.Transparent;
            this.lbTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.lbTitle.Image = global::SelnoRa.View.Properties.Resources.raceeditor24;
            this.lbTitle.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbTitle.Location = new System.Drawing.Point(12, 12);
            this.lbTitle.Padding = new System.Windows.Forms.Padding(28, 4, 0, 4);
            this.lbTitle.Text = "No Race Loaded";
            this.lbInfo.BackColor = System.Drawing.Color.Transparent;
            this.lbInfo.Location = new System.Drawing.Point(12, 50);
            this.lbInfo.Size = new System.Drawing.Size(400, 50);
            this.lbInfo.Text = "Create races from the tracks in the Track Loader, or load more tracks first.";
            this.btCreateRaces.Image = global::SelnoRa.View.Properties.Resources.createraces24;
            this.btCreateRaces.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btCreateRaces.Location = new System.Drawing.Point(12, 110);
            this.btCreateRaces.Size = new System.Drawing.Size(180, 36);
            this.btCreateRaces.Text = "Create Races";
            this.btCreateRaces.Click += new System.EventHandler(this.btCreateRaces_Click);
            this.btLoadTracks.Image = global::SelnoRa.View.Properties.Resources.gpsfile24;
            this.btLoadTracks.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btLoadTracks.Location = new System.Drawing.Point(12, 156);
            this.btLoadTracks.Size = new System.Drawing.Size(180, 36);
            this.btLoadTracks.Text = "Track Loader";
            this.btLoadTracks.Click += new System.EventHandler(this.btLoadTracks_Click);
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.lbTitle);
            this.Controls.Add(this.lbInfo);
            this.Controls.Add(this.btCreateRaces);
            this.Controls.Add(this.btLoadTracks);
            this.Name = "NoRace";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbTitle;
        private System.Windows.Forms.Label lbInfo;
        private System.Windows.Forms.Button btCreateRaces;
        private System.Windows.Forms.Button btLoadTracks;
    }
}
