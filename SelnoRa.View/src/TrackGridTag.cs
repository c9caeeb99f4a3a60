using System.Drawing;
using System.Windows.Forms;
using SelnoRa.Model;

namespace SelnoRa.View
{
    /// <summary>
    /// Row tag of the legs and tack grids: the track, leg and tack a row stands for. Tack 0 marks
    /// the course row.
    /// </summary>
    internal class TrackGridTag
    {
        public TrackGridTag(TrackData trackData, int leg, int tack)
        {
            TrackData = trackData;
            Leg = leg;
            Tack = tack;
        }

        public TrackData TrackData { get; private set; }
        public int Leg { get; private set; }
        public int Tack { get; private set; }

        /// <summary>
        /// Marks the row's first cell with the trackee's line colour, so rows of several boats can
        /// be told apart; the text turns white on dark colours.
        /// </summary>
        public void SetRowBackGroundColor(DataGridViewRow row)
        {
            Color color = Color.FromName(TrackData.Trackee.LineColor);
            if (!color.IsKnownColor)
                return;
            DataGridViewCellStyle style = row.Cells[0].Style;
            style.BackColor = color;
            style.ForeColor = color.GetBrightness() < 0.5f ? Color.White : Color.Black;
        }
    }
}
