namespace SelnoRa.Model.MapServer
{
    /// <summary>
    /// This is a no-op implementation of ISecondaryCache: it stores nothing, and every lookup
    /// misses.
    /// </summary>
    public class DummySecondaryCache : ISecondaryCache
    {
        #region ISecondaryCache Members

        /// <summary>
        /// Clears the secondary cache.
        /// </summary>
        public void Clear()
        {
           
        }

        /// <summary>
        /// Finds the given tilePos in the cache, if present return the associsted
        /// tile data, if not present return NULL.
        /// </summary>
        /// <param name="tilePos"></param>
        /// <returns>null</returns>
        public byte[] FindTile(TilePos tilePos)
        {
            // Always returns null, so callers always fall back to getting the tile from somewhere
            // else.
            return null;
        }

        /// <summary>
        /// Adds the tile and associated data to the cache. Any existing entry for
        /// the given tilePos should be silently replaced.
        /// </summary>
        /// <param name="tilePos"></param>
        /// <param name="tileData"></param>
        public void AddTile(TilePos tilePos, byte[] tileData)
        {
            
        }

        #endregion
    }
}
