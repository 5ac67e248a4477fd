/// <summary>
/// One laid-out piece of a document page: it spans Height across and Advance down, keeps the margins
/// of Bounds to its neighbours, and has its baseline Baseline pixels below its top.
/// </summary>
internal abstract class LayoutBox
{
    public virtual int Baseline => 0;

    public abstract int Advance { get; }

    public abstract Margin Bounds { get; }

    public abstract int Height { get; }

    protected abstract void Render(RenderContext context);

    /// <summary>Renders the box with its top left corner at offset.</summary>
    public void Paint(RenderContext context, Size2 offset)
    {
        context.Translate(offset.X, offset.Y);
        Render(context);
        context.Translate(-offset.X, -offset.Y);
    }
}
