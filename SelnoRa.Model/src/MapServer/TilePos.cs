/*
 * Maps a latitude/longitude to fractional Web-Mercator tile coordinates at a zoom level. From
 * those it derives the tile indices, the pixel offset inside the 256-pixel tile, a packed key, and
 * the addresses of neighbouring and child tiles.
 */
using System;

namespace SelnoRa.Model.MapServer
{
    /// <summary>
    /// Web-Mercator (slippy map) tile address: zoom, tile indices, and the fractional tile
    /// coordinates of the point it was made from. Y grows southwards.
    /// </summary>
    public class TilePos
    {
        public const int TileWidth = 256;
        public const int TileHeight = 256;

        public int Zoom { get; private set; }
        public double X { get; private set; }
        public double Y { get; private set; }
        public long XIndex { get { return (long)Math.Floor(X); } }
        public long YIndex { get { return (long)Math.Floor(Y); } }
        public float XOffset { get { return (float)((X - XIndex) * TileWidth); } }
        public float YOffset { get { return (float)((Y - YIndex) * TileHeight); } }
        /// <summary>
        /// Zoom goes in bits 58 and up, XIndex from bit 29, and YIndex below that; the fields stay
        /// apart while both indices lie in 0 to 2^29-1.
        /// </summary>
        public long Hash { get { return ((long)Zoom << 58) | (XIndex << 29) | YIndex; } }

        private TilePos(double x, double y, int zoom)
        {
            X = x;
            Y = y;
            Zoom = zoom;
        }

        public static TilePos CreateFromLatLon(double lat, double lon, int zoom)
        {
            return new TilePos(GetXFromLon(lon, zoom), GetYFromLat(lat, zoom), zoom);
        }

        public static double GetXFromLon(double lon, int zoom)
        {
            // Longitude maps linearly onto 2^zoom tiles: lon 90 at zoom 2 gives 270/360*4 = 3.0.
            return (lon + 180.0) / 360.0 * (1L << zoom);
        }

        public static double GetYFromLat(double lat, int zoom)
        {
            double rad = lat * Math.PI / 180.0;
            // Latitude 0 gives log(0+1) = 0, so y is half the tile count; northern latitudes give
            // smaller y.
            return (1.0 - Math.Log(Math.Tan(rad) + 1.0 / Math.Cos(rad)) / Math.PI) / 2.0 * (1L << zoom);
        }

        /// <summary>
        /// Neighbours are built from integer indices, so they sit on the tile's top-left corner
        /// with zero offsets, and nothing wraps at the map edge.
        /// </summary>
        public TilePos GetLeftTile() { return new TilePos(XIndex - 1, YIndex, Zoom); }
        public TilePos GetRightTile() { return new TilePos(XIndex + 1, YIndex, Zoom); }
        public TilePos GetAboveTile() { return new TilePos(XIndex, YIndex - 1, Zoom); }
        public TilePos GetBelowTile() { return new TilePos(XIndex, YIndex + 1, Zoom); }

        /// <summary>
        /// Child indices are the parent's doubled, plus 0 or 1, at zoom + 1.
        /// </summary>
        public TilePos GetSubTileTopLeft() { return new TilePos(XIndex * 2, YIndex * 2, Zoom + 1); }
        public TilePos GetSubTileTopRight() { return new TilePos(XIndex * 2 + 1, YIndex * 2, Zoom + 1); }
        public TilePos GetSubTileBottomLeft() { return new TilePos(XIndex * 2, YIndex * 2 + 1, Zoom + 1); }
        public TilePos GetSubTileBottomRight() { return new TilePos(XIndex * 2 + 1, YIndex * 2 + 1, Zoom + 1); }
    }
}
