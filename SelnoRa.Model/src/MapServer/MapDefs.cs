/*
 * Names the two HERE tile sources, standard and aerial, with fixed values.
 */
using SelnoRa.Framework;

namespace SelnoRa.Model.MapServer
{
    public class MapDefs
    {
        #region Types
        public enum eTileSource
        {
            HereMaps = 0,
            HereMapsAerial = 1,
        }
        #endregion
    }
}
