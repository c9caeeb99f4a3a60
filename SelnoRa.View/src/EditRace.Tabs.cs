/*
 * Drives the course, tracks and options tabs of the race editor, copying values between the event
 * model (_eventData), the track list held by _raceEditor and the WinForms controls. The course tab
 * lists marks, hazards and tool entries in lvMarks, with each item's Tag set to its mark type, or
 * to null for a tool entry. Selecting an item sets _currentMark and fills the coordinate editor,
 * and the apply and lay handlers then move that mark, either directly or through the track
 * plotter. The tracks and options tabs load the current values into their controls, and most
 * handlers write an edit back to the model when the control loses focus. The shared _inOperation
 * flag stops handlers from reacting to values that the code itself assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SelnoRa.Model;
using SelnoRa.Framework;
using System.Drawing;

namespace SelnoRa.View
{
    public partial class EditRace : UserControl, ITrackLoaderPanel
    {
        // Overall principle:
        // Bindings to the model only happen when we know the model is correctly 
        // set up. When it is still being loaded, transient behaviours are different
        // and must not go near the model.
        #region Course tab
        // Populate the course mark drawer
        private void PopulateMarks()
        {
            // Nothing can be listed until the event model exists.
            if (_eventData == null) return;
            // The list is only rebuilt once the checkbox agrees with the model. Assigning Checked
            // here raises the checkbox's change event, and the rebuild is left to that next pass.
            if (cbFinishAtStart.Checked != _eventData.FinishAtStart)
            {
                cbFinishAtStart.Checked = _eventData.FinishAtStart;
                return; // Wait for it to go round again
            }
            // Copy is enabled when the current course has a non-zero length or at least one hazard
            // exists. With an empty course and no hazards it stays disabled.
            btCopy.Enabled = ((CurrentCourse.Length + _eventData.ListHazards().Count) > 0);
            lvMarks.Items.Clear();
            // Clearing the items also drops the selection, so the current mark is forgotten too.
            // PopulateMarkEditor(null) at the end keeps the editor in step with that.
            _currentMark = null;
            // Items are added in a fixed order: course marks, then hazards, then the add-hazard
            // entry, the lay tool and, if available, the drag tool.
            foreach (CourseMark mark in _eventData.ListMarks())
            {
                switch (mark.Type)
                {
                    case CourseMark.MarkType.FinishBoat:
                    case CourseMark.MarkType.FinishPin:
                    case CourseMark.MarkType.Finish:
                        // When the race finishes at the start, the finish marks are left out.
                        if (_eventData.FinishAtStart) continue;
                        break;
                };

                // The item text is the mark name, and that name is the key that later lookups pass
                // to GetMark and GetHazard. The Tag keeps the MarkType so handlers can cast it
                // back and decide which lookup to use.
                ListViewItem listItem = lvMarks.Items.Add(mark.Name);

                listItem.Tag = mark.Type;
                // Red means not yet laid. SelectMarkForLay and HandleCourseMarkMoved switch a laid
                // mark to black.
                if (!mark.IsLaid)
                {
                    listItem.ForeColor = Color.Red;
                }
                // Rounding marks and any type not listed share image 4. Hazards use 6, the
                // add-hazard entry 7, the lay tool 8 and the drag tool 9.
                switch (mark.Type)
                {
                    case CourseMark.MarkType.StartBoat:
                        listItem.ImageIndex = 0;
                        break;
                    case CourseMark.MarkType.StartPin:
                        listItem.ImageIndex = 1;
                        break;
                    case CourseMark.MarkType.FinishBoat:
                        listItem.ImageIndex = 2;
                        break;
                    case CourseMark.MarkType.FinishPin:
                        listItem.ImageIndex = 3;
                        break;
                    case CourseMark.MarkType.Rounding:
                        listItem.ImageIndex = 4;
                        break;
                    case CourseMark.MarkType.GateMarkCenter:
                        listItem.ImageIndex = 5;
                        break;
                    default:
                        listItem.ImageIndex = 4;
                        break;
                }
            }
            foreach (CourseMark mark in _eventData.ListHazards())
            {
                ListViewItem listItem = lvMarks.Items.Add(mark.Name);
                listItem.Tag = CourseMark.MarkType.Fixed;
                if (!mark.IsLaid)
                {
                    listItem.ForeColor = Color.Red;
                }
                listItem.ImageIndex = 6;
            }
            // The "add hazard" entry carries the hazards' Fixed tag like real hazards, so every lookup by
            // hazard name must exclude _addHazardString first.
            ListViewItem hazardItem = lvMarks.Items.Add(_addHazardString);
            hazardItem.Tag = CourseMark.MarkType.Fixed;
            hazardItem.ImageIndex = 7;
            hazardItem.ForeColor = Color.Blue;
            ListViewItem markLayItem = lvMarks.Items.Add(_markLayToolString);
            // A null Tag identifies a tool entry, which HandleLayMark then tells apart by its
            // text.
            markLayItem.Tag = null;
            markLayItem.ImageIndex = 8;
            markLayItem.ForeColor = Color.Blue;
            // The drag tool is only offered when there is a current track.
            if (_raceEditor.TrackDataList.Current != null)
            {
                ListViewItem markDragItem = lvMarks.Items.Add(_markDragToolString);
                markDragItem.Tag = null;
                markDragItem.ImageIndex = 9;
                markDragItem.ForeColor = Color.Blue;
            }
            tbMarkLat.Text = string.Empty;
            tbMarkLon.Text = string.Empty;
            HighLightCourseTab();
            PopulateMarkEditor(null);
        }

        private void PopulateMarkEditor(CourseMark mark)
        {
            // Distance and bearing editing is offered only in a LogRally event and only for a mark
            // whose type is not Start.
            bool isAdjustableRounding = mark != null
                && _eventData != null
                && _eventData.Type == EventData.EventType.LogRally
                && mark.Type != CourseMark.MarkType.Start;
            // The distance and bearing controls are hidden first and shown again further down only
            // for an adjustable mark. When mark is null, the gate radio buttons are left as they
            // were.
            if (!isAdjustableRounding)
            {
                lbDistTurn.Hide();
                lbBrngTurn.Hide();
                tbDistTurn.Hide();
                tbBrngTurn.Hide();
                btApplyDistBrng.Hide();
            }

            if (_eventData == null || mark == null)
            {
                tbMarkLat.Text = string.Empty;
                tbMarkLon.Text = string.Empty;
            }
            else
            {
                // For a gate, the radio buttons choose which point is shown. A or B switches to
                // that end, and the centre choice keeps the GateMark itself.
                if (mark is GateMark) // Adjust for A, B or Middle of a gate
                {
                    rbGateA.Show();
                    rbGateCenter.Show();
                    rbGateB.Show();
                    if (rbGateA.Checked)
                    {
                        mark = (mark as GateMark).GateA;
                    }
                    else if (rbGateB.Checked)
                    {
                        mark = (mark as GateMark).GateB;
                    }
                }
                else
                {
                    rbGateA.Hide();
                    rbGateCenter.Hide();
                    rbGateB.Hide();
                }
                tbMarkLat.Text = TtMath.FormatLatitude(mark.Lat);
                tbMarkLon.Text = TtMath.FormatLongitude(mark.Lon);
                if (isAdjustableRounding)
                {
                    lbDistTurn.Show();
                    lbBrngTurn.Show();
                    tbDistTurn.Show();
                    tbBrngTurn.Show();
                    btApplyDistBrng.Show();
                    // The previous rounding mark is looked up for the mark as redirected above, so
                    // for a gate end it is found from GateA or GateB.
                    CourseMark prevMark = _eventData.RallyFindPreviousRoundingMark(mark);

                    // The distance is computed in meters and then shown in the rally's own unit:
                    // nautical miles when the rally does not use the default units, feet when the
                    // default is feet, and meters otherwise.
                    double distMeter = TtMath.ComputeDistance(prevMark.Lat, prevMark.Lon, mark.Lat, mark.Lon);
                    lbDistTurn.Text = "Distance (" + Settings.Rally.LengthUnitsName + ")";
                    if (!Settings.Rally.UseDefaultLengthUnits)
                    {
                        distMeter = TtMath.LengthNMFromMeter(distMeter);
                    }
                    else if (Settings.DefaultLengthUnits == Settings.LengthUnits.LengthFeet)
                    {
                        distMeter = TtMath.LengthFeet(distMeter);
                    }
                    // The bearing runs from the previous rounding mark to this mark. Distance is
                    // shown to three decimals and bearing to one.
                    double angleTrue = TtMath.ComputeAngle(prevMark.Lat, prevMark.Lon, mark.Lat, mark.Lon);
                    tbDistTurn.Text = distMeter.ToString("F3", TtMath.NumberFormat);
                    tbBrngTurn.Text = angleTrue.ToString("F1", TtMath.NumberFormat);
                }

            }
        }

        private void cmbCourseFleet_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The course box shows the course string stored for the selected fleet.
            cmbCourse.Text = _eventData.GetCourseString(CurrentFleet);
            HighLightCourseTab();
        }

        private void HandleApplyLatLon(object sender, EventArgs e)
        {
            _raceEditor.TrackPlotter.CancelLayMark(); // Just in case, but it really should not be necessary
            if (_currentMark != null)
            {
                // Get the lat lon
                double lat = TtMath.ParseLat(tbMarkLat.Text);
                double lon = TtMath.ParseLon(tbMarkLon.Text);
                if (!double.IsNaN(lat) && !double.IsNaN(lon))
                {
                    CourseMark mark = _currentMark;
                    // Any GateMark is redirected to the chosen end, as PopulateMarkEditor shows it;
                    // the centre choice lays the gate mark itself.
                    if (mark is GateMark)
                    {
                        if (rbGateA.Checked)
                        {
                            mark = (mark as GateMark).GateA;
                        }
                        else if (rbGateB.Checked)
                        {
                            mark = (mark as GateMark).GateB;
                        }
                    }

                    mark.Lay(lat, lon);
                }
            }
        }

        private void HandleApplyDistBrng(object sender, EventArgs e)
        {
            _raceEditor.TrackPlotter.CancelLayMark(); // Just in case, but it really should not be necessary
            if (_currentMark != null)
            {
                // The typed distance is converted back to meters using the same unit rules
                // PopulateMarkEditor uses to display it: from nautical miles when the rally does
                // not use the default units, from feet when the default is feet.
                double dist = TtMath.ParseDouble(tbDistTurn.Text);
                if (Settings.Rally.UseDefaultLengthUnits)
                {
                    if (Settings.DefaultLengthUnits == Settings.LengthUnits.LengthFeet)
                    {
                        dist = TtMath.LengthMeter(dist);
                    }
                }
                else
                {
                    dist = TtMath.LengthMeterFromNM(dist);
                }

                double bearingTrue = TtMath.ParseDouble(tbBrngTurn.Text);

                // The new position lies dist meters from the previous rounding mark along the
                // typed bearing. It is laid on _currentMark itself, so the gate radio buttons play
                // no part here.
                CourseMark prevMark = _eventData.RallyFindPreviousRoundingMark(_currentMark);
                double lat;
                double lon;
                TtMath.ComputeLatLon(prevMark.Lat, prevMark.Lon, dist, bearingTrue, out lat, out lon);
                _currentMark.Lay(lat, lon);
            }
        }

        /// <summary>
        /// Acts on the single selected item. A tool entry starts the plotter's lay or drag tool,
        /// the add-hazard entry creates a hazard, an existing hazard opens its dialog, and any
        /// other entry is looked up as a course mark. Whatever mark results is passed to the
        /// plotter to be laid.
        /// </summary>
        private void HandleLayMark(object sender, EventArgs e)
        {
            if (_eventData != null)
            {
                if (lvMarks.SelectedItems.Count == 1)
                {
                    ListViewItem item = lvMarks.SelectedItems[0];
                    string name = item.Text;
                    if (item.Tag == null)
                    {
                        if (name == _markLayToolString)
                        {
                            _raceEditor.TrackPlotter.StartMarkLayTool();
                        }
                        else if (name == _markDragToolString)
                        {
                            _raceEditor.TrackPlotter.StartMarkDragTool();
                        }
                    }
                    else
                    {
                        CourseMark.MarkType type = (CourseMark.MarkType)item.Tag;
                        CourseMark mark = null;
                        if (type == CourseMark.MarkType.Fixed)
                        {
                            // If the name entered in the dialog already belongs to a hazard, that
                            // hazard is laid as it is. Otherwise a new DarkOrange hazard is
                            // created at the plotter's centre and the list is rebuilt, which also
                            // clears _currentMark.
                            if (name == _addHazardString)
                            {
                                using (NewHazard hazDlog = new NewHazard("New Hazard", UniqueHazardName(), 
                                    false, "Cancel", DialogResult.Cancel, "OK", DialogResult.OK))
                                {
                                    DialogResult result = hazDlog.ShowDialog(this); // Set its name
                                    if (result == DialogResult.OK)
                                    {
                                        mark = _eventData.GetHazard(hazDlog.HazardName);
                                        if (mark == null)
                                        {
                                            LatLon ctr = _raceEditor.TrackPlotter.GetCenterLatLon();
                                            mark = _eventData.SetHazard(hazDlog.HazardName, ctr.Lat, ctr.Lon, "DarkOrange");
                                            PopulateMarks();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The hazard dialog maps Delete to No and Lay to OK. Delete
                                // removes the hazard, rebuilds the list and refreshes the plot,
                                // Cancel does nothing, and only OK goes on to lay the hazard.
                                mark = _eventData.GetHazard(name);
                                if (mark != null)
                                {
                                    using (NewHazard hazDlog = new NewHazard("Hazard", mark.Name, 
                                        true, "Delete", DialogResult.No, "Lay", DialogResult.OK))
                                    {
                                        DialogResult result = hazDlog.ShowDialog(this);
                                        if (result == DialogResult.No)
                                        {
                                            _eventData.DeleteHazard(mark);
                                            PopulateMarks();
                                            mark = null;
                                            _raceEditor.TrackPlotter.Refresh();
                                        }
                                        else if (result == DialogResult.Cancel)
                                        {
                                            mark = null;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            mark = _eventData.GetMark(name);
                        }
                        if (mark != null)
                        {
                            // Laying is handed to the track plotter. This handler does not move
                            // the mark itself.
                            _raceEditor.TrackPlotter.LayMark(mark);
                        }
                    }
                }
            }
        }

        // Find a unique default name like "hazard6"
        private string UniqueHazardName()
        {
            // The pre-increment makes "hazard1" the first candidate. With hazard1 and hazard2
            // present the result is "hazard3"; with hazard1 and hazard3 present it is "hazard2".
            // The loop relies on GetHazard returning null for an unused name.
            string baseName = "hazard";
            int idx = 0;
            while (_eventData.GetHazard(baseName + (++idx)) != null) ;
            return (baseName + idx);
        }

        private void HandleCourseTextChanged(object sender, EventArgs e)
        {
            // Text that HandleSetCourse writes while _inOperation is set is ignored here, so only
            // text the user types shows the Set button.
            if (!_inOperation)
            {
                _inOperation = true;
                btSetCourse.Visible = true;
                HighLightCourseTab();
                _inOperation = false;
            }
        }

        private void HandleSelectEventType(object sender, EventArgs e)
        {
            if (_inOperation) return;

            int i = cmbEventType.SelectedIndex;
            // A negative index means nothing is selected.
            if (i < 0) return;

            _inOperation = true;
            EventData.EventType type = IndexToEventType(i);
            // Each exit taken after the flag is raised must lower it again, or every guarded
            // handler would stay blocked.
            if (type == _eventData.Type)
            {
                _inOperation = false;
                return;
            }

            // The course tab is repopulated while the flag is still held, so handlers fired by the
            // repopulation do nothing.
            _eventData.ChangeEventType(type);
            PopulateCourseTab();
            _inOperation = false;
        }

        private void HandleSelectedMarkChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (_inOperation) return;
            // A selection change also fires for the item losing selection. Only the newly selected
            // item is handled.
            if (e.IsSelected == false) return;
            _inOperation = true;
            SelectMarkForLay(e.Item);
            _inOperation = false;
        }

        /// <summary>
        /// Resolves the list item to a course mark or hazard, recolours the item, and makes the
        /// result the mark the editor shows.
        /// </summary>
        private void SelectMarkForLay(ListViewItem item)
        {
            CourseMark mark = null;
            if (item.Tag != null)
            {
                CourseMark.MarkType type = (CourseMark.MarkType)item.Tag;
                if (type == CourseMark.MarkType.Fixed)
                {
                    if (item.Text != _addHazardString)
                    {
                        mark = _eventData.GetHazard(item.Text);
                    }
                }
                else
                {
                    mark = _eventData.GetMark(item.Text);
                }
            }

            if (mark == null)
            {
                // The add-hazard entry, and any name that no longer resolves, turn gray when
                // selected. The two tool entries keep their blue.
                if ((item.Text != _markLayToolString) && (item.Text != _markDragToolString))
                {
                    item.ForeColor = Color.Gray;
                }
            }
            else
            {
                if (mark.IsLaid)
                {
                    item.ForeColor = Color.Black;
                }
                else
                {
                    item.ForeColor = Color.Red;
                }
            }
            _currentMark = mark;
            PopulateMarkEditor(mark);
            // This also lowers _inOperation, which HandleSelectedMarkChanged raised before
            // calling.
            _inOperation = false;
        }

        private void HandleSetCourse(object sender, EventArgs e)
        {
            if (!_inOperation)
            {
                _inOperation = true;
                // The combo text is replaced with the value read back from CurrentCourseString, so
                // it shows what the property holds rather than the raw typing.
                CurrentCourseString = cmbCourse.Text;
                cmbCourse.Text = CurrentCourseString;
                // The drop-down list is reloaded from the saved course list only when AddUnique
                // reports that this course was newly added.
                if (_raceEditor.TrackDataList.PlayerSettings.Courses.AddUnique(cmbCourse.Text))
                {
                    cmbCourse.Items.Clear(); // Reload with the new list
                    cmbCourse.Items.AddRange(_raceEditor.TrackDataList.PlayerSettings.Courses.Entries);
                }
                HighLightCourseTab();
                // Setting the course can change which marks exist, so the mark list is rebuilt.
                // That rebuild also clears the current mark.
                PopulateMarks(); // Re-draw the course marks list (for rally)
                _inOperation = false;
            }
        }

        private void HandleRadioButtonClick(object sender, EventArgs e)
        {
            // Redisplays the current mark so the editor shows the gate end the radio buttons now
            // select.
            PopulateMarkEditor(_currentMark);
        }

        private void HandleCourseMarkMoved(CourseMark mark, double oldLat, double oldLon)
        {
            if (!_inOperation)
            {
                _inOperation = true;
                foreach (ListViewItem item in lvMarks.Items)
                {
                    // Items are matched to the moved mark by name. The editor is refreshed only
                    // when the matching item is the single selected one.
                    if (item.Text == mark.Name)
                    {
                        item.ForeColor = mark.IsLaid ? Color.Black : Color.Red;
                        if ((lvMarks.SelectedItems.Count == 1) && (item == lvMarks.SelectedItems[0]))
                        {
                            PopulateMarkEditor(mark);
                        }
                    }
                }
                HighLightCourseTab();
                _inOperation = false;
            }
        }
        #endregion // Course tab

        #region Tracks tab
        /// <summary>
        /// Loads the current track's details into the tracks tab. With no current track the whole
        /// panel is disabled and nothing else is touched.
        /// </summary>
        private void PopulateTracksTab()
        {
            TrackData data = _raceEditor.TrackDataList.Current;
            if (data == null)
            {
                tlpTrackee.Enabled = false;
                return;
            }

            tlpTrackee.Enabled = true;

            cmbTracks.Items.Clear();
            for (int i = 0; i < _raceEditor.TrackDataList.Count; i++)
            {
                cmbTracks.Items.Add(_raceEditor.TrackDataList[i].Trackee.Moniker);
            }
            // Assigning the index raises cmbTracks_SelectedIndexChanged, which writes the same
            // index back to CurrentIndex.
            cmbTracks.SelectedIndex = _raceEditor.TrackDataList.CurrentIndex;

            Trackee trk = _raceEditor.TrackDataList.Current.Trackee;
            tbTrkName.Text = trk.Name;
            cmbTrkFleet.Text = trk.Fleet;
            cmbTrkFleet.Items.Clear();
            cmbTrkFleet.Items.AddRange(_eventData.GetFleets());
            // The warning appears only when fleets are in use and the track's fleet is non-empty
            // and not among the event's fleets. For example, fleets Red and Blue with a track in
            // Green shows it.
            lbFleetMismatch.Visible = _eventData.UseFleets && trk.Fleet.Length > 0 && !_eventData.GetFleets().Contains(trk.Fleet);
            tbTrkDetails.Text = trk.Details;
            cmbColorSelect.SelectColor(trk.LineColor);
            btTrkCraft.ShowText = true;
            btTrkCraft.SetImage(trk);
            // A length of 0.0 counts as unset and leaves the box empty. Meters are shown to two
            // decimals, feet to one.
            if (trk.LengthMeter == 0.0)
            {
                tbTrkLength.Text = string.Empty;
            }
            else if (Settings.DefaultLengthUnits == Settings.LengthUnits.LengthMeter)
            {
                tbTrkLength.Text = trk.LengthMeter.ToString("F2");
            }
            else if (Settings.DefaultLengthUnits == Settings.LengthUnits.LengthFeet)
            {
                tbTrkLength.Text = trk.LengthFeet.ToString("F1");
            }
            lbTrkLengthUnits.Text = Settings.DefaultLengthUnitsName;

            if (_raceEditor.TrackDataList.EventType == EventData.EventType.LogRally)
            {
                lbTrkOptionLabel.Show();
                lbTrkOptionUnits.Show();
                tbTrkOption.Show();

                lbTrkOptionLabel.Text = "Speed:";
                lbTrkOptionUnits.Text = Settings.DefaultSpeedUnitsName;
                _ttOption.SetToolTip(tbTrkOption, "Rally speed");
                // An unset speed shows an empty box. Otherwise the stored km/h value is converted
                // to the default speed unit and shown to one decimal.
                if (!trk.IsSpeedSet)
                {
                    tbTrkOption.Text = string.Empty;
                }
                else
                {
                    tbTrkOption.Text = TtUtils.LocalizedSpeed(trk.SpeedKmh).ToString(@"F1");
                }
            }
            else
            {
                lbTrkOptionLabel.Hide();
                tbTrkOption.Hide();
                lbTrkOptionUnits.Hide();
            }
            // Handicap fields can be edited only in club tools and only for events that are not
            // rallies.
            bool allowHandicap = false;
            if (_isClubTools)
            {
                tlpTracksExtras.Show();
                cmbTrkFleet.Items.Clear();
                cmbTrkFleet.Items.AddRange(_eventData.GetFleets());
                cmbTrkFleet.Text = trk.Fleet;
                // The country list is filled once, on the first populate, and kept for later
                // visits.
                if (cmbTrkCountry.Items.Count == 0)
                {
                    cmbTrkCountry.Items.AddRange(Countries.List());
                }
                cmbTrkCountry.Text = Countries.Sanitise(trk.Country);
                flagTrk.Country = Countries.Get(cmbTrkCountry.Text);
                allowHandicap = (_raceEditor.TrackDataList.EventType != EventData.EventType.LogRally);
            }
            else
            {
                tlpTracksExtras.Hide();
            }

            // Handicap data
            lbTcc.Hide();
            tbTcc.Hide();
            lbTod.Hide();
            tbToD.Hide();
            lbPlt.Hide();
            tbPlt.Hide();
            lbPld.Hide();
            tbPld.Hide();
            lbTccLow.Hide();
            tbTccLow.Hide();
            lbTccMed.Hide();
            tbTccMed.Hide();
            lbTccHigh.Hide();
            tbTccHigh.Hide();
            EventData.CourseType course = _eventData.HandicapCourseType;

            gbHandicapData.Enabled = allowHandicap;
            gbHandicapData.Text = "Using: " + Settings.GetHandicapModeName(_eventData.HandicapMode) + ", " + course.ToString();
            switch (_eventData.HandicapMode)
            {
                case Settings.Handicap.TCC:
                    tbTcc.Text = trk.GetTcc(course).ToString(@"F4");
                    lbTcc.Show();
                    tbTcc.Show();
                    break;
                case Settings.Handicap.ToD:
                    tbToD.Text = trk.GetTod(course).ToString(@"F1");
                    lbTod.Show();
                    tbToD.Show();
                    break;
                case Settings.Handicap.PortsmouthYardstick:
                    tbPlt.Text = trk.GetPlt(course).ToString(@"F4");
                    tbPld.Text = trk.GetPld(course).ToString(@"F1");
                    lbPlt.Show(); tbPlt.Show();
                    lbPld.Show(); tbPld.Show();
                    break;
                case Settings.Handicap.ThreeTierTCC:
                    tbTccLow.Text = trk.GetTccLow(course).ToString(@"F4");
                    tbTccMed.Text = trk.GetTccMed(course).ToString(@"F4");
                    tbTccHigh.Text = trk.GetTccHigh(course).ToString(@"F4");
                    lbTccLow.Show(); tbTccLow.Show();
                    lbTccMed.Show(); tbTccMed.Show(); 
                    lbTccHigh.Show(); tbTccHigh.Show();
                    break;
                default:
                    //nothing to do in this case
                    break;
            }
            // Source
            lbOrcRef.Hide();
            tbOrcRef.Hide();
            btOrcFind.Hide();
        }

        private void cmbTrkFleet_Leave(object sender, EventArgs e)
        {
            // Write it back to the current boat
            if (_raceEditor.TrackDataList.Current != null)
            {
                // The fleet is written to the model only when the box loses focus. Typing only
                // updates the mismatch warning.
                _raceEditor.TrackDataList.Current.Trackee.Fleet = cmbTrkFleet.Text.Trim();
            }
        }

        private void cmbTrkFleet_TextChanged(object sender, EventArgs e)
        {
            if (_raceEditor.TrackDataList.Current != null)
            {
                string fleet = cmbTrkFleet.Text.Trim();
                // Repeats the mismatch check from PopulateTracksTab on the trimmed text, so the
                // warning follows typing before anything is stored.
                lbFleetMismatch.Visible = fleet.Length > 0 && _eventData.UseFleets && !_eventData.GetFleets().Contains(fleet);
            }
        }

        private void cmbTracks_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Makes the chosen entry the current track. Entries were added in list order, so the
            // combo index is the list index.
            _raceEditor.TrackDataList.CurrentIndex = cmbTracks.SelectedIndex;
        }

        private void cmbColorSelect_SelectedIndexChanged(object sender, EventArgs e)
        {
            _raceEditor.TrackDataList.Current.Trackee.LineColor = cmbColorSelect.SelectedColorName;
        }

        private void btTrkCraft_Click(object sender, EventArgs e)
        {
            _raceEditor.TrackDataList.Current.Trackee.CraftType = btTrkCraft.CraftType;
        }

        private void btApplyCraftAllTracks_Click(object sender, EventArgs e)
        {
            // Copies the craft type from the button to every track in the list.
            TrackDataList list = _raceEditor.TrackDataList;
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].Trackee.CraftType = btTrkCraft.CraftType;
            }
        }

        private void btApplyLengthAllTracks_Click(object sender, EventArgs e)
        {
            TrackDataList list = _raceEditor.TrackDataList;
            // The length copied is the value already stored on the current track, not the text
            // box. A typed length only counts once tbTrkLength_Leave has stored it.
            double lengthMeter = list.Current.Trackee.LengthMeter;
            for (int i = 0; i < list.Count; ++i)
            {
                list[i].Trackee.LengthMeter = lengthMeter;
            }
        }

        private void tbTrkName_Leave(object sender, EventArgs e)
        {
            TrackDataList list = _raceEditor.TrackDataList;
            if (list.Current != null)
            {
                // The name comparison ignores case, so a change of case alone is not applied. The
                // duplicate check compares exact names, and on a clash the old name is restored in
                // the box.
                string newName = Trackee.SanitiseName(tbTrkName.Text);
                string oldName = list.Current.Trackee.Name;
                if (newName.ToUpperInvariant() == oldName.ToUpperInvariant()) return; // Nothing to change
                for (int i = 0; i < list.Count; ++i)
                {
                    if (list[i].Trackee.Name == newName)
                    {
                        MessageBox.Show(string.Format("Track name \"{0}\" already exists.", newName));
                        tbTrkName.Text = oldName;
                        return;
                    }
                }
                list.Current.Trackee.Name = newName;
                // Results stored under the old name are renamed to match, after the track itself
                // is renamed.
                list.EventData.RenameResult(oldName, newName);
            }
        }

        private void tbTrkDetails_Leave(object sender, EventArgs e)
        {
            TrackDataList list = _raceEditor.TrackDataList;
            if (list.Current != null)
            {
                list.Current.Trackee.Details = tbTrkDetails.Text;
            }
        }

        private void tbTrkLength_Leave(object sender, EventArgs e)
        {
            if (_raceEditor.TrackDataList.Current != null)
            {
                // The number is read in the default length unit: it goes to LengthFeet when the
                // default is feet, and to LengthMeter otherwise.
                double length = TtMath.ParseDouble(tbTrkLength.Text);
                if (Settings.DefaultLengthUnits == Settings.LengthUnits.LengthFeet)
                {
                    _raceEditor.TrackDataList.Current.Trackee.LengthFeet = length;
                }
                else
                {
                    _raceEditor.TrackDataList.Current.Trackee.LengthMeter = length;
                }
            }
        }

        private void tbTrkOption_Leave(object sender, EventArgs e)
        {
            if (_raceEditor.TrackDataList.Current != null &&
                _raceEditor.TrackDataList.EventType == EventData.EventType.LogRally)
            {
                // Knots are converted to km/h. Any other default speed unit is stored unconverted
                // as km/h.
                double speed = TtMath.ParseDouble(tbTrkOption.Text);
                if (Settings.DefaultSpeedUnits == Settings.SpeedUnits.Knot)
                {
                    _raceEditor.TrackDataList.Current.Trackee.SpeedKmh = TtMath.SpeedKmh(speed);
                }
                else
                {
                    _raceEditor.TrackDataList.Current.Trackee.SpeedKmh = speed;
                }
            }
        }

        private void cmbTrkCountry_Leave(object sender, EventArgs e)
        {
            // A country that does not validate is cleared. The flag and the track are then set
            // from whatever text remains.
            string country = Countries.Sanitise(cmbTrkCountry.Text);
            if (Countries.Validate(country))
            {
                cmbTrkCountry.Text = country;
            }
            else
            {
                cmbTrkCountry.Text = "";
            }
            flagTrk.Country = Countries.Get(cmbTrkCountry.Text);

            if (_raceEditor.TrackDataList.Current != null)
            {
                _raceEditor.TrackDataList.Current.Trackee.Country = cmbTrkCountry.Text;
            }
        }

        private void cmbTrkCountry_TextChanged(object sender, EventArgs e)
        {
            // While typing, only the flag changes, and only when the text resolves to a country.
            // Nothing is written to the track here.
            Country country = Countries.Get(Countries.Sanitise(cmbTrkCountry.Text));
            if (country != null)
            {
                flagTrk.Country = country;
            }
        }

        /// <summary>
        /// Each handicap box writes for the event's current handicap course type. A parsed value of
        /// exactly 0.0 is never stored, so the previous value stays.
        /// </summary>
        private void tbTcc_Leave(object sender, EventArgs e)
        {
            double value = TtMath.ParseDouble(tbTcc.Text);
            if (_raceEditor.TrackDataList.Current != null && value != 0.0)
            {
                _raceEditor.TrackDataList.Current.Trackee.SetTcc(_eventData.HandicapCourseType, value);
            }
        }

        private void tbToD_Leave(object sender, EventArgs e)
        {
            double value = TtMath.ParseDouble(tbToD.Text);
            if (_raceEditor.TrackDataList.Current != null && value != 0.0)
            {
                _raceEditor.TrackDataList.Current.Trackee.SetTod(_eventData.HandicapCourseType, value);
            }
        }

        private void tbPlt_Leave(object sender, EventArgs e)
        {
            double value = TtMath.ParseDouble(tbPlt.Text);
            if (_raceEditor.TrackDataList.Current != null && value != 0.0)
            {
                _raceEditor.TrackDataList.Current.Trackee.SetPlt(_eventData.HandicapCourseType, value);
            }
        }

        private void tbPld_Leave(object sender, EventArgs e)
        {
            double value = TtMath.ParseDouble(tbPld.Text);
            if (_raceEditor.TrackDataList.Current != null && value != 0.0)
            {
                _raceEditor.TrackDataList.Current.Trackee.SetPld(_eventData.HandicapCourseType, value);
            }
        }

        private void tbTccLow_Leave(object sender, EventArgs e)
        {
            double value = TtMath.ParseDouble(tbTccLow.Text);
            if (_raceEditor.TrackDataList.Current != null && value != 0.0)
            {
                _raceEditor.TrackDataList.Current.Trackee.SetTccLow(_eventData.HandicapCourseType, value);
            }
        }

        private void tbTccMed_Leave(object sender, EventArgs e)
        {
            double value = TtMath.ParseDouble(tbTccMed.Text);
            if (_raceEditor.TrackDataList.Current != null && value != 0.0)
            {
                _raceEditor.TrackDataList.Current.Trackee.SetTccMed(_eventData.HandicapCourseType, value);
            }
        }

        private void tbTccHigh_Leave(object sender, EventArgs e)
        {
            double value = TtMath.ParseDouble(tbTccHigh.Text);
            if (_raceEditor.TrackDataList.Current != null && value != 0.0)
            {
                _raceEditor.TrackDataList.Current.Trackee.SetTccHigh(_eventData.HandicapCourseType, value);
            }
        }
        #endregion // Tracks tab

        #region Options tab
        private void PopulateOptionsTab()
        {
            // The flag is held while the controls are loaded, so their change handlers do not
            // write these values back into the model.
            _inOperation = true;
            if (_isClubTools)
            {
                cbFleets.Checked = _eventData.UseFleets;
                cbOpenStart.Checked = (_eventData.StartAnalysisMode == EventData.StartMode.OpenStart);
            }
            else
            {
                lbStartOptionsTitle.Hide();
                cbFleets.Hide();
                cbOpenStart.Hide();
                lbOpenStartHelp.Hide();
            }
            cbRotateAutoPlay.Checked = _eventData.RotateAutoReplay;
            lbWindSpeedUnits.Text = Settings.DefaultSpeedUnitsName;
            nudWindSpeed.Value = 0;
            // A wind speed of -1 km/h means no speed is set and shows 0. Otherwise the speed is
            // converted to the default unit, rounded and capped at 200; for example 25.4 shows 25
            // and 250 shows 200.
            if (_eventData.Wind.SpeedKmh == -1.0)
            {
                nudWindSpeed.Value = 0;
            }
            else
            {
                nudWindSpeed.Value = (int)Math.Min(Math.Round(TtUtils.LocalizedSpeed(_eventData.Wind.SpeedKmh)), 200.0);
            }
            nudWindBearing.Value = 0;
            // A bearing of -1 means no estimate and leaves 0 in the box.
            if (_eventData.Wind.EstimatedBearing != -1)
            {
                nudWindBearing.Value = _eventData.Wind.EstimatedBearing;
            }
            // The bearing can only be nominated by hand when no estimate is available.
            nudWindBearing.Enabled = !_eventData.Wind.EstimateAvailable;
            lbWindData.Text = string.Format("{0} Wind Data entries:", _eventData.Wind.CountWindEntries);
            tbYachtClass.Text = _eventData.YachtClass;

            // The combo index is the handicap enum value cast to int, so the combo's item order
            // must match the enum's order.
            cmbHandicap.SelectedIndex = (int)_eventData.HandicapMode; 
            
            // The flag is lowered before the course type is assigned, so that combo's change
            // handler does run for this assignment.
            _inOperation = false;
            cmbCourseType.SelectedIndex = (int)_eventData.HandicapCourseType;

            if (!_isClubTools)
            {
                lbOptHandicap.Hide();
                cmbHandicap.Hide();
                lbOptCourseType.Hide();
                cmbCourseType.Hide();
            }
        }

        private void cbFleets_CheckedChanged(object sender, EventArgs e)
        {
            if (!_inOperation && _eventData != null)
            {
                _inOperation = true;
                _eventData.UseFleets = cbFleets.Checked;
                // The flag covers only the model write. The repopulate calls run after it is
                // lowered.
                _inOperation = false;

                PopulateStarts();
                PopulateCourseTab();
            }
        }

        private void cbOpenStart_CheckedChanged(object sender, EventArgs e)
        {
            if (!_inOperation && _eventData != null)
            {
                _inOperation = true;
                _eventData.StartAnalysisMode = cbOpenStart.Checked ? EventData.StartMode.OpenStart : EventData.StartMode.NormalStart;
                _inOperation = false;

                PopulateStarts(); // Start times will differ
            }
        }

        private void cbRotateAutoPlay_CheckedChanged(object sender, EventArgs e)
        {
            if (!_inOperation && _eventData != null)
            {
                _eventData.RotateAutoReplay = cbRotateAutoPlay.Checked;
            }
        }

        private void tbYachtClass_Leave(object sender, EventArgs e)
        {
            if (!_inOperation && _eventData != null)
            {
                _eventData.YachtClass = tbYachtClass.Text;
            }
        }

        private void nudWindSpeed_ValueChanged(object sender, EventArgs e)
        {
            if (!_inOperation && _eventData != null)
            {
                // The spinner shows the default speed unit, and the value is converted back to
                // km/h for storage.
                _eventData.Wind.SpeedKmh = TtUtils.SpeedKmhFromLocalizedSpeed((double)nudWindSpeed.Value);
            }
        }

        private void nudWindBearing_ValueChanged(object sender, EventArgs e)
        {
            if (!_inOperation && _eventData != null)
            {
                // The value is reduced modulo 360, so 360 is stored as 0. It is written as the
                // nominated bearing, while PopulateOptionsTab displays the estimated bearing.
                int angle = ((int)nudWindBearing.Value) % 360;
                _eventData.Wind.NominatedBearing = angle;
            }
        }

        private void btImportWind_Click(object sender, EventArgs e)
        {
            WindDataImporter importer = new WindDataImporter(_eventData);
            // The tab is repopulated afterwards so the wind entry count and wind values are
            // refreshed.
            importer.ImportWindData();
            PopulateOptionsTab();
        }

        private void btClearWind_Click(object sender, EventArgs e)
        {
            _eventData.Wind.ClearWindEntries();
            PopulateOptionsTab();
        }

        private void cmbHandicap_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_inOperation && _eventData != null && cmbHandicap.SelectedIndex != -1)
            {
                // The combo index is cast straight back to the Handicap enum. The tracks tab is
                // repopulated so it shows the fields for the new mode.
                _eventData.HandicapMode = (Settings.Handicap)cmbHandicap.SelectedIndex;
                PopulateTracksTab();
            }
        }
        #endregion // Options tab
    }
}
