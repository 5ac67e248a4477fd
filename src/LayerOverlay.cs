/// <summary>
/// The texture a transition layer draws over the terrain, tinted by a packed colour.
/// </summary>
internal sealed class LayerOverlay : DisposableBase
{
    private PyramidSourceData texture;

    public PyramidSourceData Texture
    {
        get
        {
            return texture;
        }
        set
        {
            texture = value;
        }
    }

    public long Color { get; set; }

    public LayerOverlay() : base(false)
    {
    }

    protected override void ReleaseResources()
    {
        if (texture != null)
        {
            texture.Dispose();
            texture = null;
        }

        base.ReleaseResources();
    }
}
