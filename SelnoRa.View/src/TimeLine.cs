/*
 * A Windows Forms control that draws a horizontal bar for the current track of a TrackDataList:
 * during replay it places the boat by record index, in live mode by distance to finish, and before
 * the start it shows only a status box. Nothing beyond the background is drawn until Initialise
 * supplies the list and navigator, whose events all lead to a repaint. OnPaint reads the list's
 * Status on each paint into _status, which StatusWidth, DrawStatusBox and the mouse handlers then
 * use. Clicking the right-hand status box switches live mode through LiveMode, which also sets the
 * navigator's play mode; dragging elsewhere in replay calls NavigateX, which turns the mouse x
 * back into a record index and navigates the track to it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using SelnoRa.Model;

namespace SelnoRa.View
{
    class TimeLine : Control
    {
        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private Container components = null;
        /// <summary>
        /// Null until Initialise runs; OnPaint and NavigateX return early while it is null.
        /// </summary>
        private TrackDataList _tdList;
        private Navigator _navigator;

        /// <summary>
        /// Set on mouse enter and cleared on leave; DrawTrail draws the boat grip outline only
        /// while it is true.
        /// </summary>
        private bool _mouseEnter;
        /// <summary>
        /// True from a left press on the bar (outside the status box, not in live mode) until the
        /// left button is released; while true, mouse moves keep navigating.
        /// </summary>
        private bool _leftMouseDown;
        /// <summary>
        /// Refreshed on every paint, so the mouse handlers act on the status seen at the last
        /// paint.
        /// </summary>
        private TrackDataList.LiveStatus _status;
        /// <summary>
        /// Boat length and centre offset in pixels, scaled by _scaleFactor so they match the
        /// ScaleTransform applied to the boat shape in DrawTrail.
        /// </summary>
        private int _boatLen, _boatOffset;
        /// <summary>
        /// Backing field for LiveMode; OnPaint and Initialise write it directly where the
        /// navigator's play mode must not change.
        /// </summary>
        private bool _liveMode;
        private Color _liveColor = Color.FromArgb (0xFF, 0x61, 0x38, 0x0b);
        private readonly float _scaleFactor = 1.5f;
        /// <summary>
        /// Gap in pixels above and below the bar; the bar height is the client height minus twice
        /// this.
        /// </summary>
        private readonly int vMargin = 5;

        private ToolTip _tt = new ToolTip();

        public TimeLine ()
        {
            InitializeComponent ();
            // Overrides the Coral set in InitializeComponent.
            BackColor = Color.DarkGray;
            _boatLen = (int) (_scaleFactor * BoatModel.BoatLength);
            _boatOffset = (int) (_scaleFactor * BoatModel.BoatCenter.X);
            _tt.SetToolTip (this, "Drag the boat along this timeline with your mouse");
            // With Opaque the background is not erased for the control, so OnPaint fills the clip
            // rectangle itself before drawing.
            SetStyle (ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.Opaque, true);
        }

        private void InitializeComponent ()
        {
            components = new System.ComponentModel.Container ();
            ForeColor = Color.Black;
            BackColor = Color.Coral;
            Size = new Size (140, 160);
            Text = "Timeline";
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing ) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Each call adds the handlers again, so calling it more than once repaints once per
        /// subscription for every event.
        /// </summary>
        public void Initialise (TrackDataList trackDataList, Navigator navigator)
        {
            _tdList = trackDataList;
            _tdList.TrackDataChangedEvent += new TrackDataList.TrackDataChanged (HandleTrackDataChanged);
            _tdList.CurrentTrackDataChangedEvent += new TrackDataList.TrackDataChanged (HandleTrackDataChanged);
            _tdList.TrackNavigationEvent += new TrackData.TrackNavigation (HandleTrackNavigation);
            _tdList.EventDataChangedEvent += new TrackDataList.TrackDataChanged (HandleTrackDataChanged);
            _tdList.TrackDataEditedEvent += new TrackData.TrackDataEdited (HandleTrackDataEdited);

            _navigator = navigator;
            // Repaints when the navigator stops, so the bar shows the final position.
            _navigator.StoppedEvent += new Navigator.NavigatorChanged (Invalidate);

            // Sets the field rather than the property, leaving the navigator's play mode as it is.
            _liveMode = false;
            Invalidate ();
        }

        void HandleTrackDataChanged ()
        {
            Invalidate ();
        }

        void HandleTrackDataEdited (TrackData trackData)
        {
            Invalidate ();
        }

        void HandleTrackNavigation (TrackData trackData, int oldIndex, int oldLeg, int oldTack, int newLeg, int newTack)
        {
            Invalidate ();
        }

        /// <summary>
        /// Setting this also moves the navigator between Live and Free play modes, keeping the two
        /// in step.
        /// </summary>
        private bool LiveMode
        {
            get { return _liveMode; }
            set {
                _liveMode = value;
                if (value) { _navigator.PlaySpeedMode = Navigator.PlayMode.Live; }
                else { _navigator.PlaySpeedMode = Navigator.PlayMode.Free; }
            }
        }

        /// <summary>
        /// Width of the status box at the right edge for the status of the last paint; zero means
        /// no box and the bar uses the whole width, e.g. 70 pixels while En_Route.
        /// </summary>
        private int StatusWidth
        {
            get {
                switch (_status) {
                case TrackDataList.LiveStatus.Not_Started: return 170;
                case TrackDataList.LiveStatus.En_Route: return 70;
                default: return 0; // no Status box
                }
            }
        }


        protected override void OnPaint (PaintEventArgs e)
        {
            base.OnPaint (e);
            // Fills the whole clip rectangle because the Opaque style leaves the background
            // unerased.
            if (_liveMode) {
                using (SolidBrush brush = new SolidBrush (_liveColor)) {
                    e.Graphics.FillRectangle (brush, e.ClipRectangle);
                }
            } else {
                using (SolidBrush brush = new SolidBrush (BackColor)) {
                    e.Graphics.FillRectangle (brush, e.ClipRectangle);
                }
            }

            // Until Initialise has run only the background is drawn.
            if (_tdList == null) { return; }

            // If something else switched the navigator to Free, live mode is dropped without
            // calling the setter, which would set Free again.
            if (_liveMode && _navigator.PlaySpeedMode == Navigator.PlayMode.Free) {
                _liveMode = false;
            }
            _status = _tdList.Status;

            // En_Route is the only status that keeps live mode; every other status forces it off,
            // which sets the navigator to Free.
            switch (_status) {
            case TrackDataList.LiveStatus.En_Route:
                if (_liveMode) {
                    DrawDistLineLive (e.Graphics);
                } else {
                    DrawTimeLineReplay (e.Graphics);
                }
                break;
            case TrackDataList.LiveStatus.Ended:
                LiveMode = false;
                DrawTimeLineReplay (e.Graphics);
                break;
            case TrackDataList.LiveStatus.Not_Started:
                LiveMode = false;
                // Must follow the LiveMode assignment above, because that setter has just set the
                // mode to Free.
                _navigator.PlaySpeedMode = Navigator.PlayMode.Waiting;
                DrawTimeLineNotStarted (e.Graphics);
                break;
            default:
                LiveMode = false;
                DrawTimeLineReplay (e.Graphics);
                break;
            }
        }

        private void DrawStatusBox (Graphics graphics, Color statusColor, string statusLabel)
        {
            int width = StatusWidth;
            // Statuses other than Not_Started and En_Route get no box.
            if (width == 0) { return; }

            var rect = new Rectangle (ClientRectangle.Width - width, 0, width, ClientRectangle.Height);
            using (SolidBrush statusBrush = new SolidBrush (statusColor)) {
                graphics.FillRectangle (statusBrush, rect);
            }
            using (System.Drawing.Font font = new System.Drawing.Font ("Microsoft Sans Serif", 11, FontStyle.Bold)) {
                // The shorter En_Route labels use a wider indent in their 70 pixel box than the
                // 170 pixel Not_Started box.
                int indent = _status == TrackDataList.LiveStatus.En_Route ? 6 : 2;
                graphics.DrawString (statusLabel, font, Brushes.White, rect.Left + indent, vMargin);
            }
        }

        private void DrawTimeLineNotStarted (Graphics graphics)
        {
            Color statusColor = Color.DarkCyan;
            string statusLabel = "Race not started";
            var eData = _tdList.EventData;
            if (eData != null) {
                // Postponed takes precedence over the start time; a start today shows the time,
                // any other day shows the date.
                if (eData.UploadParms != null && eData.UploadParms.State == PublishState.Postponed) {
                    statusLabel = "Race Postponed";
                } else {
                    var localT = eData.StartLocalTime;
                    if (localT.Date == DateTime.Today) {
                        statusLabel = "Race Starts " + eData.StartLocalTime.ToShortTimeString();
                    } else {
                        statusLabel = "Race Starts " + eData.StartLocalTime.ToShortDateString();
                    }
                }
            }
            DrawStatusBox (graphics, statusColor, statusLabel);
        }


        /// <summary>
        /// Live view: the bar is scaled by distance, from the end of leg 0 at the left indent to
        /// the finish at boatMax minus the indent, with each leg line placed by its remaining
        /// distance.
        /// </summary>
        private void DrawDistLineLive (Graphics graphics)
        {
            DrawStatusBox (graphics, _liveColor, "Live!");

            int height = ClientRectangle.Height - 2 * vMargin;
            int width = ClientRectangle.Width - StatusWidth;
            int boatMax = width - _boatLen;
            graphics.FillRectangle (Brushes.DimGray, 0, vMargin, width, height);   // DistLineBackground...
            var eData = _tdList.EventData;
            if (eData == null) { return; }
            var currentData = _tdList.Current;
            if (currentData == null) { return; }
            var currentTrack = currentData.CurrentTrack;
            var font = new System.Drawing.Font ("Microsoft Sans Serif", 8, FontStyle.Regular);
            // Total distance used as the full scale; the method returns before it is used as a
            // divisor when it is zero.
            double distLine = eData.DistanceToFinishFromEndOfLeg (0, currentTrack);
            if (distLine == 0) { return; }
            const int pixelIndent = 20;
            // For example boatMax 400 and distLine 1800 give (400 - 40) / 1800 = 0.2 pixels per
            // unit of distance.
            double pixelsPerDist = (boatMax - 2 * pixelIndent) / distLine;
            string fleetName = eData.UseFleets ? currentData.Trackee.Fleet : "";
            string[] course = eData.GetCourse (fleetName);
            // Loops over course.Length + 2 legs: leg 0 shades the start box, the last shades the
            // end box, and legs in between draw a line.
            int courseLen = course.Length + 2;
            for (int leg = 0; leg < courseLen; leg++) {
                if (leg == 0) {
                    graphics.FillRectangle (Brushes.DarkGray, 0, vMargin, pixelIndent, height);  // start box shaded, no line drawn 
                    continue;
                } else if (leg == course.Length + 1) {
                    graphics.FillRectangle (Brushes.DarkGray, width - pixelIndent, vMargin, pixelIndent, height);  // end box shaded, no line drawn 
                    continue;
                }

                int pixelDist = 0;
                // Legs the track has reached use the recorded distance to finish (or the event's
                // leg distance at the last record); legs not yet reached use the event's planned
                // distance. Either way x is pixelIndent + pixelsPerDist * (distLine - remaining).
                if (currentTrack != null && leg < currentTrack.Legs.Count) {
                    int index = currentTrack.Legs[leg];
                    if (index == currentTrack.LastIndex) {
                        pixelDist = pixelIndent + (int) (pixelsPerDist * (distLine - eData.DistanceToFinishFromEndOfLeg (leg, currentTrack)));
                    } else {
                        pixelDist = pixelIndent + (int) (pixelsPerDist * (distLine - currentTrack [index].DistanceToFinish));
                    }
                } else {
                    pixelDist = pixelIndent + (int) (pixelsPerDist * (distLine - eData.DistanceToFinishFromEndOfLeg (leg, null)));
                }
                using (Pen line = new Pen (Color.White, 1)) {
                    graphics.DrawLine (line, pixelDist, vMargin, pixelDist, vMargin + height);
                    // Marks are looked up by leg - 1, so the line for leg 1 is labelled with the
                    // mark found for index 0.
                    var mark = eData.GetMarkByLeg (fleetName, currentTrack, leg - 1);
                    if (mark != null) {
                        graphics.DrawString (mark.Name, font, Brushes.White, pixelDist, vMargin + 5);
                    }
                }
            }

            if (currentTrack != null) {
                var currentTrackee = _tdList.Current.Trackee;
                var boatColor = Color.FromName (currentTrackee.LineColor);
                int boatX = pixelIndent - _boatOffset;  // boat's default x position 
                // A finished boat sits at boatMax; a boat with less than distLine to go is placed
                // proportionally; otherwise it stays left of the start indent.
                if (currentTrack.CurrentRecord.DistanceToFinish == 0) {
                    boatX = boatMax;
                } else if (currentTrack.CurrentRecord.DistanceToFinish < distLine) {
                    boatX = pixelIndent + _boatOffset + (int) (pixelsPerDist * (distLine - currentTrack.CurrentRecord.DistanceToFinish));
                }
                int boatY = vMargin + height / 2 - 2;  // boat's default y position
                DrawTrail (graphics, boatColor, currentTrackee, boatMax, boatX, boatY, font);
            }

            font.Dispose();
        }

        private void DrawTimeLineReplay (Graphics graphics)
        {
            // The Go Live box appears only while the race is en route; clicking it turns live mode
            // on.
            if (_status == TrackDataList.LiveStatus.En_Route) {
                DrawStatusBox (graphics, Color.OrangeRed, "Go Live");
            }
            int height = ClientRectangle.Height - 2 * vMargin;
            int width = ClientRectangle.Width - StatusWidth;
            // Nothing is drawn when the status box takes up the whole width.
            if (width <= 0) { return; }
            graphics.FillRectangle (Brushes.DimGray, 0, vMargin, width, height);   // TimeLineBackground
            var currentData = _tdList.Current;
            if (currentData == null) { return; }
            var currentTrack = currentData.CurrentTrack;
            if (currentTrack == null) { return; }
            int trackLength = currentTrack.LastIndex - currentTrack.FirstIndex;
            // Stops before trackLength is used as an integer divisor below.
            if (trackLength == 0) { return; }

            int boatMax = width - _boatLen;
            var currentTrackee = _tdList.Current.Trackee;
            var boatColor = Color.FromName (currentTrackee.LineColor);
            // A black trail colour is swapped for white so the white-on-bar text remains visible
            // against it.
            if (boatColor == Color.Black) {
                boatColor = Color.White;    // for boatTrail text visibility
            }
            var font = new System.Drawing.Font ("Microsoft Sans Serif", 8, FontStyle.Regular);

            // mark track sections
            for (int leg = 0; leg < currentTrack.Legs.Count; leg++) {
                int index = currentTrack.Legs[leg];
                // When consecutive legs share a record index only the last of them is drawn.
                if (leg + 1 < currentTrack.Legs.Count && index == currentTrack.Legs[leg + 1]) { continue; }
                // Multiplies before dividing so integer division keeps precision; with _boatLen
                // 30, boatMax 500, FirstIndex 100, LastIndex 1100 and index 600, x = 30 + 500 *
                // 500 / 1000 = 280.
                int pixelDist = _boatLen + boatMax * (index - currentTrack.FirstIndex) / trackLength;  // tack value between boatlen and width-boatlen
                if (leg == 0) {
                    graphics.FillRectangle (Brushes.DarkGray, 0, vMargin, pixelDist, height);  // start box shaded, no line drawn 
                    using (Pen line = new Pen (Color.White, 1)) {
                        graphics.DrawLine (line, pixelDist, vMargin, pixelDist, vMargin + height);
                        graphics.DrawString ("S", font, Brushes.White, pixelDist, vMargin + 5);
                    }
                } else if (leg + 1 == currentTrack.Legs.Count) {
                    graphics.FillRectangle (Brushes.DarkGray, pixelDist, vMargin, width - pixelDist, height);  // end box shaded, no line drawn 
                    using (Pen line = new Pen (Color.White, 1)) {
                        graphics.DrawLine (line, pixelDist, vMargin, pixelDist, vMargin + height);
                        graphics.DrawString ("F", font, Brushes.White, pixelDist, vMargin + 5);
                    }
                } else if (index != currentTrack.LastIndex) {
                    using (Pen line = new Pen (Color.White, 1)) {
                        graphics.DrawLine (line, pixelDist, vMargin, pixelDist, vMargin + height);
                        if (_tdList.EventData != null) {
                            string fleetName = _tdList.EventData.UseFleets ? currentData.Trackee.Fleet : "";
                            var mark = _tdList.EventData.GetMarkByLeg (fleetName, currentTrack, leg - 1);
                            if (mark != null && !mark.IsStart && !mark.IsFinish) {
                                graphics.DrawString (mark.Name, font, Brushes.White, pixelDist, vMargin + 5);
                            }
                        }
                    }
                }
            }

            // With _boatOffset 15 and CurrentIndex 600 in the example above, boatX = 15 + 500 *
            // 500 / 1000 = 265.
            int boatX = _boatOffset + boatMax * (currentTrack.CurrentIndex - currentTrack.FirstIndex) / trackLength;
            int boatY = vMargin + height / 2 - 2;
            DrawTrail (graphics, boatColor, currentTrackee, boatMax, boatX, boatY, font);

            font.Dispose();
        }

        /// <summary>
        /// Draws the trail from the left edge to boatX, then the boat shape around (boatX, boatY)
        /// at _scaleFactor; boatTrack is only used to choose which side of the boat the name goes.
        /// </summary>
        void DrawTrail (Graphics graphics, Color boatColor, Trackee trackee, int boatTrack, int boatX, int boatY, Font font)
        {
            using (Pen trail = new Pen (boatColor, 2)) {   // trail behind
                graphics.DrawLine (trail, 0, boatY, boatX, boatY);
                graphics.TranslateTransform (boatX, boatY);
                graphics.ScaleTransform (_scaleFactor, _scaleFactor);
                using (System.Drawing.SolidBrush boatBrush = new System.Drawing.SolidBrush (boatColor)) {
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    graphics.FillPath (boatBrush, BoatModel.CraftPath (trackee.CraftType));
                    if (_mouseEnter) {
                        using (Pen boatGrip = new Pen (Color.White, 1)) {
                            graphics.DrawPath (boatGrip, BoatModel.BoatGrip);
                        }
                    }
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
                }
            }
            // Restores pixel coordinates so the name label and any later drawing are not
            // translated and scaled.
            graphics.ResetTransform ();
            const int indent = 6;
            // The name goes right of the boat while boatX + 40 is left of boatTrack, otherwise
            // about _boatLen + 50 pixels to its left so it stays inside the bar.
            int labelX = (boatX + 40 < boatTrack ? boatX + _boatLen : boatX - _boatLen - 50);
            graphics.DrawString (trackee.Name, font, Brushes.White, labelX - indent, vMargin);
        }

        protected override void OnMouseEnter (EventArgs e)
        {
            base.OnMouseEnter (e);
            _mouseEnter = true;
            Invalidate ();
        }

        protected override void OnMouseLeave (EventArgs e)
        {
            base.OnMouseLeave (e);
            _mouseEnter = false;
            // Clears the SizeWE cursor a drag may have left if the mouse leaves before release.
            Cursor = Cursors.Default;
            Invalidate ();
        }

        protected override void OnMouseDown (MouseEventArgs e)
        {
            base.OnMouseDown (e);
            if (e.Button == MouseButtons.Left) {
                // A click in the status box turns live mode off, or on when the race is en route;
                // in other statuses it does nothing.
                if (e.X > ClientRectangle.Width - StatusWidth) {
                    if (_liveMode) {
                        LiveMode = false;
                        Invalidate ();
                    } else if (_status == TrackDataList.LiveStatus.En_Route) {
                        LiveMode = true;
                        Invalidate ();
                    }
                } else if (!_liveMode) {
                    Cursor = Cursors.SizeWE;
                    _leftMouseDown = true;
                    NavigateX (e.X);
                }
            }
        }

        protected override void OnMouseUp (MouseEventArgs e)
        {
            base.OnMouseUp (e);
            if (e.Button == MouseButtons.Left) {
                // Navigates once more at the release point before the drag ends.
                if (_leftMouseDown && !_liveMode) {
                    NavigateX (e.X);
                }
                Cursor = Cursors.Default;
                _leftMouseDown = false;
            }
        }

        protected override void OnMouseMove (MouseEventArgs e)
        {
            base.OnMouseMove (e);
            if (_leftMouseDown && !_liveMode) {
                NavigateX (e.X);
            }
        }

        private void NavigateX (int mouseX)
        {
            if (_tdList == null) { return; }
            var track = _tdList.CurrentTrack;
            if (track == null) { return; }
            const int indent = 0;
            // Clamps x to the client width; with indent 0 the right bound is the full width,
            // status box included.
            if (mouseX < indent) {
                mouseX = indent;
            } else if (mouseX + indent > ClientRectangle.Width) {
                mouseX = ClientRectangle.Width - indent;
            }
            // Same width and boat travel as DrawTimeLineReplay, so the mapping below inverts its
            // boat position.
            int width = ClientRectangle.Width - StatusWidth - 2 * indent;
            int boatTrack = width - _boatLen;
            int trackLength = track.LastIndex - track.FirstIndex;
            if (trackLength == 0 || boatTrack <= 0) { return; }
            // Inverse of the boat position formula in DrawTimeLineReplay. It uses the client
            // width minus StatusWidth, and the index is not clamped, so positions
            // before _boatOffset or past the end give indexes outside FirstIndex..LastIndex.
            int index = track.FirstIndex + ((mouseX - (indent + _boatOffset)) * trackLength / boatTrack);

            // With the replay example (_boatOffset 15, boatTrack 500, trackLength 1000, FirstIndex
            // 100), mouseX 265 gives 100 + 250 * 1000 / 500 = 600, the index that drew the boat
            // there.
            track.Navigate (index);
        }
    }
}
