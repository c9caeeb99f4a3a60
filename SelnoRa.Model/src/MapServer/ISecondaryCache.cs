/*
 * A tile cache that looks up and stores raw tile bytes by tile position.
 */
namespace SelnoRa.Model.MapServer
{
	public interface ISecondaryCache
	{
		void Clear();
		byte[] FindTile(TilePos tilePos);
		void AddTile(TilePos tilePos, byte[] tileData);
	}
}
