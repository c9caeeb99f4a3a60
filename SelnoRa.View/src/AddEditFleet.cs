/*
 * A modal dialog that either adds a new fleet start to an event or renames an existing one. The
 * factory methods pick the mode by passing -1 or a real fleet index. The constructor fills the
 * text box and sets the button caption. The text handlers enable the accept button only while the
 * sanitised name has at least two characters. On accept, the click handler edits the list read
 * from FleetData, writes it back, and sets Changed for the caller to check.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Model = SelnoRa.Model;

namespace SelnoRa.View
{
	public class AddEditFleet : TTForm
	{
		#region Fields

		/// <summary>
		/// Event whose FleetData list the accept handler reads, changes and assigns back.
		/// </summary>
		private Model.EventData _ed;
		/// <summary>
		/// Name the dialog was opened with in edit mode; it is compared with the sanitised Fleet to
		/// decide whether anything changed.
		/// </summary>
		private string _originalFleet;
		/// <summary>
		/// -1 means add mode; any other value is the position in FleetData to rename.
		/// </summary>
		private int _fleetIndex;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lbNewEvent;
		private System.Windows.Forms.Label lbFleet;
		private System.Windows.Forms.TextBox tbFleetName;
		private System.Windows.Forms.Label lbFleetExample;
		private System.Windows.Forms.Label label2;
		private Label lbFleetAssign;
		private Button btCancel;
		private Button btAddEdit;
		#endregion

		#region Construction / Destruction

		/// <summary>
		/// Accessors
		/// </summary>
		public bool Changed { get; set; }
		/// <summary>
		/// Always the sanitised text, so every length check and saved name uses the cleaned value.
		/// </summary>
		public string Fleet { get { return Model.Trackee.SanitiseFleet(tbFleetName.Text); } }
		
		/// <summary>
		/// For adding a fleet/start.
		/// </summary>
		/// <param name="ed">Event to edit</param>
		public static AddEditFleet NewAddFleetDialog(Model.EventData ed)
		{
			// An index of -1 marks add mode, both for the button caption and in the click handler.
			return new AddEditFleet(ed, "", -1);
		}

		/// <summary>
		/// For editing a fleet/start.
		/// </summary>
		public static AddEditFleet NewEditFleetDialog(Model.EventData ed, string fleet, int fleetIndex)
		{
			return new AddEditFleet(ed, fleet, fleetIndex);
		}

		private AddEditFleet(Model.EventData ed, string fleet, int fleetIndex)
		{
			InitializeComponent();
			_ed = ed;
			// Stored before the blanking below, so this keeps the caller's name even when the box
			// starts empty.
			_originalFleet = fleet;
			_fleetIndex = fleetIndex;
			string[] fleets = ed.GetFleets();
			// With no fleets defined, any supplied name is discarded and the box starts empty.
			if (fleets.Length == 0) fleet = ""; // default to no fleet
			
			tbFleetName.Text = fleet;
			// Two characters minimum; with MaxLength 6 this matches the 2-6 range the label
			// states.
			btAddEdit.Enabled = Fleet.Length > 1;
			if (fleetIndex == -1)
			{
				btAddEdit.Text = "Add Fleet";
			}
			else
			{
				btAddEdit.Text = "OK";
			}
		}


		private void btAddEdit_Click(object sender, EventArgs e)
		{
			// An empty sanitised name leaves FleetData and Changed untouched.
			if (Fleet.Length == 0) return;

			if (_fleetIndex == -1)
			{
				var fleets = _ed.FleetData;
				if (fleets.Count == 0)
				{
					fleets.Add(new Model.FleetData(Fleet, TimeSpan.FromSeconds(0), null));
				}
				else
				{
					// Each new start follows the last by TrimMinutesPriorStart. For example, a
					// last start at 10 min with 5 trim minutes gives 15 min. The first start is at
					// 0.
					TimeSpan newStart = fleets[fleets.Count - 1].StartOffset
						+ TimeSpan.FromMinutes(_ed.TrimMinutesPriorStart);
					fleets.Add(new Model.FleetData(Fleet, newStart, null));
				}
				// The edited list goes back through the FleetData setter instead of relying only
				// on the change made in place.
				_ed.FleetData = fleets;
				Changed = true;
			}
			else
			{
				// Renaming to the same sanitised name counts as no change. Callers should check
				// Changed, because the button's DialogResult is OK either way.
				Changed = Fleet != _originalFleet;
				if (Changed)
				{
					var fleets = _ed.FleetData;
					if (fleets.Count == 0)
					{
						// With no fleets stored, an edit creates the first one rather than
						// indexing an empty list.
						fleets.Add(new Model.FleetData(Fleet, TimeSpan.FromSeconds(0), null));
					}
					else
					{
						// _fleetIndex must be a valid index into FleetData here.
						fleets[_fleetIndex].Name = Fleet;
					}
					// Written back only when the name really changed, so an unchanged edit never
					// touches the event.
					_ed.FleetData = fleets;
				}
			}
			Close();
		}

		private void btCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void tbFleetName_TextChanged(object sender, EventArgs e)
		{
			// Checked on every keystroke against the sanitised text, so characters the sanitiser
			// strips do not count toward the two-character minimum.
			btAddEdit.Enabled = Fleet.Length > 1;
		}

		private void tbFleetName_Leave(object sender, EventArgs e)
		{
			// Shows the user the cleaned name that will actually be saved.
			tbFleetName.Text = Model.Trackee.SanitiseFleet(tbFleetName.Text);
		}

		#endregion

		#region Windows generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The components container is released only on an explicit Dispose; base.Dispose runs
			// in both cases.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);

		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddEditFleet));
            this.panel1 = new System.Windows.Forms.Panel();
            this.lbNewEvent = new System.Windows.Forms.Label();
            this.lbFleetAssign = new System.Windows.Forms.Label();
            this.lbFleetExample = new System.Windows.Forms.Label();
            this.lbFleet = new System.Windows.Forms.Label();
            this.tbFleetName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btCancel = new System.Windows.Forms.Button();
            this.btAddEdit = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panel1.Controls.Add(this.lbNewEvent);
            this.panel1.Controls.Add(this.lbFleetAssign);
            this.panel1.Controls.Add(this.lbFleetExample);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(601, 138);
            this.panel1.TabIndex = 11;
            // 
            // lbNewEvent
            // 
            this.lbNewEvent.AutoSize = true;
            this.lbNewEvent.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbNewEvent.Location = new System.Drawing.Point(13, 17);
            this.lbNewEvent.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbNewEvent.Name = "lbNewEvent";
            this.lbNewEvent.Size = new System.Drawing.Size(203, 16);
            this.lbNewEvent.TabIndex = 0;
            this.lbNewEvent.Text = "Specify the fleet for this start";
            // 
            // lbFleetAssign
            // 
            this.lbFleetAssign.AutoSize = true;
            this.lbFleetAssign.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbFleetAssign.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lbFleetAssign.Location = new System.Drawing.Point(13, 46);
            this.lbFleetAssign.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbFleetAssign.Name = "lbFleetAssign";
            this.lbFleetAssign.Size = new System.Drawing.Size(540, 16);
            this.lbFleetAssign.TabIndex = 16;
            this.lbFleetAssign.Text = "To assign boats to a fleet, prefix the track\'s Details field with the fleet name," +
    " plus a colon \":\".";
            // 
            // lbFleetExample
            // 
            this.lbFleetExample.AutoSize = true;
            this.lbFleetExample.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lbFleetExample.Location = new System.Drawing.Point(13, 89);
            this.lbFleetExample.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbFleetExample.Name = "lbFleetExample";
            this.lbFleetExample.Size = new System.Drawing.Size(512, 32);
            this.lbFleetExample.TabIndex = 14;
            this.lbFleetExample.Text = "For example, a boat with Details: \"ILCA6: 104565\" will be assigned to the fleet \"" +
    "ILCA6\". \r\nSelnoRa will score each fleet separately.\r\n";
            // 
            // lbFleet
            // 
            this.lbFleet.AutoSize = true;
            this.lbFleet.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbFleet.Location = new System.Drawing.Point(16, 203);
            this.lbFleet.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbFleet.Name = "lbFleet";
            this.lbFleet.Size = new System.Drawing.Size(92, 16);
            this.lbFleet.TabIndex = 12;
            this.lbFleet.Text = "Fleet Name:";
            // 
            // tbFleetName
            // 
            this.tbFleetName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbFleetName.Location = new System.Drawing.Point(116, 200);
            this.tbFleetName.Margin = new System.Windows.Forms.Padding(4);
            this.tbFleetName.MaxLength = 6;
            this.tbFleetName.Name = "tbFleetName";
            this.tbFleetName.Size = new System.Drawing.Size(81, 22);
            this.tbFleetName.TabIndex = 13;
            this.tbFleetName.TextChanged += new System.EventHandler(this.tbFleetName_TextChanged);
            this.tbFleetName.Leave += new System.EventHandler(this.tbFleetName_Leave);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label2.Location = new System.Drawing.Point(216, 203);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(326, 16);
            this.label2.TabIndex = 15;
            this.label2.Text = "Choose a short name (2-6 chars) to represent the fleet.";
            // 
            // btCancel
            // 
            this.btCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btCancel.Location = new System.Drawing.Point(344, 267);
            this.btCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(215, 32);
            this.btCancel.TabIndex = 17;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = false;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btAddEdit
            // 
            this.btAddEdit.BackColor = System.Drawing.Color.CornflowerBlue;
            this.btAddEdit.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btAddEdit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btAddEdit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btAddEdit.ForeColor = System.Drawing.Color.White;
            this.btAddEdit.Location = new System.Drawing.Point(20, 267);
            this.btAddEdit.Margin = new System.Windows.Forms.Padding(4);
            this.btAddEdit.Name = "btAddEdit";
            this.btAddEdit.Size = new System.Drawing.Size(215, 32);
            this.btAddEdit.TabIndex = 18;
            this.btAddEdit.Text = "Add Fleet ";
            this.btAddEdit.UseVisualStyleBackColor = false;
            this.btAddEdit.Click += new System.EventHandler(this.btAddEdit_Click);
            // 
            // AddEditFleet
            // 
            this.AcceptButton = this.btAddEdit;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(601, 321);
            this.ControlBox = false;
            this.Controls.Add(this.btAddEdit);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbFleetName);
            this.Controls.Add(this.lbFleet);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "AddEditFleet";
            this.Text = "Add Fleet Start";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
