/*
 * Shows the landmarks of a shared TrackDataList in a grid and lets the user edit, delete, import
 * or lay them on the map. Populate rebuilds the grid from either the landmarks near the loaded
 * tracks or all landmarks, then fills the editor fields from the selected row. The list's
 * data-changed event calls Populate again. Every handler shares the _inOperation flag, so changes
 * the code makes to the selection, radio buttons or colour box do not run the handlers again.
 * Edits go through SaveLandmarkChanges, which puts the edited landmark into the collection and
 * rebuilds; when no landmark would be listed, the panel swaps itself for a NewLandmark panel in
 * the same parent.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.View
{
    public class EditLandmarks : UserControl
    {
        /// <summary>
        /// Set while the code itself changes the grid, radio buttons or editor fields, so the
        /// change handlers do not treat those changes as user actions and run again.
        /// </summary>
        private bool _inOperation;
        /// <summary>
        /// Shared model: its LandMarks collection is read and changed here, and its CurrentLandMark
        /// is set from the selection.
        /// </summary>
        private readonly TrackDataList _tdList;
        /// <summary>
        /// Used to lay a dragged mark on the map and handed on to the NewLandmark panel.
        /// </summary>
        private readonly TrackPlotter _trackPlotter;
        /// <summary>
        /// Starting folder for the KML import dialog.
        /// </summary>
        private static string _openFilePath;

        private IContainer components;
        private Label label11;
        private Button btLmAddLandmark;
        private Label label15;
        private ComboBox cmbColor;
        private Button btLmLay;
        private GroupBox gbSelected;
        private Button btLmApply;
        private Button btLmDelete;
        private TextBox tbLmLon;
        private TextBox tbLmLat;
        private TextBox tbLmName;
        private Label label6;
        private Label label5;
        private Label label4;
        private DataGridView lmGridView;
        private DataGridViewTextBoxColumn lmTypeCol;
        private DataGridViewTextBoxColumn lmNameCol;
        private DataGridViewTextBoxColumn lmLatCol;
        private DataGridViewTextBoxColumn lmLonCol;
        private DataGridViewTextBoxColumn lmColorCol;
        private RadioButton rbListAll;
        private RadioButton rbListNearby;
        private LinkLabel llLmImport;
        private Label lbNearby;

        internal EditLandmarks(TrackDataList tdList, TrackPlotter tp)
        {
            InitializeComponent();
            _tdList = tdList;
            _trackPlotter = tp;
            var tip = new ToolTip();
            tip.SetToolTip(btLmLay, "Click to lay Landmark on Map with your mouse. (Only available for marks, not paths or images)");
            cmbColor.Items.Clear();
            // The colour box holds LandMarks.Colors in order, so a landmark's ColorIx can be used
            // directly as the combo box index in PopulateEditorTextBoxes.
            cmbColor.Items.AddRange(LandMarks.Colors);
            cmbColor.SelectedIndex = 0;
            // The folder defaults to the user's documents folder and is set only once per process.
            if (_openFilePath == null)
            {
                _openFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            // From here on, every change to the list's event data rebuilds the grid through
            // HandleEventDataChanged.
            _tdList.EventDataChangedEvent += HandleEventDataChanged;
        }

        private void HandleEventDataChanged()
        {
            // While the panel is not hosted, changes are ignored; LoadNewLandMarks depends on
            // Parent.
            if (Parent != null)
            {
                Populate();
            }
        }

        internal void Populate()
        {
            // The row index, not the landmark, is kept across the rebuild, so after an add or
            // delete the selection may land on a different landmark.
            _inOperation = true;
            // Defaults to the first row when nothing is selected.
            var selectedIndex = 0;
            if (lmGridView.SelectedRows.Count != 0)
            {
                selectedIndex = lmGridView.SelectedRows[0].Index;
            }
            lbNearby.Text = "";
            var trackBounds = new TrackBounds();
            trackBounds.Initialize();
            trackBounds.AddTdList(_tdList);
            if (_tdList.CurrentLandMark != null)
            {
                trackBounds.AddLatLon(_tdList.CurrentLandMark.Lat, _tdList.CurrentLandMark.Lon);
            }
            // Only landmarks inside the bounds of the loaded tracks, plus the current landmark,
            // count as nearby; they are listed by name.
            var lmkList = _tdList.LandMarks.FindLandMarks(trackBounds).OrderBy(LM => LM.Name).ToList();
            // An empty nearby list switches the view to all landmarks. Setting the radio button
            // raises CheckedChanged, which does nothing here because _inOperation is already set.
            if (lmkList.Count == 0)
            {
                if (rbListNearby.Checked)
                {
                    lbNearby.Text = "no landmarks found nearby";
                }
                rbListAll.Checked = true;
            }
            // With List All checked, either by the user or by the step above, the whole collection
            // in its SortedLandmarks order replaces the nearby list.
            if (rbListAll.Checked)
            {
                lmkList = _tdList.LandMarks.SortedLandmarks;
            }
            // With no landmarks at all, this panel is replaced by the new-landmark panel, so the
            // grid is never left empty.
            if (lmkList.Count == 0)
            {
                LoadNewLandMarks();
            }
            else
            {
                // Clearing and adding rows can change the grid's selection; those SelectionChanged
                // events are ignored because _inOperation is set.
                lmGridView.Rows.Clear();
                foreach (var lm in lmkList)
                {
                    // The Tag keeps the landmark object itself, so SelectedLandmark reads it back
                    // without parsing the cells.
                    var newRowIx = lmGridView.Rows.Add(lm.ToArray());
                    lmGridView.Rows[newRowIx].Tag = lm;
                    // Column 4 is the colour column; its text is drawn in the landmark's own
                    // colour on a light blue background.
                    var cell = lmGridView.Rows[newRowIx].Cells[4];
                    cell.Style.BackColor = System.Drawing.Color.LightBlue;
                    cell.Style.ForeColor = System.Drawing.Color.FromName(lm.Color);
                }
                // If the list shrank below the old index, for example from 5 rows to 3 with row 4
                // selected, the old selection is not restored here.
                if (lmGridView.Rows.Count > selectedIndex)
                {
                    lmGridView.Rows[selectedIndex].Selected = true;
                    lmGridView.FirstDisplayedScrollingRowIndex = selectedIndex;
                }
                PopulateLandmarkEditor();
                _inOperation = false;
            }
        }

        /// <summary>
        /// Matches by the name in column 1, not by object, so the first row with an equal name is
        /// selected; a landmark that is not listed leaves the selection as it was.
        /// </summary>
        public void Select(ILandMark lm)
        {
            if (lm == null)
            {
                return;
            }
            _inOperation = true;
            foreach (DataGridViewRow row in lmGridView.Rows)
            {
                var name = row.Cells[1].Value as String;
                if (name == lm.Name)
                {
                    // MultiSelect is off, so selecting this row replaces the previous selection.
                    row.Selected = true;
                    PopulateLandmarkEditor();
                    break;
                }
            }
            _inOperation = false;
        }

        private void LoadNewLandMarks()
        {
            // This clears every control in the parent, removing this panel too, so Parent must not
            // be null here.
            var carrierControl = Parent;
            carrierControl.Controls.Clear();
            // The new panel gets the same list and plotter and fills itself once it has been added
            // to the parent.
            var newLandmark = new NewLandmark(_tdList, _trackPlotter);
            carrierControl.Controls.Add(newLandmark);
            newLandmark.Populate();
        }

        private void lmGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Only selections the user makes get past this check; Populate, Select and the editor
            // set _inOperation before changing rows.
            if (!_inOperation)
            {
                _inOperation = true;
                // Null when the selection became empty, and CurrentLandMark is then set to null.
                var lme = SelectedLandmark;
                // The loaded track data is cleared before the landmark becomes current.
                _tdList.Clear(0, "");
                _tdList.CurrentLandMark = lme;
                PopulateLandmarkEditor();
                _inOperation = false;
            }
        }

        /// <summary>
        /// With no selection every editor control is disabled; otherwise the fields are filled from
        /// the row's Tag and enabled.
        /// </summary>
        private void PopulateLandmarkEditor()
        {
            if (lmGridView.SelectedRows.Count == 0)
            {
                tbLmName.Text = String.Empty;
                tbLmName.Enabled = false;
                tbLmLat.Text = String.Empty;
                tbLmLat.Enabled = false;
                tbLmLon.Text = String.Empty;
                tbLmLon.Enabled = false;
                cmbColor.Enabled = false;
                btLmDelete.Enabled = false;
                btLmLay.Enabled = false;
            }
            else
            {
                var selectedRow = lmGridView.SelectedRows[0];
                var landmark = selectedRow.Tag as ILandMark;
                // The selected landmark becomes current only when no track and no event data are
                // loaded, so it does not replace what the map already shows.
                if (_tdList.Count == 0 && _tdList.EventData == null)
                {
                    _tdList.CurrentLandMark = landmark;
                }
                // PopulateEditorTextBoxes sets _inOperation to false on its way out, so callers
                // that set the flag find it cleared after this call.
                PopulateEditorTextBoxes(landmark);
                tbLmName.Enabled = true;
                btLmDelete.Enabled = true;
                gbSelected.Text = "Selected Landmark";
                tbLmLat.Enabled = true;
                tbLmLon.Enabled = true;
                cmbColor.Enabled = true;
                btLmLay.Enabled = true;
            }
        }

        private void PopulateEditorTextBoxes(ILandMark lm)
        {
            // Setting the combo box index below would otherwise count as a user edit.
            _inOperation = true;
            tbLmName.Text = lm.Name;
            tbLmLat.Text = TtMath.FormatLatitude(lm.Lat);
            tbLmLon.Text = TtMath.FormatLongitude(lm.Lon);
            // ColorIx indexes the combo box directly, which depends on the items having been
            // loaded from LandMarks.Colors in the same order.
            cmbColor.SelectedIndex = lm.ColorIx;
            _inOperation = false;
        }

        private ILandMark SelectedLandmark
        {
            get
            {
                if (lmGridView.SelectedRows.Count != 0)
                {
                    return lmGridView.SelectedRows[0].Tag as ILandMark;
                }
                return null;
            }
        }

        /// <summary>
        /// Leaving the name box saves only when the text differs from the stored name; latitude,
        /// longitude and colour edits wait for Apply.
        /// </summary>
        private void tbLmName_Leave(object sender, EventArgs e)
        {
            var selectedLandmark = SelectedLandmark;
            if (selectedLandmark == null)
            {
                return;
            }
            if (tbLmName.Text != selectedLandmark.Name)
            {
                SaveLandmarkChanges();
            }
            // The same rule as in PopulateLandmarkEditor: the landmark becomes current only when
            // nothing else is loaded.
            if (_tdList.Count == 0 && _tdList.EventData == null)
            {
                _tdList.CurrentLandMark = selectedLandmark;
            }
        }

        private void SaveLandmarkChanges()
        {
            var selectedLandmark = SelectedLandmark;
            if (selectedLandmark == null)
            {
                return;
            }
            var newName = tbLmName.Text;
            // ParseLat and ParseLon return NaN for text they cannot read, which is checked below.
            var newLat = TtMath.ParseLat(tbLmLat.Text);
            var newLon = TtMath.ParseLon(tbLmLon.Text);
            // Fallback colour when nothing is selected in the combo box.
            var newColor = LandMarks.Colors[0];
            // An empty name or a latitude or longitude that cannot be parsed leaves the landmark
            // as it was, with no message.
            if (newName.Length == 0 || Double.IsNaN(newLat) || Double.IsNaN(newLon))
            {
                return;
            }
            if (cmbColor.SelectedIndex != -1)
            {
                newColor = cmbColor.SelectedItem.ToString();
            }
            ILandMark newLandmark;
            // A plain or empty landmark is rebuilt from all edited fields, position included.
            // Other kinds keep their own position, and only the name and colour change.
            if (selectedLandmark.IsEmpty || selectedLandmark is LandMark)
            {
                newLandmark = LandMark.NewWithColorString(tbLmName.Text, newLat, newLon, newColor);
            }
            else
            {
                // WithName and WithColor each return the changed landmark, which is used in place
                // of the selected one.
                newLandmark = selectedLandmark.WithName(tbLmName.Text);
                newLandmark = newLandmark.WithColor(newColor);
            }
            // The old entry is deleted only when the name changes. With an unchanged name, the new
            // landmark is passed to Add without deleting the old one first.
            if (selectedLandmark.Name != newLandmark.Name)
            {
                _tdList.LandMarks.Delete(selectedLandmark);
            }
            // For example, renaming "Harbour" to "Pier" deletes "Harbour" and adds "Pier", while
            // keeping "Harbour" and changing only its colour just calls Add with the new landmark.
            _tdList.LandMarks.Add(newLandmark);
            // The rebuild reads the collection again, so the grid shows the stored entries rather
            // than the edited fields.
            Populate();
        }

        private void btLmApply_Click(object sender, EventArgs e)
        {
            // Skipped while the code itself is changing the controls.
            if (!_inOperation)
            {
                SaveLandmarkChanges();
            }
        }

        private void btLmDelete_Click(object sender, EventArgs e)
        {
            var selectedLandmark = SelectedLandmark;
            if (selectedLandmark != null)
            {
                _tdList.LandMarks.Delete(selectedLandmark);
            }
            // If the collection is now empty, Populate swaps this panel for the new-landmark
            // panel.
            Populate();
        }

        /// <summary>
        /// The button is enabled only while a row is selected, so lm is not null here.
        /// </summary>
        private void btLmLay_Click(object sender, EventArgs e)
        {
            var lm = SelectedLandmark;
            // The mark carries the landmark's name, position and colour and is stamped with the
            // current UTC time.
            var mark = new CourseMark(DateTime.UtcNow, lm.Name, lm.Lat, lm.Lon, lm.Color, CourseMark.MarkType.Landmark);
            // Each click subscribes to a new mark; dragging it calls LandMarkLayEvent with the
            // mark's new position.
            mark.CourseMarkDraggedEvent += LandMarkLayEvent;
            _trackPlotter.LayMark(mark);
        }

        /// <summary>
        /// Only plain landmarks can be moved by dragging. The selected row is updated in place
        /// rather than through Populate, so the selection and scroll position stay where they are.
        /// </summary>
        private void LandMarkLayEvent(CourseMark mark, double oldLat, double oldLon)
        {
            var selectedLandmark = SelectedLandmark;
            if (selectedLandmark == null || !(selectedLandmark is LandMark))
            {
                return;
            }
            // Keeps the name and colour index but takes the dragged position; Add is called
            // without deleting the old entry, as with an unchanged name in SaveLandmarkChanges.
            var landMark = LandMark.NewWithColorIx(selectedLandmark.Name, mark.Lat, mark.Lon, selectedLandmark.ColorIx);
            _tdList.LandMarks.Add(landMark);
            if (lmGridView.SelectedRows.Count > 0)
            {
                var selectedRow = lmGridView.SelectedRows[0];
                selectedRow.Tag = landMark;
                // Cells are found by column name here, while the rest of the panel reads them by
                // index.
                selectedRow.Cells["lmLatCol"].Value = TtMath.FormatLatitude(landMark.Lat);
                selectedRow.Cells["lmLonCol"].Value = TtMath.FormatLongitude(landMark.Lon);
            }
            // This also sets _inOperation back to false.
            PopulateEditorTextBoxes(landMark);
        }

        private void llLmImport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (var op = new OpenFileDialog())
            {
                op.InitialDirectory = _openFilePath;
                op.Filter = "KML Files|*.kml";
                op.Title = "Select a Google Earth KML file to import";
                op.CheckPathExists = true;
                // Cancelling leaves both the landmark list and the remembered folder unchanged.
                if (op.ShowDialog(this) == DialogResult.OK)
                {
                    // Whatever ImportFromKmlFile adds to the collection appears after the rebuild.
                    _tdList.LandMarks.ImportFromKmlFile(op.FileName);
                    Populate();
                    // The field is static, so later import dialogs, in any instance of this panel,
                    // open in the folder used last.
                    _openFilePath = System.IO.Path.GetDirectoryName(op.FileName);
                }
            }
        }

        private void rbListAll_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons sit in this panel and form one group, so choosing List Nearby
            // also unchecks List All and lands here.
            if (!_inOperation)
            {
                Populate();
            }
        }

        private void btLmAddLandmark_Click(object sender, EventArgs e)
        {
            // Swaps this panel for the new-landmark panel even when landmarks exist.
            LoadNewLandMarks();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the grid has five read-only columns in the order Type, Name, Latitude,
        /// Longitude, Colour, which matches the cell indexes 1 and 4 used above, and the panel
        /// starts with List Nearby checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.label11 = new Label();
            this.btLmAddLandmark = new Button();
            this.label15 = new Label();
            this.cmbColor = new ComboBox();
            this.btLmLay = new Button();
            this.gbSelected = new GroupBox();
            this.btLmApply = new Button();
            this.btLmDelete = new Button();
            this.tbLmLon = new TextBox();
            this.tbLmLat = new TextBox();
            this.tbLmName = new TextBox();
            this.label6 = new Label();
            this.label5 = new Label();
            this.label4 = new Label();
            this.lmGridView = new DataGridView();
            this.lmTypeCol = new DataGridViewTextBoxColumn();
            this.lmNameCol = new DataGridViewTextBoxColumn();
            this.lmLatCol = new DataGridViewTextBoxColumn();
            this.lmLonCol = new DataGridViewTextBoxColumn();
            this.lmColorCol = new DataGridViewTextBoxColumn();
            this.rbListAll = new RadioButton();
            this.rbListNearby = new RadioButton();
            this.llLmImport = new LinkLabel();
            this.lbNearby = new Label();
            this.gbSelected.SuspendLayout();
            ((ISupportInitialize)(this.lmGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new Point(474, 52);
            this.label11.Margin = new Padding(4, 0, 4, 0);
            this.label11.Name = "label11";
            this.label11.Size = new Size(40, 16);
            this.label11.TabIndex = 9;
            this.label11.Text = "Color";
            // 
            // btLmAddLandmark
            // 
            this.btLmAddLandmark.BackColor = Color.CornflowerBlue;
            this.btLmAddLandmark.FlatStyle = FlatStyle.Popup;
            this.btLmAddLandmark.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btLmAddLandmark.ForeColor = Color.White;
            this.btLmAddLandmark.Image = Properties.Resources.Add;
            this.btLmAddLandmark.ImageAlign = ContentAlignment.MiddleLeft;
            this.btLmAddLandmark.Location = new Point(4, 527);
            this.btLmAddLandmark.Margin = new Padding(4);
            this.btLmAddLandmark.Name = "btLmAddLandmark";
            this.btLmAddLandmark.Size = new Size(185, 34);
            this.btLmAddLandmark.TabIndex = 6;
            this.btLmAddLandmark.Text = "New Landmark";
            this.btLmAddLandmark.UseVisualStyleBackColor = false;
            this.btLmAddLandmark.Click += new EventHandler(this.btLmAddLandmark_Click);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label15.ForeColor = Color.Gray;
            this.label15.Location = new Point(3, 11);
            this.label15.Margin = new Padding(4, 0, 4, 0);
            this.label15.Name = "label15";
            this.label15.Size = new Size(243, 15);
            this.label15.TabIndex = 11;
            this.label15.Text = "Landmarks identify fixed points on the map.";
            // 
            // cmbColor
            // 
            this.cmbColor.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbColor.FormattingEnabled = true;
            this.cmbColor.Location = new Point(477, 24);
            this.cmbColor.Margin = new Padding(4);
            this.cmbColor.Name = "cmbColor";
            this.cmbColor.Size = new Size(92, 24);
            this.cmbColor.TabIndex = 8;
            // 
            // btLmLay
            // 
            this.btLmLay.Location = new Point(463, 83);
            this.btLmLay.Margin = new Padding(4);
            this.btLmLay.Name = "btLmLay";
            this.btLmLay.Size = new Size(107, 30);
            this.btLmLay.TabIndex = 7;
            this.btLmLay.Text = "Lay";
            this.btLmLay.UseVisualStyleBackColor = true;
            this.btLmLay.Click += new EventHandler(this.btLmLay_Click);
            // 
            // gbSelected
            // 
            this.gbSelected.BackColor = Color.WhiteSmoke;
            this.gbSelected.Controls.Add(this.label11);
            this.gbSelected.Controls.Add(this.cmbColor);
            this.gbSelected.Controls.Add(this.btLmLay);
            this.gbSelected.Controls.Add(this.btLmApply);
            this.gbSelected.Controls.Add(this.btLmDelete);
            this.gbSelected.Controls.Add(this.tbLmLon);
            this.gbSelected.Controls.Add(this.tbLmLat);
            this.gbSelected.Controls.Add(this.tbLmName);
            this.gbSelected.Controls.Add(this.label6);
            this.gbSelected.Controls.Add(this.label5);
            this.gbSelected.Controls.Add(this.label4);
            this.gbSelected.FlatStyle = FlatStyle.Flat;
            this.gbSelected.Location = new Point(4, 386);
            this.gbSelected.Margin = new Padding(4);
            this.gbSelected.Name = "gbSelected";
            this.gbSelected.Padding = new Padding(4);
            this.gbSelected.Size = new Size(578, 124);
            this.gbSelected.TabIndex = 9;
            this.gbSelected.TabStop = false;
            this.gbSelected.Text = "Selected Landmark ";
            // 
            // btLmApply
            // 
            this.btLmApply.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btLmApply.Location = new Point(9, 84);
            this.btLmApply.Margin = new Padding(4);
            this.btLmApply.Name = "btLmApply";
            this.btLmApply.Size = new Size(107, 30);
            this.btLmApply.TabIndex = 7;
            this.btLmApply.Text = "Apply";
            this.btLmApply.UseVisualStyleBackColor = true;
            this.btLmApply.Click += new EventHandler(this.btLmApply_Click);
            // 
            // btLmDelete
            // 
            this.btLmDelete.Location = new Point(230, 83);
            this.btLmDelete.Margin = new Padding(4);
            this.btLmDelete.Name = "btLmDelete";
            this.btLmDelete.Size = new Size(107, 30);
            this.btLmDelete.TabIndex = 7;
            this.btLmDelete.Text = "Delete";
            this.btLmDelete.UseVisualStyleBackColor = true;
            this.btLmDelete.Click += new EventHandler(this.btLmDelete_Click);
            // 
            // tbLmLon
            // 
            this.tbLmLon.Location = new Point(324, 25);
            this.tbLmLon.Margin = new Padding(4);
            this.tbLmLon.Name = "tbLmLon";
            this.tbLmLon.Size = new Size(126, 22);
            this.tbLmLon.TabIndex = 5;
            // 
            // tbLmLat
            // 
            this.tbLmLat.Location = new Point(199, 25);
            this.tbLmLat.Margin = new Padding(4);
            this.tbLmLat.Name = "tbLmLat";
            this.tbLmLat.Size = new Size(117, 22);
            this.tbLmLat.TabIndex = 4;
            // 
            // tbLmName
            // 
            this.tbLmName.Location = new Point(7, 25);
            this.tbLmName.Margin = new Padding(4);
            this.tbLmName.Name = "tbLmName";
            this.tbLmName.Size = new Size(170, 22);
            this.tbLmName.TabIndex = 3;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(321, 52);
            this.label6.Margin = new Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new Size(67, 16);
            this.label6.TabIndex = 2;
            this.label6.Text = "Longitude";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(196, 51);
            this.label5.Margin = new Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new Size(55, 16);
            this.label5.TabIndex = 1;
            this.label5.Text = "Latitude";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(8, 51);
            this.label4.Margin = new Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(45, 16);
            this.label4.TabIndex = 0;
            this.label4.Text = "Name";
            // 
            // lmGridView
            // 
            this.lmGridView.AllowUserToAddRows = false;
            this.lmGridView.AllowUserToDeleteRows = false;
            this.lmGridView.AllowUserToResizeColumns = false;
            this.lmGridView.AllowUserToResizeRows = false;
            this.lmGridView.BackgroundColor = SystemColors.ControlLightLight;
            this.lmGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.lmGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.lmTypeCol,
                this.lmNameCol,
                this.lmLatCol,
                this.lmLonCol,
                this.lmColorCol});
            this.lmGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.lmGridView.Location = new Point(4, 79);
            this.lmGridView.Margin = new Padding(4);
            this.lmGridView.MultiSelect = false;
            this.lmGridView.Name = "lmGridView";
            this.lmGridView.ReadOnly = true;
            this.lmGridView.RowHeadersVisible = false;
            this.lmGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.lmGridView.Size = new Size(578, 299);
            this.lmGridView.TabIndex = 10;
            this.lmGridView.SelectionChanged += new EventHandler(this.lmGridView_SelectionChanged);
            // 
            // lmTypeCol
            // 
            this.lmTypeCol.HeaderText = "Type";
            this.lmTypeCol.MaxInputLength = 100;
            this.lmTypeCol.MinimumWidth = 44;
            this.lmTypeCol.Name = "lmTypeCol";
            this.lmTypeCol.ReadOnly = true;
            this.lmTypeCol.Resizable = DataGridViewTriState.False;
            this.lmTypeCol.Width = 44;
            // 
            // lmNameCol
            // 
            this.lmNameCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.lmNameCol.HeaderText = "Name";
            this.lmNameCol.Name = "lmNameCol";
            this.lmNameCol.ReadOnly = true;
            // 
            // lmLatCol
            // 
            this.lmLatCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.lmLatCol.HeaderText = "Latitude";
            this.lmLatCol.Name = "lmLatCol";
            this.lmLatCol.ReadOnly = true;
            this.lmLatCol.Width = 80;
            // 
            // lmLonCol
            // 
            this.lmLonCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.lmLonCol.HeaderText = "Longitude";
            this.lmLonCol.Name = "lmLonCol";
            this.lmLonCol.ReadOnly = true;
            this.lmLonCol.Width = 92;
            // 
            // lmColorCol
            // 
            this.lmColorCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.lmColorCol.HeaderText = "Color";
            this.lmColorCol.Name = "lmColorCol";
            this.lmColorCol.ReadOnly = true;
            this.lmColorCol.Resizable = DataGridViewTriState.True;
            this.lmColorCol.Width = 65;
            // 
            // rbListAll
            // 
            this.rbListAll.AutoSize = true;
            this.rbListAll.BackColor = Color.Transparent;
            this.rbListAll.Location = new Point(15, 50);
            this.rbListAll.Margin = new Padding(4);
            this.rbListAll.Name = "rbListAll";
            this.rbListAll.Size = new Size(64, 20);
            this.rbListAll.TabIndex = 12;
            this.rbListAll.Text = "List All";
            this.rbListAll.UseVisualStyleBackColor = false;
            this.rbListAll.CheckedChanged += new EventHandler(this.rbListAll_CheckedChanged);
            // 
            // rbListNearby
            // 
            this.rbListNearby.AutoSize = true;
            this.rbListNearby.BackColor = Color.Transparent;
            this.rbListNearby.Checked = true;
            this.rbListNearby.Location = new Point(119, 50);
            this.rbListNearby.Margin = new Padding(4);
            this.rbListNearby.Name = "rbListNearby";
            this.rbListNearby.Size = new Size(94, 20);
            this.rbListNearby.TabIndex = 13;
            this.rbListNearby.TabStop = true;
            this.rbListNearby.Text = "List Nearby";
            this.rbListNearby.UseVisualStyleBackColor = false;
            // 
            // llLmImport
            // 
            this.llLmImport.AutoSize = true;
            this.llLmImport.Location = new Point(435, 545);
            this.llLmImport.Margin = new Padding(4, 0, 4, 0);
            this.llLmImport.Name = "llLmImport";
            this.llLmImport.Size = new Size(151, 16);
            this.llLmImport.TabIndex = 16;
            this.llLmImport.TabStop = true;
            this.llLmImport.Text = "Import from a KML File ...";
            this.llLmImport.LinkClicked += new LinkLabelLinkClickedEventHandler(this.llLmImport_LinkClicked);
            // 
            // lbNearby
            // 
            this.lbNearby.AutoSize = true;
            this.lbNearby.ForeColor = Color.Firebrick;
            this.lbNearby.Location = new Point(231, 53);
            this.lbNearby.Margin = new Padding(4, 0, 4, 0);
            this.lbNearby.Name = "lbNearby";
            this.lbNearby.Size = new Size(170, 16);
            this.lbNearby.TabIndex = 17;
            this.lbNearby.Text = "no nearby landmarks found";
            // 
            // EditLandmarks
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.lbNearby);
            this.Controls.Add(this.llLmImport);
            this.Controls.Add(this.rbListNearby);
            this.Controls.Add(this.rbListAll);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.gbSelected);
            this.Controls.Add(this.lmGridView);
            this.Controls.Add(this.btLmAddLandmark);
            this.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "EditLandmarks";
            this.Size = new Size(586, 565);
            this.gbSelected.ResumeLayout(false);
            this.gbSelected.PerformLayout();
            ((ISupportInitialize)(this.lmGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
