/// <summary>
/// Fills the whole target with one fixed color; it reads no canvas layer, so Flags is None and
/// Extent is 0.
/// </summary>
internal sealed class UniformNode : PixelNodeBase
{
    private readonly long color;

    public override ConfigValue ToConfig()
    {
        return PixelSchema.Instance.GetInstance().UniformSchema.Prototype().NewInstance()
            .SetChild("color", PackedColor.BaseColors.ToValue(color))
            .Resolve(this);
    }

    public override BufferOptions Flags => BufferOptions.None;

    public override int Extent => 0;

    protected override void Evaluate(RenderTarget target, ColorBuffer buffer)
    {
        buffer.FillValue(color, 0, 0, target.Width, target.Height, 1);
    }

    internal UniformNode(long color)
    {
        this.color = color;
    }
}
