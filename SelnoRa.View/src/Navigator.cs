/*
 * Drives replay of track data with a WinForms timer: each tick moves the shared TrackDataList
 * forward or back by Interval times Speed milliseconds, or, in Live and Waiting modes, also polls
 * for live data. The constructor wires the passed buttons to step by point, tack or leg, and the
 * play button to TogglePlay, which starts or stops the timer, swaps the button image and raises
 * the started or stopped callbacks. Data, event and navigation changes from the list all lead to
 * UpdateTime, which refreshes the clock label, its tooltip, the elapsed-time label and the leg
 * buttons. When a replay reaches its end in auto-play, the next event name is queued and loaded on
 * the following tick.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Deriving from the Forms timer means OnTick runs on the UI thread, so it can update controls
    /// and the plotter directly.
    /// </summary>
    internal class Navigator : Timer
    {
        public delegate void NavigatorChanged();
        /// <summary>
        /// Multicast backing fields for the three events below; each stays null until a handler is
        /// added, so every raise checks for null first.
        /// </summary>
        private NavigatorChanged _navigatorStarted;
        private NavigatorChanged _navigatorStopped;
        private NavigatorChanged _navigatorSpeedChanged;
        private ToolTip _ttAction = new ToolTip();
        private TrackDataList _tdList;
        private TrackPlotter _trackPlotter;
        private TrackLibrarian _trackLibrarian;

        /// <summary>
        /// Speed is clamped to plus or minus this value; negative speeds replay backwards in
        /// OnTick.
        /// </summary>
        private const int _maxSpeed = 99;
        /// <summary>
        /// Tick period in milliseconds. Each tick moves the replay by this times Speed, so at the
        /// default speed of 4 one tick advances one second of track time, four times real time.
        /// </summary>
        private const int _timerInterval = 250;

        public event NavigatorChanged StartedEvent
        {
            add { _navigatorStarted += value; }
            remove { _navigatorStarted -= value; }
        }
        public event NavigatorChanged StoppedEvent
        {
            add { _navigatorStopped += value; }
            remove { _navigatorStopped -= value; }
        }
        public event NavigatorChanged SpeedChangedEvent
        {
            add { _navigatorSpeedChanged += value; }
            remove { _navigatorSpeedChanged -= value; }
        }

        public Navigator(SelnoRa.Model.TrackDataList trackDataList,
                         TrackPlotter trackPlotter, TrackLibrarian trackLibrarian,
                         Button btPlotAction, Button btPtL, Button btPtR, Button btTackL, Button btTackR, Button btLegL, Button btLegR,
                         Label lbTimeOfDay, ToolTip ttTimeOfDay, Label lbTime)
        {
            _tdList = trackDataList;
            _trackPlotter = trackPlotter;
            _trackLibrarian = trackLibrarian;
            
            // Data and current-track changes go straight to UpdateTime, and event and navigation
            // changes end there too, so the labels follow every change of position.
            _tdList.TrackDataChangedEvent += UpdateTime;
            _tdList.CurrentTrackDataChangedEvent += UpdateTime;
            _tdList.EventDataChangedEvent += HandleEventDataChanged;
            _tdList.TrackNavigationEvent += HandleTrackNavigation;

            // Only the play button and the leg buttons are kept, because SetActionPlay and
            // SetActionPause restyle the play button and UpdateTime enables or disables the leg
            // buttons.
            _btPlotAction = btPlotAction;
            _btPlotAction.Click += btPlotAction_Click;

            btPtL.Click += btPtL_Click;
            btPtR.Click += btPtR_Click;
            btTackL.Click += btTackL_Click;
            btTackR.Click += btTackR_Click;
            _btLegL = btLegL;
            _btLegL.Click += btLegL_Click;
            _btLegR = btLegR;
            _btLegR.Click += btLegR_Click;

            _lbTimeOfDay = lbTimeOfDay;
            _ttTimeOfDay = ttTimeOfDay;
            _lbTime = lbTime;
            // Fills the labels and tooltip once now, so they are not blank until the first change
            // event.
            UpdateTime();

            // Starts in the Play state, meaning the button offers to start; the timer itself stays
            // disabled until TogglePlay or StartTempPlay calls Start.
            SetActionPlay();

            Interval = _timerInterval;
        }

        #region Public Members

        public enum PlayMode { Slow, Normal, Waiting, Live, Free };

        /// <summary>
        /// The action shown is Pause only while the timer runs after TogglePlay, so this reads true
        /// during replay.
        /// </summary>
        public bool Playing { get { return _plotAction == PlotAction.Pause; } }

        /// <summary>
        /// The getter reports 0 while the timer is stopped and 1 in Live mode, whatever is stored.
        /// The setter clamps to plus or minus 99 and raises SpeedChangedEvent only when the stored
        /// value actually changes, so setting 150 twice stores 99 and raises the event at most
        /// once.
        /// </summary>
        public int Speed
        {
            get
            {
                if (!this.Enabled) return 0;
                if (_playMode == PlayMode.Live) return 1;
                return _speed;
            }
            set
            {
                if (_speed != value)
                {
                    int newSpeed = value;
                    if (newSpeed > _maxSpeed) newSpeed = _maxSpeed;
                    else if (newSpeed < -_maxSpeed) newSpeed = -_maxSpeed;
                    if (newSpeed != _speed)
                    {
                        _speed = newSpeed;
                        if (_navigatorSpeedChanged != null) _navigatorSpeedChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Once in Waiting or Live, only Live, Free or Waiting are accepted, so a request for
        /// Normal or Slow is ignored. Free has no case below and only changes the mode.
        /// </summary>
        public PlayMode PlaySpeedMode
        {
            get { return _playMode; }
            set
            {
                if (_playMode == value) return;
                if (_playMode == PlayMode.Waiting || _playMode == PlayMode.Live)
                    if (value != PlayMode.Live && value != PlayMode.Free && value != PlayMode.Waiting) return;

                _playMode = value;
                switch (_playMode)
                {
                    case PlayMode.Normal:
                        Speed = Settings.NormalReplaySpeed;
                        return;
                    case PlayMode.Slow:
                        Speed = Settings.SlowReplaySpeed;
                        return;
                    case PlayMode.Waiting:
                        // In the Play state the click starts the timer, so Waiting mode can poll
                        // for live data on each tick.
                        if (_plotAction == PlotAction.Play) btPlotAction_Click(this, null);
                        return;
                    case PlayMode.Live:
                        // Asks for data at once and resets the poll counter, so OnTick waits a
                        // full Settings.UpdateInterval before asking again.
                        _tdList.RequestLiveUpdate();
                        _updateElapsed = TimeSpan.FromSeconds(0);
                        if (_plotAction == PlotAction.Play) btPlotAction_Click(this, null);
                        return;
                }
            }
        }

        public int MaxSpeed { get { return _maxSpeed; } }

        /// <summary>
        /// Saves the current speed so StopTempPlay can restore it. It neither changes the button
        /// state nor raises StartedEvent, and a second call before StopTempPlay saves the temporary
        /// speed over the first.
        /// </summary>
        public void StartTempPlay(int speed)
        {
            _saveSpeed = _speed;
            Speed = speed;
            Start();
        }

        public void StopTempPlay()
        {
            Stop();
            Speed = _saveSpeed;
        }

        /// <summary>
        /// A null event means the machine's clock. An Etc/ zone is shown as a UTC offset: -210
        /// minutes gives UTC-3:30 and 120 gives UTC+2. Other zone ids use the text after the last
        /// slash with underscores as spaces, so America/New_York becomes New York time.
        /// </summary>
        private void SetTimeOfDayTip(EventData raceZoneEvent)
        {
            string zone;
            if (raceZoneEvent == null) zone = "this computer's time zone";
            else if (raceZoneEvent.TimeZone.StartsWith("Etc/"))
            {
                TimeSpan utcOffset = TimeSpan.FromMinutes(raceZoneEvent.UtcOffsetMin);
                string sign = (utcOffset < TimeSpan.Zero ? "-" : "+");
                TimeSpan utcAbs = utcOffset.Duration();
                zone = "UTC" + sign + (utcAbs.Minutes == 0 ? utcAbs.Hours.ToString() : utcAbs.Hours + ":" + utcAbs.Minutes.ToString("00"));
            }
            else
            {
                string s = raceZoneEvent.TimeZone;
                string place = s.Substring(s.LastIndexOf('/') + 1).Replace('_', ' ');
                zone = place + " time";
            }

            string tip = "Time of day (" + zone + ")";
            // The tooltip is set only when its text changes, since UpdateTime runs on every
            // navigation step.
            if (tip != _timeOfDayTip)
            {
                _timeOfDayTip = tip;
                _ttTimeOfDay.SetToolTip(_lbTimeOfDay, tip);
            }
        }

        /// <summary>
        /// The clock time is the current record's UTC plus the interval into it. It is shifted by
        /// the event's offset when the event has a time zone, otherwise converted to the machine's
        /// local time.
        /// </summary>
        private void UpdateTime()
        {
            Track ct = _tdList.CurrentTrack;
            EventData raceZoneEvent = _tdList.EventData;

            bool zoned = raceZoneEvent != null && raceZoneEvent.HasTimeZone;
            SetTimeOfDayTip(zoned ? raceZoneEvent : null);

            if (ct != null)
            {
                DateTime utc = ct.CurrentRecord.utc + ct.CurrentInterval;
                DateTime local = zoned ? utc.AddMinutes(raceZoneEvent.UtcOffsetMin) : utc.ToLocalTime();
                _lbTimeOfDay.Text = local.ToString("ddd d MMM") + "\n" + local.ToString("h:mmtt");
            }
            else _lbTimeOfDay.Text = "";

            // Without an event, elapsed time counts from the track's first record and the leg
            // buttons are disabled. With one, it counts from the event start plus this trackee's
            // start offset, and the leg buttons follow whether the track has legs.
            TimeSpan intervalTime = TimeSpan.FromSeconds(0);
            if (raceZoneEvent == null || ct == null)
            {
                if (ct != null)
                {
                    LogRecord rec = ct.CurrentRecord;
                    intervalTime = rec.utc + ct.CurrentInterval - ct[ct.FirstIndex].utc;
                }
                _btLegL.Enabled = false;
                _btLegR.Enabled = false;
            }
            else
            {
                DateTime startTime = raceZoneEvent.StartTime + TimeSpan.FromSeconds(_tdList.Current.Trackee.StartOffsetSeconds);
                intervalTime = ct.CurrentRecord.utc + ct.CurrentInterval - startTime;
                if (ct.Legs.Count == 0)
                {
                    _btLegL.Enabled = false;
                    _btLegR.Enabled = false;
                }
                else
                {
                    _btLegL.Enabled = true;
                    _btLegR.Enabled = true;
                }
            }

            _lbTime.Text = DateUtils.ShortStringFromInterval(intervalTime, true);
            // Negative elapsed time, before the start, shows in light pink; 30 seconds before the
            // gun reads as a pink negative value.
            _lbTime.ForeColor = intervalTime.TotalSeconds < 0 ? System.Drawing.Color.LightPink : System.Drawing.Color.White;
        }

        private void SetActionPlay()
        {
            _plotAction = PlotAction.Play;
            _btPlotAction.BackgroundImage = SelnoRa.View.Properties.Resources.Play;
            _ttAction.SetToolTip(_btPlotAction, "Start replay from the current time");
        }

        private void SetActionPause()
        {
            _plotAction = PlotAction.Pause;
            _btPlotAction.BackgroundImage = SelnoRa.View.Properties.Resources.Pause;
            _ttAction.SetToolTip(_btPlotAction, "Stop replay");
        }

        private void btLegL_Click(object sender, EventArgs e) { _tdList.PrevLeg(); }

        private void btTackL_Click(object sender, EventArgs e) { _tdList.PrevTack(); }

        private void btPtL_Click(object sender, EventArgs e) { _tdList.PrevPoint(); }

        private void btPtR_Click(object sender, EventArgs e) { _tdList.NextPoint(); }

        private void btTackR_Click(object sender, EventArgs e) { _tdList.NextTack(); }

        private void btLegR_Click(object sender, EventArgs e) { _tdList.NextLeg(); }

        private void btPlotAction_Click(object sender, EventArgs e) { TogglePlay(); }

        /// <summary>
        /// Does nothing while the live status is Active with no active tracks. Starting keeps the
        /// computer awake and stopping allows sleep again. Stopping in Live mode sets the field
        /// straight to Free, bypassing PlaySpeedMode, so Speed is not reset.
        /// </summary>
        public void TogglePlay()
        {
            if (_tdList != null)
            {
                if (_tdList.Status != TrackDataList.LiveStatus.Active || _tdList.ActiveCount != 0)
                {
                    switch (_plotAction)
                    {
                        case PlotAction.Play:
                            Start();
                            SleepUtil.PreventSleep();
                            SetActionPause();
                            if (_navigatorStarted != null) _navigatorStarted();
                            break;
                        case PlotAction.Pause:
                            Stop();
                            SleepUtil.AllowSleep();
                            SetActionPlay();
                            if (_playMode == PlayMode.Live) _playMode = PlayMode.Free;
                            if (_navigatorStopped != null) _navigatorStopped();
                            break;
                    }
                }
            }
        }

        #endregion

        #region Internal Members

        /// <summary>
        /// Names the action the button offers next: Play while stopped, Pause while running.
        /// </summary>
        private enum PlotAction { Play, Pause };

        private int _speed = 4;
        private int _saveSpeed;
        private PlotAction _plotAction;
        private PlayMode _playMode = PlayMode.Normal;
        private string _timeOfDayTip;

        /// <summary>
        /// Adds up replay time in Live and Waiting modes until it exceeds Settings.UpdateInterval,
        /// which triggers RequestLiveUpdate and a reset to zero.
        /// </summary>
        private TimeSpan _updateElapsed = TimeSpan.FromSeconds(0);
        /// <summary>
        /// The lag seen on the previous live tick, used to tell whether the lag is growing.
        /// </summary>
        private TimeSpan _lag = TimeSpan.FromSeconds(0);

        /// <summary>
        /// An event name queued when a replay ends in auto-play. While it is non-empty, the next
        /// tick loads it instead of advancing.
        /// </summary>
        private string _nextEvent = string.Empty;
        private Label _lbTimeOfDay;
        private ToolTip _ttTimeOfDay;
        private Label _lbTime;
        private Button _btPlotAction;
        private Button _btLegL;
        private Button _btLegR;

        #endregion

        protected override void OnTick(EventArgs e)
        {
            base.OnTick(e);
            if (!string.IsNullOrEmpty(_nextEvent))
            {
                _trackLibrarian.LoadEvent(_tdList, _nextEvent);
                _nextEvent = string.Empty;
                _trackPlotter.ShowText(string.Empty);
            }
            else
            {
                // In Live mode Speed reads 1, so the step is one tick of real time, 250 ms.
                TimeSpan interval = TimeSpan.FromMilliseconds(Interval * Speed);
                if (_playMode == PlayMode.Live)
                {
                    _updateElapsed += interval;
                    if (_updateElapsed > Settings.UpdateInterval)
                    {
                        _tdList.RequestLiveUpdate();
                        _updateElapsed = TimeSpan.FromSeconds(0);
                    }

                    Track cTrack = _tdList.CurrentTrack;
                    if (cTrack != null)
                    {
                        // Lag is how far the shown position trails the newest received time. If
                        // Settings.UpdateWindow were 60 s, a lag of 70 s would fail the first test
                        // and set the step to 10 s, pulling the position back to the window edge.
                        TimeSpan lag = _tdList.LastUtc - cTrack.CurrentUtc;

                        // when the lag gets bigger throttle back to favor smooth animation
                        // when it gets smaller speed up to favor accurate movement
                        if (lag > _lag && Settings.UpdateWindow - lag > TimeSpan.FromSeconds(10)) interval -= TimeSpan.FromSeconds(1);
                        else if (lag > Settings.UpdateWindow) interval = lag - Settings.UpdateWindow;

                        _lag = lag;
                    }
                    _tdList.NextInterval(interval);
                }
                else
                {
                    // Waiting mode only polls for live data and leaves the position where it is.
                    if (_playMode == PlayMode.Waiting)
                    {
                        _updateElapsed += interval;
                        if (_updateElapsed > Settings.UpdateInterval)
                        {
                            _tdList.RequestLiveUpdate();
                            _updateElapsed = TimeSpan.FromSeconds(0);
                        }
                    }
                    else if (_speed > 0)
                    {
                        // A false result from NextInterval is treated as the end of the track,
                        // which leads either to queuing the next auto-play event or to rewinding
                        // to the first record.
                        if (!_tdList.NextInterval(interval))
                        {
                            // auto play the next event
                            if (_trackPlotter.AutoPlayMode == TrackPlotter.PlayMode.Auto && _trackLibrarian.hasAutoPlayList)
                            {
                                _nextEvent = _trackLibrarian.GetNextAutoPlayEventName(_tdList);
                                _trackPlotter.ShowText("Loading: " + System.IO.Path.GetFileName(_nextEvent));
                                // The list is cleared now and the queued event is loaded on the
                                // next tick, so the Loading text shows for one tick.
                                _tdList.Clear(0, "");
                            }
                            else
                            {
                                // rewind
                                Track ct = _tdList.CurrentTrack;
                                if (ct != null) ct.Navigate(ct.FirstIndex);
                            }
                        }
                    }
                    else if (_speed < 0) _tdList.PrevInterval(interval);
                }
            }
        }

        /// <summary>
        /// A change of event data while replay runs stops the timer and resets the button, unless
        /// the plotter is in auto-play, so auto-loaded events keep playing. This stop raises no
        /// StoppedEvent and leaves sleep settings alone.
        /// </summary>
        private void HandleEventDataChanged()
        {
            if (_plotAction == PlotAction.Pause && _trackPlotter.AutoPlayMode != TrackPlotter.PlayMode.Auto) // not plotter playing
            {
                Stop();
                SetActionPlay();
            }
            UpdateTime();
        }

        private void HandleTrackNavigation(TrackData trackData, int oldIndex, int oldLeg, int oldTack, int newLeg, int newTack)
        {
            UpdateTime();
        }
    }
}
