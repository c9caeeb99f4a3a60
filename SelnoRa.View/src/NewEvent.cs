/*
 * Shows a form that collects a race name and start time, plus a nearby landmark when no track is
 * given, and callers read the result back through EventName, EventStart, Lat and Lon. The first
 * constructor either takes the start time from a supplied track and prefills the name from a
 * matching day folder, or loads the landmark list. The second constructor sets up a copy of an
 * existing race's course. The name text and the shared flag mbDateSet together enable the Create
 * button. Create checks the name through TrackLibrary and keeps the form open if the name is
 * rejected.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System;
using SelnoRa.Framework;
using SelnoRa.Model;
using System.Drawing;

namespace SelnoRa.View
{
    public class NewEvent : TTForm
    {
        /// <summary>
        /// Builds the form either around an existing track, when aTrackData is not null, or for a
        /// new event that needs a date and a landmark; aLandMarks is read only in the second case.
        /// </summary>
        public NewEvent(TrackData aTrackData,
                        LandMarks aLandMarks,
                        String    aHeadingText,
                        EventData.EventType aEventType)
        {
            InitializeComponent();

            lbNewEvent.Text = aHeadingText;
            mTrackData = aTrackData;
            mEventType = aEventType;

            // The race format has no seconds, which matches EventStart dropping the seconds for
            // races.
            if (aEventType == EventData.EventType.YachtRace)
                dtEventDate.CustomFormat = "HH:mm, dddd dd MMM yyyy";
            else
                dtEventDate.CustomFormat = "dd MMM yyyy HH:mm:ss";

            if (mTrackData != null)
            {
                // With a track supplied, the start time comes from the track and cannot be edited,
                // so the date counts as set and the Create button depends only on the name.
                dtEventDate.Value = mTrackData.CurrentTrack.StartTimeUtc;
                dtEventDate.Enabled = false;
                mbDateSet = true;

                lbLandmark.Visible = false;
                cmbLandmark.Enabled = false;
                cmbLandmark.Visible = false;

                DateTime wLocalTime = mTrackData.CurrentTrack.StartTimeUtc.ToLocalTime();
                // Folders are grouped by the local year and month of the track start, so the UTC
                // start is converted to local time before the lookup.
                String[] wEventFolders = TrackLibrary.EventFolders(wLocalTime.ToString("yyyy"), wLocalTime.ToString("MMM"));
            
                // "%d" keeps the day-of-month specifier from merging with "ddd" into "dddd", so a
                // local start on Saturday the 6th gives "Sat6", not a full day name.
                String wEventFolder  = wLocalTime.ToString("ddd%d");
                String wLatestFolder = string.Empty;
                for (int i = 0; i < wEventFolders.Length; i++) 
                {
                    // Only the part of each folder name as long as wEventFolder is compared, so
                    // the folder must start with the day prefix, e.g. "Sat6". Later matches
                    // overwrite earlier ones, so wLatestFolder is the last match in the order
                    // EventFolders returns.
                    if (wEventFolder == wEventFolders[i].Substring(0, wEventFolder.Length))
                        wLatestFolder = wEventFolders[i];
                }

                // When no folder matches, the name box stays empty and Create stays disabled until
                // the user types; the name handler then enables it because mbDateSet is already
                // true.
                if (!string.IsNullOrEmpty(wLatestFolder))
                {
                    string NameExtension = EventData.NextEventName(wLatestFolder);
                    // Strips the day prefix and the one separator character after it, leaving only
                    // the name part for the user to edit. For example "Sat6 Heat 2" becomes "Heat
                    // 2".
                    NameExtension = NameExtension.Substring(wEventFolder.Length + 1);
                    tbEventName.Text = NameExtension;
                    // The name handler is wired only further down, so setting the text above does
                    // not trigger it, and the button is enabled here directly.
                    btCreateEvent.Enabled  = true;
                }
            }
            else
            {
                // Without a track, the user must change the date and pick a landmark, so the date
                // handler and the landmark list are wired only here.
                dtEventDate.ValueChanged += HandleEventDateChanged;
                List<ILandMark> wMarks = aLandMarks.SortedLandmarks;
                cmbLandmark.Items.AddRange(wMarks.ToArray());
            }

            // tbNewEvent is the read-only help box, so setting its Lines below also re-runs the
            // name check. For example, with no track and mbDateSet false, the button stays
            // disabled.
            tbNewEvent.TextChanged   += HandleEventNameTextChanged;
            tbEventName.TextChanged  += HandleEventNameTextChanged;
            btCreateEvent.Click      += HandleCreateEvent;
            btCancelEvent.Click      += HandleCancelEvent;

            // Customize help text for races
            if (aEventType == EventData.EventType.YachtRace)
            {
                lbNameExample.Text = "E.g: SYC Cup";

                tbNewEvent.Lines =
                    new string[] {"To create a new Navigation Rally race, specify:",
                                  " 1. A unique name for your rally event.",
                                  " 2. The date and time at which it will be held.",
                                  " 3. A nearby landmark to locate the event.",
                                  "Then click Create Race." };
            }
        }

        /// <summary>
        /// This constructor copies a race course, so it never sets mEventType. EventStart therefore
        /// only trims seconds when that field's default value is YachtRace.
        /// </summary>
        public NewEvent(String aHeadingText, String aSourceEventName, EventData aSourceEvent)
        {
            InitializeComponent();

            lbNewEvent.Text = aHeadingText;
            mTrackData = null;
            
            lbLandmark.Visible = false;
            cmbLandmark.Enabled = false;
            cmbLandmark.Visible = false;

            if (aSourceEvent.Type == EventData.EventType.YachtRace)
                dtEventDate.CustomFormat = "HH:mm, dddd dd MMM yyyy";
            else
                dtEventDate.CustomFormat = "dd MMM yyyy HH:mm:ss";

            tbNewEvent.Lines = new string[] {"Create a new race by copying the course from race", aSourceEventName};
            tbEventName.TextChanged  += HandleEventNameTextChanged;
            // mbDateSet starts false here, so the user must change the picker value at least once
            // before Create can be enabled.
            dtEventDate.ValueChanged += HandleEventDateChanged;
            btCreateEvent.Click      += HandleCreateEvent;
            btCancelEvent.Click      += HandleCancelEvent;
        }

        /// <summary>
        /// After a successful Create, this holds the name returned by ValidateCandidateEventName,
        /// which may differ from what was typed.
        /// </summary>
        public String EventName
        {
            get { return tbEventName.Text; }
        }

        public DateTime EventStart
        {
            get
            {
                // Example for a race: a picker value of 14:05:37 has 37 seconds subtracted and
                // becomes 14:05:00. Only the Second component is removed; any milliseconds in the
                // value are kept.
                DateTime wStart = dtEventDate.Value;

                // All internal race times should have whole minute precision rather than second.
                if (mEventType == EventData.EventType.YachtRace && wStart.Second != 0)
                    wStart = wStart - new TimeSpan(0, 0, wStart.Second);

                return wStart;
            }
        }

        public Double Lat
        {
            // Lat and Lon are 0.0 until a landmark is chosen, and they stay 0.0 when the landmark
            // list is hidden.
            get { return (mLatLon == null) ? 0.0 : mLatLon.Lat; }
        }

        public Double Lon
        {
            get { return (mLatLon == null) ? 0.0 : mLatLon.Lon; }
        }

        // Events

        private void HandleEventNameTextChanged(object sender, EventArgs e)
        {
            // Both a name and a date are required. mbDateSet becomes true only once the picker
            // value changes or a track supplies the start time.
            btCreateEvent.Enabled  = ((tbEventName.TextLength != 0) && (mbDateSet));
        }

        /// <summary>
        /// Wired only where the date is editable; in the track case the constructor sets mbDateSet
        /// itself.
        /// </summary>
        private void HandleEventDateChanged(object sender, EventArgs e)
        {
            mbDateSet              = true;
            // The date has just been set, so only the name still gates the button.
            btCreateEvent.Enabled  = !(tbEventName.TextLength == 0);
        }

        /// <summary>
        /// Validation uses EventStart, so a race name is checked against the start time with its
        /// seconds already dropped.
        /// </summary>
        private void HandleCreateEvent(object sender, EventArgs e)
        {
            // ValidateCandidateEventName returns an empty string for a rejected name, and the
            // empty text box is how the rejection is detected below.
            tbEventName.Text  = TrackLibrary.ValidateCandidateEventName(EventStart, tbEventName.Text);
            if (tbEventName.Text.Length == 0)
            {
                MessageBox.Show("Please try another race name.", "Invalid or Duplicate Race",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // The button's OK result would close the dialog; it stays open for another name.
                DialogResult = DialogResult.None;
            }
            else Close();
        }

        /// <summary>
        /// The button's Cancel DialogResult closes the form by itself, and it is also the
        /// CancelButton, so Escape runs this handler too.
        /// </summary>
        private void HandleCancelEvent(object sender, EventArgs e)
        {
            // Callers can treat an empty EventName as a cancel, since a successful create always
            // leaves a name that is not empty.
            tbEventName.Text = string.Empty;
        }

        private void cmbLandmark_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected; mLatLon then keeps its previous value,
            // or null if no landmark was ever chosen.
            if (cmbLandmark.SelectedIndex != -1)
            {
                ILandMark wLandmark = cmbLandmark.SelectedItem as ILandMark;
                // Copies the landmark's coordinates into a new LatLon, so later Lat and Lon reads
                // do not depend on the combo box item.
                mLatLon = new LatLon(wLandmark.Lat, wLandmark.Lon);
            }
        }

        // Designer controls

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lbNewEvent;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbEventName;
        private System.Windows.Forms.Label lbNameExample;
        private System.Windows.Forms.TextBox tbNewEvent;
        private System.Windows.Forms.Button btCreateEvent;
        private System.Windows.Forms.Button btCancelEvent;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.DateTimePicker dtEventDate;
        private System.Windows.Forms.Label lbLandmark;
        private System.Windows.Forms.ComboBox cmbLandmark;

        /// <summary>
        /// Left at the enum's default value by the copy constructor.
        /// </summary>
        private SelnoRa.Model.EventData.EventType mEventType;

        /// <summary>
        /// Null whenever the date is editable; only the first constructor reads it.
        /// </summary>
        private SelnoRa.Model.TrackData mTrackData;
        private SelnoRa.Framework.LatLon mLatLon;
        private Boolean                      mbDateSet;

        /// <summary>
        /// Releases the designer component container only when disposing is true, then lets the
        /// base form dispose its controls.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates and lays out the controls. Create starts disabled and carries DialogResult.OK as
        /// the AcceptButton, Cancel carries DialogResult.Cancel, and the date picker is limited to
        /// the years 2000 through 2099.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager wResources = new ComponentResourceManager(typeof(NewEvent));
            this.lbNewEvent = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tbEventName = new System.Windows.Forms.TextBox();
            this.lbNameExample = new System.Windows.Forms.Label();
            this.tbNewEvent = new System.Windows.Forms.TextBox();
            this.btCreateEvent = new System.Windows.Forms.Button();
            this.btCancelEvent = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dtEventDate = new System.Windows.Forms.DateTimePicker();
            this.lbLandmark = new System.Windows.Forms.Label();
            this.cmbLandmark = new System.Windows.Forms.ComboBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // lbNewEvent
            //
            this.lbNewEvent.AutoSize  = true;
            this.lbNewEvent.Font      = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
            this.lbNewEvent.Location  = new System.Drawing.Point(10, 17);
            this.lbNewEvent.Name      = "lbNewEvent";
            this.lbNewEvent.Size      = new System.Drawing.Size(400, 16);
            this.lbNewEvent.TabIndex  = 0;
            this.lbNewEvent.Text      = "No race found for this track.  A new race must be created.";
            //
            // label1
            //
            this.label1.AutoSize  = true;
            this.label1.Font      = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.label1.Location  = new System.Drawing.Point(23, 64);
            this.label1.Name      = "label1";
            this.label1.Size      = new System.Drawing.Size(84, 16);
            this.label1.TabIndex  = 1;
            this.label1.Text      = "Race Name:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // tbEventName
            //
            this.tbEventName.Font          = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            this.tbEventName.Location      = new System.Drawing.Point(159, 59);
            this.tbEventName.Name          = "tbEventName";
            this.tbEventName.Size          = new System.Drawing.Size(243, 22);
            this.tbEventName.TabIndex      = 2;
            //
            // lbNameExample
            //
            this.lbNameExample.AutoSize    = true;
            this.lbNameExample.Font        = new System.Drawing.Font("Microsoft Sans Serif", 7.75F);
            this.lbNameExample.ForeColor   = System.Drawing.Color.Gray;
            this.lbNameExample.Location    = new System.Drawing.Point(157, 82);
            this.lbNameExample.Name        = "lbNameExample";
            this.lbNameExample.Size        = new System.Drawing.Size(109, 13);
            this.lbNameExample.TabIndex    = 3;
            this.lbNameExample.Text        = "E.g \"Regatta Heat 1\"";
            //
            // tbNewEvent
            //
            this.tbNewEvent.Font           = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            this.tbNewEvent.Location       = new System.Drawing.Point(10, 180);
            this.tbNewEvent.Multiline      = true;
            this.tbNewEvent.Name           = "tbNewEvent";
            this.tbNewEvent.ReadOnly       = true;
            this.tbNewEvent.Size           = new System.Drawing.Size(392, 98);
            this.tbNewEvent.TabIndex       = 4;
            this.tbNewEvent.Text           = "\r\n";
            //
            // btCreateEvent
            //
            this.btCreateEvent.BackColor   = System.Drawing.Color.CornflowerBlue;
            this.btCreateEvent.DialogResult= System.Windows.Forms.DialogResult.OK;
            this.btCreateEvent.Enabled     = false;
            this.btCreateEvent.FlatStyle   = System.Windows.Forms.FlatStyle.Popup;
            this.btCreateEvent.Font        = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0)));
            this.btCreateEvent.ForeColor   = System.Drawing.Color.White;
            this.btCreateEvent.Location    = new System.Drawing.Point(13, 295);
            this.btCreateEvent.Name        = "btCreateEvent";
            this.btCreateEvent.Size        = new System.Drawing.Size(106, 26);
            this.btCreateEvent.TabIndex    = 5;
            this.btCreateEvent.Text        = "Create Race";
            this.btCreateEvent.UseVisualStyleBackColor = false;
            //
            // btCancelEvent
            //
            this.btCancelEvent.BackColor    = System.Drawing.Color.White;
            this.btCancelEvent.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancelEvent.FlatStyle    = System.Windows.Forms.FlatStyle.Popup;
            this.btCancelEvent.Location     = new System.Drawing.Point(296, 295);
            this.btCancelEvent.Name         = "btCancelEvent";
            this.btCancelEvent.Size         = new System.Drawing.Size(106, 26);
            this.btCancelEvent.TabIndex     = 6;
            this.btCancelEvent.Text         = "Cancel";
            this.btCancelEvent.UseVisualStyleBackColor = false;
            //
            // label3
            //
            this.label3.AutoSize            = true;
            this.label3.Font                = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            this.label3.Location            = new System.Drawing.Point(23, 112);
            this.label3.Name                = "label3";
            this.label3.Size                = new System.Drawing.Size(136, 16);
            this.label3.TabIndex            = 7;
            this.label3.Text                = "Race Date and Time:";
            this.label3.TextAlign           = System.Drawing.ContentAlignment.MiddleRight;
            //
            // panel1
            //
            this.panel1.BackColor           = System.Drawing.Color.WhiteSmoke;
            this.panel1.Controls.Add(this.lbNewEvent);
            this.panel1.Location            = new System.Drawing.Point(0, -2);
            this.panel1.Name                = "panel1";
            this.panel1.Size                = new System.Drawing.Size(414, 48);
            this.panel1.TabIndex            = 10;
            //
            // dtEventDate
            //
            this.dtEventDate.CustomFormat      = "dd MMM yyyy HH:mm:ss";
            this.dtEventDate.Format            = DateTimePickerFormat.Custom;
            this.dtEventDate.Location          = new System.Drawing.Point(159, 106);
            this.dtEventDate.MaxDate           = new System.DateTime(2099, 12, 31, 0, 0, 0, 0);
            this.dtEventDate.MinDate           = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.dtEventDate.Name              = "dtEventDate";
            this.dtEventDate.Size              = new System.Drawing.Size(243, 22);
            this.dtEventDate.TabIndex          = 11;
            //
            // lbLandmark
            //
            this.lbLandmark.AutoSize    = true;
            this.lbLandmark.Font        = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            this.lbLandmark.Location    = new System.Drawing.Point(23, 148);
            this.lbLandmark.Name        = "lbLandmark";
            this.lbLandmark.Size        = new System.Drawing.Size(119, 16);
            this.lbLandmark.TabIndex    = 12;
            this.lbLandmark.Text        = "Nearby Landmark:";
            this.lbLandmark.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            //
            // cmbLandmark
            //
            this.cmbLandmark.DropDownStyle      = ComboBoxStyle.DropDownList;
            this.cmbLandmark.FormattingEnabled  = true;
            this.cmbLandmark.Location           = new System.Drawing.Point(159, 145);
            this.cmbLandmark.Name               = "cmbLandmark";
            this.cmbLandmark.Size               = new System.Drawing.Size(243, 24);
            this.cmbLandmark.TabIndex           = 13;
            this.cmbLandmark.SelectedIndexChanged += new System.EventHandler(this.cmbLandmark_SelectedIndexChanged);
            //
            // NewEvent Form
            //
            this.AcceptButton        = this.btCreateEvent;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode       = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor           = System.Drawing.SystemColors.ControlLightLight;
            this.CancelButton        = this.btCancelEvent;
            this.ClientSize          = new System.Drawing.Size(414, 339);
            this.ControlBox          = false;
            this.Controls.Add(this.cmbLandmark);
            this.Controls.Add(this.lbLandmark);
            this.Controls.Add(this.dtEventDate);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btCancelEvent);
            this.Controls.Add(this.btCreateEvent);
            this.Controls.Add(this.tbNewEvent);
            this.Controls.Add(this.lbNameExample);
            this.Controls.Add(this.tbEventName);
            this.Controls.Add(this.label1);
            this.Font                  = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            this.FormBorderStyle       = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon                  = ((System.Drawing.Icon)(wResources.GetObject("$this.Icon")));
            this.MaximizeBox           = false;
            this.MaximumSize           = new System.Drawing.Size(478, 368);
            this.MinimizeBox           = false;
            this.MinimumSize           = new System.Drawing.Size(420, 368);
            this.Name                  = "NewEvent";
            this.StartPosition         = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text                  = "New Race";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
