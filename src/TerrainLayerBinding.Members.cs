internal sealed partial class TerrainLayerBinding
{
    private TerrainLayer2 layer;

    /// <summary>The resolved source the texture was made from.</summary>
    private PyramidSourceData source;

    private PyramidSourceData texture;

    private bool ownsSource;

    /// <summary>The cache level the texture is saved with; -1 for none.</summary>
    private int cacheLevel;

    /// <summary>The index of the chunk source bound; -1 for none.</summary>
    private int sourceIndex;

    /// <summary>Whether a texture has been made from the bound source.</summary>
    public bool IsLoaded
    {
        get
        {
            return texture != null;
        }
    }
}
