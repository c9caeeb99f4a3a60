/*
 * Checks that the track plotter centres on a loaded track, follows the current point in track play
 * mode, and keeps map positions steady under rotation, wheel zoom and drag. The nested plot
 * subclass builds a plotter with its navigator and a small GPX track. It then feeds mouse input
 * through the protected handlers, so each test drives the plot as a user would.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SelnoRa.Framework;
using SelnoRa.Model;
using SelnoRa.View;
using Xunit;

namespace SelnoRa.Tests
{
    public class PlotterTests
    {
        // The plot as MainForm wires it, with a GPX track from (50.70,-1.40) to (50.80,-1.20) loaded.
        private class Plot : TrackPlotter
        {
            /// <summary>
            /// Passed to both the navigator and Initialise, so stepping this list moves what the
            /// plot shows.
            /// </summary>
            public readonly TrackDataList TdList = new TrackDataList();

            public Plot()
            {
                Size = new Size(400, 300);
                Button[] b = { new Button(), new Button(), new Button(), new Button(), new Button(), new Button(), new Button() };
                Navigator nav = new Navigator(TdList, this, new TrackLibrarian(), b[0], b[1], b[2], b[3], b[4], b[5], b[6], new Label(), new ToolTip(), new Label());
                Initialise(TdList, nav, new Throttle(), new ZoomBar());
                // Eleven points are written 0.01° of latitude, 0.02° of longitude and five seconds
                // apart, and the temporary file is removed once LoadFile has read it.
                string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gpx");
                string points = "";
                for (int i = 0; i <= 10; i++)
                {
                    points += string.Format("<trkpt lat=\"{0}\" lon=\"{1}\"><time>2026-06-06T12:00:{2:00}Z</time></trkpt>", 50.70 + i * 0.01, -1.40 + i * 0.02, i * 5);
                }
                File.WriteAllText(file, "<gpx version=\"1.1\" xmlns=\"http://www.topografix.com/GPX/1/1\"><trk><trkseg>" + points + "</trkseg></trk></gpx>");
                new TrackLibrarian().LoadFile(file, TdList, TrackSplitMode.NoSplit);
                File.Delete(file);
            }

            private void Mouse(Action<MouseEventArgs> handler, int x, int y)
            {
                // One left-button click at the given pixel, handed to one of the protected mouse
                // handlers.
                handler(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            }

            public void Wheel(int x, int y)
            {
                // A delta of 120 is one wheel notch.
                OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, x, y, 120));
            }

            public void Drag(int x0, int y0, int x1, int y1)
            {
                // Down, move and up in that order; with equal start and end points this amounts to
                // a plain click.
                Mouse(OnMouseDown, x0, y0);
                Mouse(OnMouseMove, x1, y1);
                Mouse(OnMouseUp, x1, y1);
            }
        }

        [Fact]
        public void ViewCentresOnTheLoadedTrackAndTrackModeFollowsTheBoat()
        {
            Plot plot = new Plot();
            LatLon centre = plot.GetCenterLatLon();
            // The midpoint of the track's span: lat (50.70 + 50.80) / 2 = 50.75, lon (-1.40 -
            // 1.20) / 2 = -1.30.
            Assert.InRange(centre.Lat, 50.74, 50.76);
            Assert.InRange(centre.Lon, -1.31, -1.29);

            plot.AutoPlayMode = TrackPlotter.PlayMode.Track;
            // Two steps from the first point reach index 2, (50.70 + 0.02, -1.40 + 0.04) = (50.72,
            // -1.36), which the view must now centre on.
            plot.TdList.NextPoint();
            plot.TdList.NextPoint();
            centre = plot.GetCenterLatLon();
            Assert.Equal(50.72, centre.Lat, 6);
            Assert.Equal(-1.36, centre.Lon, 6);
        }

        // On a rotated map, a mark laid by a click stays under the mouse through a wheel zoom there,
        // and comes to the centre when that point is dragged to the centre; then the tool has ended.
        [Fact]
        public void LaidMarkStaysUnderTheMouseThroughZoomAndPan()
        {
            Plot plot = new Plot();
            plot.TdList.PlayerSettings.Rotation = 30;
            CourseMark before = new CourseMark(DateTime.UtcNow, "A", 0, 0, "Red", CourseMark.MarkType.Landmark);
            CourseMark after = new CourseMark(DateTime.UtcNow, "B", 0, 0, "Red", CourseMark.MarkType.Landmark);
            plot.LayMark(before);
            plot.Drag(120, 80, 120, 80);
            // The zoom is centred on the click's pixel, so the second click there must give the
            // same map position.
            plot.Wheel(120, 80);
            plot.LayMark(after);
            plot.Drag(120, 80, 120, 80);
            Assert.Equal(before.Lat, after.Lat, 6);
            Assert.Equal(before.Lon, after.Lon, 6);

            // (200,150) is the centre of the 400 by 300 control, so this drag moves the mark's
            // pixel to the view centre.
            plot.Drag(120, 80, 200, 150);
            Assert.Equal(after.Lat, plot.GetCenterLatLon().Lat, 6);
            Assert.Equal(after.Lon, plot.GetCenterLatLon().Lon, 6);
        }
    }
}
