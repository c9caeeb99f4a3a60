namespace SelnoRa.View
{
    /// <summary>
    /// Zoom slider beside the track plot: 0 fits the tracks, each step zooms in by a factor of
    /// the square root of 2. TrackPlotter listens to SliderValueChangedEvent.
    /// </summary>
    class ZoomBar : CustomSlider
    {
        public ZoomBar()
        {
            Max = 24;
            Text = "Zoom";
            ToolTip = "Zoom the map (mouse wheel on the map also zooms)";
        }
    }
}
