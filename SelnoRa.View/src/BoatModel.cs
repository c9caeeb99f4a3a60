/*
 * Builds a fixed set of small vector shapes in a static constructor and hands them out for drawing
 * tracked craft: one outline per craft type, a three-stroke grip mark, and mainsail and foresail
 * polylines for each tack and point of sail. All shapes use nominal integer coordinates around the
 * origin, with the pointed bow toward positive x and port on the positive-y side. CraftPath and
 * CraftName map a Craft value to an outline and a label. SailPoints and ForeSailPoints pick a sail
 * shape from the tack and aspect recorded in a LogTotals. Every getter returns the same shared
 * object each time, so a caller that changes one changes it for all later callers.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using SelnoRa.Framework;
using SelnoRa.Model;
using static SelnoRa.Model.Trackee;

namespace SelnoRa.View
{
    internal static class BoatModel
    {
        /// <summary>
        /// These boat definitions define the shapes of the various boat types.  We only specify a nominal shape because
        /// the boats are later drawn as appropriate to the display and formatting being used.  We also delineate sails
        /// for those boats which have them so that those sails can also be drawn as appropriate.
        /// </summary>
        private static readonly GraphicsPath _boatPath = new GraphicsPath();
        /// <summary>
        /// Same outline as the dinghy, except the stern corners sit at y = -3 and 3 instead of
        /// narrowing to -2 and 2, giving a squarer, fuller hull.
        /// </summary>
        private static readonly GraphicsPath _bigBoatPath = new GraphicsPath();
        private static readonly GraphicsPath _catPath = new GraphicsPath();
        private static readonly GraphicsPath _boardPath = new GraphicsPath();
        private static readonly GraphicsPath _motorBoatPath = new GraphicsPath();
        private static readonly GraphicsPath _vehiclePath = new GraphicsPath();
        private static readonly GraphicsPath _bikePath = new GraphicsPath();
        private static readonly GraphicsPath _markerPath = new GraphicsPath();
        /// <summary>
        /// Three separate open strokes rather than one closed outline, so the grip is meant to be
        /// stroked with a pen; filling it covers no area.
        /// </summary>
        private static readonly GraphicsPath _boatGrip = new GraphicsPath();
        /// <summary>
        /// Mainsail polylines, one per tack and aspect. Each starboard array is its port partner
        /// with y negated, for example port close (2, 1) and starboard close (2, -1), so an edit to
        /// one side must be mirrored in the other.
        /// </summary>
        private static readonly Point[] _portCloseSailPoints = new Point[3];
        private static readonly Point[] _stbdCloseSailPoints = new Point[3];
        private static readonly Point[] _portReachSailPoints = new Point[3];
        private static readonly Point[] _stbdReachSailPoints = new Point[3];
        private static readonly Point[] _portBroadSailPoints = new Point[3];
        private static readonly Point[] _stbdBroadSailPoints = new Point[3];
        /// <summary>
        /// Foresail polylines in the same port/starboard mirror arrangement, starting further
        /// forward at x = 7 except for the broad pair.
        /// </summary>
        private static readonly Point[] _portCloseForeSailPoints = new Point[3];
        private static readonly Point[] _stbdCloseForeSailPoints = new Point[3];
        private static readonly Point[] _portReachForeSailPoints = new Point[3];
        private static readonly Point[] _stbdReachForeSailPoints = new Point[3];
        /// <summary>
        /// The broad foresails have five points where every other sail has three, so drawing code
        /// must use the array's Length rather than assume three.
        /// </summary>
        private static readonly Point[] _portBroadForeSailPoints = new Point[5];
        private static readonly Point[] _stbdBroadForeSailPoints = new Point[5];
        /// <summary>
        /// Returned as-is by BoatCenter; it is a Point struct, so callers receive a copy.
        /// </summary>
        private static readonly Point _boatCenter = new Point(8, 3);

        /// <summary>
        /// Runs once before the first use of any member, so every path and point array is complete
        /// before a getter can return it.
        /// </summary>
        static BoatModel()
        {
            {   //  Monohull dinghy
                _boatPath.StartFigure();

                // The monohull traces clockwise from the stern centre (-8, 0) out to a square
                // stern at y = ±2, widening to ±3 at x = 0 and closing to the bow point at (7, 0).
                _boatPath.AddLine(-8, 0, -8, -2);
                _boatPath.AddLine(-8, -2, 0, -3);
                _boatPath.AddLine(0, -3, 4, -2);
                _boatPath.AddLine(4, -2, 7, 0);
                _boatPath.AddLine(7, 0, 4, 2);
                _boatPath.AddLine(4, 2, 0, 3);
                _boatPath.AddLine(0, 3, -8, 2);

                _boatPath.CloseFigure();
            }

            {   //  Monohull Largerer
                _bigBoatPath.StartFigure();

                // Each AddLine starts where the previous one ended, so the segments join into one
                // continuous outline that CloseFigure seals back to (-8, 0).
                _bigBoatPath.AddLine(-8, 0, -8, -3);
                _bigBoatPath.AddLine(-8, -3, 0, -3);
                _bigBoatPath.AddLine(0, -3, 4, -2);
                _bigBoatPath.AddLine(4, -2, 7, 0);
                _bigBoatPath.AddLine(7, 0, 4, 2);
                _bigBoatPath.AddLine(4, 2, 0, 3);
                _bigBoatPath.AddLine(0, 3, -8, 3);

                _bigBoatPath.CloseFigure();
            }

            {   //  Catamaran
                _catPath.StartFigure();

                // Traces both hulls as one figure: the outer edges at y = ±4 run aft from the bows
                // at x = 8. The inner edges at y = ±2 plus the segment from (-4, 2) to (-4, -2)
                // cut a notch out of the stern, leaving the bridging deck between x = -4 and x =
                // 3.
                _catPath.AddLine(-7, -2, -7, -4);
                _catPath.AddLine(-7, -4, 3, -4);
                _catPath.AddLine(3, -4, 8, -3);
                _catPath.AddLine(8, -3, 3, -2);
                _catPath.AddLine(3, -2, 3, 2);
                _catPath.AddLine(3, 2, 8, 3);
                _catPath.AddLine(8, 3, 3, 4);
                _catPath.AddLine(3, 4, -7, 4);
                _catPath.AddLine(-7, 4, -7, 2);
                _catPath.AddLine(-7, 2, -4, 2);
                _catPath.AddLine(-4, 2, -4, -2);

                _catPath.CloseFigure();
            }

            {   //  Sailboard
                _boardPath.StartFigure();

                // A symmetric board 4 units wide, with points at (-8, 0) and (7, 0). CloseFigure
                // adds the last edge from (-4, 2) back to the start.
                _boardPath.AddLine(-8, 0, -4, -2);
                _boardPath.AddLine(-4, -2, 3, -2);
                _boardPath.AddLine(3, -2, 7, 0);
                _boardPath.AddLine(7, 0, 3, 2);
                _boardPath.AddLine(3, 2, -4, 2);

                _boardPath.CloseFigure();
            }

            {   //  Motorboat
                _motorBoatPath.StartFigure();

                // Wider than the dinghy, reaching y = ±4 at x = 0 with a flat stern at x = -8.
                // CraftPath also uses this outline for spectator craft.
                _motorBoatPath.AddLine(-8, 3, -8, -3);
                _motorBoatPath.AddLine(-8, -3, 0, -4);
                _motorBoatPath.AddLine(0, -4, 4, -3);
                _motorBoatPath.AddLine(4, -3, 7, 0);
                _motorBoatPath.AddLine(7, 0, 4, 3);
                _motorBoatPath.AddLine(4, 3, 0, 4);
                _motorBoatPath.AddLine(0, 4, -8, 3);

                _motorBoatPath.CloseFigure();
            }

            {   //  Marker Boat
                _vehiclePath.StartFigure();

                // Used by CraftPath for Craft.Vehicle: a near-rectangle 16 by 8 with all four
                // corners cut off.
                _vehiclePath.AddLine(-8, 3, -8, -3);
                _vehiclePath.AddLine(-8, -3, -6, -4);
                _vehiclePath.AddLine(-6, -4, 5, -4);
                _vehiclePath.AddLine(5, -4, 8, -3);
                _vehiclePath.AddLine(8, -3, 8, 3);
                _vehiclePath.AddLine(8, 3, 5, 4);
                _vehiclePath.AddLine(5, 4, -6, 4);
                _vehiclePath.AddLine(-6, 4, -8, 3);

                _vehiclePath.CloseFigure();
            }

            {   //  Bike
                _bikePath.StartFigure();

                // A narrow shape 2 units wide at both ends (y = ±1), bulging to y = -3 and 3
                // between x = -3 and x = 4.
                _bikePath.AddLine(-8, 1, -8, -1);
                _bikePath.AddLine(-8, -1, -4, -1);
                _bikePath.AddLine(-4, -1, -3, -2);
                _bikePath.AddLine(-3, -2, 4, -3);
                _bikePath.AddLine(4, -3, 5, -1);
                _bikePath.AddLine(5, -1, 8, -1);
                _bikePath.AddLine(8, -1, 8, 1);
                _bikePath.AddLine(8, 1, 5, 1);
                _bikePath.AddLine(5, 1, 4, 3);
                _bikePath.AddLine(4, 3, -3, 2);
                _bikePath.AddLine(-3, 2, -4, 1);
                _bikePath.AddLine(-4, 1, -8, 1);

                _bikePath.CloseFigure();
            }

            {   //  Marker
                _markerPath.StartFigure();
                // Two lines meet at the point (8, 0). The arc's 8 by 8 box is centred on the
                // origin, so sweeping 180 degrees from 90 lays a radius-4 half-circle on the
                // negative-x side.
                _markerPath.AddLine(0, 4, 8, 0);
                _markerPath.AddLine(8, 0, 0, -4);
                _markerPath.AddArc(-4, -4, 8, 8, 90, 180);
                _markerPath.CloseFigure();
            }

            {   //  Grip
                // Each StartFigure begins a new stroke, so the three slanted lines at x ≈ -2, 0
                // and 2 are not joined to one another.
                _boatGrip.StartFigure();
                _boatGrip.AddLine(-2, -3, -3, 3);

                _boatGrip.StartFigure();
                _boatGrip.AddLine(0, -3, -1, 3);

                _boatGrip.StartFigure();
                _boatGrip.AddLine(2, -3, 1, 3);
            }

            {   //  Set Mainsail points
                // p_0 is the mast end near the bow. From close to reach to broad, the free end p_2
                // swings outward from (-8, 2) to (-5, 6) to (-2, 8), opening the sail toward a
                // right angle with the hull.
                _portCloseSailPoints[0] = new Point(3, 0);       //  p_0
                _portCloseSailPoints[1] = new Point(2, 1);       //  p_1
                _portCloseSailPoints[2] = new Point(-8, 2);      //  p_2

                _stbdCloseSailPoints[0] = new Point(3, 0);       //  p_0
                _stbdCloseSailPoints[1] = new Point(2, -1);       //  p_1
                _stbdCloseSailPoints[2] = new Point(-8, -2);      //  p_2

                _portReachSailPoints[0] = new Point(3, 0);       //  p_0
                _portReachSailPoints[1] = new Point(1, 3);       //  p_1
                _portReachSailPoints[2] = new Point(-5, 6);      //  p_2

                _stbdReachSailPoints[0] = new Point(3, 0);       //  p_0
                _stbdReachSailPoints[1] = new Point(1, -3);       //  p_1
                _stbdReachSailPoints[2] = new Point(-5, -6);      //  p_2

                _portBroadSailPoints[0] = new Point(2, 0);       //  p_0
                _portBroadSailPoints[1] = new Point(1, 5);       //  p_1
                _portBroadSailPoints[2] = new Point(-2, 8);      //  p_2

                _stbdBroadSailPoints[0] = new Point(2, 0);       //  p_0
                _stbdBroadSailPoints[1] = new Point(1, -5);       //  p_1
                _stbdBroadSailPoints[2] = new Point(-2, -8);      //  p_2
            }

            {   //  Set Foresail points
                // The foresails are fixed at the bow point (7, 0). Their free end moves out from
                // (-2, 3) when close to (0, 7) on a reach.
                _portCloseForeSailPoints[0] = new Point(7, 0);       //  p_0
                _portCloseForeSailPoints[1] = new Point(6, 2);       //  p_1
                _portCloseForeSailPoints[2] = new Point(-2, 3);      //  p_2

                _stbdCloseForeSailPoints[0] = new Point(7, 0);       //  p_0
                _stbdCloseForeSailPoints[1] = new Point(6, -2);       //  p_1
                _stbdCloseForeSailPoints[2] = new Point(-2, -3);      //  p_2

                _portReachForeSailPoints[0] = new Point(7, 0);       //  p_0
                _portReachForeSailPoints[1] = new Point(5, 4);       //  p_1
                _portReachForeSailPoints[2] = new Point(0, 7);      //  p_2

                _stbdReachForeSailPoints[0] = new Point(7, 0);       //  p_0
                _stbdReachForeSailPoints[1] = new Point(5, -4);       //  p_1
                _stbdReachForeSailPoints[2] = new Point(0, -7);      //  p_2

                // The broad foresail crosses the centreline: on port it starts at y = -5, runs
                // forward to (9, 0) ahead of the bow and ends at (2, 4).
                _portBroadForeSailPoints[0] = new Point(6, -5);       //  p_0
                _portBroadForeSailPoints[1] = new Point(7, -4);       //  p_1
                _portBroadForeSailPoints[2] = new Point(9, 0);       //  p_2
                _portBroadForeSailPoints[3] = new Point(7, 3);       //  p_3
                _portBroadForeSailPoints[4] = new Point(2, 4);      //  p_4

                _stbdBroadForeSailPoints[0] = new Point(6, 5);       //  p_0
                _stbdBroadForeSailPoints[1] = new Point(7, 4);       //  p_1
                _stbdBroadForeSailPoints[2] = new Point(9, 0);       //  p_2
                _stbdBroadForeSailPoints[3] = new Point(7, -3);       //  p_3
                _stbdBroadForeSailPoints[4] = new Point(2, -4);      //  p_4

            }

        }

        /// <summary>
        /// Provides the actual icon path for the monohull craft.
        /// </summary>
        public static GraphicsPath BoatPath
        {
            // Returns the shared instance rather than a copy. Calling Transform or another
            // in-place method on it would reshape the icon everywhere it is drawn.
            get { return _boatPath; }
        }

        /// <summary>
        /// Provides the actual icon path for the catamaran craft.
        /// </summary>
        public static GraphicsPath CatPath
        {
            get { return _catPath; }
        }

        /// <summary>
        /// Provides the actual icon path for the sailboard craft.
        /// </summary>
        public static GraphicsPath BoardPath
        {
            get { return _boardPath; }
        }

        /// <summary>
        /// A plain lookup with no allocation, so it is cheap to call every time a craft is drawn.
        /// Any value not listed, including one added to Craft later, gets the small monohull
        /// outline.
        /// </summary>
        public static GraphicsPath CraftPath(SelnoRa.Model.Trackee.Craft craft)
        {
            switch (craft) {
                case Craft.SmallMono:
                    return _boatPath;
                case Craft.LargeMono:
                    return _bigBoatPath;
                case Craft.Catamaran:
                    return _catPath;
                case Craft.SailBoard:
                    return _boardPath;
                case Craft.MotorBoat:
                    return _motorBoatPath;
                case Craft.Vehicle:
                    return _vehiclePath;
                case Craft.Bike:
                    return _bikePath;
                case Craft.Marker:
                    return _markerPath;
                // Spectators have no shape of their own and share the motorboat outline.
                case Craft.Spectator:
                    return _motorBoatPath;
            }
            return _boatPath;
        }

        public static string CraftName(SelnoRa.Model.Trackee.Craft craft)
        {
            switch (craft)
            {
                case Craft.SmallMono:
                    return "Small Mono";
                case Craft.LargeMono:
                    return "Large Mono";
                case Craft.Catamaran:
                    return "Catamaran";
                case Craft.SailBoard:
                    return "SailBoard";
                case Craft.MotorBoat:
                    return "Motor Boat";
                case Craft.Vehicle:
                    return "Vehicle";
                case Craft.Bike:
                    return "Bike";
                case Craft.Marker:
                    return "Marker";
                case Craft.Spectator:
                    return "Spectator";
            }
            // Unlisted values get the same small-monohull label that CraftPath gives them as a
            // shape, so icon and name stay consistent.
            return "Small Mono";
        }

        public static bool IsYacht(Craft craft)
        {
            // Depends on the numeric order of the Craft members: it is true for every member whose
            // value is not above Catamaran's. Reordering or inserting members in Craft changes
            // which craft count as yachts.
            return craft <= Craft.Catamaran;
        }

        public static Point[] SailPoints(LogTotals totals)
        {
            // Any tack other than Port is treated as starboard.
            if (totals.SailingTack == LogTotals.Tack.Port) {
                switch (totals.SailingAspect) { 
                    case LogTotals.Aspect.Close:
                        return _portCloseSailPoints;
                    case LogTotals.Aspect.Reach:
                        return _portReachSailPoints;
                    case LogTotals.Aspect.Broad:
                        return _portBroadSailPoints;
                    // An aspect other than Close, Reach or Broad yields null, so callers must
                    // check for null before drawing a sail.
                    default:
                        return null;
                }
            }
            else {
                switch (totals.SailingAspect) {
                    case LogTotals.Aspect.Close:
                        return _stbdCloseSailPoints;
                    case LogTotals.Aspect.Reach:
                        return _stbdReachSailPoints;
                    case LogTotals.Aspect.Broad:
                        return _stbdBroadSailPoints;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Chooses the foresail the same way SailPoints chooses the mainsail, including the null
        /// result for an unlisted aspect.
        /// </summary>
        public static Point[] ForeSailPoints(LogTotals totals)
        {
            if (totals.SailingTack == LogTotals.Tack.Port) {
                switch (totals.SailingAspect) {
                    case LogTotals.Aspect.Close:
                        return _portCloseForeSailPoints;
                    case LogTotals.Aspect.Reach:
                        return _portReachForeSailPoints;
                    case LogTotals.Aspect.Broad:
                        return _portBroadForeSailPoints;
                    default:
                        return null;
                }
            }
            else {
                switch (totals.SailingAspect) {
                    case LogTotals.Aspect.Close:
                        return _stbdCloseForeSailPoints;
                    case LogTotals.Aspect.Reach:
                        return _stbdReachForeSailPoints;
                    case LogTotals.Aspect.Broad:
                        return _stbdBroadForeSailPoints;
                    default:
                        return null;
                }
            }
        }

        public static int BoatLength
        {
            // The monohull path runs from x = -8 to x = 7, a span of 15. This fixed value does not
            // follow later edits to the outlines.
            get { return 15; }
        }

        public static Point BoatCenter
        {
            get { return _boatCenter; }
        }

        public static GraphicsPath BoatGrip
        {
            // Shared instance, returned in the same way as the craft paths.
            get { return _boatGrip; }
        }
    }
}
