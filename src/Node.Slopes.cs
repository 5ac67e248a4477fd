/// <summary>
/// Colors each target pixel by passing the target's Normals sample through a color ramp; without a
/// ramp, one spanning 0 to 90 is used.
/// </summary>
internal sealed class SlopesNode : PixelNodeBase
{
    private readonly INumber ramp;

    public override ConfigValue ToConfig()
    {
        return PixelSchema.Instance.GetInstance().SlopesSchema.Prototype().NewInstance()
            .SetConfigured("ramp", ramp)
            .Resolve(this);
    }

    public override BufferOptions Flags => BufferOptions.Elevation;

    public override int Extent => 1;

    protected override void Evaluate(RenderTarget target, ColorBuffer buffer)
    {
        var slopes = target.Normals.Samples;
        var output = buffer.Samples;
        var width = target.Width;
        var height = target.Height;

        for (var y = 0; y < height; y++)
        {
            // The Normals rows and the buffer rows are addressed through their own Offset, so the
            // two layouts need not match.
            var src = target.Normals.Offset(y);
            var dst = buffer.Offset(y);
            for (var x = 0; x < width; x++)
            {
                output[dst] = ramp.ColorAt(slopes[src]);
                dst++;
                src++;
            }
        }
    }

    internal SlopesNode(INumber ramp)
    {
        this.ramp = ramp ?? ColorRamp.FromRange(-281474976710656L, -1L, 0d, 90d);
    }
}
