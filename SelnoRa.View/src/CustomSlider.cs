/*
 * A custom-drawn horizontal slider control whose painting and mouse handling both switch on
 * SliderMode. Slider and SpeedGauge map positions to values on a squared scale, Throttle uses a
 * signed squared scale centred on the rail, and Discrete snaps to whole steps with tick marks.
 * OnPaint picks a drawing routine that also recomputes the rail width _width. The mouse and wheel
 * handlers turn pointer x positions into values through OffsetToValue, using the width from the
 * last paint. Setting Value clamps it, repaints and raises SliderValueChangedEvent. Subclasses
 * override Value, Start and Stop to route the value elsewhere.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SelnoRa.View
{
    /// <summary>
    /// Custom slider - base class for throttle and plotmode controls
    /// </summary>
    class CustomSlider : System.Windows.Forms.Control
    {
        private System.ComponentModel.Container components;

        /// <summary>
        /// Left inset of the rail; the rail starts at this x, and OffsetToValue clamps pointer
        /// positions so they start no further left.
        /// </summary>
        private int _lMargin = 10;
        /// <summary>
        /// Top of the rail in pixels; the ball is drawn 4 pixels above it, so a 16-pixel ball
        /// centres on the 8-pixel rail.
        /// </summary>
        private int _vMargin = 8;
        /// <summary>
        /// Rail length in pixels, overwritten by whichever draw routine ran last; OffsetToValue and
        /// ValueToOffset read it, so mouse mapping follows the most recent paint.
        /// </summary>
        private int _width = 60;

        /// <summary>
        /// Starts at 10, so the constructor's assignment of 0 is not skipped by the setter's
        /// equality check.
        /// </summary>
        private double _value = 10;

        /// <summary>
        /// True from a left press over the control until the matching release; it drives drag
        /// tracking, the pressed ball shading and Started.
        /// </summary>
        private bool _leftMouseDown;
        private bool _mouseHover; // mouse is hovering over this control

        /// <summary>
        /// Raised by the base Value setter on a change and again by each mouse handler after it
        /// sets Value.
        /// </summary>
        public event EventHandler SliderValueChangedEvent;

        private ToolTip _toolTip = new ToolTip();

        #region Subclass using

        /// <summary>
        /// SpeedGauge and Throttle also change what OnPaint draws; Discrete is drawn as a slider
        /// with ticks.
        /// </summary>
        public enum Mode { Slider, Throttle, SpeedGauge, Discrete };
        public Mode SliderMode { get; set; }

        public double Min { get; set; }

        public double Max { get; set; }

        /// <summary>
        /// The base stores the value in _value; subclasses that override this keep it elsewhere,
        /// and then this clamping and event do not apply.
        /// </summary>
        public virtual double Value
        {
            get
            {
                return _value;
            }
            set
            {
                // An unchanged value returns before the repaint and the event.
                if (_value == value)
                {
                    return;
                }

                // Throttle mode clamps symmetrically to [-Max, Max] and ignores Min; with Max 50,
                // 80 becomes 50 and -80 becomes -50.
                if (this.SliderMode == Mode.Throttle)
                {
                    if (value > this.Max)
                    {
                        _value = this.Max;
                    }
                    else if (value < -this.Max)
                    {
                        _value = -this.Max;
                    }
                    else
                    {
                        _value = value;
                    }
                }
                else
                {
                    // Other modes clamp to [Min, Max].
                    if (value > this.Max)
                    {
                        _value = this.Max;
                    }
                    else if (value < this.Min)
                    {
                        _value = this.Min;
                    }
                    else
                    {
                        _value = value;
                    }
                }

                Invalidate();

                if (SliderValueChangedEvent != null)
                {
                    SliderValueChangedEvent(this, new EventArgs());
                }
            }
        }

        public string Units { get; set; }

        /// <summary>
        /// Write-only; each assignment replaces this control's text on its ToolTip component.
        /// </summary>
        public string ToolTip
        {
            set
            {
                _toolTip.SetToolTip(this, value);
            }
        }

        /// <summary>
        /// Run by the mouse handlers only in Throttle mode, Start on a left press and Stop on the
        /// release; both are empty here.
        /// </summary>
        protected virtual void Start()
        {
        }

        protected virtual void Stop()
        {
        }

        protected bool Started
        {
            get
            {
                return this.SliderMode == Mode.Throttle && _leftMouseDown;
            }
        }

        #endregion
        #region Life Cycle

        public CustomSlider()
        {
            SliderMode = Mode.Slider;
            Min = 0;
            Max = 50;
            Units = "";
            // Value is virtual, so this runs a subclass override before that subclass's
            // constructor body, while its fields still hold their defaults.
            Value = 0;

            InitializeComponent();

            // Enable double buffering and optimize flicker :
            this.SetStyle(ControlStyles.UserPaint |
                          ControlStyles.ResizeRedraw |
                          ControlStyles.AllPaintingInWmPaint |
                          ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// With the default 80-pixel width, DrawSlider computes _width as 80 - 20 = 60.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            Size = new Size(80, 30);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
        #region Implementation

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            Color backColor = this.BackColor;
            using (SolidBrush backBrush = new SolidBrush(backColor))
            {
                // Only the invalidated clip area is cleared; ResizeRedraw makes a resize
                // invalidate the whole control.
                e.Graphics.FillRectangle(backBrush, e.ClipRectangle);
            }

            // Discrete falls through to DrawSlider, which adds its tick marks.
            if (this.SliderMode == Mode.SpeedGauge)
            {
                DrawSpeedGauge(e.Graphics);
            }
            else if (this.SliderMode == Mode.Throttle)
            {
                DrawThrottle(e.Graphics);
            }
            else
            {
                DrawSlider(e.Graphics);
            }
        }

        private void DrawThrottle(Graphics graphics)
        {
            // Both ends reserve _lMargin; the rail is split at its midpoint into a dim half for
            // negative values and a lighter half for positive ones.
            this._width = this.ClientRectangle.Width - (_lMargin + _lMargin);

            // Widths outside 1..1000 skip drawing but leave _width at that value for the mouse
            // mapping.
            if (this._width <= 0 || this._width > 1000)
            {
                return;
            }

            // draw throttle ball sliding rail
            int lineWidth = this._width / 2;
            int lineHeight = 8;
            graphics.FillRectangle(Brushes.DimGray, _lMargin, _vMargin, lineWidth, lineHeight);
            // End caps are 8-pixel circles centred on each rail end.
            graphics.FillEllipse(Brushes.DimGray, _lMargin - lineHeight / 2, _vMargin, lineHeight, lineHeight);

            graphics.FillRectangle(Brushes.DarkGray, _lMargin + lineWidth, _vMargin, lineWidth, lineHeight);
            graphics.FillEllipse(Brushes.DarkGray, _lMargin + _width - lineHeight / 2, _vMargin, lineHeight, lineHeight);

            // draw throttle ball
            DrawSliderBall(graphics, lineHeight, _vMargin);

            // Slider label
            graphics.DrawString("Throttle", Font, Brushes.Black, _lMargin+8, lineHeight+_vMargin+4);
        }

        private void DrawSpeedGauge(Graphics graphics)
        {
            int margin = 30;
            // Reserves 30 pixels on the right for the numeric readout drawn past the rail's end.
            this._width = this.ClientRectangle.Width - (_lMargin + margin);

            if (this._width <= 0 || this._width > 1000)
            {
                return;
            }

            // draw slider sliding rail
            int lineHeight = 8;
            graphics.FillRectangle(Brushes.DarkGray, _lMargin, _vMargin, this._width, lineHeight);
            graphics.FillEllipse(Brushes.DarkGray, _lMargin - lineHeight / 2, _vMargin, lineHeight, lineHeight);
            graphics.FillEllipse(Brushes.DarkGray, _lMargin + this._width - lineHeight / 2, _vMargin, lineHeight, lineHeight);

            // draw slider ball
            DrawSliderBall(graphics, lineHeight, _vMargin);

            // The value is shown with no decimals followed by Units, e.g. 12 and "x" give "12x".
            graphics.DrawString(Value.ToString("F0") + this.Units, Font, Brushes.Black, _lMargin + this._width+3, this._vMargin-3);

            // Labels longer than 10 characters start at the margin, shorter ones 8 pixels further
            // in.
            int offset = _lMargin + (Text.Length > 10 ? 0 : 8);
            graphics.DrawString(Text, Font, Brushes.Black, offset, lineHeight + _vMargin + 4);
        }

        private void DrawSlider(Graphics graphics)
        {
            this._width = this.ClientRectangle.Width - (_lMargin + _lMargin);

            if (this._width <= 0 || this._width > 1000)
            {
                return;
            }

            // draw slider sliding rail
            int lineHeight = 8;
            graphics.FillRectangle(Brushes.DarkGray, _lMargin, _vMargin, this._width, lineHeight);
            graphics.FillEllipse(Brushes.DarkGray, _lMargin - lineHeight / 2, _vMargin, lineHeight, lineHeight);
            graphics.FillEllipse(Brushes.DarkGray, _lMargin + this._width - lineHeight / 2, _vMargin, lineHeight, lineHeight);

            if (SliderMode == Mode.Discrete)
            {
                using (Pen pen = new Pen(Brushes.DarkGray, 0.5f))
                {
                    // One tick per integer from 0 to Max, placed by ValueToOffset; with Max 4 and
                    // a 60-pixel rail, ticks fall at x 10, 25, 40, 55 and 70.
                    for (int i = 0; i <= (int)Max; i++)
                    {
                        int x = ValueToOffset(i);
                        graphics.DrawLine(pen, x, lineHeight + _vMargin, x, lineHeight + _vMargin + 5);
                    }
                }
            }

            // draw slider ball
            DrawSliderBall(graphics, lineHeight, _vMargin);

            // Slider label
            int offset = _lMargin + (Text.Length > 10 ? -3 : 5);
            // Labels over 10 characters start 3 pixels left of the margin, others 5 pixels right;
            // "Short Leader" (12 characters) starts at x 7.
            graphics.DrawString(Text, Font, Brushes.Black, offset, lineHeight + _vMargin + 4);
        }

        private void DrawSliderBall(Graphics graphics, int height, int vMargin)
        {
            int offset = ValueToOffset(Value);
            // radius = (8 + 8) / 2 = 8, so the 16-pixel ball with its top at 8 - 4 = 4 has its
            // centre at y 12, the middle of the rail spanning 8 to 16.
            int radius = (height + 8) / 2;
            int diameter = radius + radius;
            int left = offset - radius;
            int top = vMargin - 4;

            // fill moves the gradient's ends: 0 runs from IndianRed at the lower right to White at
            // the upper left, 2 pulls both ends 2 pixels inward while hovered, and diameter swaps
            // the ends while pressed.
            int fill = 0;
            if (_mouseHover)
            {
                if (_leftMouseDown)
                {
                    fill = diameter;
                }
                else
                {
                    fill = 2;
                }
            }

            // draw slider ball
            Point startPoint = new Point(left + diameter - fill, top + diameter - fill);
            Point endPoint = new Point(left + fill, top + fill);

            using (LinearGradientBrush concreteBrush = new LinearGradientBrush(startPoint, endPoint, Color.IndianRed, Color.White))
            {
                graphics.FillEllipse(concreteBrush, left, top, diameter, diameter);
            }
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            _mouseHover = true;
            // Taking focus lets the control receive mouse wheel input.
            Focus();
            Invalidate();
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            _mouseHover = false;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // A press counts only while the pointer is hovering.
            if (e.Button == MouseButtons.Left && _mouseHover)
            {
                // Start runs before Value is updated from the click position.
                if (this.SliderMode == Mode.Throttle)
                {
                    this.Start();
                }

                Value = OffsetToValue(e.X);

                if (!_leftMouseDown)
                {
                    _leftMouseDown = true;
                    Invalidate();
                }

                // Raised even when the setter skipped its own event because the value was
                // unchanged.
                if (SliderValueChangedEvent != null)
                {
                    SliderValueChangedEvent(this, new EventArgs());
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

            // Only a release ending a press that began over the control is handled; the release
            // position becomes the final value.
            if (e.Button == MouseButtons.Left && _leftMouseDown)
            {
				_leftMouseDown = false;
                Value = OffsetToValue(e.X);
                if (this.SliderMode == Mode.Throttle)
                {
                    this.Stop();
                }

				Invalidate();
                if (SliderValueChangedEvent != null)
                {
                    SliderValueChangedEvent(this, new EventArgs());
                }
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

            if (e.Button == MouseButtons.Left && _leftMouseDown)
            {
                // x beyond the rail is clamped to the rail ends by OffsetToValue.
                Value = OffsetToValue(e.X);
                if (SliderValueChangedEvent != null)
                {
                    SliderValueChangedEvent(this, new EventArgs());
                }
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            double newValue = Value;

            // Any positive or negative delta moves the value by exactly 1.
            if (e.Delta > 0)
            {
                newValue++;
            }
            else
            {
                newValue--;
            }

            // Clamped to [0, Max] here before the setter applies its mode-specific clamp.
            if (newValue < 0)
            {
                Value = 0;
            }
            else if (newValue > Max)
            {
                Value = Max;
            }
            else
            {
                Value = newValue;
            }
        }

        #endregion

		#region Helper Functions

		/// <summary>
		/// Uses the current _width, so the result depends on the last paint; x is first clamped to
		/// the rail.
		/// </summary>
		private double OffsetToValue(int offset)
        {
            if (offset < _lMargin)
            {
                offset = _lMargin;
            }
            else if (offset > _lMargin + _width)
            {
                offset = _lMargin + _width;
            }

			if (SliderMode == Mode.Throttle)
			{
				double width = this._width / 2;
				// Half-width w is 30 for a 60-pixel rail: centre x 40 gives 0, x 55 gives
				// (15·√50/30)² = 12.5, the right end gives 50 and the left end -50; value·|value|
				// keeps the sign.
				double value = (offset - (this._lMargin + width)) * System.Math.Sqrt(Max) / width;
				return value * Math.Abs(value);
			}
            else if (SliderMode == Mode.Discrete)
            {
                // With Max 4 and a 60-pixel rail, x 54 gives 44·4/60 = 2.93, floored to step 2.
                double fValue = (double)(offset - _lMargin) * Max / _width;
                return Min + Math.Floor(fValue);
            }
            else
            {
                // Squared scale: with Min 0, Max 50 and a 60-pixel rail, the midpoint x 40 gives
                // (30·√50/60)² = 12.5, a quarter of Max.
                double value = (double)(offset - _lMargin) * System.Math.Sqrt(Max) / _width;
                return Min + value * value;
            }
		}

        /// <summary>
        /// Inverse of OffsetToValue; returns the x of the ball's centre or a tick.
        /// </summary>
        private int ValueToOffset(double value)
        {
			if (SliderMode == Mode.Throttle)
            {
                double v = System.Math.Sqrt(Math.Abs(value));
                double width = this._width / 2;
				int sign = (value < 0) ? -1 : 1;
				// Value 12.5 with Max 50 and half-width 30 gives 10 + 30 + (int)(3.54·30/7.07) =
				// 55.
				return this._lMargin + (int) width + sign * (int) (v * width / System.Math.Sqrt(Max));
            }
            else if (SliderMode == Mode.Discrete)
            {
                // Values are floored to whole steps before scaling, matching OffsetToValue.
                return (int)(this._lMargin + Math.Floor(value - Min) * this._width / Max);
            }
            else           
            {
                // Min is used only as the offset from the rail's left end.
                double v = System.Math.Sqrt(Math.Abs(value - Min));
                return (int)(this._lMargin + v * this._width / System.Math.Sqrt(Max));
            }
        }

        #endregion
    }

}
