/*
 * A UserControl step that gathers options for fetching a race's tracks from the cloud and can load
 * a CSV of track names for mapping. The constructor keeps the controller and, for a non-zero
 * raceId, prepares an archive download link. Ticking the mapping checkbox shows the link and the
 * Load CSV button. Loading a CSV fills both column pickers from its headers. Next validates the
 * choices and then reports success to the controller. The caller then reads ReplaceExisting,
 * MapNames, CsvReader, SourceColumn and TargetColumn.
 */
using System;
using System.Windows.Forms;
using SelnoRa.Framework;

namespace SelnoRa.View.Cloud
{
    public partial class CloudServicePanelGetRaceTracks : UserControl
    {
        ICloudServiceController _controller;
        CsvReaderHelper _csvReader;
        string _archiveUrl;

        public CloudServicePanelGetRaceTracks(ICloudServiceController controller, int raceId)
        {
            InitializeComponent();

            _controller = controller;
            _csvReader = null;

            // With raceId 0, _archiveUrl stays null so the link is never shown, and the button
            // loses its "2." step number because there is no step 1.
            if (raceId != 0)
            {
                _archiveUrl = "http://racecloud.example/cloud/service/schedule/archive/" + raceId;
                llArchive.Text = "1. Download archive CSV file for race: " + raceId;
            }
            else
            {
                btLoadCsv.Text = "Load CSV";
            }

            // Sets the starting visibility: the designer leaves mapping unchecked, so the link,
            // the button and the column group start hidden.
            cbMapNames_CheckedChanged();
        }
        
        public bool ReplaceExisting { get { return this.cbReplaceExisting.Checked; } }
        public bool MapNames { get { return this.cbMapNames.Checked; } }
        public CsvReaderHelper CsvReader { get { return _csvReader; } }
        /// <summary>
        /// Returns -1 while no CSV headers are loaded.
        /// </summary>
        public int SourceColumn { get { return this.cmbSource.SelectedIndex; } }
        public int TargetColumn { get { return this.cmbTarget.SelectedIndex; } }

        private void btNext_Click(object sender, EventArgs e)
        {
            if (this.MapNames)
            {
                // The checks apply only when mapping is ticked; without mapping, Next needs no
                // CSV.
                if (this.cmbSource.Items.Count == 0 || this.cmbTarget.Items.Count == 0)
                {
                    MessageBox.Show(this, "Please load a CSV file to map track names", "No CSV schedule loaded",
                                MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
                else if (this.SourceColumn == this.TargetColumn)
                {
                    MessageBox.Show(this, "Please select a different column for source track name and target track name", 
                                "Same target as source",
                                MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
             }
           
            _controller.ReportResponse(true);
        }

        private void cbMapNames_CheckedChanged(object sender, EventArgs e)
        {
            this.cbMapNames_CheckedChanged();
        }

        /// <summary>
        /// Checking the box clears both pickers, so a CSV loaded earlier must be loaded again
        /// before Next passes. Unchecking only hides controls. In both cases the column group stays
        /// hidden until a CSV loads.
        /// </summary>
        private void cbMapNames_CheckedChanged()
        {
            if (this.cbMapNames.Checked)
            {
                if (_archiveUrl != null)
                {
                    this.llArchive.Show();
                }
                else
                {
                    this.llArchive.Hide();                    
                }
                this.btLoadCsv.Show();
                this.cmbSource.Items.Clear();
                this.cmbTarget.Items.Clear();
            }
            else
            {
                this.llArchive.Hide();
                this.btLoadCsv.Hide();
            }
            this.gbLoadCsv.Hide();
        }

        private void btLoadCsv_Click(object sender, EventArgs e)
        {
            string fileName = this.GetCsvFile();
            if (fileName != null)
            {
                _csvReader = new CsvReaderHelper(fileName);
                // A file with fewer than two headers cannot give distinct source and target
                // columns. The pickers are reset and the reader is dropped.
                if (_csvReader.Headers.Count < 2)
                {
                    MessageBox.Show(this, "CSV file needs at least two columns", "Invalid CSV file",
                                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    this.cmbSource.Items.Clear();
                    this.cmbTarget.Items.Clear();
                    this.gbLoadCsv.Hide();
                    _csvReader = null;
                    return;
                }

                this.cmbSource.Enabled = true;
                this.cmbSource.Items.Clear();
                this.cmbSource.Items.AddRange(_csvReader.Headers.ToArray());
                this.cmbSource.SelectedIndex = 0;

                this.cmbTarget.Enabled = true;
                this.cmbTarget.Items.Clear();
                this.cmbTarget.Items.AddRange(_csvReader.Headers.ToArray());
                // By default the source is column 0 and the target is column 1.
                this.cmbTarget.SelectedIndex = 1;

                if (_csvReader.Headers.Count >= 4)
                {
                    // With four or more headers the pair shifts to columns 1 and 2; for example,
                    // five headers give source 1 and target 2.
                    this.cmbSource.SelectedIndex = 1;
                    this.cmbTarget.SelectedIndex = 2;
                }

                this.gbLoadCsv.Show();
            }
        }

        private string GetCsvFile()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                // The dialog starts in Settings.Browser.FilePath, or in the user's Personal folder
                // when that setting is empty. The folder chosen is not saved back.
                string folder = Settings.Browser.FilePath;
                if (String.IsNullOrEmpty(folder))
                {
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                dlg.InitialDirectory = folder;

                dlg.Filter = "CSV Files|*.csv";
                dlg.Title = "Select a CSV spreadsheet with source and target name columns";
                dlg.CheckPathExists = true;

                DialogResult dr = dlg.ShowDialog(this);
                if (dr != DialogResult.OK)
                {
                    // Cancelling returns null, so btLoadCsv_Click leaves the earlier reader and
                    // pickers unchanged.
                    return null;
                }
                return dlg.FileName;
            }
        }

        private void llArchive_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (!String.IsNullOrEmpty(_archiveUrl))
            {
                // Opens the archive address with the system's default handler. The empty check
                // covers the raceId 0 case, where no address exists.
                System.Diagnostics.Process.Start(_archiveUrl);
            }
        }
    }
}
