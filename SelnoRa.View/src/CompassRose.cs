/*
 * Draws a compass rose in the top-right corner of a parent control and, for yacht events, a wind
 * indicator below it, and turns mouse input on those areas into a view rotation or a wind bearing.
 * A press picks an edit mode through InRegion; OnMouseMove then returns the dragged angle and
 * OnMouseUp ends a compass drag, while the caller redraws through Draw. A press on the wind area
 * creates a column of WinForms controls on the parent for typing a bearing and for picking or
 * deleting history entries. Apply or Delete changes the event's wind data and saves it through
 * TrackLibrarian. _editMode and the working copy _windEntry are shared by the drawing, mouse and
 * control handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.View
{
	internal class CompassRose
	{
        public enum EditMode
        {
            None,
            Compass,
            Wind,
            WindRotate
        };
        public enum ActionMode
        {
            Apply,
            Delete
        };
        /// <summary>
        /// _xOffset is the distance of the compass center from both the right and the top edge. The
        /// wind indicator center sits _windYOffset below it, and the edit controls start
        /// _controlsYOffset down.
        /// </summary>
        private static int _xOffset = 30;
        /// <summary>
        /// Half-size of the square hit areas, matching the 40-pixel circle drawn around the rose.
        /// </summary>
        private static int _radius = 20;
        private static int _compassYOffset = 0;
        private static int _windYOffset = 50 + _compassYOffset;
        private static int _controlsYOffset = 140 + _compassYOffset;

        private Control _parent;
        private TrackDataList _tdList;
        private Color _color;
        private Font _font;
        private GraphicsPath _rosePath = new GraphicsPath();
        private GraphicsPath _windPath = new GraphicsPath();
        /// <summary>
        /// Holds the view rotation captured at mouse down. OnMouseUp returns it when no new angle
        /// is chosen, and ComputeAngle subtracts it from wind bearings.
        /// </summary>
        private int _rotation;

        /// <summary>
        /// Working copy of the wind that is shown and edited; it is written to the track list only
        /// by Apply.
        /// </summary>
        private WindData.WindEntry _windEntry = WindData.EmptyWindEntry;

        private Label _lbBearing;
        private TextBox _tbBearing;
        private Button _btAction;

        private Label _lbHistory;
        private ListBox _listBoxWind;

        private EditMode _editMode;
        private ActionMode _actionMode;

        public CompassRose(Control parent, TrackDataList trackDataList, Font font)
        {
            _parent = parent;
            _tdList = trackDataList;
            // Event data changes reload the wind and remove any open edit controls.
            _tdList.EventDataChangedEvent += this.HandleEventDataChanged;
			_color = Color.DimGray;
			_font = font;

			// The rose is one closed outline centered on the origin and reaching 20 pixels out: a
			// four-armed figure whose top arm ends in an arrowhead. It is filled, so it needs the
			// closed figure.
			_rosePath.StartFigure();
			_rosePath.AddLine(0, -20, 6, -12);
			_rosePath.AddLine(6, -12, 2, -14);
			_rosePath.AddLine(2, -14, 2, -1);
			_rosePath.AddLine(2, -1, 16, -1);
			_rosePath.AddLine(16, -1, 14, -4);
			_rosePath.AddLine(14, -4, 19, 0);
			_rosePath.AddLine(19, 0, 14, 4);
			_rosePath.AddLine(14, 4, 16, 1);
			_rosePath.AddLine(16, 1, 2, 1);
			_rosePath.AddLine(2, 1, 2, 19);
			_rosePath.AddLine(2, 19, 0, 17);
			_rosePath.AddLine(0, 17, -2, 19);
			_rosePath.AddLine(-2, 19, -2, 1);
			_rosePath.AddLine(-2, 1, -16, 1);
			_rosePath.AddLine(-16, 1, -14, 4);
			_rosePath.AddLine(-14, 4, -19, 0);
			_rosePath.AddLine(-19, 0, -14, -4);
			_rosePath.AddLine(-14, -4, -16, -1);
			_rosePath.AddLine(-16, -1, -2, -1);
			_rosePath.AddLine(-2, -1, -2, -14);
			_rosePath.AddLine(-2, -14, -6, -12);
			_rosePath.AddLine(-6, -12, 0, -20);
			_rosePath.CloseFigure();

			// Three separate open figures, each a small arc followed by a vertical stroke with an
			// arrowhead at its lower end. The path is stroked, not filled.
			_windPath.StartFigure();
			_windPath.AddArc(-15, -10, 6, 6, 90, 270);
			_windPath.AddLine(-9, -7, -9, 8);
			_windPath.AddLine(-9, 8, -12, 5);
			_windPath.AddLine(-9, 8, -6, 5);
			_windPath.StartFigure();
			_windPath.AddArc(-6, -10, 6, 6, 90, 270);
			_windPath.AddLine(0, -7, 0, 8);
			_windPath.AddLine(0, 8, -3, 5);
			_windPath.AddLine(0, 8, 3, 5);
			_windPath.StartFigure();
			_windPath.AddArc(3, -10, 6, 6, 90, 270);
			_windPath.AddLine(9, -7, 9, 8);
			_windPath.AddLine(9, 8, 6, 5);
			_windPath.AddLine(9, 8, 12, 5);
		}

        public EditMode Mode 
		{ 
			get { return _editMode; }
 		}

        /// <summary>
        /// Draws with the origin moved to the compass center. The saved graphics state is restored
        /// at the end, which also undoes the translate and rotate that DrawWindIndicator leaves
        /// behind.
        /// </summary>
        public void Draw(Graphics graphics, Rectangle clientRectangle, int rotationDegrees, int windBearing, double windSpeed, bool showDegrees)
        {
            _color = Color.DimGray;
            GraphicsState restoreState = graphics.Save();
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.TranslateTransform(clientRectangle.Width - _xOffset, _xOffset + _compassYOffset);

            bool yachtRace = false;
            if (_tdList != null)
            {
                yachtRace = _tdList.IsYachtEvent;
            }

            switch (_editMode)
            {
                case EditMode.Compass:
                    // During a compass drag the rose turns goldenrod unless the rotation is 0.
                    DrawCompass(graphics, clientRectangle, rotationDegrees, rotationDegrees == 0 ? Color.White : Color.Goldenrod);
                    if (yachtRace)
                    {
                        DrawWindIndicator(graphics, clientRectangle, rotationDegrees, windBearing, showDegrees, windSpeed, _color);
                    }
                    break;

                // While editing, the indicator shows the edited _windEntry bearing by name rather
                // than the passed windBearing.
                case EditMode.Wind:
                    DrawCompass(graphics, clientRectangle, rotationDegrees, _color);
                    DrawWindIndicator(graphics, clientRectangle, rotationDegrees, _windEntry.Bearing, false, windSpeed, _color);
                    break;

                case EditMode.WindRotate:
                    DrawCompass(graphics, clientRectangle, rotationDegrees, _color);
                    DrawWindIndicator(graphics, clientRectangle, rotationDegrees, _windEntry.Bearing, false, windSpeed, Color.Goldenrod);
                    if (_btAction != null)
                    {
                        _btAction.ForeColor = Color.Black;
                    }
                    break;

                // Outside editing, the passed wind values are copied into _windEntry.
                case EditMode.None:
                    _editMode = EditMode.None;
                    _windEntry.Bearing = windBearing;
                    _windEntry.SpeedKmh = windSpeed;
                    DrawCompass(graphics, clientRectangle, rotationDegrees, _color);
                    if (yachtRace)
                    {
                        DrawWindIndicator(graphics, clientRectangle, rotationDegrees, windBearing, showDegrees, windSpeed, _color);
                    }
                    break;
            }

            // Keeps the text box in step with _windEntry. TryParse yields 0 on unparsable text, so
            // an emptied box differs from any nonzero bearing and gets the bearing written back.
            // Setting Text raises TextChanged, which switches to WindRotate and invalidates the
            // parent.
            if (_tbBearing != null)
            {
                int newBearing = -1;
                Int32.TryParse(_tbBearing.Text, out newBearing);
                if (newBearing != _windEntry.Bearing)
                {
                    _tbBearing.Text = _windEntry.Bearing.ToString();
                }
            }

			graphics.Restore(restoreState);
		}

		/// <summary>
		/// Rotates only for the rose fill and then undoes it, so the surrounding circle and later
		/// drawing use the unrotated origin.
		/// </summary>
		private void DrawCompass(Graphics graphics, Rectangle clientRectangle, int rotationDegrees, Color color)
		{
			using (SolidBrush brush = new SolidBrush(color))
			{
                graphics.RotateTransform(rotationDegrees);
				graphics.FillPath(brush, _rosePath);
                graphics.RotateTransform(-rotationDegrees);

                using (Pen pen = new Pen(color, 1))
                {
                    graphics.DrawArc(pen, -20, -20, 40, 40, 0, 360);
                }
			}
		}

        /// <summary>
        /// A bearing of -1 means no wind is known, and only "Wind?" is shown. Otherwise the text is
        /// drawn before the rotation so it stays upright, and the speed line appears only for
        /// speeds above 0. The arrows are rotated by the view rotation plus the bearing, and the
        /// transform is left changed for Draw to restore.
        /// </summary>
        private void DrawWindIndicator(Graphics graphics, Rectangle clientRectangle, int rotationDegrees, int windBearing, bool showDegrees, double windSpeed, Color color)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                using (Pen pen = new Pen(color, 1))
                {
                    if (windBearing != -1)
                    {
						graphics.TranslateTransform(0, _windYOffset);

						string windBearingString = null;
                        if (showDegrees)
                        {
                            windBearingString = windBearing.ToString() + " Deg.";
                        }
                        else
                        {
                            windBearingString = TtMath.BearingName(windBearing);
                        }
                        graphics.DrawString(windBearingString, _font, brush, -15, 20);
                        if (windSpeed > 0)
                        {
                            int speed = (int)TtUtils.LocalizedSpeed(windSpeed);
                            graphics.DrawString(speed.ToString() + Settings.DefaultSpeedUnitsName, _font, brush, -15, 36);
                        }

						graphics.RotateTransform(TtMath.AddAngles(rotationDegrees, windBearing));
						graphics.DrawPath(pen, _windPath);
                    }
                    else
                    {
						graphics.DrawString("Wind?", _font, brush, -15, _windYOffset);
                    }
                }
            }
        }

        /// <summary>
        /// The press position is tested against hit areas centered where Draw places the rose. A
        /// first press on the wind area opens the edit controls, and a press on it while already in
        /// Wind mode switches to WindRotate so that dragging turns the arrow. A press after
        /// WindRotate counts as a first press again, and CreateWindControls does nothing while
        /// controls exist, so repeated presses alternate between Wind and WindRotate. Any press
        /// outside the wind area removes the controls.
        /// </summary>
        public EditMode OnMouseDown(Rectangle clientRectangle, int currentRotationDegrees, int x, int y)
        {
            int cx = clientRectangle.Width - _xOffset;
            int cy = _xOffset;

            _rotation = currentRotationDegrees;

            EditMode previous = _editMode;
            _editMode = InRegion(cx, cy, x, y); 
            if (_editMode == EditMode.Wind)
            {
                if (previous == EditMode.Wind)
                {
                    _editMode = EditMode.WindRotate;
                }
                else if (previous != EditMode.Wind)
                {
                    CreateWindControls(clientRectangle);
                }
            }
            else
            {
                DestroyWindControls();
            }

				return _editMode;
        }

        /// <summary>
        /// Ends a compass drag and returns the chosen rotation, or the rotation stored at mouse
        /// down when the release falls outside the compass. A release exactly on the center also
        /// lands here, and ComputeAngle(0, 0) makes that rotation 0.
        /// </summary>
        public int OnMouseUp(Rectangle clientRectangle, int x, int y)
        {
            int angleDegrees = _rotation;
            int cx = clientRectangle.Width - _xOffset;
            int cy = _xOffset;

            if (_editMode == EditMode.Compass || (x == cx && y == cy))
            {
                if (InRegion(cx, cy, x, y) == EditMode.Compass)
                {
                    angleDegrees = ComputeAngle(x - cx, y - cy);
                }
                _editMode = EditMode.None;
            }

            return angleDegrees;
        }

        /// <summary>
        /// During a compass drag, returns the live rotation. During WindRotate, measures from the
        /// indicator center, stores the result in _windEntry and returns that bearing instead of a
        /// rotation. Otherwise returns the current rotation unchanged.
        /// </summary>
        public int OnMouseMove(Rectangle clientRectangle, int currentRotationDegrees, int x, int y)
        {
            int cx = clientRectangle.Width - _xOffset;
            int cy = _xOffset;

            if (_editMode == EditMode.Compass)
            {
                return ComputeAngle(x - cx, y - cy);
            }
            else if (_editMode == EditMode.WindRotate)
            {
				cy += _windYOffset;
                _windEntry.Bearing = ComputeAngle(x - cx, y - cy);
                return _windEntry.Bearing;
            }
            else
            {
                return currentRotationDegrees;
            }
        }

        private void CreateWindControls(Rectangle clientRectangle)
        {
            // Controls are created only once per open, so the wind entry is not replaced mid edit.
            if (_lbBearing == null && _tdList.EventData != null)
            {
                // A clone keeps edits off the stored current wind until Apply. An unknown bearing
                // of -1 starts the edit at 0.
                _windEntry = _tdList.CurrentWind.Clone();
                if (_windEntry.Bearing == -1)
                {
                    _windEntry.Bearing = 0;
                }

				// The controls stack in a column 102 pixels wide at the right edge: a label, then
				// the text box and button on one row, then the history label and list.
				int y = _controlsYOffset;

				_lbBearing = new Label();
                _lbBearing.Location = new Point(clientRectangle.Width - 102, y);
                _lbBearing.Parent = _parent;
                _lbBearing.Text = "Wind (Deg):";
                _lbBearing.ForeColor = _color;
				y += 23;

				_tbBearing = new TextBox();
                _tbBearing.Location = new Point(clientRectangle.Width - 102, y);
                _tbBearing.Parent = _parent;
                _tbBearing.Size = new Size(32, 25);
				_tbBearing.MaxLength = 3;
                _tbBearing.Text = _windEntry.Bearing.ToString();
                _tbBearing.TextChanged += HandleTextChanged;
                _tbBearing.Enter += HandleWindBearingEnter;

                _actionMode = ActionMode.Apply;

                _btAction = new Button();
                _btAction.Location = new Point(clientRectangle.Width - 63, y);
                _btAction.Parent = _parent;
                _btAction.Text = "Apply";
                _btAction.Size = new Size(58, 25);
                _btAction.FlatStyle = FlatStyle.Flat;
                _btAction.TextAlign = ContentAlignment.TopCenter;
                _btAction.ForeColor = Color.Black;
                _btAction.Click += HandleActionClick;

				y += 30;

				_lbHistory = new Label();
                _lbHistory.Location = new Point(clientRectangle.Width - 102, y);
                _lbHistory.Parent = _parent;
                _lbHistory.Text = "History:";
                _lbHistory.ForeColor = _color;
				y += 23;

				_listBoxWind = new ListBox();
                _listBoxWind.Location = new Point(clientRectangle.Width - 102, y);
                _listBoxWind.Parent = _parent;
                _listBoxWind.Size = new Size(102, 120);
                _listBoxWind.BackColor = _parent.BackColor;
                _listBoxWind.HorizontalScrollbar = false;
                _listBoxWind.ForeColor = _color;
                _listBoxWind.SelectedIndexChanged += HandleWindSelectionChanged;

                PopulateWindList();
            }
        }

        /// <summary>
        /// List positions follow the order of ListWindEntries, which the selection and delete
        /// handlers rely on when they index that array and call ClearWindEntry. The button is reset
        /// to Apply afterwards.
        /// </summary>
        private void PopulateWindList()
        {
            if (_listBoxWind != null)
            {
                _listBoxWind.Items.Clear();
                WindData windData = _tdList.EventData.Wind;
                foreach (WindData.WindEntry windEntry in windData.ListWindEntries())
                {
                    _listBoxWind.Items.Add(windEntry.TimeOffset.ToString() + "  " + windEntry.Bearing.ToString());
                }
            }
            _actionMode = ActionMode.Apply;
            _btAction.Text = "Apply";
        }

        /// <summary>
        /// The five controls are created and removed together, so checking the text box alone tells
        /// whether they exist.
        /// </summary>
        public void DestroyWindControls()
        {
            if (_tbBearing != null)
            {
                _lbBearing.Dispose();
                _lbBearing = null;
                _tbBearing.Dispose();
                _tbBearing = null;
                _btAction.Dispose();
                _btAction = null;
                _lbHistory.Dispose();
                _lbHistory = null;
                _listBoxWind.Dispose();
                _listBoxWind = null;
            }
        }

        /// <summary>
        /// Math.PI + Atan2(dx, dy) runs from 0 to 2π with screen y pointing down. A point straight
        /// above the center gives Atan2(0, negative) = π and so 2π, and a point straight below
        /// gives π. A point on the center returns 0.
        /// </summary>
        private int ComputeAngle(int dx, int dy)
        {
            if (dx == 0 && dy == 0)
            {
                return 0;
            }

            double radians = Math.Atan2(dx, dy);
            int angle = (int)TtMath.RadiansToDegrees(Math.PI + radians);

            // Compass angles snap down to multiples of 5, and anything below 10 or above 350
            // becomes 0. Example: 357 becomes 355 and then 0, 8 becomes 5 and then 0, and 12
            // becomes 10.
            if (_editMode == EditMode.Compass)
            {
                angle = (angle / 5) * 5;  // Round it down to a multiple of 5
                if (angle < 10 || angle > 350)  // Catch a few 360s.
                {
                    angle = 0;
                }
            }
            else if (_editMode == EditMode.WindRotate)
            {
                // Wind arrows are drawn at rotation plus bearing, so the view rotation is taken
                // back off to get a bearing on the unrotated compass.
                angle = TtMath.AddAngles(angle, -_rotation);
            }

            return angle;
        }

        /// <summary>
        /// Hit areas are squares of 2·_radius pixels around the compass center and, for yacht
        /// events only, around the wind indicator center below it.
        /// </summary>
        private EditMode InRegion(int cx, int cy, int x, int y)
        {
            if (x >= cx - _radius && x <= cx + _radius)
            {
                if (y >= cy + _compassYOffset - _radius && y <= cy + _compassYOffset + _radius)
                {
                    return EditMode.Compass;
                }
                else if (_tdList != null && _tdList.IsYachtEvent && y >= cy + _windYOffset - _radius && y <= cy + _windYOffset + _radius)
                {
                    return EditMode.Wind;
                }
            }
            return EditMode.None;
        }

        /// <summary>
        /// The open controls and their history list belong to the previous event data, so they are
        /// removed.
        /// </summary>
        private void HandleEventDataChanged()
        {
            _windEntry = _tdList.CurrentWind.Clone();
            DestroyWindControls();
        }

        /// <summary>
        /// Focusing the text box turns the button back to Apply after a history entry was selected.
        /// </summary>
        private void HandleWindBearingEnter(object sender, EventArgs e)
        {
            _actionMode = ActionMode.Apply;
            _btAction.Text = "Apply";
        }

        /// <summary>
        /// Unparsable text leaves the bearing as it was. Switching to WindRotate draws the
        /// indicator in goldenrod, and invalidating the parent redraws it at the typed bearing.
        /// </summary>
        private void HandleTextChanged(object sender, System.EventArgs e)
        {
            int newBearing = -1;
            if (Int32.TryParse(_tbBearing.Text, out newBearing))
            {
                _windEntry.Bearing = newBearing;
            }

            _editMode = EditMode.WindRotate;
            _btAction.ForeColor = Color.Black;
            _parent.Invalidate();
        }

        /// <summary>
        /// Selecting a history entry moves the current track to that entry's time, computed as the
        /// event's local start plus the entry offset and converted to UTC. It then loads the
        /// entry's bearing into the text box and turns the button into Delete.
        /// </summary>
        private void HandleWindSelectionChanged(object sender, EventArgs e)
        {
            int index = _listBoxWind.SelectedIndex;
            if (index != -1)
            {
                WindData windData = _tdList.EventData.Wind;
                WindData.WindEntry[] windEntries = windData.ListWindEntries();
                if (index != -1 && index < windEntries.Length)
                {
                    WindData.WindEntry windEntry = windEntries[index];
                    DateTime localTime = _tdList.EventData.StartLocalTime + windEntry.TimeOffset;
                    if (_tdList.CurrentTrack != null)
                    {
                        _tdList.CurrentTrack.GotoTime(localTime.ToUniversalTime());
                    }
                    _windEntry = windEntry;
                    _tbBearing.Text = _windEntry.Bearing.ToString();

                    _actionMode = ActionMode.Delete;
                    _btAction.Text = "Delete";
                }
            }
        }

        /// <summary>
        /// Either action changes the event's wind data, so the data is saved afterwards when event
        /// data exists.
        /// </summary>
        private void HandleActionClick(Object sender, EventArgs e)
        {
            if (_actionMode == ActionMode.Apply)
            {
                HandleActionApply();
            }
            else
            {
                HandleActionDelete();
            }

            if (_tdList.EventData != null)
            {
                TrackLibrarian.SaveEventData(_tdList.EventData);
            }
        }

        /// <summary>
        /// Makes the edited copy the current wind and closes the editor.
        /// </summary>
        private void HandleActionApply()
        {
            _tdList.CurrentWind = _windEntry;
            DestroyWindControls();
            _editMode = EditMode.None;
        }

        /// <summary>
        /// Removes the selected entry by list index and rebuilds the list, which also resets the
        /// button to Apply.
        /// </summary>
        private void HandleActionDelete()
        {
            int index = _listBoxWind.SelectedIndex;
            if (index != -1)
            {
                WindData windData = _tdList.EventData.Wind;
                windData.ClearWindEntry(index);
            }
            PopulateWindList();
        }
    }
}
