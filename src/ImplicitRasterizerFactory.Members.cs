internal sealed partial class ImplicitRasterizerFactory
{
    /// <summary>
    /// Each shape is drawn with this factory's ramp: a solid pattern colours every pixel by its
    /// distance, any other by a grid rasterizer that keeps the pattern's dashes.
    /// </summary>
    protected override IRouteQueue<ColorBuffer> CreateLeaf(IVectorShape shape)
    {
        if (pattern.IsSolid)
        {
            return new PixelIntegralRasterizer(this, shape, ramp);
        }
        return new GridRasterizer(this, shape, ramp, pattern);
    }
}
