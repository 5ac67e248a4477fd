/// <summary>
/// Holds an array of Morton cells and reports their count.
/// </summary>
internal sealed class TileSet

	:	IAllocator

{
	internal readonly MortonCell [] tiles;


	public int
		TileCount
			=>	tiles.Length;
}
