/*
 * A latitude and longitude pair; IsEmpty is true only when both are exactly zero, so the point 0,
 * 0 reads as empty.
 */
namespace SelnoRa.Framework
{
    public class LatLon
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
        public bool IsEmpty { get { return Lat == 0 && Lon == 0; } }

        public LatLon(double lat, double lon)
        {
            Lat = lat;
            Lon = lon;
        }
    }
}
