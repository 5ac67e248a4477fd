/// <summary>
/// Source whose Size is a rectangle at the origin, sized by the wrapped handle's Extent after Scale
/// with the stored factor. Resolve returns the source itself.
/// </summary>
internal sealed class ScaledSource : SourceBase2
{
    private readonly ISessionHandle source;
    private readonly float scale;

    public override Rect2f Size
    {
        get
        {
            Vector2f extent = this.source.Extent.Scale(this.scale);
            return Rect2f.FromOriginAndSize(0f, 0f, extent.X, extent.Y);
        }
    }

    public override IVersionStamp Resolve()
    {
        return this;
    }
}
