/*
 * Provides a WinForms user control for creating one landmark, either by typing a name, latitude
 * and longitude or by searching a place name and taking the chosen hit. Each edit to the boxes or
 * the colour choice rebuilds a candidate landmark, which is held in one field and pushed to the
 * shared track data list and plotter for display. A null candidate disables Add. Populate copies
 * the candidate, or the plotter's map centre, into the boxes while a flag keeps the change
 * handlers from firing a rebuild. Add and Cancel both swap this control out of its parent for an
 * EditLandmarks control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SelnoRa.Model;
using SelnoRa.Framework;
using SelnoRa.View.Properties;

namespace SelnoRa.View
{
    public class NewLandmark : UserControl
    {
        readonly ToolTip _ttLmImport = new ToolTip();
        readonly ToolTip _ttLmSearch = new ToolTip();
        internal NewLandmark(TrackDataList tdList, TrackPlotter tp)
        {
            InitializeComponent();
            _tdList = tdList;
            _trackPlotter = tp;
            _landmark = null;

            _ttLmSearch.SetToolTip(tbLocationSearch, "Search for place names worldwide.  Type a place name such as 'New York' and Enter to search");

            cmbColor.Items.Clear();
            cmbColor.Items.AddRange(LandMarks.Colors);
            cmbColor.SelectedIndex = 0;
        }

        /// <summary>
        /// The landmark currently being edited
        /// </summary>
        ILandMark LandMark
        {
            get { return _landmark; }
            // A null value only disables Add and leaves the list and plotter as they are. A real
            // landmark enables Add, becomes the list's current landmark after Clear(0, "") and
            // triggers a plotter redraw.
            set
            {
                _landmark = value;

                if (_landmark == null)
                {
                    btAdd.Enabled = false;
                    return;
                }

                btAdd.Enabled = true;

                _tdList.Clear(0, "");
                _tdList.CurrentLandMark = _landmark;
                _trackPlotter.Invalidate();
            }
        }

        /// <summary>
        /// True while Populate writes the boxes. Setting tbName first would otherwise call
        /// MakeLandMarkIfReady with the old latitude and longitude still in place.
        /// </summary>
        bool _inOperation = false;
        TrackDataList _tdList;
        TrackPlotter _trackPlotter;
        ILandMark _landmark;

        #region Search for place, insert coordinates into text boxes

        /// <summary>
        /// Search for a place name, user selects a hit and 
        /// landmark edit textboxes are populated.
        /// </summary>
        private void tbLocationSearch_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == Convert.ToChar(Keys.Return))
            {
                HandleLocationSearch();
            }
        }

        void HandleLocationSearch()
        {
            string query = tbLocationSearch.Text.Trim();
            // Queries shorter than three characters after trimming are ignored, so "NY" opens no
            // dialog.
            if (query.Length > 2)
            {
                using (LocationSearchDialog d = new LocationSearchDialog(query))
                {
                    d.ShowDialog(this);

                    // When the dialog's Name is non-empty, the landmark is built from LmName, Lat
                    // and Lon with colour index 0. Populate then shows it under the _inOperation
                    // guard, so the new values are not re-parsed.
                    if (!string.IsNullOrEmpty(d.Name))
                    {
                        LandMark = SelnoRa.Model.LandMark.NewWithColorIx(d.LmName, d.Lat, d.Lon, 0);
                        tbLocationSearch.Text = "";
                        Populate();
                    }
                }
            }
        }

        private void btClearSearch_Click(object sender, EventArgs e)
        {
            tbLocationSearch.Text = "";
        }

        #endregion

        /// <summary>
        /// With no landmark, the boxes are blanked and the plotter's map centre is offered as the
        /// default coordinates. With a landmark, its values are shown, and a name already in the
        /// list sets lbError, which blocks btAdd_Click.
        /// </summary>
        internal void Populate()
        {
            _inOperation = true;

            lbError.Text = "";
            if (LandMark == null)
            {
                tbName.Text = "";
                tbLat.Text = "";
                tbLon.Text = "";
                cmbColor.SelectedIndex = 0;

                if (_tdList != null)
                {
                    LatLon center = _trackPlotter.GetCenterLatLon();
                    tbLat.Text = TtMath.FormatLatitude(center.Lat);
                    tbLon.Text = TtMath.FormatLongitude(center.Lon);
                }
            }
            else
            {
                tbName.Text = LandMark.Name;
                tbLat.Text = TtMath.FormatLatitude(LandMark.Lat);
                tbLon.Text = TtMath.FormatLongitude(LandMark.Lon);
                cmbColor.SelectedIndex = LandMark.ColorIx;

                if (_tdList.LandMarks.Exists(LandMark.Name))
                    lbError.Text = string.Format("Landmark {0} already exists", LandMark.Name);
            }

            _inOperation = false;
        }

        /// <summary>
        /// Add the newly placed landmark and refresh the landmarks display
        /// </summary>
        private void btAdd_Click(object sender, EventArgs e)
        {
            // An empty lbError is the pass condition, so any message left by Populate or
            // MakeLandMarkIfReady prevents the add.
            if (_landmark != null && (lbError.Text == ""))
            {
                _tdList.LandMarks.Add(LandMark);
                LoadEditLandMarks();
            }
        }

        /// <summary>
        /// Clears every control in the parent, including this one, then shows EditLandmarks and
        /// selects _landmark. On Cancel that may be null or a candidate that was never added.
        /// </summary>
        private void LoadEditLandMarks()
        {
            Control parent = this.Parent;
            parent.Controls.Clear();
            EditLandmarks ctl = new EditLandmarks(_tdList, _trackPlotter);
            parent.Controls.Add(ctl);
            ctl.Populate();
            ctl.Select(_landmark);
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            LoadEditLandMarks();
        }

        private void tbName_TextChanged(object sender, EventArgs e)
        {
            MakeLandMarkIfReady();
        }

        private void tbLat_TextChanged(object sender, EventArgs e)
        {
            MakeLandMarkIfReady();
        }

        private void tbLon_TextChanged(object sender, EventArgs e)
        {
            MakeLandMarkIfReady();
        }

        private void cmbColor_SelectedIndexChanged(object sender, EventArgs e)
        {
            MakeLandMarkIfReady();
        }

        /// <summary>
        /// All three boxes must be non-empty; only the name is trimmed. The checks run in order:
        /// duplicate name, then latitude, then longitude. The first failure sets its message and
        /// nulls the landmark. For example, name "Camp" with latitude "abc" yields "Invalid
        /// latitude" and disables Add.
        /// </summary>
        private void MakeLandMarkIfReady()
        {
            if (_inOperation)
                return;

            lbError.Text = "";
            string name = tbName.Text.Trim();

            if (name != "" && tbLat.Text != "" && tbLon.Text != "")
            {
                if (_tdList.LandMarks.Exists(name))
                {
                    lbError.Text = string.Format("Landmark {0} already exists", name);
                    LandMark = null;
                    return;
                }

                // The parse result is tested with double.IsNaN, so a NaN return marks text that
                // could not be read as a latitude.
                double lat = TtMath.ParseLat(tbLat.Text);
                if (double.IsNaN(lat))
                {
                    lbError.Text = "Invalid latitude";
                    LandMark = null;
                    return;
                }

                double lon = TtMath.ParseLon(tbLon.Text);
                if (double.IsNaN(lon))
                {
                    lbError.Text = "Invalid longitude";
                    LandMark = null;
                    return;
                }

                // Success uses the combo's current index as the colour. Assigning through the
                // property enables Add and redraws the plotter.
                LandMark = SelnoRa.Model.LandMark.NewWithColorIx(name, lat, lon, cmbColor.SelectedIndex);
            }
            else
                LandMark = null;
        }

        #region Component Designer generated code

        private IContainer components = null;
        private LinkLabel llGoogleEarth;
        private Label label10;
        private TextBox tbLocationSearch;
        private Button btClearSearch;
        private Label label15;
        private GroupBox gbSearch;
        private Label label1;
        private GroupBox groupBox1;
        private TableLayoutPanel tlbAdd;
        private TextBox tbLat;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private TextBox tbName;
        private TextBox tbLon;
        private ComboBox cmbColor;
        private Button btAdd;
        private Button btCancel;
        private Label lbError;

        /// <summary>
        /// The designer's components container is disposed only on an explicit dispose, not from a
        /// finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the control tree. In tlbAdd, the name, latitude, longitude and colour inputs sit
        /// in column 2, rows 2 to 5, with their labels in column 0. The search group spans row 0,
        /// and lbError spans three columns in row 7.
        /// </summary>
        private void InitializeComponent()
        {
            this.llGoogleEarth = new LinkLabel();
            this.label10 = new Label();
            this.tbLocationSearch = new TextBox();
            this.label15 = new Label();
            this.gbSearch = new GroupBox();
            this.label1 = new Label();
            this.btClearSearch = new Button();
            this.groupBox1 = new GroupBox();
            this.tlbAdd = new TableLayoutPanel();
            this.tbLat = new TextBox();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.tbName = new TextBox();
            this.tbLon = new TextBox();
            this.cmbColor = new ComboBox();
            this.lbError = new Label();
            this.btAdd = new Button();
            this.btCancel = new Button();
            this.gbSearch.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tlbAdd.SuspendLayout();
            this.SuspendLayout();
            // 
            // llGoogleEarth
            // 
            this.llGoogleEarth.AutoSize = true;
            this.llGoogleEarth.Location = new Point(256, 293);
            this.llGoogleEarth.Margin = new Padding(4, 0, 4, 0);
            this.llGoogleEarth.Name = "llGoogleEarth";
            this.llGoogleEarth.Size = new Size(0, 16);
            this.llGoogleEarth.TabIndex = 16;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(40, 44);
            this.label10.Margin = new Padding(4, 0, 4, 0);
            this.label10.Name = "label10";
            this.label10.Size = new Size(150, 16);
            this.label10.TabIndex = 19;
            this.label10.Text = "Search for Place Name:";
            // 
            // tbLocationSearch
            // 
            this.tbLocationSearch.Location = new Point(204, 41);
            this.tbLocationSearch.Margin = new Padding(0, 4, 0, 4);
            this.tbLocationSearch.Name = "tbLocationSearch";
            this.tbLocationSearch.Size = new Size(287, 22);
            this.tbLocationSearch.TabIndex = 17;
            this.tbLocationSearch.KeyPress += new KeyPressEventHandler(this.tbLocationSearch_KeyPress);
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
            this.label15.TabIndex = 20;
            this.label15.Text = "Landmarks identify fixed points on the map.";
            // 
            // gbSearch
            // 
            this.tlbAdd.SetColumnSpan(this.gbSearch, 5);
            this.gbSearch.Controls.Add(this.label1);
            this.gbSearch.Controls.Add(this.label10);
            this.gbSearch.Controls.Add(this.tbLocationSearch);
            this.gbSearch.Controls.Add(this.btClearSearch);
            this.gbSearch.Dock = DockStyle.Fill;
            this.gbSearch.Location = new Point(13, 12);
            this.gbSearch.Margin = new Padding(13, 12, 13, 12);
            this.gbSearch.Name = "gbSearch";
            this.gbSearch.Padding = new Padding(4);
            this.gbSearch.Size = new Size(495, 94);
            this.gbSearch.TabIndex = 21;
            this.gbSearch.TabStop = false;
            this.gbSearch.Text = "Find a Location by place name";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = SystemColors.ControlDark;
            this.label1.Location = new Point(201, 67);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(232, 16);
            this.label1.TabIndex = 20;
            this.label1.Text = "Type place name and Enter to search";
            // 
            // btClearSearch
            // 
            this.btClearSearch.FlatStyle = FlatStyle.Flat;
            this.btClearSearch.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.btClearSearch.ForeColor = Color.Gray;
            this.btClearSearch.Image = Resources.Delete;
            this.btClearSearch.Location = new Point(524, 42);
            this.btClearSearch.Margin = new Padding(0, 4, 0, 4);
            this.btClearSearch.Name = "btClearSearch";
            this.btClearSearch.Size = new Size(21, 23);
            this.btClearSearch.TabIndex = 18;
            this.btClearSearch.TextAlign = ContentAlignment.TopCenter;
            this.btClearSearch.UseVisualStyleBackColor = true;
            this.btClearSearch.Click += new EventHandler(this.btClearSearch_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = Color.Transparent;
            this.groupBox1.Controls.Add(this.tlbAdd);
            this.groupBox1.Location = new Point(7, 48);
            this.groupBox1.Margin = new Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(27, 25, 27, 25);
            this.groupBox1.Size = new Size(575, 402);
            this.groupBox1.TabIndex = 22;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Add a Landmark";
            // 
            // tlbAdd
            // 
            this.tlbAdd.ColumnCount = 5;
            this.tlbAdd.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 187F));
            this.tlbAdd.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 27F));
            this.tlbAdd.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlbAdd.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 27F));
            this.tlbAdd.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 67F));
            this.tlbAdd.Controls.Add(this.tbLat, 2, 3);
            this.tlbAdd.Controls.Add(this.label2, 0, 2);
            this.tlbAdd.Controls.Add(this.gbSearch, 0, 0);
            this.tlbAdd.Controls.Add(this.label3, 0, 3);
            this.tlbAdd.Controls.Add(this.label4, 0, 4);
            this.tlbAdd.Controls.Add(this.label5, 0, 5);
            this.tlbAdd.Controls.Add(this.tbName, 2, 2);
            this.tlbAdd.Controls.Add(this.tbLon, 2, 4);
            this.tlbAdd.Controls.Add(this.cmbColor, 2, 5);
            this.tlbAdd.Controls.Add(this.lbError, 2, 7);
            this.tlbAdd.Dock = DockStyle.Fill;
            this.tlbAdd.Location = new Point(27, 40);
            this.tlbAdd.Margin = new Padding(27, 12, 13, 12);
            this.tlbAdd.Name = "tlbAdd";
            this.tlbAdd.RowCount = 8;
            this.tlbAdd.RowStyles.Add(new RowStyle(SizeType.Absolute, 118F));
            this.tlbAdd.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tlbAdd.RowStyles.Add(new RowStyle(SizeType.Absolute, 37F));
            this.tlbAdd.RowStyles.Add(new RowStyle(SizeType.Absolute, 37F));
            this.tlbAdd.RowStyles.Add(new RowStyle(SizeType.Absolute, 37F));
            this.tlbAdd.RowStyles.Add(new RowStyle(SizeType.Absolute, 37F));
            this.tlbAdd.RowStyles.Add(new RowStyle(SizeType.Absolute, 12F));
            this.tlbAdd.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tlbAdd.Size = new Size(521, 337);
            this.tlbAdd.TabIndex = 0;
            // 
            // tbLat
            // 
            this.tbLat.Dock = DockStyle.Fill;
            this.tbLat.Location = new Point(218, 184);
            this.tbLat.Margin = new Padding(4);
            this.tbLat.Name = "tbLat";
            this.tbLat.Size = new Size(205, 22);
            this.tbLat.TabIndex = 5;
            this.tbLat.TextChanged += new EventHandler(this.tbLat_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = DockStyle.Right;
            this.label2.Location = new Point(135, 150);
            this.label2.Margin = new Padding(4, 7, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(48, 30);
            this.label2.TabIndex = 0;
            this.label2.Text = "Name:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = DockStyle.Right;
            this.label3.Location = new Point(125, 187);
            this.label3.Margin = new Padding(4, 7, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new Size(58, 30);
            this.label3.TabIndex = 1;
            this.label3.Text = "Latitude:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = DockStyle.Right;
            this.label4.Location = new Point(113, 224);
            this.label4.Margin = new Padding(4, 7, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(70, 30);
            this.label4.TabIndex = 2;
            this.label4.Text = "Longitude:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Dock = DockStyle.Right;
            this.label5.Location = new Point(133, 261);
            this.label5.Margin = new Padding(4, 7, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new Size(50, 30);
            this.label5.TabIndex = 3;
            this.label5.Text = "Colour:";
            // 
            // tbName
            // 
            this.tbName.Dock = DockStyle.Fill;
            this.tbName.Location = new Point(218, 147);
            this.tbName.Margin = new Padding(4);
            this.tbName.Name = "tbName";
            this.tbName.Size = new Size(205, 22);
            this.tbName.TabIndex = 4;
            this.tbName.TextChanged += new EventHandler(this.tbName_TextChanged);
            // 
            // tbLon
            // 
            this.tbLon.Dock = DockStyle.Fill;
            this.tbLon.Location = new Point(218, 221);
            this.tbLon.Margin = new Padding(4);
            this.tbLon.Name = "tbLon";
            this.tbLon.Size = new Size(205, 22);
            this.tbLon.TabIndex = 6;
            this.tbLon.TextChanged += new EventHandler(this.tbLon_TextChanged);
            // 
            // cmbColor
            // 
            this.cmbColor.Dock = DockStyle.Fill;
            this.cmbColor.FormattingEnabled = true;
            this.cmbColor.Location = new Point(218, 258);
            this.cmbColor.Margin = new Padding(4);
            this.cmbColor.Name = "cmbColor";
            this.cmbColor.Size = new Size(205, 24);
            this.cmbColor.TabIndex = 7;
            this.cmbColor.SelectedIndexChanged += new EventHandler(this.cmbColor_SelectedIndexChanged);
            // 
            // lbError
            // 
            this.lbError.AutoSize = true;
            this.tlbAdd.SetColumnSpan(this.lbError, 3);
            this.lbError.Dock = DockStyle.Bottom;
            this.lbError.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lbError.ForeColor = Color.Firebrick;
            this.lbError.Location = new Point(218, 321);
            this.lbError.Margin = new Padding(4, 0, 4, 0);
            this.lbError.Name = "lbError";
            this.lbError.Size = new Size(299, 16);
            this.lbError.TabIndex = 10;
            this.lbError.Text = "error";
            // 
            // btAdd
            // 
            this.btAdd.BackColor = Color.CornflowerBlue;
            this.btAdd.FlatStyle = FlatStyle.Popup;
            this.btAdd.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.btAdd.ForeColor = Color.White;
            this.btAdd.Location = new Point(4, 527);
            this.btAdd.Margin = new Padding(4);
            this.btAdd.Name = "btAdd";
            this.btAdd.Size = new Size(293, 34);
            this.btAdd.TabIndex = 8;
            this.btAdd.Text = "Add";
            this.btAdd.UseVisualStyleBackColor = false;
            this.btAdd.Click += new EventHandler(this.btAdd_Click);
            // 
            // btCancel
            // 
            this.btCancel.BackColor = Color.White;
            this.btCancel.FlatStyle = FlatStyle.Popup;
            this.btCancel.Location = new Point(397, 527);
            this.btCancel.Margin = new Padding(4);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new Size(185, 34);
            this.btCancel.TabIndex = 24;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = false;
            this.btCancel.Click += new EventHandler(this.btCancel_Click);
            // 
            // NewLandmark
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.llGoogleEarth);
            this.Controls.Add(this.btAdd);
            this.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "NewLandmark";
            this.Size = new Size(586, 565);
            this.gbSearch.ResumeLayout(false);
            this.gbSearch.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.tlbAdd.ResumeLayout(false);
            this.tlbAdd.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
