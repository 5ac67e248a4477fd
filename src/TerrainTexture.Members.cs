internal sealed partial class TerrainTexture
{
    /// <summary>The shared texture layout (Layout).</summary>
    public TileOrientation Color
    {
        get { return Layout; }
        set { Layout = value; }
    }
}
