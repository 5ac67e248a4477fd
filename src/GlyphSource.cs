/// <summary>
/// Glyph source: Value is measured and drawn, Scale divides the measured size, and Id is the fill
/// DefaultRasterizer uses on failure. Resolve returns the source itself.
/// </summary>
internal sealed class GlyphSource : SourceBase2
{
    private readonly Rect2f size;
    internal readonly long Id;
    internal readonly IUnitValue Value;
    internal readonly float Scale;

    public override Rect2f Size
    {
        get
        {
            return this.size;
        }
    }

    public override IVersionStamp Resolve()
    {
        return this;
    }
}
