internal sealed partial class ImplicitRasterizerFactory
{
    /// <summary>Each shape is drawn by a grid rasterizer with this factory's ramp and dash pattern.</summary>
    protected override IRouteQueue<ColorBuffer> CreateLeaf(IVectorShape shape)
    {
        return new GridRasterizer(this, shape, ramp, pattern);
    }
}
