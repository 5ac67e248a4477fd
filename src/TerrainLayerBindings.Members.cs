internal sealed partial class TerrainLayerBindings
{
    internal TerrainLayerBinding[] slots;

    private TileOrientation blend;

    private float threshold;

    /// <summary>Same as <see cref="Slot"/>.</summary>
    public TerrainLayerBinding Get(int index)
    {
        return Slot(index);
    }
}

internal sealed partial class TerrainLayerBindings
{
    /// <summary>The layout the bound textures blend with (Blend).</summary>
    public TileOrientation HighlightColor => Blend;
}
