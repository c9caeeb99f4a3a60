/*
 * A Windows Forms panel that draws one or two charts of the current track and moves the track's
 * position when the user clicks or drags with the left mouse button. Initialise must run first. It
 * subscribes to the track list's events, stores the Y-axis panel and builds the charts, and until
 * it has run Populate and OnPaint return early. Populate rebuilds the chart pair through
 * Chart.CreateCharts and passes it to the axis panel. OnPaint draws the charts stacked or alone,
 * across a fixed 2000-pixel scrolling width in stretch mode, and re-centres on the current time
 * when an outside navigation asks for it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View
{
    class ChartPanel : Panel
    {
        private System.ComponentModel.Container components = null;

        private Model.TrackDataList _tdList;
        /// <summary>
        /// Chart 1 starts as VMG, and chart 2 starts at the enum's default value until a type is
        /// set.
        /// </summary>
        private Model.Chart.ChartType _chart1Type = Chart.ChartType.VMG;
        private Model.Chart.ChartType _chart2Type;
        private Model.Chart _chart1;
        private Model.Chart _chart2;
        private ChartAxisPanel _chartYAxisPanel;
        private bool _leftMouseDown;
        private bool _stretchMode;
        /// <summary>
        /// Virtual drawing width in pixels for stretch mode: the charts are laid out across this
        /// width and the visible client area scrolls over it.
        /// </summary>
        private readonly int _stretchWidth = 2000;
        /// <summary>
        /// Asks the next paint to scroll so the current time sits in the middle of the view; it is
        /// cleared after one centring.
        /// </summary>
        private bool _centerScroll;
        /// <summary>
        /// True only while NavigateX calls track.Navigate, so the navigation handler can tell a
        /// click in this panel from navigation started elsewhere.
        /// </summary>
        private bool _selfNavigation;

        public ChartPanel()
        {
            InitializeComponent();

        }

        public void Initialise(TrackDataList trackDataList, ChartAxisPanel chartYAxisPanel )
        {
            _tdList = trackDataList;

            // The three data-change events share one handler that rebuilds the charts, while
            // navigation has its own handler.
            _tdList.TrackDataChangedEvent += new Model.TrackDataList.TrackDataChanged(HandleTrackDataChanged);
            _tdList.ActiveTrackDataChangedEvent += new Model.TrackDataList.TrackDataChanged(HandleTrackDataChanged);
            _tdList.CurrentTrackDataChangedEvent += new Model.TrackDataList.TrackDataChanged(HandleTrackDataChanged);
            _tdList.TrackNavigationEvent += new Model.TrackData.TrackNavigation(HandleTrackNavigation);
            _chartYAxisPanel = chartYAxisPanel;

            // With these styles the control paints everything itself into a double buffer, which
            // avoids flicker while scrolling and dragging.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // The charts are built now, because the subscribed events only fire once the data
            // changes.
            Populate();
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

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        public void SetColors(Color backColor, Color foreColor)
        {
            this.BackColor = backColor;
            this.ForeColor = foreColor;

            _chartYAxisPanel.BackColor = backColor;
            _chartYAxisPanel.ForeColor = foreColor;

        }

        public Model.Chart.ChartType PlotChart1Type
        {
            get
            {
                return _chart1Type;
            }
            set
            {
                _chart1Type = value;

                // The two charts are kept different: picking for chart 1 the type chart 2 already
                // shows clears chart 2 to None. Setting chart 2 does no such check.
                if ( _chart2Type == _chart1Type )
                {
                    _chart2Type = Chart.ChartType.None;
                }

                Populate();
            }

        }

        public Model.Chart.ChartType PlotChart2Type
        {
            get
            {
                return _chart2Type;
            }
            set
            {
                _chart2Type = value;

                Populate();
            }
        }

        public void Populate()
        {
            if (_tdList == null)
            {
                return;
            }
            // Both charts are cleared first, so a hidden panel ends up with no charts and paints
            // nothing until Populate runs again while visible.
            _chart1 = null;
            _chart2 = null;

            if (this.Visible)
            {
                Chart.CreateCharts(_tdList, _chart1Type, _chart2Type, out _chart1, out _chart2 );
                Invalidate();

                // The axis panel gets the same chart pair, so its scales match what this panel
                // draws.
                _chartYAxisPanel.SetCharts(_chart1, _chart2);
            }
        }

        public bool StretchMode
        {
            get
            {
                return _stretchMode;
            }
            set
            {
                _stretchMode = value;

                if ( _stretchMode )
                {
                    this.AutoScroll = true;
                    this.AutoScrollMargin = new Size(0, 0);

                    HorizontalScroll.Minimum = 0;
                    // This maximum is provisional, because OnPaint later sets it to the full
                    // stretch width.
                    HorizontalScroll.Maximum = _stretchWidth - this.ClientRectangle.Width;
                    HorizontalScroll.SmallChange = 1;
                    HorizontalScroll.LargeChange = 200;
                    HorizontalScroll.Value = 0;

                    // Turning stretch mode on asks the next paint to centre the view on the
                    // current time.
                    _centerScroll = true;
                }
                else
                {
                    this.AutoScroll = false;
                }

                Invalidate();
            }
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);

            // A resize rebuilds the charts, which also recovers from a Populate call made while
            // the panel was hidden.
            Populate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (_tdList == null)
            {
                return;
            }
            Track track = _tdList.CurrentTrack;
            if (track == null)
            {
                return;
            }
            // The time that is drawn as current is the UTC of the current record plus the track's
            // current interval.
            DateTime atTime = track.CurrentRecord.utc + track.CurrentInterval;

            int scrollViewWidth = ClientRectangle.Width;
            int scrollOffset = 0;

            if ( _stretchMode)
            {
                // If the client area is already 2000 pixels wide or more, nothing scrolls and the
                // charts are drawn at client width.
                int viewArea = _stretchWidth - this.ClientRectangle.Width;

                if ( viewArea <= 0)
                {
                    this.AutoScroll = false;
                }
                else
                {
                    this.AutoScroll = true;
                    this.AutoScrollMinSize = new Size(_stretchWidth, this.ClientRectangle.Height);
                    this.SetAutoScrollMargin(0, 0);
                    this.HorizontalScroll.Minimum = 0;
                    this.HorizontalScroll.Maximum = _stretchWidth;

                    if (_centerScroll && _chart1 != null && _tdList != null && _tdList.CurrentTrack != null)
                    {
                        
                        // Maps the current time onto the 2000-pixel width, then subtracts half the
                        // view. Example: a chart from 0 to 100 s, a current time of 25 s and an
                        // 800-pixel view give 2000 × 0.25 − 400 = 100, so 500 px lands in the
                        // middle of the view.
                        int centerX = (int)(_stretchWidth * (atTime - _chart1.MinTime).TotalMilliseconds / (_chart1.MaxTime - _chart1.MinTime).TotalMilliseconds )- this.ClientRectangle.Width/2;

                        // The offset is clamped to the scroll range, because the start and end of
                        // the track can't be centred.
                        if ( centerX < 0)
                        {
                            this.HorizontalScroll.Value = 0;
                        }
                        else if (centerX > this.HorizontalScroll.Maximum )
                        {
                            this.HorizontalScroll.Value = this.HorizontalScroll.Maximum;
                        }
                        else
                        {
                            this.HorizontalScroll.Value = centerX;
                        }
                        _centerScroll = false;
                    }
                    else if ( this.HorizontalScroll.Value > this.HorizontalScroll.Maximum)
                    {
                        this.HorizontalScroll.Value = this.HorizontalScroll.Maximum;
                    }
                    // The charts are then drawn across the full stretch width, shifted left by the
                    // scroll value.
                    scrollViewWidth = _stretchWidth;
                    scrollOffset = this.HorizontalScroll.Value;
                }

            }

            if (_chart1 != null && _chart2 != null)
            {
                int spaceBetween = 5;
                // Example: a client height of 405 gives two 200-pixel charts with a 5-pixel gap.
                // The second chart reuses the same rectangle and is moved down 205 pixels by the
                // transform.
                int halfHeight = (ClientRectangle.Height - spaceBetween) / 2;
                Rectangle halfClientRectangle = new Rectangle(0, 0, ClientRectangle.Width, halfHeight);

                ChartPlotter.Draw(_chart1, e.Graphics, halfClientRectangle, atTime, this.ForeColor, scrollOffset, scrollViewWidth);

                e.Graphics.TranslateTransform(0, halfHeight + spaceBetween);

                ChartPlotter.Draw(_chart2, e.Graphics, halfClientRectangle, atTime, this.ForeColor, scrollOffset, scrollViewWidth);

                // The transform is reset so that later drawing on this Graphics is not offset.
                e.Graphics.ResetTransform();

                // The axis panel is repainted after each chart draw so it stays in step with the
                // charts.
                _chartYAxisPanel.Invalidate();
            }
            else if (_chart1 != null)
            {
                ChartPlotter.Draw(_chart1, e.Graphics, this.ClientRectangle, atTime, this.ForeColor, scrollOffset, scrollViewWidth);
                _chartYAxisPanel.Invalidate();
            }
            else if (_chart2 != null)
            {
                ChartPlotter.Draw(_chart2, e.Graphics, ClientRectangle, atTime, this.ForeColor, scrollOffset, scrollViewWidth);
                _chartYAxisPanel.Invalidate();
            }

        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);

            // Painting reads HorizontalScroll.Value as its offset, so the new value is stored and
            // a repaint is requested.
            HorizontalScroll.Value = se.NewValue;

            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left)
            {
                // While this flag is set, mouse moves navigate, which turns a drag into continuous
                // navigation.
                _leftMouseDown = true;
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

             if (e.Button == MouseButtons.Left)
             {
                 _leftMouseDown = false;
             }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            if (e.Button == MouseButtons.Left)
            {
                // A single left click moves the track to the time under the cursor.
                NavigateX(e.X);
            }

        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (_leftMouseDown)
            {
                NavigateX(e.X);
            }
        }

        /// <summary>
        /// Chart 1 turns the x coordinate into a millisecond offset, which is added to the UTC of
        /// the record just after the leg start. The nearest point at that time becomes the new
        /// position.
        /// </summary>
        void NavigateX( int x )
        {
            if (_chart1 == null)
            {
                return;
            }

            int timeAtX = _chart1.GetTimeMs(x);

            Track track = _tdList.CurrentTrack;
            if (track != null)
            {
                TimeSpan ms = TimeSpan.FromMilliseconds(timeAtX);
                DateTime utc = track[track.LegStart + 1].utc + ms;
                int position = track.FindPointAtTime(utc);

                // The position is clamped so that navigation never goes before the first record of
                // the leg.
                if (position < track.LegStart + 1)
                {
                    position = track.LegStart + 1;
                }
                
                // The flag is set around Navigate so that a navigation event raised during this
                // call does not ask for re-centring, and the view stays where the user clicked.
                _selfNavigation = true;
                track.Navigate(position);
                _selfNavigation = false;
            }

        }

        void HandleTrackDataChanged()
        {
            Populate();
        }

        void HandleTrackNavigation(TrackData trackData, int oldIndex, int oldLeg, int oldTack, int newLeg, int newTack)
        {
            // Navigation started outside this panel re-centres the view on the next paint.
            if (!_selfNavigation)
            {
                _centerScroll = true;
            }

            // A change of leg rebuilds the charts. Otherwise a repaint is enough to redraw them at
            // the new current time.
            if (newLeg != oldLeg)
            {
                Populate();
                return;
            }
            Invalidate();

        }
    }
}
