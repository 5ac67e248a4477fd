/// <summary>The members of a tile its terrain view reads.</summary>
internal sealed partial class TerrainTile
{
    /// <summary>The objects of the tile, in the order they were added.</summary>
    public PathCollection<TerrainObject> Objects => objects;
}
