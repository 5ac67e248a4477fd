using System;

/// <summary>
/// Copies a canvas into the next one, reprojected when their grids differ. The projection comes
/// from <see cref="WithSource"/>, or from the source canvas's georeference bound to the target's.
/// Takes over the source canvas; the next one is borrowed unless ownsNext is set.
/// </summary>
internal sealed class LayerChain : Operation, IChainable
{
    private ILayerCanvas source;
    [Borrowed]
    private ILayerCanvas next;
    private ITransformSource projection;
    private ICopyable matrix;
    private DatasetId dataset;
    private readonly bool ownsNext;

    internal LayerChain(ILayerCanvas source, [Borrowed] ILayerCanvas next, bool ownsNext = false)
    {
        this.source = source;
        this.next = next;
        this.ownsNext = ownsNext;
    }

    public override string Name
    {
        get
        {
            return "Heightmap.Chain";
        }
    }

    /// <summary>The dataset the chained copy is written for.</summary>
    public DatasetId Dataset => dataset;

    /// <summary>Transient: built in code only, so it writes an empty record.</summary>
    public override ConfigValue ToConfig()
    {
        return ConfigValue.EmptyValue;
    }

    public IChainable Chain(DatasetId id)
    {
        dataset = id;
        return this;
    }

    public IRenderOptions WithMatrix(ICopyable matrix)
    {
        this.matrix = matrix;
        return this;
    }

    public IRenderOptions WithSource(ITransformSource source)
    {
        projection = source;
        return this;
    }

    protected override void RunCore(IProgress progress)
    {
        ITransformSource transforms = projection;
        if (transforms == null)
        {
            // Same grid and no georeference: a plain copy.
            if (source.Source == null && source.Layer.Equals(next.Layer))
            {
                CopyPlain(progress);
                return;
            }
            transforms = GeorefUtil.CreateProjection(source, next, matrix);
        }
        else if (matrix != null)
        {
            transforms.Metadata = matrix;
        }
        using (LayerTransform transform = new LayerTransform(((IAcquirable<ILayerCanvas>)source).Acquire(), transforms.Compose(source.Layer, next.Layer, false, false), next))
        {
            transform.Execute(progress);
        }
    }

    private void CopyPlain(IProgress progress)
    {
        TileCoverage coverage = source.GetCoverage(512);
        progress.Begin(((Region)coverage).CountCells());
        using (CanvasTransfer transfer = new CanvasTransfer(source, next, null))
        {
            foreach (CubemapRect rect in ((Region)coverage).CollectRects())
            {
                if (IsCancelled)
                {
                    return;
                }
                transfer.Execute(rect);
                progress.Advance((long)rect.Width * rect.Height);
            }
        }
        next.Flush();
    }

    protected override void ReleaseResources()
    {
        if (source != null)
        {
            source.Dispose();
            source = null;
        }
        if (ownsNext && next != null)
        {
            next.Dispose();
        }
        next = null;
        projection = null;
        matrix = null;
        base.ReleaseResources();
    }
}
