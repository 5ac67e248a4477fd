/// <summary>
/// Helpers that pass each rectangle a Region gives through Bind to a consumer. The consumer is an
/// accumulator for the total cell count, a coverage tracer, or a list returned as an array.
/// </summary>
static class RasterExtensions
{
    public static long CountCells(this Region region)
    {
        AreaAccumulator accumulator = new AreaAccumulator();
        region.Bind(accumulator.Add);
        return accumulator.Total;
    }
    public static void RenderTo(this Region region, ITransformSource projection, TileCoverage coverage)
    {
        CoverageTracer tracer = new CoverageTracer(
            projection.Compose(region.Layer, coverage.Bounds),
            coverage);

        region.Bind(tracer.Add);
        // Run is called only after Bind has added every rectangle to the tracer.
        tracer.Run();
    }
    public static CubemapRect[] CollectRects(this Region region)
    {
        // The 12 is only the starting capacity; the list grows as rectangles are added.
        IIndexedList<CubemapRect> list = new ArrayList<CubemapRect>(12);
        region.Bind(list.Add);
        return list.ToArray();
    }

}
