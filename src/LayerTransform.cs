using System;

/// <summary>
/// Reprojects a canvas onto another through a projection from the source grid to the target grid.
/// Takes over the source canvas; the target is borrowed.
/// </summary>
internal sealed class LayerTransform : Operation
{
    private ILayerCanvas source;
    private ITransformPair projection;
    [Borrowed]
    private ILayerCanvas target;
    /// <summary>When not empty, only these target cells are written.</summary>
    internal CubemapRect Clip = CubemapRect.Empty;

    internal LayerTransform(ILayerCanvas source, ITransformPair projection, [Borrowed] ILayerCanvas target)
    {
        this.source = source;
        this.projection = projection;
        this.target = target;
    }

    public override string Name
    {
        get
        {
            return "Heightmap.Transform";
        }
    }

    /// <summary>Transient: built in code only, so it writes an empty record.</summary>
    public override ConfigValue ToConfig()
    {
        return ConfigValue.EmptyValue;
    }

    /// <summary>
    /// Traces the source coverage into the target grid, then fills the covered target tiles, 512
    /// cells a side at most.
    /// </summary>
    protected override void RunCore(IProgress progress)
    {
        TileCoverage covered = TileCoverage.Create(target);
        CoverageTracer tracer = new CoverageTracer(projection, covered);
        source.GetCoverage(512).Bind(tracer.Add);
        tracer.Run();
        CubemapRect[] rects = covered.CollectRects();
        progress.Begin(covered.CountCells());
        using (CanvasTransfer transfer = new CanvasTransfer(source, target, projection.Invert()))
        {
            foreach (CubemapRect rect in rects)
            {
                for (int y = 0; y < rect.Height && !IsCancelled; y += 512)
                {
                    for (int x = 0; x < rect.Width && !IsCancelled; x += 512)
                    {
                        CubemapRect tile = new CubemapRect(rect.Left + x, rect.Top + y, MathUtil.Min(512, rect.Width - x), MathUtil.Min(512, rect.Height - y), rect.Face);
                        transfer.Execute(Clip.IsEmpty ? tile : LayerChain.Intersect(tile, Clip));
                        progress.Advance((long)tile.Width * tile.Height);
                    }
                }
            }
        }
        target.Flush();
    }

    protected override void ReleaseResources()
    {
        if (source != null)
        {
            source.Dispose();
            source = null;
        }
        projection = null;
        target = null;
        base.ReleaseResources();
    }
}
