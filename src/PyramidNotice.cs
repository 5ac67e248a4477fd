/// <summary>
/// Pairs a changed cube-map region with the padding around it; the base visit is created with
/// PatchKey.Any.
/// </summary>
internal sealed class PyramidNotice : TileVisit
{
    private readonly CubemapRect region;

    private readonly int padding;

    internal PyramidNotice(IRenderTarget source, CubemapRect region, int padding)
        : base(source, PatchKey.Any)
    {
        this.region = region;
        this.padding = padding;
    }
}
