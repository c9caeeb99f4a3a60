/*
 * Draws a horizontal time track and lets the user drag markers that split a period into
 * consecutive segments. The period is kept as a start offset plus a list of segment durations, so
 * boundary k lies at the start plus the first k durations. SetSegmentStart and the private add and
 * subtract helpers keep these in step when a boundary moves. GetX and GetTS map between offsets
 * and pixels using the visible window ViewStart/ViewSpan, which OnPaint, the mouse handlers and
 * the scroll timer share. A left press on a hovered marker starts a drag, and each later move or
 * timer tick calls SetSegmentStart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SelnoRa.View {
    public class TimeSplitter : UserControl {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Horizontal inset in pixels on both sides; GetX, GetTS, LimitX and the drag checks all
        /// measure the usable width as the client width minus twice this.
        /// </summary>
        private readonly int _xMargin = 20;
        private readonly int _ballRadius = 8;

        /// <summary>
        /// Calendar day that the time offsets are added to; RefDate keeps only the date part.
        /// </summary>
        private DateTime _refDate = DateTime.Now.Date;

        //segments keeps a set relative to a period start/end specified in code elsewhere
        private List<TimeSpan> _segments = new List<TimeSpan>(); 
        /// <summary>
        /// Offset of boundary 0 from _refDate; every later boundary is this plus a running sum of
        /// _segments.
        /// </summary>
        private TimeSpan _segStart;
        //Viewstart is the left start
        private TimeSpan _viewStart;
        /// <summary>
        /// Visible duration across the usable width; the ViewSpan setter keeps it at least one hour
        /// and long enough to reach the end of the segments.
        /// </summary>
        private TimeSpan _viewSpan;
        /// <summary>
        /// When set, moving the start marker shifts the first boundary with it, so the first
        /// segment keeps its length and the second one absorbs the change.
        /// </summary>
        private bool _bindFirstSegment;
        /// <summary>
        /// Last pointer X seen during a drag, even outside the margins; null until the first move
        /// after a press, so the timer does nothing until then.
        /// </summary>
        private int? _mouseX = null;
        /// <summary>
        /// Index of the marker under the pointer: 0 is the start, 1..SegmentCount the segment ends,
        /// -1 none.
        /// </summary>
        private int _hoverBall = -1;

        private bool _mouseEnter;
        /// <summary>
        /// Runs every 300 ms only while dragging, so the dragged boundary keeps moving while the
        /// pointer stays beyond a margin.
        /// </summary>
        private Timer _timer = new Timer();

        private bool _leftMouseDown;

        /// <summary>
        /// Vertical centre of the markers, recomputed in OnPaint and read by the hit test in
        /// OnMouseMove.
        /// </summary>
        private int _ballY;

        /// <summary>
        /// Extent of the loaded data, drawn as a line on the track while HasData is set.
        /// </summary>
        private TimeSpan _dataStart;
        private TimeSpan _dataSpan;

        /// <summary>
        /// Layout flags for when to skip notifier
        /// </summary>
        private bool _suppressNotification;

        public event EventHandler TimeSplitterChangedEvent;

        public TimeSplitter() {
            InitializeComponent();
            InnerSegmentsFixed = true;
            HasData = false;

            DataColor = Color.White;
            SegmentColor = Color.IndianRed;

            _segStart = TimeSpan.FromHours(12); 
            ViewStart =  _segStart;
            ViewSpan = TimeSpan.FromMinutes(60) ;
            // Must run before FirstSeg, which reads _segments[0]. With DataSpan still zero this
            // splits the 60-minute view into three 20-minute segments, and FirstSeg then shortens
            // the first to 5, giving boundaries at 12:00, 12:05, 12:25 and 12:45.
            SegmentCount = 3;
            FirstSeg =TimeSpan.FromMinutes(5);

            _timer.Interval = 300;
            _timer.Tick += OnTimerTick;

            // All painting is done in OnPaint with double buffering, and ResizeRedraw repaints
            // when the width, and with it the time-to-pixel scale, changes.
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.ResizeRedraw |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, 
                     true);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.BackColor = Color.Transparent;
            this.DoubleBuffered = true;
            this.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "TimeSplistter";
            this.Size = new Size(334, 40);
            ResumeLayout(false);
        }

        public TimeSpan DataStart {
            get {
                return _dataStart;
            }
            // Moves the segment start and the view to the new data start without going through
            // SegStart, so the segment durations are kept and shifted as a block; an unchanged
            // value does nothing.
            set {
                if (_dataStart != value) {
                    HasData = true;
                    _dataStart = value;
                    _segStart = value;
                    ViewStart = value;
                    NotifyChanged();
                }
            }
        }

        public bool HasData { get; set; }

        public TimeSpan DataSpan {
            get {
                return _dataSpan;
            }
            // Widens the view to the data length, but never below 60 minutes; the ViewSpan setter
            // may widen it further to reach the segment end.
            set {
                if (_dataSpan != value) {
                    _dataSpan  = value;
                    if (_dataSpan >= TimeSpan.FromMinutes(60)) {
                        ViewSpan = _dataSpan;
                    }
                    else {
                        ViewSpan = TimeSpan.FromMinutes(60);
                    }
                    NotifyChanged();
                }
            }
        }

        public DateTime RefDate {
            get { return _refDate; }
            set { _refDate = value.Date; }
        }

        /// <summary>
        /// Date/Time when the time spanned by this control starts
        /// </summary>
        public DateTime StartDate {
            get { return _refDate + _segStart; }
            // Splits the value into its date, stored in RefDate, and its time of day, which
            // becomes the segment start.
            set {
                RefDate = value;
                SegStart = value.TimeOfDay;
            }
        }

        public TimeSpan ViewStart {
            get { return _viewStart; }
            set {
                _viewStart = value;
                Invalidate();
            }
        }

        public TimeSpan ViewSpan {
            get { return _viewSpan; }
            // Example: with the view at 12:00, segments from 12:00 spanning 90 minutes and a value
            // of 45, the first check raises it to 90; a value of 30 with 20 minutes of segments
            // becomes one hour.
            set {
                _viewSpan = value;
                if (_viewStart + _viewSpan < _segStart + SegSpan) {
                    _viewSpan = _segStart + SegSpan - _viewStart;
                }
                if (_viewSpan < TimeSpan.FromHours(1)) {
                    _viewSpan = TimeSpan.FromHours(1);
                }

                Invalidate();
                NotifyChanged();
            }
        }

        /// <summary>
        /// Color used to draw data
        /// </summary>
        public Color DataColor { get; set; }

        /// <summary>
        /// Color used to draw segment popups
        /// </summary>
        public Color SegmentColor { get; set; }

        /// <summary>
        /// Locks number of displayed segments between the bounds set by FirstSeg and LastSeg
        /// </summary>
        public bool InnerSegmentsFixed { get; set; }

        public TimeSpan SegStart {
            get { return _segStart; }
            set {
                // Pulls the view start back when the segment start moves left of it, so the start
                // marker stays visible; moving right never shifts the view.
                if (_segStart != value) {
                    _segStart = value;
                    if (_segStart < ViewStart) {
                        ViewStart = _segStart;
                    }
                    NotifyChanged();
                }
            }
        }

        public TimeSpan SegEnd { get { return SegStart + SegSpan; } }

        public TimeSpan FirstSeg {
            get {
                return _segments[0];
            }
            // When bound, the start moves by the opposite amount so the first boundary stays put:
            // start 12:00 with a 5-minute first segment set to 10 gives start 11:55, and the
            // boundary stays at 12:05.
            set {
                TimeSpan d = value - _segments[0];
                _segments[0] = value;
                if (_bindFirstSegment) {
                    SegStart -= d;
                    NotifyChanged();
                }
            }
        }

        public bool BindFirstSegment {
            get { return _bindFirstSegment; }
            set { _bindFirstSegment = value; }
        }

        public TimeSpan LastSeg {
            get {
                return _segments[_segments.Count - 1];
            }
            set { _segments[_segments.Count - 1] = value; }
        }

        public TimeSpan SegSpan {
            get {
                // Sum of all segment durations; zero with no segments.
                TimeSpan ss = TimeSpan.FromMinutes(0);
                foreach (TimeSpan ts in _segments) {
                    ss += ts;
                }
                return ss;
            }
            // Setting it drags the end boundary (index SegmentCount) through SetSegmentStart, so
            // the last segment grows or shrinks by the difference and the other boundaries stay
            // where they are unless the end passes them.
            set {
                var d = SegSpan;
                if (d != value) {
                    SetSegmentStart(_segments.Count, SegStart + value);
                }
            }
        }

        public int SegmentCount {
            get {
                return _segments.Count;
            }
            set {
                if (value == 0 || value == _segments.Count) {
                    return;
                }
                // Held back while the list is rebuilt. The SegSpan assignment in the shrink branch
                // goes through SetSegmentStart, which clears this flag and raises its own event
                // before the one below.
                _suppressNotification = true;

                int diff = value - _segments.Count;
                if (diff > 0) {
                    TimeSpan seg;
                    // With no segments yet, the data span is split evenly when it is longer than
                    // 30 minutes, otherwise the view span is.
                    if (_segments.Count == 0) {
                        if (DataSpan > TimeSpan.FromMinutes(30)) {
                            seg = TimeSpan.FromSeconds(DataSpan.TotalSeconds / diff);
                        }
                        else {
                            seg = TimeSpan.FromSeconds(ViewSpan.TotalSeconds / diff);
                        }
                    }
                    else {
                        // Otherwise the last segment is cut into 1 + diff equal parts, one
                        // replacing it and diff appended, so the total span is kept: a 30-minute
                        // last segment raised by two segments becomes three of 10 minutes.
                        seg =TimeSpan.FromSeconds(LastSeg.TotalSeconds / (1 + diff));
                        LastSeg = seg;
                    }
                    for (int i = 0; i < diff; i++) {
                        _segments.Add(seg);
                    }
                }
                else {
                    // Shrinking removes trailing segments and then restores the old total, so the
                    // last kept segment absorbs the removed time: 5, 20, 20 reduced to two becomes
                    // 5, 40.
                    TimeSpan d = SegSpan;
                    _segments.RemoveRange(value, -diff);
                    SegSpan = d;
                }
                _suppressNotification = false;
                NotifyChanged();
            }
        }

        /// <summary>
        /// Returns the end of each segment, that is boundaries 1..SegmentCount; SegStart itself is
        /// not included, so element 0 is SegStart plus the first duration.
        /// </summary>
        public TimeSpan[] ListStartTimes() {
            var arr = new TimeSpan[_segments.Count];
            TimeSpan ts = _segStart;
            for (int i = 0; i < _segments.Count; i++) {
                ts += _segments[i];
                arr[i] = ts;
            }
            return arr;
        }

        public DateTime GetSegmentStartDateTime(int segment) {
            return _refDate + GetSegmentStart(segment);
        }

        /// <summary>
        /// Boundary k is SegStart plus the first k durations; 0 or less gives SegStart, and any
        /// index at or past SegmentCount gives SegEnd.
        /// </summary>
        public TimeSpan GetSegmentStart(int segment) {
            TimeSpan seg = SegStart;
            for (int i = 0; (i < segment) && (i < _segments.Count); i++) {
                seg += _segments[i];
            }
            return seg;
        }

        /// <summary>
        /// Moves boundary segment (0..SegmentCount) by growing the segment before it and shrinking
        /// the one after by the same diff, so the other boundaries stay put while the change fits.
        /// diff must be taken before the list changes.
        /// </summary>
        public void SetSegmentStart(int segment, TimeSpan newSegStart) {
            _suppressNotification = true;

            TimeSpan diff = newSegStart - GetSegmentStart(segment);

            // At the start, the first segment shrinks to keep boundary 1 fixed; when bound, the
            // first segment keeps its length and the second shrinks instead.
            if (segment == 0) {
                SegStart = newSegStart;
                //when moving first ball, set down the next one
                if (BindFirstSegment && (SegmentCount > 1)) {
                    SubTractFromSegment(1, diff);
                } else {
                    SubTractFromSegment(0, diff);
                }
            } else {
                // Example: segments 5, 20, 20 from 12:00, with boundary 2 moved from 12:25 to
                // 12:35: diff is 10 minutes, segment 1 becomes 30 and segment 2 becomes 10, and
                // the end stays at 12:45.
                AddToSegment(segment - 1, diff);
                SubTractFromSegment(segment, diff);

            }
            // The view is then widened: a start left of the view puts the view start one
            // first-segment width before it, and an end past the view end stretches ViewSpan.
            if (SegStart < ViewStart) {
                ViewStart = SegStart - FirstSeg;
            }
            if (SegStart + SegSpan > ViewStart + ViewSpan) {
                ViewSpan = SegStart + SegSpan - ViewStart;
            }

            _suppressNotification = false;
            NotifyChanged();
        }

        /// <summary>
        /// Adds diff to one segment. When that would go negative, the segment is set to zero and
        /// the shortfall passes to the segment before, down to segment 0, where it moves SegStart
        /// left. Example: 5, 20, 20 from 12:00 with boundary 2 dragged to 11:55 (diff -30): segment
        /// 1 leaves -10 and segment 0 leaves -5, so the start becomes 11:55, and the subtract step
        /// then makes the last segment 50.
        /// </summary>
        private void AddToSegment(int segment, TimeSpan diff) {
            if (segment >= _segments.Count) {
                return;
            }
            TimeSpan seg = _segments[segment] + diff;

            // With a bound first segment its length never changes here; the start shifts by diff
            // instead.
            if (segment == 0 && BindFirstSegment) {
                SegStart += diff;
                return;
            }

            if (seg >= TimeSpan.FromSeconds(0)) {
                _segments[segment] = _segments[segment] + diff;
            } else {
                _segments[segment] = TimeSpan.FromSeconds(0);
                if (segment == 0) {
                    SegStart += seg;
                    return;
                }
                AddToSegment(segment - 1, seg);
            }
        }

        /// <summary>
        /// Takes diff from one segment; a negative diff lengthens it. When diff reaches the
        /// segment's length, the segment becomes zero and the excess is taken from the last segment
        /// rather than the next: 5, 20, 20 with 25 taken from segment 1 gives 5, 0, 15. Excess on
        /// the last segment itself is not applied anywhere.
        /// </summary>
        private void SubTractFromSegment(int segment, TimeSpan diff) {
            if (segment >= _segments.Count) {
                return;
            }
            if (diff < _segments[segment]) {
                _segments[segment] = _segments[segment] - diff;
            } else {
                TimeSpan seg = diff - _segments[segment];
                _segments[segment] = TimeSpan.FromSeconds(0);
                if (segment != _segments.Count - 1) {
                    SubTractFromSegment(_segments.Count - 1, seg);
                }
            }
        }

        public TimeSpan GetSegmentSpan(int seg) {
            return _segments[seg];
        }

        /// <summary>
        /// Set the scale to try to show entire time segments
        /// </summary>
        private void ResetScale() {
            // Zooms in only when the segments fill less than half the view; the view is then
            // fitted to SegStart and SegSpan, with the ViewSpan setter still enforcing its
            // one-hour minimum.
            var min = TimeSpan.FromMilliseconds(ViewSpan.TotalMilliseconds / 2);
            if (SegSpan < min) {
                ViewStart =  SegStart;
                ViewSpan =  SegSpan ;
            }
        }

        /// <summary>
        /// Uses only the hours and minutes components, so days and seconds are left out: -1:30
        /// gives "-01:30" and 26 hours gives "02:00".
        /// </summary>
        private string FormatHHMM(TimeSpan seg) {
            string negSign = (seg < TimeSpan.FromSeconds(0)) ? "-" : "";
            return String.Format("{0}{1:D2}:{2:D2}", negSign, Math.Abs(seg.Hours), Math.Abs(seg.Minutes));
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            // Drawing area inset by the margin on both sides, matching the range GetX maps the
            // view onto.
            Rectangle clientArea = new Rectangle(ClientRectangle.X + _xMargin, ClientRectangle.Y,
                ClientRectangle.Width - 2 * _xMargin, ClientRectangle.Height);

            using (var bb = new SolidBrush(BackColor)) {
                e.Graphics.FillRectangle(bb, clientArea);
            }

            int railHeight = 29;
            int trackHeight = 15;

            _ballY = clientArea.Y + 25;

            int x = clientArea.X;
            // The track's top sits 44 px above the bottom edge, leaving 29 px below it for the
            // tick scale.
            int y = clientArea.Y + clientArea.Height - railHeight - trackHeight;
            e.Graphics.FillRectangle(Brushes.DarkGray, x, y, clientArea.Width, trackHeight);

            //block to indicate duration of segment timespan
            int lineY = 2;
            // Darker band over the track from the segment start to the segment end.
            int startX = GetX(_segStart);
            int endX = GetX(_segStart + SegSpan);
            e.Graphics.FillRectangle(Brushes.DimGray, startX, y + lineY, endX - startX, trackHeight - lineY - lineY);

            using (var p = new Pen(Brushes.Gray, 1)) {
                DrawTickScale(e.Graphics, p, y + trackHeight);
                if (HasData) {
                    p.Color = DataColor;
                    p.Width = 2;
                    // Data line drawn mid-track, with both ends clamped to the margins because the
                    // data may extend past the visible window.
                    e.Graphics.DrawLine(p, LimitX(GetX(_dataStart)), y + trackHeight / 2, LimitX(GetX(_dataStart + _dataSpan)), y + trackHeight / 2);
                }

                p.Color = SegmentColor;
                p.Width = 2;
                // X of the last time label drawn; a new label needs more than 46 px of room after
                // it, and starting at -50 lets a label through when the start label is skipped.
                int lastLabelX = -50;

                e.Graphics.DrawLine(p,
                    startX, y + trackHeight,
                    startX, _ballY + _ballRadius);
                DrawEndMarker(e.Graphics, startX, true, _hoverBall == 0);
                // While dragging, labels are drawn only for the dragged marker.
                if (!_leftMouseDown || (_hoverBall == 0)) {
                    e.Graphics.DrawString(FormatHHMM(_segStart), Font, Brushes.Black, startX - 16, _ballY - 22);
                    lastLabelX = startX - 16;
                }
                var ts = _segStart;
                for (int i = 0; i < _segments.Count; i++) {
                    ts += _segments[i];
                    int xs = GetX(ts);
                    e.Graphics.DrawLine(p,
                        xs, y + trackHeight,
                        xs, _ballY + _ballRadius);

                    bool isSelected = (i + 1) == _hoverBall;
                    // The final boundary gets an end marker. Inner boundaries get a ball numbered
                    // from 1, with white digits when inner segments are not fixed, which is the
                    // only case the hit test lets them be dragged.
                    if (i + 1 == _segments.Count) {
                        DrawEndMarker(e.Graphics, xs, false, isSelected);
                    } else {
                        DrawSliderBall(e.Graphics, xs, isSelected);
                        Brush textBrush = InnerSegmentsFixed ? Brushes.Black : Brushes.White;
                        e.Graphics.DrawString((i + 1).ToString(), Font, textBrush, xs - 5, _ballY - _ballRadius + 1);
                    }
                    if (lastLabelX + 46 < xs) {
                        if (!_leftMouseDown || isSelected) {
                            e.Graphics.DrawString(FormatHHMM(ts), Font, Brushes.Black, xs - 16, _ballY - 24);
                            lastLabelX = xs - 16;
                        }
                    }
                }
            }
        }

        private void DrawTickScale(Graphics graphics, Pen pen, int yTop) {
            // Tick spacing in minutes by visible hours: under 2 gives 10, under 10 gives 30, under
            // 16 gives 60, under 32 gives 120, under 48 gives 180, otherwise 360.
            if (ViewSpan.TotalHours < 2) {
                DrawTicks(graphics, pen, yTop, 10);
                return;
            }
            if (ViewSpan.TotalHours < 10) {
                DrawTicks(graphics, pen, yTop, 30);
                return;
            }
            if (ViewSpan.TotalHours < 16) {
                DrawTicks(graphics, pen, yTop, 60);
                return;
            }
            if (ViewSpan.TotalHours < 32) {
                DrawTicks(graphics, pen, yTop, 2 * 60);
                return;
            }
            if (ViewSpan.TotalHours < 48) {
                DrawTicks(graphics, pen, yTop, 3 * 60);
                return;
            }
            DrawTicks(graphics, pen, yTop, 6 * 60);
        }

        private void DrawTicks(Graphics graphics, Pen pen, int yTop, int tickInterval) {
            // The first tick is the next multiple of the interval strictly after ViewStart: 12:05
            // with 10 minutes gives 12:10, and 12:00 also gives 12:10.
            var dt = TimeSpan.FromMinutes(
                (tickInterval) + Math.Floor(ViewStart.TotalMinutes / tickInterval) * tickInterval
                );
            int lastMinuteX = 0;
            int lastHourX = -30;//don't start at 0-x or you won't have room to draw the 1-st hour date string
            while (dt < ViewStart + ViewSpan) {
                int ix = GetX(dt);
                // Midnight (zero hours and minutes, which 24:00 also matches) gets a doubled 20 px
                // line with no label. Other full hours get a 10 px line and an "HH:00" label more
                // than 30 px from the previous one; all other ticks get a 4 px line.
                if (dt.Minutes == 0) {
                    if (dt.Hours == 0) {
                        graphics.DrawLine(pen,
                            ix, yTop,
                            ix, yTop + 20);

                        graphics.DrawLine(pen,
                            ix + 1, yTop,
                            ix + 1, yTop + 20);
                    } else {
                        graphics.DrawLine(pen,
                            ix, yTop,
                            ix, yTop + 10);

                        if (ix - lastHourX > 30) {
                            string hour = string.Format("{0:D2}:00", dt.Hours);

                            graphics.DrawString(hour, Font, Brushes.Gray, ix - 16, yTop + 11);
                            lastHourX = ix;
                        }
                    }
                } else {
                    graphics.DrawLine(pen,
                        ix, yTop,
                        ix, yTop + 4);
                    // Minute labels appear only on the 10-minute scale, more than 20 px apart.
                    if (tickInterval < (30)) {
                        if (ix - lastMinuteX > 20) {
                            string min = string.Format("{0:D2}", dt.Minutes);
                            graphics.DrawString(min, Font, Brushes.Gray, ix - 8, yTop + 5);
                            lastMinuteX = ix;
                        }
                    }
                }
                dt = dt + TimeSpan.FromMinutes(tickInterval);
            }
        }

        private void DrawSliderBall(Graphics graphics, int x, bool isSelected) {
            int ballTotalWidth = _ballRadius + _ballRadius;
            int ballLeft = x - _ballRadius, ballTop = _ballY - _ballRadius;
            int nudge = 0;

            // With fixed inner segments the ball is only outlined. Otherwise a dragged ball is
            // filled solid, and the others get a SegmentColor-to-white gradient, pulled 2 px
            // inward while hovered.
            if (InnerSegmentsFixed) {
                using (var sb = new SolidBrush(SegmentColor)) {
                    using (var p = new Pen(sb, 1.5f)) {
                        graphics.DrawEllipse(p, ballLeft, ballTop, ballTotalWidth, ballTotalWidth);
                    }
                }
            } else {
                if (isSelected) {
                    if (_leftMouseDown) {
                        using (var sb = new SolidBrush(SegmentColor)) {
                            graphics.FillEllipse(sb, ballLeft, ballTop, ballTotalWidth, ballTotalWidth);
                        }
                        return;
                    }
                    nudge = 2;
                }
                var sl = new Point(ballLeft + ballTotalWidth - nudge, ballTop + ballTotalWidth - nudge);
                var sr = new Point(ballLeft + nudge, ballTop + nudge);
                using (var gb = new LinearGradientBrush(sl, sr, SegmentColor, Color.White)) {
                    graphics.FillEllipse(gb, ballLeft, ballTop, ballTotalWidth, ballTotalWidth);
                }
            }
        }

        private void DrawEndMarker(Graphics graphics, int x, bool isStart, bool isSelected) {
            using (var path = new GraphicsPath()) {
                path.StartFigure();
                int ballTotalWidth = _ballRadius + _ballRadius;
                // The triangle starts 1 px outside the boundary line and points away from the
                // segments: left for the start marker, right for the end marker.
                int nudgeStart = isStart ? x + 1 : x - 1;
                int ballTop = _ballY - _ballRadius;

                int dir = isStart ? -ballTotalWidth : ballTotalWidth;
                path.AddLine(nudgeStart, ballTop, nudgeStart + dir, ballTop + _ballRadius);
                path.AddLine(nudgeStart + dir, ballTop + _ballRadius, nudgeStart, ballTop + ballTotalWidth);
                path.CloseFigure();

                int nudge = 4;

                // A start marker that can't be dragged (fixed inner segments with a bound first
                // segment, matching the hit test in OnMouseMove) is only outlined.
                if (isStart && InnerSegmentsFixed && BindFirstSegment) {
                    using (var sb = new SolidBrush(SegmentColor)) {
                        using (var p = new Pen(sb, 1.5f)) {
                            graphics.DrawPath(p, path);
                        }
                    }
                    return;
                }
                if (isSelected) {
                    if (_leftMouseDown) {
                        using (var sb = new SolidBrush(SegmentColor)) {
                            graphics.FillPath(sb, path);
                        }
                        return;
                    }
                    // Hovering moves the gradient's white end from 4 px above the marker down to
                    // its top edge.
                    nudge = 0;
                }
                var sl = new Point(nudgeStart, ballTop + ballTotalWidth);
                var sr = new Point(nudgeStart, ballTop - nudge);
                using (var gb = new LinearGradientBrush(sl, sr, SegmentColor, Color.White)) {
                    graphics.FillPath(gb, path);
                }
            }
        }

        /// <summary>
        /// Linear map from an offset to a pixel: with width 334 the usable width is 294, so 12:30
        /// in a view from 12:00 spanning 60 minutes lands at 20 + 147 = 167. Offsets outside the
        /// view map past the margins.
        /// </summary>
        private int GetX(TimeSpan ts) {
            double width = ClientRectangle.Width - _xMargin - _xMargin;
            double segPos = (ts - _viewStart).TotalMinutes / _viewSpan.TotalMinutes;
            return ClientRectangle.X + _xMargin + (int)(width * segPos);
        }

        /// <summary>
        /// Clamps a pixel to the margins; used only for the data line.
        /// </summary>
        private int LimitX(int x) {
            if (x < _xMargin) {
                return _xMargin;
            }
            if (x > ClientRectangle.Width - _xMargin) {
                return ClientRectangle.Width - _xMargin;
            }
            return x;
        }

        /// <summary>
        /// Inverse of GetX using integer math, so results are whole minutes truncated toward zero:
        /// x 167 in the example above gives 147 * 60 / 294 = 30 minutes, so 12:30.
        /// </summary>
        private TimeSpan GetTS(int xOffset) {
            int width = ClientRectangle.Width - _xMargin - _xMargin;
            int xPos = xOffset - ClientRectangle.X - _xMargin;
            return _viewStart + TimeSpan.FromMinutes(xPos * (int)_viewSpan.TotalMinutes / width);
        }

        /// <summary>
        /// Always repaints, but raises TimeSplitterChangedEvent only while notifications aren't
        /// suppressed.
        /// </summary>
        private void NotifyChanged() {
            Invalidate();
            if (!_suppressNotification && TimeSplitterChangedEvent != null) {
                TimeSplitterChangedEvent(this, new EventArgs());
            }
        }

        protected override void OnMouseEnter(EventArgs e) {
            base.OnMouseEnter(e);
            _mouseEnter = true;
        }

        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            _mouseEnter = false;
            if (_hoverBall != -1) {
                _hoverBall = -1;
                Invalidate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            // A drag starts only on a hovered marker; _mouseX is cleared so the timer waits for
            // the first move before scrolling.
            if ((e.Button == MouseButtons.Left) && (_hoverBall != -1)) {
                _leftMouseDown = true;
                _mouseX = null;
                _timer.Start();
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left) {
                _leftMouseDown = false;
                _mouseX = null;
                _timer.Stop();
                // Releasing a marker may zoom the view in on the segments through ResetScale.
                if (_hoverBall != -1) {
                    ResetScale();
                    Invalidate();
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);

            if (_mouseEnter) {
                // While dragging, the marker follows the pointer only inside the margins; beyond
                // them the recorded _mouseX lets OnTimerTick keep moving it.
                if (_leftMouseDown) {
                    if (_hoverBall != -1) {
                        _mouseX = e.X;
                        if ((e.X >= _xMargin) && (e.X < ClientRectangle.Width - _xMargin)) {
                            var newSegStart = GetTS(e.X);
                            SetSegmentStart(_hoverBall, newSegStart);
                        }
                    }
                    return;
                }

                // Hover is tested only in the marker row. The start marker is tried first and,
                // when hit but not draggable, blocks the other tests. With fixed inner segments
                // only the end marker (SegmentCount) can be hit; otherwise the first boundary
                // within the ball radius wins.
                if (Math.Abs(e.Y - ClientRectangle.Y - _ballY) <= _ballRadius) {
                    int hit = -1;
                    if (Math.Abs(e.X - GetX(SegStart)) <= _ballRadius) {
                        if (!InnerSegmentsFixed || !BindFirstSegment) {
                            hit = 0;
                        }
                    } else {
                        if (InnerSegmentsFixed) {
                            if (Math.Abs(e.X - GetX(SegStart + SegSpan)) <= _ballRadius) {
                                hit = SegmentCount;
                            }
                        } else {
                            int h = 1;
                            TimeSpan ts = SegStart;
                            foreach (var s in _segments) {
                                ts += s;
                                if (Math.Abs(e.X - GetX(ts)) <= _ballRadius) {
                                    hit = h;
                                    break;
                                }
                                h++;
                            }
                        }
                    }

                    if (_hoverBall != hit) {
                        _hoverBall = hit;
                        Invalidate();
                    }
                    return;
                }

                if (_hoverBall != -1) {
                    _hoverBall = -1;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Each 300 ms tick moves the boundary by half the pixel overshoot, truncated, in whole
        /// minutes: 10 px past the left margin moves it 5 minutes earlier, and 1 px moves it not at
        /// all.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e) {
            if (_hoverBall != -1) {
                if (_mouseX.HasValue) {
                    if (_mouseX < _xMargin) {
                        int diff = 60 * (30 * (_xMargin - _mouseX.Value)
                            / 60);

                        var start = GetSegmentStart(_hoverBall);
                        SetSegmentStart(_hoverBall, start - TimeSpan.FromSeconds(diff));
                        return;
                    }
                    if (_mouseX > ClientRectangle.Width - _xMargin) {
                        int diff = 60 * (30 * (_mouseX.Value - (ClientRectangle.Width - _xMargin))
                            / 60);
                        var start = GetSegmentStart(_hoverBall);
                        SetSegmentStart(_hoverBall, start + TimeSpan.FromSeconds(diff));
                        return;
                    }
                }
            }
        }
    }
}
