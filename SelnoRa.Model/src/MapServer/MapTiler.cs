using System;
using System.Collections.Generic;
using SelnoRa.Framework;

namespace SelnoRa.Model.MapServer
{
    /// <summary>
    /// Portable class that can be used to download and display map tiles in any context.
    /// Generic in BitmapT so that it can work with any native bitmap type.
    /// </summary>
    public class MapTiler<BitmapT> where BitmapT : class
    {
        public delegate void DrawTileDelegate(object context, BitmapT tile, float x, float y, float width, float height);

        private WebMapServer<BitmapT> _mapServer;
        private DrawTileDelegate _drawTileDelegate;
        private int _zoom = 5;

        // Constructor

        public MapTiler(int maxCacheSize, MapDefs.eTileSource mapSource, ISecondaryCache secondaryCache, WebMapServer<BitmapT>.ConvertBytes byteConverter, DrawTileDelegate drawTileDelegate)
        {
            _mapServer = new WebMapServer<BitmapT>(mapSource, maxCacheSize, secondaryCache, byteConverter);
            _drawTileDelegate = drawTileDelegate;
        }

        public TileCache<BitmapT> PrimaryCache { get { return _mapServer.PrimaryCache; } }
        public void ClearPrimaryMapCache() { _mapServer.ClearPrimary(); }
        public void ClearSecondaryMapCache() { _mapServer.ClearSecondary(); }
        public bool UseServerCache { get { return _mapServer.UseServerCache; } set { _mapServer.UseServerCache = value; } }
        public string MapCopyright(LatLon location) { return _mapServer.GetCopyright(location, _zoom); }

        /// <summary>
        /// Call from the context drawing the map, e.g. OnDraw
        /// </summary>
        public void DrawTiles(object context, TrackBounds bounds, float originX, float originY, float width, float height, float rotation)
        {
            // Figure out which zoom level to use, and decrement it by one because our tile size is 512x512
            // which is a zoom level higher than google maps ordinarily uses.
            int zoom = _zoom = ComputeZoom(bounds, width, height);
            // Tiles here are 512x512, so one zoom step down covers the same area with half the
            // tiles; every tile position below uses this reduced zoom.
            --zoom;

            // Compute the tile x for the left and right edges of the bounds (annoying since the x won't wrap round the 180 line and we just have to wrap round in either direction)
            float leftTileX = (float)TilePos.GetXFromLon(bounds.MinLon, zoom);
            float rightTileX = (float)TilePos.GetXFromLon(bounds.MaxLon, zoom);
            // Abs keeps the span positive whichever way the edges compare; bounds crossing the 180
            // line are not wrapped and give the long way round.
            float normTileW = Math.Abs(rightTileX - leftTileX);

            // Figure out the tile y for the top and bottom edges of the bounds.
            float topTileY = (float)TilePos.GetYFromLat(bounds.MinLat, zoom);
            float bottomTileY = (float)TilePos.GetYFromLat(bounds.MaxLat, zoom);
            float normTileH = Math.Abs(bottomTileY - topTileY);

            // Work out the normalised tile width and height (i.e. in units such that a standard tile is 1x1 units)
            float normW = TilePos.TileWidth * normTileW / width;
            float normH = TilePos.TileWidth * normTileH / height;
            float tileW = TilePos.TileWidth / normW;
            float tileH = TilePos.TileHeight / normH;

            // Work out which tile we need for the center of our canvas
            TilePos centerTilePos = TilePos.CreateFromLatLon(bounds.CenterLat, bounds.CenterLon, zoom);
            // Shift left by the point's offset inside its tile, scaled to canvas pixels, so the
            // tile's top-left lands where the bounds centre sits at the canvas centre.
            float centerX = originX + width / 2f - centerTilePos.XOffset / normW;
            float centerY = originY + height / 2f - centerTilePos.YOffset / normH;

            // Working out how many tiles of padding we need on each size to fill our vertical bounds
            int numAbove = (int)Math.Ceiling((centerY - originY) / tileH);
            // The centre tile already covers tileH below centerY, so only the remaining height
            // needs extra rows; the result can be zero or negative, and the loops then add none.
            int numBelow = (int)Math.Ceiling((height + originY - centerY - tileH) / tileH);

            // Work out how many tiles of padding we need on each side to fill our horizontal bounds
            int numLeft = (int)Math.Ceiling((centerX - originX) / tileW);
            int numRight = (int)Math.Ceiling((width + originX - centerX - tileW) / tileW);

            // If rotation allows for arbitrary rotation, compute a max distance and pad all edges with that many tiles
            int maxY, maxX, max;
            // Near-zero rotations (within 5 degrees either way) are drawn unpadded; any other
            // angle can swing canvas corners into any direction, so all four sides get the largest
            // count.
            if (rotation > 5 && rotation < 355)
            {
                maxY = Math.Max(numAbove, numBelow);
                maxX = Math.Max(numLeft, numRight);
                max = Math.Max(maxY, maxX);
                numAbove = numBelow = numLeft = numRight = max;
            }

            // Work out all the tiles and their locations that we need inside our canvas. Also fetch them in the background ASAP
            var tileData = new List<TileSpec>();
            // The centre column is added first, then columns outward to the left and right, each
            // with the same numbers above and below.
            FetchColumn(tileData, centerTilePos, centerX, centerY, tileW, tileH, numAbove, numBelow);

            // Add tiles to the left of center
            var tilePos = centerTilePos;
            float currentX = centerX;
            float currentY = centerY;
            while (numLeft-- > 0)
            {
                tilePos = tilePos.GetLeftTile();
                currentX -= tileW;
                FetchColumn(tileData, tilePos, currentX, currentY, tileW, tileH, numAbove, numBelow);
            }

            // Add tiles to the right of center
            tilePos = centerTilePos;
            currentX = centerX;
            while (numRight-- > 0)
            {
                tilePos = tilePos.GetRightTile();
                currentX += tileW;
                FetchColumn(tileData, tilePos, currentX, currentY, tileW, tileH, numAbove, numBelow);
            }

            // Request every tile first so that any that are missing start being fetched before drawing.
            foreach (TileSpec tileSpec in tileData)
                _mapServer.GetTile(tileSpec.Pos);

            // Now draw the tiles
            foreach (TileSpec tileSpec in tileData)
                DrawBigTile(context, tileSpec.Pos, tileSpec.X, tileSpec.Y, tileW, tileH);
        }

        /// <summary>
        /// Adds the given tile plus numAbove tiles upward and numBelow downward, all sharing x and
        /// spaced by height.
        /// </summary>
        private void FetchColumn(List<TileSpec> tileData, TilePos tilePos, float x, float y, float width, float height, int numAbove, int numBelow)
        {
            tileData.Add(new TileSpec(tilePos, x, y));

            TilePos currentPos = tilePos;
            float currentX = x;
            float currentY = y;

            while (numAbove-- > 0)
            {
                currentPos = currentPos.GetAboveTile();
                currentY -= height;
                tileData.Add((new TileSpec(currentPos, currentX, currentY)));
            }

            currentPos = tilePos;
            currentY = y;
            while (numBelow-- > 0)
            {
                    currentPos = currentPos.GetBelowTile();
                    currentY += height;
                    tileData.Add((new TileSpec(currentPos, currentX, currentY)));
            } 
        }

        /// <summary>
        /// Each 512-size tile is drawn from its four children at one zoom deeper; all four must be
        /// cached, otherwise the parent tile is drawn alone, and if that is also missing nothing is
        /// drawn for this slot.
        /// </summary>
        private void DrawBigTile(object context, TilePos tilePos, float x, float y, float width, float height)
        {
            // Try to draw the tile by drawing the 4 smaller quadrants. This will not work if one of the
            // 4 smaller quadrants is not available in the cache so we fall back to rendering the zoomed
            // out version of the tile in that case.
            bool drawn = false;
            TilePos subtl = tilePos.GetSubTileTopLeft();
            BitmapT tiletl = _mapServer.GetTile(subtl);
            TilePos subtr = tilePos.GetSubTileTopRight();
            BitmapT tiletr = _mapServer.GetTile(subtr);
            TilePos subbl = tilePos.GetSubTileBottomLeft();
            BitmapT tilebl = _mapServer.GetTile(subbl);
            TilePos subbr = tilePos.GetSubTileBottomRight();
            BitmapT tilebr = _mapServer.GetTile(subbr);
            if (tiletl != null && tiletr != null && tilebl != null && tilebr != null)
            {
                drawn = true;
                float subWidth = width / 2;
                float subHeight = height / 2;
                _drawTileDelegate(context, tiletl, x, y, subWidth, subHeight);
                _drawTileDelegate(context, tiletr, x + subWidth, y, subWidth, subHeight);
                _drawTileDelegate(context, tilebl, x, y + subHeight, subWidth, subHeight);
                _drawTileDelegate(context, tilebr, x + subWidth, y + subHeight, subWidth, subHeight);
            }
            if (!drawn)
            {
                // The cached version of the tile is low res. Draw that instead.
                BitmapT tile = _mapServer.GetTile(tilePos);
                if (tile != null)
                {
                    _drawTileDelegate(context, tile, x, y, width, height);
                }
            }
        }

        /// <summary>
        /// Returns a zoom clamped to 1..18 from the metres per pixel across the bounds at the
        /// centre latitude; the 8.2 offset and the 40075000 constant are used as they stand.
        /// </summary>
        private int ComputeZoom(TrackBounds bounds, float width, float height)
        {
            // Set the zoom level based on the horizontal distance between the left and right edges of our bounds.
            double lat = bounds.CenterLat;
            double distance = SelnoRa.Framework.TtMath.ComputeDistance(lat, bounds.MinLon, lat, bounds.MaxLon);
            double earthCircumference = 40075000;
            double metersPerPixel = distance / width;
            // Cos(lat) scales for the narrowing of longitude lines away from the equator; a zero
            // width or distance gives an infinite or undefined log before the clamp.
            int zoom = (int)Math.Round(Math.Log(earthCircumference * Math.Cos(lat * Math.PI / 180) / metersPerPixel, 2) - 8.2);
            if (zoom < 1)
                zoom = 1;
            else if (zoom > 18)
                zoom = 18;
            return zoom;
        }

        private class TileSpec
        {
            public TilePos Pos;
            public float X;
            public float Y;

            public TileSpec(TilePos tilePos, float x, float y)
            {
                Pos = tilePos;
                X = x;
                Y = y;
            }
        }
    }
}
