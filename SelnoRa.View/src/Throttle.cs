/*
 * A slider that drives a Navigator's playback speed. While playback is stopped it is a centred
 * Throttle whose press starts temporary play and whose release stops it. While playback runs it
 * becomes a SpeedGauge showing the speed. Value reads and writes the navigator's Speed rather than
 * a local field. Initialise subscribes to track list and navigator events, and the handlers
 * repaint and switch the mode and its Max.
 */
using SelnoRa.Model;

namespace SelnoRa.View
{
    class Throttle : CustomSlider
    {
        private TrackDataList _tdList;
        private Navigator _navigator;

        #region Life Cycle

        /// <summary>
        /// Constructor
        /// </summary>
        public Throttle()
        {
        }

        /// <summary>
        /// Handlers are added on each call, so calling it twice subscribes twice; Max ends as 50.
        /// </summary>
        public void Initialise(TrackDataList trackDataList, Navigator navigator)
        {
            _tdList = trackDataList;
            _tdList.TrackDataChangedEvent += this.HandleTrackDataChanged;
            _tdList.CurrentTrackDataChangedEvent += this.HandleTrackDataChanged;
            _tdList.TrackNavigationEvent += this.HandleTrackNavigation;
            _tdList.EventDataChangedEvent += this.HandleTrackDataChanged;

            _navigator = navigator;
            _navigator.StartedEvent += this.HandlePlayStarted;
            _navigator.StoppedEvent += this.HandlePlayStopped;
			_navigator.SpeedChangedEvent += this.HandleSpeedChanged;
            Max = System.Math.Sqrt(_navigator.MaxSpeed);

            SliderMode = Mode.Throttle;
            Units = "x";
            Max = 50;

            Invalidate();
        }

        #endregion
        #region Event handling

        private void HandlePlayStarted()
        {
            // If playback starts while the throttle is held, the temporary play begun by the press
            // is stopped before the control becomes a gauge.
            if (Started && _navigator!=null)
            {
                _navigator.StopTempPlay();
            }
            SliderMode = Mode.SpeedGauge;
            // Gauge range is 0 to 100, compared with 50 either way as a throttle.
            Max = 100;
            Invalidate();
        }

        private void HandlePlayStopped()
        {
            SliderMode = Mode.Throttle;
            Max = 50;
            Invalidate();
        }

		private void HandleSpeedChanged()
		{
			Invalidate();
		}

		private void HandleTrackDataChanged()
        {
            // The mode follows whether the navigator is enabled, so data changes bring it back in
            // line with playback.
            if (_navigator.Enabled)
            {
                SliderMode = Mode.SpeedGauge;
                Max = 100;
            }
            else
            {
                SliderMode = Mode.Throttle;
                Max = 50;
            }


            Invalidate();
        }

        private void HandleTrackNavigation(TrackData trackData, int oldIndex, int oldLeg, int oldTack, int newLeg, int newTack)
        {
            Invalidate();
        }

        #endregion

        #region NonPublic (still need called by subclasses)

        protected override void Start()
        {
            if (_navigator != null)
            {
                // Temporary play starts at the current navigator speed truncated to an int,
                // because Start runs before the press position sets Value.
                _navigator.StartTempPlay((int)Value);
                Invalidate();
            }

        }

        protected override void Stop()
        {
            if (_navigator != null)
            {
                _navigator.StopTempPlay();
                Invalidate();
            }
        }

        #endregion
        #region Properties

        public override double Value
        {
            get
            {
                if (_navigator == null)
                {
                    return 0;
                }

                return _navigator.Speed;
            }
            set
            {
                if (_navigator == null)
                {
                    return;
                }

                double newValue = value;

                // Capped at Max; as a gauge it is also held to at least 1, while in Throttle mode
                // there is no lower bound here.
                if (newValue > Max)
                {
                    newValue = Max;
                }
                else if (SliderMode == Mode.SpeedGauge && newValue < 1)
                {
                    newValue = 1;
                }

                // Truncated toward zero, e.g. 12.5 becomes 12 and -3.7 becomes -3; the base setter
                // is bypassed, so no event is raised here.
                _navigator.Speed = (int) newValue;

                Invalidate();
            }
        }
        #endregion
    }
}
