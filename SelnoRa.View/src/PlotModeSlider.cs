/*
 * A Discrete-mode slider whose Value is stored as the plot mode in the track list's
 * PlayerSettings. Moving it updates that setting, sets the label to the chosen mode and repaints
 * both itself and the track plotter. Until Initialize is called, assignments to Value do nothing.
 */
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Custom slider for controlling how much track history is displayed
    /// </summary>
    class PlotModeSlider : CustomSlider
    {
        /// <summary>
        /// Both stay null until Initialize; while _tdList is null the Value setter does nothing.
        /// </summary>
        TrackDataList _tdList;
        TrackPlotter _trackPlot;

        #region Life cycle

        public PlotModeSlider()
        {
            SliderMode = Mode.Discrete;

            Text = "Tail";
            // Max 4 with Min 0 gives five positions, 0 through 4.
            Max = 4;
        }

        public void Initialize(TrackDataList trackDataList, TrackPlotter trackPlotter)
        {
            _tdList = trackDataList;
            _trackPlot = trackPlotter;

            // Fields are set first so this assignment reaches the update path and shows the stored
            // mode's label.
            Value = (int)_tdList.PlayerSettings.PlotMode;
        }

        #endregion
        #region Properties

        public override double Value
        {
            get
            {
                if (_tdList == null)
                {
                    // Before Initialize, the ball is drawn at the LongTail position.
                    return (int)PlayerSettings.ePlotMode.LongTail;
                }

                return (int)_tdList.PlayerSettings.PlotMode;
            }

            set
            {
                if (_tdList != null)
                {
                    // The double is truncated to an int before the enum cast, e.g. 2.9 becomes 2.
                    PlayerSettings.ePlotMode mode = (PlayerSettings.ePlotMode)((int)value);
                    
                    _tdList.PlayerSettings.PlotMode = mode;

                    // Modes outside these cases keep the previous label.
                    switch(mode)
                    {
                        case PlayerSettings.ePlotMode.NoTail:
                            Text = "No Tail";
                            break;
                        case PlayerSettings.ePlotMode.ShortTail:
                            Text = "Short Tail";
                            break;
                        case PlayerSettings.ePlotMode.ShortTailWithLeader:
                            Text = "Short Leader";
                            break;
                        case PlayerSettings.ePlotMode.LongTail:
                            Text = "Long Tail";
                            break;
                        case PlayerSettings.ePlotMode.FullTail:
                            Text = "Full Path";
                            break;
                    }

                    // This setter raises no SliderValueChangedEvent; it repaints the plotter
                    // directly.
                    this.Invalidate();
                    _trackPlot.Invalidate();
                }
            }
        }
        #endregion
    }
}
