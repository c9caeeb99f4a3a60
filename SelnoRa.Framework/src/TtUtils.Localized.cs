/*
 * Converts km/h and metres into the units chosen in Settings, and speeds back to km/h. Knots and
 * feet are converted; any other setting passes the value through unchanged.
 */
namespace SelnoRa.Framework
{
    public static partial class TtUtils
    {
        public static double LocalizedSpeed(double kmh)
        {
            return Settings.DefaultSpeedUnits == Settings.SpeedUnits.Knot ? TtMath.SpeedKnots(kmh) : kmh;
        }

        public static double SpeedKmhFromLocalizedSpeed(double speed)
        {
            return Settings.DefaultSpeedUnits == Settings.SpeedUnits.Knot ? TtMath.SpeedKmh(speed) : speed;
        }

        public static double LocalizedDistance(double meter)
        {
            return Settings.DefaultLengthUnits == Settings.LengthUnits.Feet ? TtMath.LengthFeet(meter) : meter;
        }
    }
}
