/*
 * Shows the connected GPS logger and edits its settings. Everything is read from the driver's
 * DeviceManager in Populate and written back through the driver. The constructor subscribes to the
 * driver's setting and position events and then fills the panel. Edits to the boat ID are tracked
 * through TrackeeDataChanged and written by WriteTrackeeData, either from the save button or
 * before an upload or reset goes ahead. Upload runs UploadForm, then SaveTracksFromGps turns the
 * log into tracks for the host's RawTracks and the host switches panels. The _inOperation guard
 * and the static _resetOnUpload are shared across handlers, and Cleanup must undo the event
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Text;
using SelnoRa.Device;
using SelnoRa.Framework;
using SelnoRa.Model;
using Craft = SelnoRa.Model.Trackee.Craft;



namespace SelnoRa.View
{
    /// <summary>
    /// Panel for the connected logger: device info, live position, memory use, the boat ID stored
    /// on the device, logging settings, upload and reset.
    /// </summary>
    class ManageGPS : UserControl, ITrackLoaderPanel
    {
        /// <summary>
        /// Passed to TrackData as the source name of every track built in SaveTracksFromGps.
        /// </summary>
        private const string _gpsSource = "GPS Upload";


        /// <summary>
        /// Static so the "reset when upload complete" choice carries over to every later instance
        /// of this panel in the same process.
        /// </summary>
        private static bool _resetOnUpload;

        /// <summary>
        /// Host set once in the constructor. It supplies the Driver (device settings and events),
        /// panel switching, RawTracks and TrackeeSchedule.
        /// </summary>
        private TrackLoader _trackLoader;

        /// <summary>
        /// Set while Populate or a stop/overwrite click handler is changing controls. TextChanged
        /// and the click handlers check it so those changes are not taken as user edits.
        /// </summary>
        private bool _inOperation;



        /// <summary>
        /// The driver subscriptions made here are removed only by Cleanup, so each instance must
        /// end with a Cleanup call.
        /// </summary>
        public ManageGPS(TrackLoader trackLoader)
        {
            // Creates and wires every control, so it has to run before any statement below touches
            // a control.
            InitializeComponent();

            _trackLoader = trackLoader;

            // A setting change runs a full Populate, while a position only rewrites the two
            // coordinate labels.
            _trackLoader.Driver.SettingChangedEvent += HandleSettingChanged;
            _trackLoader.Driver.PositionReceivedEvent += HandlePositionReceived;

            // Index 0 is "m" and index 1 is "ft", matching the designer's item order. LengthUnits
            // and FormatLength rely on this order.
            cmbLengthUnits.SelectedIndex = (Settings.DefaultLengthUnits == Settings.LengthUnits.Meter ? 0 : 1);

            // Clears the designer's "Saved" text, so a fresh panel shows no save status until
            // TrackeeDataChanged is set.
            lbIdSaved.Text = String.Empty;

            // AutoCheck is off so a click does not flip the pair by itself. The click handlers set
            // both buttons and push the choice to the driver.
            rbStopOnFull.AutoCheck = false;
            rbOverwriteOnFull.AutoCheck = false;

            // Replaces the designer's "White" line colour on the craft button.
            btCraft.LineColor = "DarkBlue";
            btCraft.ShowText = false;


            // Restores the choice made on an earlier instance, before Populate and before any
            // upload can read it.
            cbResetOnUpload.Checked = _resetOnUpload;

            // Runs last, because the length text it writes depends on the units index set above.
            Populate();           
        }

        /// <summary>
        /// Paints the base background first and then draws the divider line on top of it.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            Rectangle r = this.ClientRectangle;
            int w = r.Width;
            // Draws a vertical divider at the horizontal centre, 5 px in from the top and bottom.
            int x = w / 2;
            int h = this.ClientRectangle.Height;
          

            using (Pen boardLinePen = new Pen(Color.Gray, 1.5f))
            {
                e.Graphics.DrawLine(boardLinePen, x, 5, x, h - 5);
            }
        }


        /// <summary>
        /// Read from the combo index only, so it follows the user's current pick and not the saved
        /// default.
        /// </summary>
        public Settings.LengthUnits LengthUnits
        {
            get
            {
                return cmbLengthUnits.SelectedIndex == 0 ? Settings.LengthUnits.Meter : Settings.LengthUnits.Feet;
            }
        }

        /// <summary>
        /// Fixed identity of this panel for the TrackLoader panel switching.
        /// </summary>
        public TrackLoader.PanelType Type
        {
            get
            {
                return TrackLoader.PanelType.ManageGps;
            }
        }

        public TrackLoader.PanelGroup Group
        {
            get
            {
                return TrackLoader.PanelGroup.TrackLoader;
            }
        }

        /// <summary>
        /// Must be called before the panel is dropped. Otherwise the driver's events keep a
        /// reference to it and keep calling into a disposed control.
        /// </summary>
        public void Cleanup()
        {
            _trackLoader.Driver.SettingChangedEvent -= HandleSettingChanged;
            _trackLoader.Driver.PositionReceivedEvent -= HandlePositionReceived;
            // Component.Dispose() leads to the Dispose(bool) override in the designer region,
            // which releases components.
            base.Dispose();
        }


        /// <summary>
        /// Reloads every control from the device. With no device manager it hands over to the
        /// connect panel and leaves the controls untouched.
        /// </summary>
        private void Populate()
        {            
            // Read once here, but the interval and stop-on-full checks below go back through the
            // driver's DeviceManager again.
            DeviceManager deviceManager = _trackLoader.Driver.DeviceManager; ;
            if (deviceManager == null)
            {
                // Passes this panel's type as the second argument of the switch. The guard flag is
                // never raised on this path.
                _trackLoader.ShowPanel(TrackLoader.PanelType.ConnectGps, TrackLoader.PanelType.ManageGps);
                return;
            }
            
            // Raised for the whole fill so that setting the text boxes does not mark the ID as
            // changed.
            _inOperation = true;

            // The device type string takes the place of the designer's "Not Connected" text.
            lbConnectState.Text = deviceManager.DeviceType;
            pnGpsImage.BackColor = Color.Transparent;
            pnGpsImage.BackgroundImage = _trackLoader.Driver.GetDeviceImage();
            // The coordinates stay blank until the next PositionReceived event fills them.
            lbLat.Text = "";
            lbLong.Text = "";

            // Whether the ID fields are usable depends on the driver, not on the DeviceManager
            // read above.
            if (_trackLoader.Driver.CanStoreTrackee)
            {
                lbName.Enabled = true;
                tbName.Enabled = true;
                lbDetails.Enabled = true;
                tbDetails.Enabled = true;
                tbLength.Enabled = true;
                cmbLengthUnits.Enabled = true;
                btCraft.Show();
                btSaveId.Enabled = true;
                // Shows the same limit that UpdateCharacterCount compares against.
                lbMaxChars.Text = "Max " + deviceManager.NameDataLimit + " characters";

                string[] nameData = deviceManager.NameData;
                // Name data is positional: 0 name, 1 details, 2 length, 3 craft. Missing trailing
                // entries fall back to empty or zero.
                tbName.Text = nameData.Length > 0 ? nameData[0] : String.Empty;
                tbDetails.Text = nameData.Length > 1 ? nameData[1] : String.Empty;
                string sLength = nameData.Length > 2 ? nameData[2] : "";
                double meters = 0;
                try
                {
                    if (!String.IsNullOrEmpty(sLength))
                    {
                        meters = TtMath.ParseDouble(sLength);
                    }
                }
                catch (Exception ex)
                {
                    // Any parse exception leaves meters at 0, and the zero check below then shows
                    // an empty box.
                    meters = 0;

                }
                // An empty, zero or unparsable length shows an empty box rather than "0.0".
                if (meters == 0)
                {
                    tbLength.Text = "";
                }
                else
                {
                    if (cmbLengthUnits.SelectedIndex == 0)
                    {
                        // Metres are shown with one decimal, so "7.5" shows as 7.5 and in feet
                        // mode becomes LengthFeet(7.5) with one decimal.
                        tbLength.Text = meters.ToString("F1");
                    }
                    else
                    {
                        tbLength.Text = TtMath.LengthFeet(meters).ToString("F1");
                    }
                }

                string sCraft = nameData.Length > 3 ? nameData[3] : "0";
                int ic = 0;
                // If the craft entry is not an integer, the craft button keeps its current type.
                if (int.TryParse(sCraft, out ic))
                {
                    // The integer is cast straight to Craft. A missing entry gives "0", which
                    // parses and sets craft 0.
                    btCraft.CraftType = (Craft)ic;
                }

                // Runs after all fields are filled, so the count matches what was read from the
                // device.
                UpdateCharacterCount();
            }
            else
            {
                // Devices that cannot store an ID get disabled, emptied fields here.
                DisableNameDataPanel();
            }

            // The centre layout is reapplied after the device image is set.
            pnGpsImage.BackgroundImageLayout = ImageLayout.Center;
            // Capacity 0 shows as full. Example: 500000 used of 2000000 gives 25. The result is
            // clamped to 0..100 because ProgressBar.Value throws outside its default 0..100 range.
            int percentUsed = (deviceManager.Capacity == 0) ? 100 : (int)((deviceManager.BytesUsed * 100) / deviceManager.Capacity);
            if (percentUsed < 0) percentUsed = 0;
            if (percentUsed > 100) percentUsed = 100;

            if (deviceManager.SupportsTimeIntervalSetting)
            {
                // Example: 1200 records at interval 2 gives "1200 records @ 2 Sec".
                lbCount.Text = String.Format("{0} records @ {1} Sec", deviceManager.LogCount, deviceManager.TimeInterval);
            }
            else
            {

                lbCount.Text = deviceManager.LogCount.ToString() + " records";
            }

            // Below 2,000,000 bytes the exact count is shown. Above that, whole megabytes by
            // integer division, so 3,500,000 shows as "3 MB".
            if (deviceManager.BytesUsed < 2000000)
            {
                lbBytes.Text = String.Format("{0} bytes ({1}%)", deviceManager.BytesUsed, percentUsed);
            }
            else
            {
                lbBytes.Text = String.Format("{0} MB ({1}%)", deviceManager.BytesUsed / 1000000, percentUsed);
            }
            // Assigned only after clamping, so any BytesUsed or Capacity pair yields a legal bar
            // value.
            pbMemoryUsage.Value = percentUsed;

            // Upload is enabled only when records exist on the device and none have been uploaded
            // yet.
            if (deviceManager.LogCount == 0)
            {
                lbUploadStatus.Text = "";
                btUpload.Enabled = false;
            }
            else if (deviceManager.LogDataCount == 0)
            {
            

                lbUploadStatus.Text = ("Data has not been uploaded.");
                btUpload.Enabled = true;
            }
            else
            {
                lbUploadStatus.Text = deviceManager.LogDataCount.ToString() + " records uploaded.";
                btUpload.Enabled = false;
            }

            if (_trackLoader.Driver.DeviceManager.SupportsTimeIntervalSetting)
            {
                // Checking a button here fires CheckedChanged, which writes the bucketed interval
                // back to the driver.
                SetIntervalRadioButton(deviceManager.TimeInterval);
            }
            else
            {
                rb1Sec.Enabled = false;
                rb2sec.Enabled = false;
                rb4sec.Enabled = false;
                rb20sec.Enabled = false;
            }

            if (_trackLoader.Driver.DeviceManager.SupportsStopOnFullSetting)
            {
                // Also pushes the value to the driver, as SetStopOnFull documents.
                SetStopOnFull(deviceManager.StopOnFull);
            }
            else
            {
                rbStopOnFull.Enabled = false;
                rbOverwriteOnFull.Enabled = false;
            }
      
            // Cleared only at the end, so text changes made during the fill are not taken as
            // edits.
            _inOperation = false;
        }


        /// <summary>
        /// Any device setting change redraws the whole panel from the device.
        /// </summary>
        private void HandleSettingChanged()
        {
            // Setting changes made by this panel's own handlers can also arrive here and refill
            // every control.
            Populate();
        }

        private void HandlePositionReceived(string latitude, string longitude)
        {
            // The strings are shown exactly as the driver passed them, with a fixed prefix.
            lbLat.Text = "Latitude " + latitude;
            lbLong.Text = "Longitude " + longitude;
        }


        /// <summary>
        /// Each Checked assignment fires SetTimeInterval, so a device interval of 5 checks the 4 s
        /// button and writes FourSec back to the driver.
        /// </summary>
        private void SetIntervalRadioButton(int timeInterval)
        {
            rb1Sec.Enabled = true;
            rb2sec.Enabled = true;
            rb4sec.Enabled = true;
            rb20sec.Enabled = true;
            // Maps the device interval to the nearest button: 0–1 gives 1 s, 2 gives 2 s, 3–9
            // gives 4 s, 10 and above gives 20 s.
            if (timeInterval < 2)
            {
                rb1Sec.Checked = true;
                rb2sec.Checked = false;
                rb4sec.Checked = false;
                rb20sec.Checked = false;
            }
            else if (timeInterval < 3)
            {
                rb1Sec.Checked = false;
                rb2sec.Checked = true;
                rb4sec.Checked = false;
                rb20sec.Checked = false;
            }
            else if (timeInterval < 10)
            {
                rb1Sec.Checked = false;
                rb2sec.Checked = false;
                rb4sec.Checked = true;
                rb20sec.Checked = false;
            }
            else
            {
                rb1Sec.Checked = false;
                rb2sec.Checked = false;
                rb4sec.Checked = false;
                rb20sec.Checked = true;
            }

        }

        /// <summary>
        /// Also writes the value to the driver, so each Populate sends the device's current
        /// stop-on-full state back to it.
        /// </summary>
        private void SetStopOnFull(bool stopOnFull)
        {
            // Re-enables the pair in case an earlier device did not support the setting.
            rbStopOnFull.Enabled = true;
            rbOverwriteOnFull.Enabled = true;
            rbStopOnFull.Checked = stopOnFull;
            rbOverwriteOnFull.Checked = !stopOnFull;
            // Writes to the driver even when the value came from the device itself.
            _trackLoader.Driver.StopOnFull = stopOnFull;
        }

        /// <summary>
        /// Clears the text as well, so GetTrackeeData and the character count see empty fields on
        /// devices that cannot store an ID.
        /// </summary>
        private void DisableNameDataPanel()
        {
            lbName.Enabled = false;
            tbName.Enabled = false;
            lbDetails.Enabled = false;
            tbDetails.Enabled = false;
            tbLength.Enabled = false;
            cmbLengthUnits.Enabled = false;
            btCraft.Hide();
            // The "Saved" label is greyed along with the fields it reports on.
            lbIdSaved.Enabled = false;
            btSaveId.Enabled = false;

            // Setting text here fires TextChanged. Populate has raised _inOperation, so this does
            // not count as a user edit.
            tbName.Text = String.Empty;
            tbDetails.Text = String.Empty;
            tbLength.Text = String.Empty;
        }


        /// <summary>
        /// The ID write, the upload dialog, the save into RawTracks and the panel switch happen in
        /// that order.
        /// </summary>
        private void btUpload_Click(object sender, EventArgs e)
        {
            // Unsaved ID edits are written first. If the name has invalid characters, the upload
            // is abandoned.
            if (TrackeeDataChanged)
            {
                if (!WriteTrackeeData())
                {
                    return;
                }
            }

            // The form is disposed when the block ends, whether or not the dialog ran.
            using (UploadForm fm = new UploadForm(_trackLoader.Driver))
            {
                // When the form is not ready, no dialog is shown and nothing else happens.
                if (fm.Ready)
                {
                    fm.ShowDialog(this);
                    if (fm.Complete)
                    {
                        // Set before the tracks are added and before the panel switch.
                        _trackLoader.FilterJustLoaded = true;
                        // The reset panel is shown only when the tracks were actually saved.
                        // Without the reset option, the loaded-tracks panel is shown even if
                        // saving returned false.
                        if (cbResetOnUpload.Checked && _trackLoader.Driver.DeviceManager.LogDataOk)
                        {
                            if (SaveTracksFromGps())
                            {
                                // If saving returns false, no panel switch happens and this panel
                                // stays up.
                                _trackLoader.ShowPanel(TrackLoader.PanelType.GpsReset, TrackLoader.PanelType.LoadedTracks);
                            }
                        }
                        else
                        {
                            // The save result is ignored on this path.
                            SaveTracksFromGps();
                            _trackLoader.ShowPanel(TrackLoader.PanelType.LoadedTracks);
                        }

                           
                    }
                }
            }
        }


        /// <summary>
        /// Builds tracks from the uploaded log, split at GPS gaps, and tags them with the boat ID
        /// read from the device. Returns false if there is no log data, no track, or the user
        /// cancels naming.
        /// </summary>
        private bool SaveTracksFromGps()
        {
            DeviceManager dm = _trackLoader.Driver.DeviceManager;

            // No device manager or no uploaded records both give false, before any TrackData is
            // built.
            if (dm == null || dm.LogDataCount == 0) return false;

            // Builds tracks from the uploaded log, split at GPS gaps, with _gpsSource as their
            // source name.
            TrackData trackData = new TrackData(TrackData.GpsSource.LogToXml, _gpsSource, dm.LogData, TrackSplitMode.SplitByGpsGap);
            // A log that yields no current track adds nothing.
            if (trackData.CurrentTrack == null) return false;

            Trackee trackee = trackData.Trackee;
            string[] nameData = dm.NameData;
            trackee.Name = nameData.Length > 0 ? nameData[0] : String.Empty;
            trackee.Details = nameData.Length > 1 ? nameData[1] : String.Empty;
            // The line colour is cleared rather than taken from the device data.
            trackee.LineColor = "";
            string sLength = nameData.Length > 2 ? nameData[2] : "";
            double meters = 0;
            try
            {
                if (!String.IsNullOrEmpty(sLength))
                {
                    // Turns a decimal comma into a point so that values such as "7,5" parse.
                    sLength = sLength.Replace(',', '.');
                    meters = TtMath.ParseDouble(sLength);
                }
            }
            catch (Exception ex)
            {
                meters = 0;

            }
            // 0 when the entry is missing, empty or unparsable.
            trackee.LengthMeter = meters;
            string sCraft = nameData.Length > 3 ? nameData[3] : "0";
            int ic = 0;
            if (int.TryParse(sCraft, out ic))
            {
                // An entry that is not an integer leaves the craft type TrackData gave the
                // trackee.
                trackee.CraftType = (Craft)ic;
            }


            // An empty name or the literal "unknown" asks the user for a boat. Cancelling adds no
            // tracks.
            if (trackee.Name.Length == 0 || trackee.Name == Trackee.UnknownTrackee)
            {
                using (NewTrackee nt = new NewTrackee())
                {
                    // The host TrackLoader owns the dialog.
                    nt.ShowDialog(_trackLoader);
                    if (nt.Result != DialogResult.OK)
                    {
                        return false;
                    }
                    // The boat from the dialog replaces the trackee parsed from the device,
                    // including its length and craft.
                    trackData.Trackee = nt.Trackee;
                }
            }

            // The schedule is updated before the tracks are added, so it already knows the boat
            // those tracks belong to.
            if (_trackLoader.TrackeeSchedule != null)
            {
                _trackLoader.TrackeeSchedule.UpdateTrackee(trackData.Trackee);
            }
            // Runs only after any naming dialog, so the tracks carry the final trackee.
            _trackLoader.RawTracks.AddTracksFromTrackData(trackData);

            return true;
        }

        /// <summary>
        /// All four interval buttons share SetTimeInterval, which reads whichever button is checked
        /// at that moment.
        /// </summary>
        private void rb1Sec_CheckedChanged(object sender, EventArgs e)
        {
            SetTimeInterval();
        }

        private void rb2sec_CheckedChanged(object sender, EventArgs e)
        {
            SetTimeInterval();
        }

        private void rb4sec_CheckedChanged(object sender, EventArgs e)
        {
            SetTimeInterval();
        }

        private void rb20sec_CheckedChanged(object sender, EventArgs e)
        {
            SetTimeInterval();
        }
            
        /// <summary>
        /// CheckedChanged fires on both the button being cleared and the one being set. It also
        /// fires during Populate, so the interval can be written to the driver more than once per
        /// change.
        /// </summary>
        private void SetTimeInterval()
        {
            // Buttons are tested in order 1, 2, 4. When none is checked, the else branch writes
            // TwentySec.
            if (rb1Sec.Checked)
            {
                _trackLoader.Driver.TimeInterval = GpsDevice.LogInterval.OneSec;

            }
            else if (rb2sec.Checked)
            {
                _trackLoader.Driver.TimeInterval = GpsDevice.LogInterval.TwoSec;
            }
            else if (rb4sec.Checked)
            {
                _trackLoader.Driver.TimeInterval = GpsDevice.LogInterval.FourSec;
            }
            else
            {
                _trackLoader.Driver.TimeInterval = GpsDevice.LogInterval.TwentySec;
            }
        }

        /// <summary>
        /// Chooses this button's setting, clears the other and sends the result to the driver (set,
        /// not toggled: Mono's radio button checks itself on a click even without AutoCheck).
        /// Ignored while Populate is filling the panel.
        /// </summary>
        private void rbStopOnFull_Click(object sender, EventArgs e)
        {
            // Raising the guard during the change keeps the sibling handler from running as well.
            if (!_inOperation)
            {
                _inOperation = true;
                rbStopOnFull.Checked = true;
                rbOverwriteOnFull.Checked = false;
                // Always writes true, because this button was just checked.
                _trackLoader.Driver.StopOnFull = rbStopOnFull.Checked;
                _inOperation = false;
            }
        }

        private void rbOverwriteOnFull_Click(object sender, EventArgs e)
        {

            if (!_inOperation)
            {
                _inOperation = true;
                rbOverwriteOnFull.Checked = true;
                rbStopOnFull.Checked = false;
                // Always writes false, because the stop button was just cleared.
                _trackLoader.Driver.StopOnFull = rbStopOnFull.Checked;
                _inOperation = false;
            }
        }

        private void btReset_Click(object sender, EventArgs e)
        {
            DeviceManager dm = _trackLoader.Driver.DeviceManager;
            // With no device manager the click does nothing.
            if (dm == null) return;

            // Pending ID edits are saved before the reset so they are not lost. An invalid name
            // cancels the reset.
            if (TrackeeDataChanged)
            {
                if (!WriteTrackeeData())
                {
                    return;
                }
            }

            // The confirmation lists the interval and full-memory behaviour that will apply after
            // the reset, taken from the current selections.
            StringBuilder sb = new StringBuilder("Are you sure you wish to reset your GPS?\n  Clear all logged records");
            if (dm.SupportsTimeIntervalSetting)
            {
                // The integer value of the driver's interval enum is shown as the seconds count.
                sb.Append(string.Format("\n  Set interval to {0} seconds",(int)_trackLoader.Driver.TimeInterval));
            }

            if (dm.SupportsStopOnFullSetting)
            {
                if (rbStopOnFull.Checked)
                {
                    sb.Append("\n  Set stop on full");
                }
                else
                {
                    sb.Append("\n  Set overwrite on full");
                }
            }

            // Modal, owned by the host. Any answer other than Yes leaves everything unchanged.
            DialogResult res = MessageBox.Show(_trackLoader, sb.ToString(),
                                                    "Confirm Reset",
                                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (res == DialogResult.Yes)
            {             
                // The reset itself is carried out by the GpsReset panel. This only switches to it.
                _trackLoader.ShowPanel(TrackLoader.PanelType.GpsReset,TrackLoader.PanelType.GpsReset);
            }
        }

        /// <summary>
        /// Returns the length in meters, converting from feet when "ft" is selected. Whole numbers
        /// have no decimals: 12 gives "12" and 12.345 gives "12.35". Zero gives an empty string.
        /// </summary>
        private string FormatLength()
        {
            // The text is parsed in the units currently chosen in the combo.
            double length = TtMath.ParseDouble(tbLength.Text);
            if (cmbLengthUnits.SelectedIndex == 1)
            {
                // Feet are converted to metres, so the device always stores metres.
                length = TtMath.LengthMeter(length);
            }
            if (length == 0) return string.Empty;
            // TtMath.NumberFormat is used, so the decimal separator does not follow the user's
            // culture.
            return (Math.Floor(length) == length) ? length.ToString("F0", TtMath.NumberFormat)
                : length.ToString("F2", TtMath.NumberFormat);
        }

        /// <summary>
        /// Field order must match the indexes Populate and SaveTracksFromGps read. Craft is
        /// appended only after a length, and only when it is non-zero. A reader therefore sees a
        /// missing craft as "0", and never a craft sitting in the length slot.
        /// </summary>
        private string[] GetTrackeeData()
        {
            List<string> list = new List<string>();
            // Name and details are always present, even when empty, and are trimmed.
            list.Add(tbName.Text.Trim());
            list.Add(tbDetails.Text.Trim());
            string length = FormatLength();
            if (!String.IsNullOrEmpty(length))
            {
                list.Add(length);
                int c = (int)btCraft.CraftType;
                if (c != 0)
                {
                    // Example: length 12 with craft 3 gives { name, details, "12", "3" }.
                    list.Add(string.Format("{0}", c));
                }
            }
            return list.ToArray();

        }

        /// <summary>
        /// Returns false only for an invalid name. With no device manager nothing is written, but
        /// it still returns true.
        /// </summary>
        private bool WriteTrackeeData()
        {
            // When HasInvalidCharsMessage returns true, nothing is written and the changed flag
            // stays set.
            if (NewTrackee.HasInvalidCharsMessage(tbName.Text))
            {
                return false;
            }
            DeviceManager dm = _trackLoader.Driver.DeviceManager;
            if (dm != null)
            {
                string[] trackeeData = GetTrackeeData();
                // The device receives the array in the positional layout built by GetTrackeeData.
                dm.WriteNameData(trackeeData);
                // Setting false also shows "Saved".
                TrackeeDataChanged = false;
            }
            return true;
        }

        private void btSaveId_Click(object sender, EventArgs e)
        {
            // The result is not used. An invalid name just leaves the edit marked as unsaved.
            WriteTrackeeData();

        }

        /// <summary>
        /// Backing field. Write it only through the property, so the "Saved" label stays in step.
        /// </summary>
        private bool _trackeeDataChanged = false;
        /// <summary>
        /// The setter keeps the "Saved" label in step: true clears it and false shows "Saved".
        /// </summary>
        private bool TrackeeDataChanged
        {
            get
            {
                return _trackeeDataChanged;
            }
            set
            {
                if (value)
                {
                    lbIdSaved.Text = String.Empty;
                }
                else
                {
                    lbIdSaved.Text = "Saved";
                }
                _trackeeDataChanged = value;
            }
        }

        /// <summary>
        /// The designer also wires tbDetails to this handler, so name and details edits share one
        /// path.
        /// </summary>
        private void tbName_TextChanged(object sender, EventArgs e)
        {
            if (!_inOperation)
            {
                TrackeeDataChanged = true;

            }
            // The count is refreshed even during Populate, when the change is not flagged.
            UpdateCharacterCount();
        }

        private void tbLength_TextChanged(object sender, EventArgs e)
        {
            if (!_inOperation)
            {
                TrackeeDataChanged = true;

            }
            UpdateCharacterCount();
        }

        private void tbSpeed_TextChanged(object sender, EventArgs e)
        {
            if (!_inOperation)
            {
                TrackeeDataChanged = true;

            }
            UpdateCharacterCount();

        }

        /// <summary>
        /// Craft only affects the count when a length is set, because GetTrackeeData drops it
        /// otherwise.
        /// </summary>
        private void btCraft_Click(object sender, EventArgs e)
        {
            UpdateCharacterCount();
        }

        /// <summary>
        /// Counts the fields joined with "/". Example: name "Sea", empty details, length "12" gives
        /// "Sea//12", 7 characters. The count turns red when it exceeds the device's NameDataLimit.
        /// </summary>
        private void UpdateCharacterCount()
        {          
            // With a craft: "Sea", "", "12", "3" joins to "Sea//12/3", 9 characters.
            int totalLength = String.Join("/", GetTrackeeData()).Length;      
            lbCharCount.Text = totalLength + " characters";           
            // A total equal to the limit stays gray. Only a larger total turns red.
            lbCharCount.ForeColor = (totalLength <= _trackLoader.Driver.DeviceManager.NameDataLimit) ? Color.Gray : Color.Red;
        }



        private void cbResetOnUpload_CheckedChanged(object sender, EventArgs e)
        {
            // Writes the static, so every later instance starts with this choice.
            _resetOnUpload = cbResetOnUpload.Checked;
        }


        #region Component Designer generated code

        /// <summary>
        /// Holds designer components released in Dispose(bool).
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Reached from Cleanup's base.Dispose() as well as from normal disposal.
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
        /// Wiring to keep when editing: the interval buttons use CheckedChanged, the stop and
        /// overwrite buttons use Click, tbDetails shares tbName_TextChanged, tbName is limited to
        /// 15 characters, and the units combo holds "m" then "ft".
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageGPS));
            this.lbBytes = new System.Windows.Forms.Label();
            this.pbMemoryUsage = new System.Windows.Forms.ProgressBar();
            this.lbCount = new System.Windows.Forms.Label();
            this.lbUploadStatus = new System.Windows.Forms.Label();
            this.rb1Sec = new System.Windows.Forms.RadioButton();
            this.rb4sec = new System.Windows.Forms.RadioButton();
            this.rb2sec = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.rb20sec = new System.Windows.Forms.RadioButton();
            this.rbOverwriteOnFull = new System.Windows.Forms.RadioButton();
            this.rbStopOnFull = new System.Windows.Forms.RadioButton();
            this.lbFull = new System.Windows.Forms.Label();
            this.lbIdSaved = new System.Windows.Forms.Label();
            this.cmbLengthUnits = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tbLength = new System.Windows.Forms.TextBox();
            this.btSaveId = new System.Windows.Forms.Button();
            this.tbDetails = new System.Windows.Forms.TextBox();
            this.tbName = new System.Windows.Forms.TextBox();
            this.lbDetails = new System.Windows.Forms.Label();
            this.lbName = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.cbResetOnUpload = new System.Windows.Forms.CheckBox();
            this.lbLong = new System.Windows.Forms.Label();
            this.lbLat = new System.Windows.Forms.Label();
            this.lbConnectState = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.lbMaxChars = new System.Windows.Forms.Label();
            this.lbCharCount = new System.Windows.Forms.Label();
            this.btReset = new System.Windows.Forms.Button();
            this.pnGpsImage = new System.Windows.Forms.Panel();
            this.btUpload = new System.Windows.Forms.Button();
            this.btCraft = new CraftButton();
            this.SuspendLayout();
            // 
            // lbBytes
            // 
            this.lbBytes.AutoSize = true;
            this.lbBytes.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbBytes.Location = new System.Drawing.Point(430, 252);
            this.lbBytes.Name = "lbBytes";
            this.lbBytes.Size = new System.Drawing.Size(51, 16);
            this.lbBytes.TabIndex = 12;
            this.lbBytes.Text = "0 bytes";
            // 
            // pbMemoryUsage
            // 
            this.pbMemoryUsage.Location = new System.Drawing.Point(433, 236);
            this.pbMemoryUsage.Name = "pbMemoryUsage";
            this.pbMemoryUsage.Size = new System.Drawing.Size(126, 13);
            this.pbMemoryUsage.Step = 1;
            this.pbMemoryUsage.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pbMemoryUsage.TabIndex = 6;
            // 
            // lbCount
            // 
            this.lbCount.AutoSize = true;
            this.lbCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbCount.Location = new System.Drawing.Point(430, 208);
            this.lbCount.Name = "lbCount";
            this.lbCount.Size = new System.Drawing.Size(72, 16);
            this.lbCount.TabIndex = 5;
            this.lbCount.Text = "Log Empty";
            // 
            // lbUploadStatus
            // 
            this.lbUploadStatus.AutoSize = true;
            this.lbUploadStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbUploadStatus.Location = new System.Drawing.Point(430, 280);
            this.lbUploadStatus.Name = "lbUploadStatus";
            this.lbUploadStatus.Size = new System.Drawing.Size(179, 16);
            this.lbUploadStatus.TabIndex = 4;
            this.lbUploadStatus.Text = "No data has been uploaded.";
            // 
            // rb1Sec
            // 
            this.rb1Sec.AutoSize = true;
            this.rb1Sec.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rb1Sec.Location = new System.Drawing.Point(66, 211);
            this.rb1Sec.Name = "rb1Sec";
            this.rb1Sec.Size = new System.Drawing.Size(60, 20);
            this.rb1Sec.TabIndex = 2;
            this.rb1Sec.TabStop = true;
            this.rb1Sec.Text = "1 Sec";
            this.rb1Sec.UseVisualStyleBackColor = true;
            this.rb1Sec.CheckedChanged += new System.EventHandler(this.rb1Sec_CheckedChanged);
            // 
            // rb4sec
            // 
            this.rb4sec.AutoSize = true;
            this.rb4sec.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rb4sec.Location = new System.Drawing.Point(186, 210);
            this.rb4sec.Name = "rb4sec";
            this.rb4sec.Size = new System.Drawing.Size(60, 20);
            this.rb4sec.TabIndex = 4;
            this.rb4sec.TabStop = true;
            this.rb4sec.Text = "4 Sec";
            this.rb4sec.UseVisualStyleBackColor = true;
            this.rb4sec.CheckedChanged += new System.EventHandler(this.rb4sec_CheckedChanged);
            // 
            // rb2sec
            // 
            this.rb2sec.AutoSize = true;
            this.rb2sec.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rb2sec.Location = new System.Drawing.Point(124, 210);
            this.rb2sec.Name = "rb2sec";
            this.rb2sec.Size = new System.Drawing.Size(60, 20);
            this.rb2sec.TabIndex = 3;
            this.rb2sec.TabStop = true;
            this.rb2sec.Text = "2 Sec";
            this.rb2sec.UseVisualStyleBackColor = true;
            this.rb2sec.CheckedChanged += new System.EventHandler(this.rb2sec_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(11, 212);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(54, 16);
            this.label2.TabIndex = 9;
            this.label2.Text = "Interval:";
            // 
            // rb20sec
            // 
            this.rb20sec.AutoSize = true;
            this.rb20sec.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rb20sec.Location = new System.Drawing.Point(248, 210);
            this.rb20sec.Name = "rb20sec";
            this.rb20sec.Size = new System.Drawing.Size(67, 20);
            this.rb20sec.TabIndex = 14;
            this.rb20sec.TabStop = true;
            this.rb20sec.Text = "20 Sec";
            this.rb20sec.UseVisualStyleBackColor = true;
            this.rb20sec.CheckedChanged += new System.EventHandler(this.rb20sec_CheckedChanged);
            // 
            // rbOverwriteOnFull
            // 
            this.rbOverwriteOnFull.AutoSize = true;
            this.rbOverwriteOnFull.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbOverwriteOnFull.Location = new System.Drawing.Point(124, 236);
            this.rbOverwriteOnFull.Name = "rbOverwriteOnFull";
            this.rbOverwriteOnFull.Size = new System.Drawing.Size(82, 20);
            this.rbOverwriteOnFull.TabIndex = 13;
            this.rbOverwriteOnFull.TabStop = true;
            this.rbOverwriteOnFull.Text = "Overwrite";
            this.rbOverwriteOnFull.UseVisualStyleBackColor = true;
            this.rbOverwriteOnFull.Click += new System.EventHandler(this.rbOverwriteOnFull_Click);
            // 
            // rbStopOnFull
            // 
            this.rbStopOnFull.AutoSize = true;
            this.rbStopOnFull.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbStopOnFull.Location = new System.Drawing.Point(66, 236);
            this.rbStopOnFull.Name = "rbStopOnFull";
            this.rbStopOnFull.Size = new System.Drawing.Size(54, 20);
            this.rbStopOnFull.TabIndex = 12;
            this.rbStopOnFull.TabStop = true;
            this.rbStopOnFull.Text = "Stop";
            this.rbStopOnFull.UseVisualStyleBackColor = true;
            this.rbStopOnFull.Click += new System.EventHandler(this.rbStopOnFull_Click);
            // 
            // lbFull
            // 
            this.lbFull.AutoSize = true;
            this.lbFull.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbFull.Location = new System.Drawing.Point(15, 238);
            this.lbFull.Name = "lbFull";
            this.lbFull.Size = new System.Drawing.Size(47, 16);
            this.lbFull.TabIndex = 11;
            this.lbFull.Text = "On full:";
            // 
            // lbIdSaved
            // 
            this.lbIdSaved.AutoSize = true;
            this.lbIdSaved.Location = new System.Drawing.Point(198, 123);
            this.lbIdSaved.Name = "lbIdSaved";
            this.lbIdSaved.Size = new System.Drawing.Size(48, 17);
            this.lbIdSaved.TabIndex = 21;
            this.lbIdSaved.Text = "Saved";
            this.lbIdSaved.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmbLengthUnits
            // 
            this.cmbLengthUnits.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.cmbLengthUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLengthUnits.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmbLengthUnits.FormattingEnabled = true;
            this.cmbLengthUnits.Items.AddRange(new object[] {
            "m",
            "ft"});
            this.cmbLengthUnits.Location = new System.Drawing.Point(288, 41);
            this.cmbLengthUnits.Name = "cmbLengthUnits";
            this.cmbLengthUnits.Size = new System.Drawing.Size(73, 24);
            this.cmbLengthUnits.TabIndex = 9;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(203, 78);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(38, 16);
            this.label4.TabIndex = 20;
            this.label4.Text = "Craft:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(191, 45);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(51, 16);
            this.label3.TabIndex = 20;
            this.label3.Text = "Length:";
            // 
            // tbLength
            // 
            this.tbLength.Location = new System.Drawing.Point(245, 42);
            this.tbLength.Name = "tbLength";
            this.tbLength.Size = new System.Drawing.Size(37, 23);
            this.tbLength.TabIndex = 8;
            this.tbLength.TextChanged += new System.EventHandler(this.tbLength_TextChanged);
            // 
            // btSaveId
            // 
            this.btSaveId.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btSaveId.Location = new System.Drawing.Point(245, 119);
            this.btSaveId.Name = "btSaveId";
            this.btSaveId.Size = new System.Drawing.Size(116, 23);
            this.btSaveId.TabIndex = 12;
            this.btSaveId.Text = "Save ID to GPS";
            this.btSaveId.UseVisualStyleBackColor = true;
            this.btSaveId.Click += new System.EventHandler(this.btSaveId_Click);
            // 
            // tbDetails
            // 
            this.tbDetails.Location = new System.Drawing.Point(49, 75);
            this.tbDetails.Name = "tbDetails";
            this.tbDetails.Size = new System.Drawing.Size(126, 23);
            this.tbDetails.TabIndex = 7;
            this.tbDetails.TextChanged += new System.EventHandler(this.tbName_TextChanged);
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(49, 42);
            this.tbName.MaxLength = 15;
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(126, 23);
            this.tbName.TabIndex = 6;
            this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
            // 
            // lbDetails
            // 
            this.lbDetails.AutoSize = true;
            this.lbDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbDetails.Location = new System.Drawing.Point(-3, 78);
            this.lbDetails.Name = "lbDetails";
            this.lbDetails.Size = new System.Drawing.Size(53, 16);
            this.lbDetails.TabIndex = 15;
            this.lbDetails.Text = "Details:";
            // 
            // lbName
            // 
            this.lbName.AutoSize = true;
            this.lbName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbName.Location = new System.Drawing.Point(-1, 45);
            this.lbName.Name = "lbName";
            this.lbName.Size = new System.Drawing.Size(48, 16);
            this.lbName.TabIndex = 14;
            this.lbName.Text = "Name:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(113, 24);
            this.label1.TabIndex = 7;
            this.label1.Text = "Identification";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(414, 173);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(99, 24);
            this.label5.TabIndex = 7;
            this.label5.Text = "Track Data";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(0, 173);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(59, 24);
            this.label6.TabIndex = 7;
            this.label6.Text = "Setup";
            // 
            // cbResetOnUpload
            // 
            this.cbResetOnUpload.AutoSize = true;
            this.cbResetOnUpload.Location = new System.Drawing.Point(622, 219);
            this.cbResetOnUpload.Name = "cbResetOnUpload";
            this.cbResetOnUpload.Size = new System.Drawing.Size(131, 38);
            this.cbResetOnUpload.TabIndex = 23;
            this.cbResetOnUpload.Text = "Reset when \r\nupload complete";
            this.cbResetOnUpload.UseVisualStyleBackColor = true;
            this.cbResetOnUpload.CheckedChanged += new System.EventHandler(this.cbResetOnUpload_CheckedChanged);
            // 
            // lbLong
            // 
            this.lbLong.AutoSize = true;
            this.lbLong.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbLong.Location = new System.Drawing.Point(528, 74);
            this.lbLong.Name = "lbLong";
            this.lbLong.Size = new System.Drawing.Size(67, 16);
            this.lbLong.TabIndex = 26;
            this.lbLong.Text = "Longitude";
            // 
            // lbLat
            // 
            this.lbLat.AutoSize = true;
            this.lbLat.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbLat.Location = new System.Drawing.Point(528, 49);
            this.lbLat.Name = "lbLat";
            this.lbLat.Size = new System.Drawing.Size(55, 16);
            this.lbLat.TabIndex = 25;
            this.lbLat.Text = "Latitude";
            // 
            // lbConnectState
            // 
            this.lbConnectState.AutoSize = true;
            this.lbConnectState.BackColor = System.Drawing.Color.Transparent;
            this.lbConnectState.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbConnectState.Location = new System.Drawing.Point(430, 100);
            this.lbConnectState.Name = "lbConnectState";
            this.lbConnectState.Size = new System.Drawing.Size(97, 16);
            this.lbConnectState.TabIndex = 24;
            this.lbConnectState.Text = "Not Connected";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(-69, -57);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(98, 16);
            this.label8.TabIndex = 14;
            this.label8.Text = "Must be unique";
            // 
            // lbMaxChars
            // 
            this.lbMaxChars.AutoSize = true;
            this.lbMaxChars.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lbMaxChars.Location = new System.Drawing.Point(245, 145);
            this.lbMaxChars.Name = "lbMaxChars";
            this.lbMaxChars.Size = new System.Drawing.Size(120, 17);
            this.lbMaxChars.TabIndex = 21;
            this.lbMaxChars.Text = "Max xx characters";
            this.lbMaxChars.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbCharCount
            // 
            this.lbCharCount.AutoSize = true;
            this.lbCharCount.ForeColor = System.Drawing.Color.Gray;
            this.lbCharCount.Location = new System.Drawing.Point(46, 145);
            this.lbCharCount.Name = "lbCharCount";
            this.lbCharCount.Size = new System.Drawing.Size(87, 17);
            this.lbCharCount.TabIndex = 21;
            this.lbCharCount.Text = "0 characters";
            this.lbCharCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btReset
            // 
            this.btReset.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btReset.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btReset.Image = global::SelnoRa.View.Properties.Resources.xt32Reset;
            this.btReset.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btReset.Location = new System.Drawing.Point(245, 257);
            this.btReset.Name = "btReset";
            this.btReset.Size = new System.Drawing.Size(116, 51);
            this.btReset.TabIndex = 5;
            this.btReset.Text = "Reset GPS";
            this.btReset.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btReset.UseVisualStyleBackColor = true;
            this.btReset.Click += new System.EventHandler(this.btReset_Click);
            // 
            // pnGpsImage
            // 
            this.pnGpsImage.BackColor = System.Drawing.Color.Silver;
            this.pnGpsImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pnGpsImage.Location = new System.Drawing.Point(433, 42);
            this.pnGpsImage.Name = "pnGpsImage";
            this.pnGpsImage.Size = new System.Drawing.Size(67, 55);
            this.pnGpsImage.TabIndex = 27;
            // 
            // btUpload
            // 
            this.btUpload.BackColor = System.Drawing.Color.CornflowerBlue;
            this.btUpload.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btUpload.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btUpload.ForeColor = System.Drawing.Color.White;
            this.btUpload.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btUpload.Location = new System.Drawing.Point(622, 257);
            this.btUpload.Name = "btUpload";
            this.btUpload.Size = new System.Drawing.Size(116, 51);
            this.btUpload.TabIndex = 1;
            this.btUpload.Text = "Upload Tracks";
            this.btUpload.UseVisualStyleBackColor = false;
            this.btUpload.Click += new System.EventHandler(this.btUpload_Click);
            // 
            // btCraft
            // 
            this.btCraft.CraftType = default(Craft);
            this.btCraft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btCraft.Image = ((System.Drawing.Image)(resources.GetObject("btCraft.Image")));
            this.btCraft.LineColor = "White";
            this.btCraft.Location = new System.Drawing.Point(245, 74);
            this.btCraft.Name = "btCraft";
            this.btCraft.ShowText = false;
            this.btCraft.Size = new System.Drawing.Size(116, 23);
            this.btCraft.TabIndex = 22;
            this.btCraft.Text = "craftButton1";
            this.btCraft.UseVisualStyleBackColor = true;
            this.btCraft.Click += new System.EventHandler(this.btCraft_Click);
            // 
            // ManageGPS
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btReset);
            this.Controls.Add(this.tbDetails);
            this.Controls.Add(this.btCraft);
            this.Controls.Add(this.rb2sec);
            this.Controls.Add(this.lbBytes);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.pbMemoryUsage);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.cbResetOnUpload);
            this.Controls.Add(this.btSaveId);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.rb4sec);
            this.Controls.Add(this.rbStopOnFull);
            this.Controls.Add(this.lbDetails);
            this.Controls.Add(this.lbCount);
            this.Controls.Add(this.lbLong);
            this.Controls.Add(this.rb1Sec);
            this.Controls.Add(this.tbLength);
            this.Controls.Add(this.lbUploadStatus);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.rbOverwriteOnFull);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.lbName);
            this.Controls.Add(this.lbCharCount);
            this.Controls.Add(this.lbMaxChars);
            this.Controls.Add(this.lbIdSaved);
            this.Controls.Add(this.pnGpsImage);
            this.Controls.Add(this.lbFull);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btUpload);
            this.Controls.Add(this.lbLat);
            this.Controls.Add(this.lbConnectState);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cmbLengthUnits);
            this.Controls.Add(this.rb20sec);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MinimumSize = new System.Drawing.Size(750, 320);
            this.Name = "ManageGPS";
            this.Size = new System.Drawing.Size(750, 320);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btUpload;
        private System.Windows.Forms.ProgressBar pbMemoryUsage;
        private System.Windows.Forms.Label lbCount;
        private System.Windows.Forms.Button btReset;
        private System.Windows.Forms.RadioButton rb4sec;
        private System.Windows.Forms.RadioButton rb2sec;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lbBytes;
        private System.Windows.Forms.Label lbUploadStatus;
        private System.Windows.Forms.RadioButton rb1Sec;
        private System.Windows.Forms.Label lbName;
        private System.Windows.Forms.Button btSaveId;
        private System.Windows.Forms.TextBox tbDetails;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.Label lbDetails;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbLength;
        /// <summary>
        /// Item order "m", "ft" is relied on by index in the constructor, Populate, LengthUnits and
        /// FormatLength.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbLengthUnits;
        private System.Windows.Forms.RadioButton rbOverwriteOnFull;
        private System.Windows.Forms.RadioButton rbStopOnFull;
        private System.Windows.Forms.Label lbFull;
        /// <summary>
        /// Its text is driven by the TrackeeDataChanged setter.
        /// </summary>
        private System.Windows.Forms.Label lbIdSaved;
        private System.Windows.Forms.RadioButton rb20sec;
        /// <summary>
        /// Its CraftType is read by GetTrackeeData and set from device data in Populate.
        /// </summary>
        private CraftButton btCraft;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        /// <summary>
        /// Mirrors the static _resetOnUpload through its CheckedChanged handler.
        /// </summary>
        private System.Windows.Forms.CheckBox cbResetOnUpload;
        private System.Windows.Forms.Label lbLong;
        private System.Windows.Forms.Panel pnGpsImage;
        private System.Windows.Forms.Label lbLat;
        private System.Windows.Forms.Label lbConnectState;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label lbMaxChars;
        /// <summary>
        /// Its colour is set by UpdateCharacterCount against the device's NameDataLimit.
        /// </summary>
        private System.Windows.Forms.Label lbCharCount;

        #endregion

    }
}
