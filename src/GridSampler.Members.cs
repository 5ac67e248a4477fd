internal sealed partial class GridSampler
{
    /// <summary>
    /// Samples the shape's distance field; no cell is flat-filled as inside, since every sample
    /// keeps its own distance.
    /// </summary>
    internal GridSampler(IRouteFactory<FloatRaster> owner, IVectorShape shape)
        : base(owner, shape, false)
    {
    }
}
