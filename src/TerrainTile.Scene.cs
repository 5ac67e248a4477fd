internal sealed partial class TerrainTile
{
    /// <summary>The source the tile's primitives and objects attach to: its bounds.</summary>
    public IDataSource DataSource
    {
        get
        {
            return bounds;
        }
    }

    /// <summary>The ground the tile is sampled on: its horizon tracker (Decals).</summary>
    public HorizonTracker Terrain => Decals;
}
