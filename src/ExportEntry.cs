/// <summary>
/// One material entry of a layer mask: its albedo and normal textures with their scales.
/// </summary>
internal sealed class ExportEntry
{
    public TextureReference Albedo;

    public TextureReference Normal;

    public Vector2f AlbedoScale = Vector2f.One;

    public Vector2f NormalScale = Vector2f.One;

    /// <summary>The texture used while the albedo is missing.</summary>
    public IComparableKey DefaultKey;
}
