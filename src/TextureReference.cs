/// <summary>
/// A texture used by a material entry, by its source.
/// </summary>
internal sealed class TextureReference
{
    public IScopeNode Source;

    /// <summary>The tile size the texture repeats at, in world units.</summary>
    public float TileSize;

    public float TileScale;

    /// <summary>The source when the texture is used as an albedo map.</summary>
    public IComparableKey AlbedoKey => Source;

    /// <summary>The source when the texture is used as a normal map.</summary>
    public IComparableKey NormalKey => Source;

    public TextureReference(IScopeNode source)
    {
        this.Source = source;
    }
}
