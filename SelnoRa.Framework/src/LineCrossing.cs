using System;

namespace SelnoRa.Framework
{
    // Where a track crosses a line between two marks (filled in by CourseAnalysis).
    public class LineCrossing
    {
        public bool Valid { get; set; }
        public bool WithinBounds { get; set; }
        public int Index { get; set; }
        public DateTime Utc { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public bool ToLeft { get; set; }
    }
}
