/*
 * A dialog that lists each competitor's computed result in a grid, one fleet at a time, and lets
 * the user change the result code, finish time and place adjustment. Rows are
 * AdjustResultsDataSource items in an AdjustResultsList that is bound to the grid, and
 * PopulateList rebuilds them from the track data. Edits reach the event data's result overrides
 * only through ApplyOverrides, which Save, Apply and switching fleet call, and placings are
 * invalidated after each write-back. The overrides held when the dialog opened are put back if it
 * closes without OK, and each committed edit queues a re-sort that keeps the current cell on the
 * same boat.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View
{
	public class AdjustResultsDialog : TTForm
	{
		/// <summary>
		/// PopulateList keeps only boats whose matched fleet equals this value; the constructor and
		/// HandleSelectFleet keep it and _arList.Fleet in step.
		/// </summary>
		private string _fleet = ""; // Ignored if not using fleets
		private TrackDataList _tdList;
		/// <summary>
		/// HandleFormClosing assigns this back to the event data when the dialog closes with any
		/// result other than OK.
		/// </summary>
		private Dictionary<string, Result> _savedOverrides;
		private AdjustResultsList _arList; // Used for binding source

		private readonly Color _readonlyBackgroundColor = Color.WhiteSmoke; // Readonly DataGridView cells

		// Works on all DBs
		public AdjustResultsDialog(TrackDataList tdList) : base()
		{
			InitializeComponent();
			GradientBackground = true;

			_tdList = tdList; // Work on the real results data
			_arList = new AdjustResultsList(_tdList);

			// Pruning runs before the overrides are saved, so a cancel restores the pruned set.
			_tdList.EventData.PruneOverrides(tdList); // Clean out custom results for boats we no longer have
			_savedOverrides = _tdList.EventData.ResultOverrides; // Save for undo

			// Fleet combo box and event handler.  Use a local var for speed
			string[] fleets = tdList.EventData.GetFleets();
			if (tdList.EventData.UseFleets && fleets.Length > 0)
			{
				cmbFleets.Items.AddRange(fleets);
				// The selection is made before HandleSelectFleet is attached, so this first choice
				// does not call ApplyOverrides on the still empty row list.
				cmbFleets.SelectedIndex = 0;
				_fleet = fleets[0];
				_arList.Fleet = _fleet;
			}
			else
			{
				cmbFleets.Enabled = false;
			}
			cmbFleets.SelectedIndexChanged += HandleSelectFleet;

			// Escape clicks btCancel, whose DialogResult is Cancel, so the form closes and
			// HandleFormClosing restores the saved overrides.
			CancelButton = btCancel;
			FormClosing += HandleFormClosing;

			// DataGridView
			gridViewList.AutoGenerateColumns = false;
			// Column widths are now set in the design, based on typical data

			colName.DefaultCellStyle.BackColor = _readonlyBackgroundColor;
			colDetails.DefaultCellStyle.BackColor = _readonlyBackgroundColor;
			colHcapFinish.DefaultCellStyle.BackColor = _readonlyBackgroundColor;
			colHcapPlace.DefaultCellStyle.BackColor = _readonlyBackgroundColor;

			// Format our own columns (Note: setting formats after we set the data source doesn't work after a re-sort)
			colFinish.DefaultCellStyle.Format = "hh\\:mm\\:ss";
			// One entry per ResultCode value: Value is the enum bound to the row's Code property,
			// and Display joins its short string and description.
			colCode.DataSource = System.Enum.GetValues(typeof (ResultCode)).Cast<ResultCode>().Select(e =>
				new { Value = e, Display = $"{e.String()} {e.Description()}"}).ToList();
			colCode.ValueMember = "Value";
			colCode.DisplayMember = "Display";

			// Format the handicap columns
			colHcapFinish.DefaultCellStyle.Format = "hh\\:mm\\:ss";

			gridViewList.RowHeadersVisible = false;

			// Data Source
			gridViewList.DataSource = _arList;

			// Data Events for Validation
			gridViewList.DataError += HandleDataError;
			gridViewList.DataBindingComplete += HandleDataBindingComplete;

			// We get commit immediately for these events: http://stackoverflow.com/questions/1069666/datagridview-committing-edits
			gridViewList.CurrentCellDirtyStateChanged += HandleDirtyStateChanged;
			gridViewList.CellValueChanged += HandleValueChanged;

			// Process Reset button
			gridViewList.CellContentClick += HandleCellContentClick;

			// Highlight overridden cells and hide unneeded Reset buttons
			gridViewList.CellFormatting += HandleCellFormatting;
			gridViewList.CellPainting += HandleCellPainting;

			// Done! Display
			PopulateList();
		}

		/// <summary>
		/// Rows edited but not yet applied are discarded here, which is why HandleSelectFleet
		/// applies them first.
		/// </summary>
		private void PopulateList()
		{
			_arList.Clear();

			for (int i = 0; i < _tdList.Count; i++)
			{
				TrackData trkd = _tdList[i];
				if (trkd.Trackee.IsCompetitor && _fleet == _tdList.EventData.MatchFleet(trkd.Trackee.Fleet))
				{
					// i is the boat's index in the whole track data list, not its row in the grid,
					// and the place is computed at the last point of its current track.
					PlaceRank pr = Placings.ComputePlaceRank(_tdList.EventData, i, trkd, trkd.CurrentTrack.LastIndex);
					_arList.Add(new AdjustResultsDataSource(pr, trkd));
				}
			}
			_arList.SortPlaces();
		}

		/// <summary>
		/// Grid rows are in the same order as _arList, so row i is styled from item i.
		/// </summary>
		private void HandleDataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
		{
			// Disable the score adjustment column for some codes
			for (int i = 0; i < _arList.Count; i++)
			{
				AdjustResultsDataSource adrs = _arList[i];
				// The adjustment is editable only when a code is set and that code's status is
				// ResultStatus.None; a row with Code None stays read-only.
				bool isReadOnly = adrs.Code == ResultCode.None || adrs.Code.Status() != ResultStatus.None;
				DataGridViewCell cell = gridViewList.Rows[i].Cells[colScoreAdj.Index];
				cell.ReadOnly = isReadOnly;
				cell.Style.BackColor = isReadOnly ? _readonlyBackgroundColor : Color.White;
			}
		}

		private void HandleSelectFleet(object sender, EventArgs e)
		{
			if (cmbFleets.SelectedIndex >= 0)
			{
				var f = cmbFleets.SelectedItem as string;
				// Picking the fleet already shown does nothing, so its unapplied edits stay in the
				// grid.
				if (f != _fleet)
				{
					ApplyOverrides(); // Save what's in the box so we don't lose it
					_fleet = f;
					_arList.Fleet = f;
					PopulateList();
				}
			}
		}

		// Data validation
		private void HandleDataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Errors in other columns keep the grid's default handling.
			if (e.ColumnIndex == colFinish.Index)
			{
				MessageBox.Show("Please enter a valid time in HH:mm:ss format.", "Invalid Time");
				e.ThrowException = false;
			}
			if (e.ColumnIndex == colScoreAdj.Index)
			{
				MessageBox.Show("Please enter an integer such as \"2\" or \"-3\"", "Invalid Place Adjustment");
				e.ThrowException = false;
			}
		}

		// From http://stackoverflow.com/questions/2427226/datagridview-combobox-selection-change-committed
		private void HandleDirtyStateChanged(object sender, EventArgs e)
		{
				if (gridViewList.IsCurrentCellDirty)
				{
					// Only the code combo box commits on each change, so CellValueChanged fires as
					// soon as a code is picked rather than when the cell is left.
					if (gridViewList.CurrentCell.ColumnIndex == colCode.Index)
					{
						gridViewList.CommitEdit(DataGridViewDataErrorContexts.Commit);
					}
				}
		}

		// We get commit immediately for these events
		private bool _sorting;
		private void HandleValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			// Every committed edit can change the ranking, so re-sort after each one, once the grid
			// has finished the edit and moved its current cell (else Mono's grid writes the value
			// again to the row re-sorted into its place); before the dialog is shown, PopulateList
			// sorts. Mono's grid raises this again while it rebinds the re-sorted rows, which must
			// not re-sort.
			if (_sorting) return;
			// BeginInvoke needs a window handle and runs Resort later from the message loop.
			if (IsHandleCreated) BeginInvoke((Action)Resort);
		}

		// Mono's grid rebinds the re-sorted rows from its current cell, which must not be one of
		// the rows it drops; the current cell then goes back to its boat.
		private void Resort()
		{
			// Set for the whole re-sort so that HandleValueChanged ignores the value-changed
			// events raised while the rows are rebound.
			_sorting = true;
			Point cell = gridViewList.CurrentCellAddress;
			// The boat is remembered as an object, not a row number, because SortPlaces moves it;
			// Y is negative when there is no current cell.
			AdjustResultsDataSource boat = cell.Y < 0 ? null : _arList[cell.Y];
			gridViewList.CurrentCell = null;
			_arList.SortPlaces();
			if (boat != null)
				gridViewList.CurrentCell = gridViewList[cell.X, _arList.IndexOf(boat)];
			_sorting = false;
		}

		// Process the reset button
		private void HandleCellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0 && e.ColumnIndex == colReset.Index)
			{
				AdjustResultsDataSource adrs = _arList[e.RowIndex];

				// Rows without an override ignore the click, matching HandleCellPainting, which
				// hides their button.
				if (adrs.Result.Overridden)
				{
					// Kick it back to what it was when the form was opened
					adrs.Reset();
					// Done! Resort and Display
					_arList.SortPlaces();
				}
			}
		}

		// Highlight the cells the user has changed
		private void HandleCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (e.RowIndex < 0)
				return;

			AdjustResultsDataSource adrs = _arList[e.RowIndex];
			// Only overridden rows are highlighted: the code cell when it differs from the
			// detected code, the finish cell when a finish time is set, and the adjustment cell
			// when it is not zero.
			if (!adrs.Result.Overridden)
				return;

			bool changed = false;
			changed |= e.ColumnIndex == colCode.Index && adrs.Result.Code != adrs.Result.DetectedCode;
			changed |= e.ColumnIndex == colFinish.Index && adrs.Result.HasFinishTime;
			changed |= e.ColumnIndex == colScoreAdj.Index && adrs.Result.PlaceAdjustment != 0;
			if (changed)
			{
				e.CellStyle.BackColor = Color.MistyRose;
				e.CellStyle.SelectionBackColor = Color.LightCoral;
			}
		}

		// Hide the reset button on rows with nothing to reset
		private void HandleCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex >= 0 && e.ColumnIndex == colReset.Index)
			{
				AdjustResultsDataSource adrs = _arList[e.RowIndex];
				if (!adrs.Result.Overridden)
				{
					bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
					// Filling the cell with its normal or selected background and marking the
					// event handled paints no button; the brush is disposed after each fill.
					Brush brush = new SolidBrush(selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor);
					e.Graphics.FillRectangle(brush, e.CellBounds);
					brush.Dispose();
					e.Handled = true;
				}
			}
		}

		//========================= Operations ========================

		private void btSave_Click(object sender, EventArgs e)
		{
			// btOK has DialogResult OK, so after this save the form closes and the saved overrides
			// are not restored.
			ApplyOverrides();

			new TrackLibrarian().SaveEvent(_tdList);
		}

		private void btApply_Click(object sender, EventArgs e)
		{
			// The dialog stays open, and a later Cancel still puts back the overrides saved when
			// it opened.
			ApplyOverrides();
		}

		private void btCancel_Click(object sender, EventArgs e)
		{
		}

		private void HandleFormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing from the title bar or by Cancel leaves a result other than OK, so only Save
			// keeps the changes.
			if (DialogResult != DialogResult.OK)
			{
				// Restore the saved overrides in case of later reports
				_tdList.EventData.ResultOverrides = _savedOverrides;
				_tdList.InvalidatePlacings();
			}
		}

		// Read changes from data grid view into database working copy
		private void ApplyOverrides()
		{
			// Only the current fleet's rows are written; rows of other fleets were written when
			// the fleet was switched, and a row with no override has any stored override removed.
			foreach (var adrs in _arList)
			{
				if (adrs.Result.Overridden)
					_tdList.EventData.OverrideResult(adrs.TrackData, adrs.Result);
				else
					_tdList.EventData.ResetResult(adrs.TrackData);
			}

			// Invalidating makes later reports recompute placings with the new overrides.
			_tdList.InvalidatePlacings();
		}

		//==================== Layout and Painting ======================

		// From http://msdn.microsoft.com/en-us/library/x14fxz57(v=vs.80).aspx
		protected override void Dispose(bool disposing)
		{
			// The designer's components are disposed only on an explicit Dispose, not from the
			// finalizer.
			if (disposing && (components != null)) components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		// From http://stackoverflow.com/questions/18876629/adding-a-button-inside-a-cell-in-the-datagridview
		private void InitializeComponent()
		{
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lbHeader = new System.Windows.Forms.Label();
            this.gridViewList = new System.Windows.Forms.DataGridView();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDetails = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPlace = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCode = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colFinish = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colHcapFinish = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colHcapPlace = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colScoreAdj = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colReset = new System.Windows.Forms.DataGridViewButtonColumn();
            this.flpRight = new System.Windows.Forms.FlowLayoutPanel();
            this.btCancel = new System.Windows.Forms.Button();
            this.btApply = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.flpFleet = new System.Windows.Forms.FlowLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbFleets = new System.Windows.Forms.ComboBox();
            this.tlpMain.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewList)).BeginInit();
            this.flpRight.SuspendLayout();
            this.flpFleet.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            this.tlpMain.ColumnCount = 1;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Controls.Add(this.panel1, 0, 0);
            this.tlpMain.Controls.Add(this.gridViewList, 0, 2);
            this.tlpMain.Controls.Add(this.flpRight, 0, 3);
            this.tlpMain.Controls.Add(this.flpFleet, 0, 1);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 4;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tlpMain.Size = new System.Drawing.Size(1094, 591);
            this.tlpMain.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.Controls.Add(this.lbHeader);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1094, 36);
            this.panel1.TabIndex = 5;
            // 
            // lbHeader
            // 
            this.lbHeader.AutoSize = true;
            this.lbHeader.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lbHeader.Location = new System.Drawing.Point(0, 4);
            this.lbHeader.Margin = new System.Windows.Forms.Padding(8, 3, 3, 3);
            this.lbHeader.Name = "lbHeader";
            this.lbHeader.Size = new System.Drawing.Size(848, 32);
            this.lbHeader.TabIndex = 0;
            this.lbHeader.Text = "Make manual corrections to the automatically derived results from SelnoRa.  Y" +
    "our adjustments are used in Race Results and other reports.\r\n\r\n";
            // 
            // gridViewList
            // 
            this.gridViewList.AllowUserToAddRows = false;
            this.gridViewList.AllowUserToDeleteRows = false;
            this.gridViewList.AllowUserToResizeColumns = false;
            this.gridViewList.AllowUserToResizeRows = false;
            this.gridViewList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridViewList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colName,
            this.colDetails,
            this.colPlace,
            this.colCode,
            this.colFinish,
            this.colHcapFinish,
            this.colHcapPlace,
            this.colScoreAdj,
            this.colReset});
            this.gridViewList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridViewList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.gridViewList.Location = new System.Drawing.Point(3, 69);
            this.gridViewList.MultiSelect = false;
            this.gridViewList.Name = "gridViewList";
            this.gridViewList.RowHeadersVisible = false;
            this.gridViewList.Size = new System.Drawing.Size(1088, 459);
            this.gridViewList.TabIndex = 6;
            // 
            // colName
            // 
            this.colName.DataPropertyName = "TrkName";
            this.colName.Frozen = true;
            this.colName.HeaderText = "Name";
            this.colName.MinimumWidth = 100;
            this.colName.Name = "colName";
            this.colName.Width = 150;
            // 
            // colDetails
            // 
            this.colDetails.DataPropertyName = "TrkDetails";
            this.colDetails.Frozen = true;
            this.colDetails.HeaderText = "Details";
            this.colDetails.MinimumWidth = 100;
            this.colDetails.Name = "colDetails";
            this.colDetails.Width = 150;
            // 
            // colPlace
            // 
            this.colPlace.DataPropertyName = "QualifiedPlace";
            this.colPlace.Frozen = true;
            this.colPlace.HeaderText = "Place";
            this.colPlace.MinimumWidth = 70;
            this.colPlace.Name = "colPlace";
            this.colPlace.Width = 70;
            // 
            // colCode
            // 
            this.colCode.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.colCode.DataPropertyName = "Code";
            this.colCode.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.colCode.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.colCode.Frozen = true;
            this.colCode.HeaderText = "Code";
            this.colCode.MinimumWidth = 200;
            this.colCode.Name = "colCode";
            this.colCode.Width = 200;
            // 
            // colFinish
            // 
            this.colFinish.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colFinish.DataPropertyName = "FinishTime";
            this.colFinish.Frozen = true;
            this.colFinish.HeaderText = "Finish Time";
            this.colFinish.Name = "colFinish";
            this.colFinish.Width = 94;
            // 
            // colHcapFinish
            // 
            this.colHcapFinish.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colHcapFinish.DataPropertyName = "HcapFinish";
            this.colHcapFinish.Frozen = true;
            this.colHcapFinish.HeaderText = "Hcap Finish";
            this.colHcapFinish.Name = "colHcapFinish";
            this.colHcapFinish.Width = 96;
            // 
            // colHcapPlace
            // 
            this.colHcapPlace.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colHcapPlace.DataPropertyName = "HcapPlace";
            this.colHcapPlace.Frozen = true;
            this.colHcapPlace.HeaderText = "Hcap Place";
            this.colHcapPlace.Name = "colHcapPlace";
            this.colHcapPlace.Width = 96;
            // 
            // colScoreAdj
            // 
            this.colScoreAdj.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colScoreAdj.DataPropertyName = "PlaceAdjustment";
            this.colScoreAdj.FillWeight = 50F;
            this.colScoreAdj.Frozen = true;
            this.colScoreAdj.HeaderText = "Score Adjustment";
            this.colScoreAdj.Name = "colScoreAdj";
            this.colScoreAdj.Width = 126;
            // 
            // colReset
            // 
            this.colReset.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colReset.HeaderText = "";
            this.colReset.MinimumWidth = 100;
            this.colReset.Name = "colReset";
            this.colReset.Text = "Reset";
            this.colReset.UseColumnTextForButtonValue = true;
            // 
            // flpRight
            // 
            this.flpRight.Controls.Add(this.btCancel);
            this.flpRight.Controls.Add(this.btApply);
            this.flpRight.Controls.Add(this.btOK);
            this.flpRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpRight.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flpRight.Location = new System.Drawing.Point(3, 540);
            this.flpRight.Margin = new System.Windows.Forms.Padding(3, 9, 3, 9);
            this.flpRight.Name = "flpRight";
            this.flpRight.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.flpRight.Size = new System.Drawing.Size(1088, 42);
            this.flpRight.TabIndex = 7;
            // 
            // btCancel
            // 
            this.btCancel.BackColor = System.Drawing.Color.White;
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btCancel.Location = new System.Drawing.Point(1010, 3);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 36);
            this.btCancel.TabIndex = 1;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = false;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btApply
            // 
            this.btApply.BackColor = System.Drawing.Color.White;
            this.btApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btApply.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btApply.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btApply.Location = new System.Drawing.Point(892, 3);
            this.btApply.Margin = new System.Windows.Forms.Padding(3, 3, 40, 3);
            this.btApply.Name = "btApply";
            this.btApply.Size = new System.Drawing.Size(75, 36);
            this.btApply.TabIndex = 2;
            this.btApply.Text = "Apply";
            this.btApply.UseVisualStyleBackColor = false;
            this.btApply.Click += new System.EventHandler(this.btApply_Click);
            // 
            // btOK
            // 
            this.btOK.BackColor = System.Drawing.Color.RoyalBlue;
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btOK.ForeColor = System.Drawing.Color.White;
            this.btOK.Location = new System.Drawing.Point(774, 3);
            this.btOK.Margin = new System.Windows.Forms.Padding(3, 3, 40, 3);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 36);
            this.btOK.TabIndex = 0;
            this.btOK.Text = "Save";
            this.btOK.UseVisualStyleBackColor = false;
            this.btOK.Click += new System.EventHandler(this.btSave_Click);
            // 
            // flpFleet
            // 
            this.flpFleet.Controls.Add(this.label1);
            this.flpFleet.Controls.Add(this.cmbFleets);
            this.flpFleet.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpFleet.Location = new System.Drawing.Point(3, 39);
            this.flpFleet.Name = "flpFleet";
            this.flpFleet.Size = new System.Drawing.Size(1088, 24);
            this.flpFleet.TabIndex = 8;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Fleet: ";
            // 
            // cmbFleets
            // 
            this.cmbFleets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFleets.FormattingEnabled = true;
            this.cmbFleets.Location = new System.Drawing.Point(53, 0);
            this.cmbFleets.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.cmbFleets.Name = "cmbFleets";
            this.cmbFleets.Size = new System.Drawing.Size(250, 24);
            this.cmbFleets.TabIndex = 1;
            // 
            // AdjustResultsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1094, 591);
            this.Controls.Add(this.tlpMain);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MinimizeBox = false;
            this.Name = "AdjustResultsDialog";
            this.ShowIcon = false;
            this.Text = "Adjust Results";
            this.tlpMain.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewList)).EndInit();
            this.flpRight.ResumeLayout(false);
            this.flpFleet.ResumeLayout(false);
            this.flpFleet.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TableLayoutPanel tlpMain;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lbHeader;
		private System.Windows.Forms.DataGridView gridViewList;
		private System.Windows.Forms.FlowLayoutPanel flpRight;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btOK;
		private System.Windows.Forms.Button btApply;
		private System.Windows.Forms.FlowLayoutPanel flpFleet;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbFleets;
		private System.Windows.Forms.DataGridViewTextBoxColumn colName;
		private System.Windows.Forms.DataGridViewTextBoxColumn colDetails;
		private System.Windows.Forms.DataGridViewTextBoxColumn colPlace;
		private System.Windows.Forms.DataGridViewComboBoxColumn colCode;
		private System.Windows.Forms.DataGridViewTextBoxColumn colFinish;
		private System.Windows.Forms.DataGridViewTextBoxColumn colHcapFinish;
		private System.Windows.Forms.DataGridViewTextBoxColumn colHcapPlace;
		private System.Windows.Forms.DataGridViewTextBoxColumn colScoreAdj;
		private System.Windows.Forms.DataGridViewButtonColumn colReset;
	}
}
