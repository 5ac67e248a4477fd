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
    private CubemapRect clip = CubemapRect.Empty;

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

    /// <summary>Runs the copy at once, counting progress privately.</summary>
    public void Draw()
    {
        using (ProgressCounter counter = new ProgressCounter())
        {
            Execute(counter);
        }
    }

    /// <summary>A chain copies the source channels as they are, so it takes no colour.</summary>
    void IDrawable.SetColor(float red, float green, float blue, float alpha)
    {
    }

    /// <summary>Limits the copy to the target cells x, y to z, w (left, top, right, bottom).</summary>
    public void SetPosition(int x, int y = 0, int z = 0, int w = 0)
    {
        clip = CubemapRect.FromCorners(x, y, z, w);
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
        using (LayerTransform transform = new LayerTransform(source.Acquire(), transforms.Compose(source.Layer, next.Layer, false, false), next))
        {
            transform.Clip = clip;
            transform.Execute(progress);
        }
    }

    private void CopyPlain(IProgress progress)
    {
        TileCoverage coverage = source.GetCoverage(512);
        progress.Begin(coverage.CountCells());
        using (CanvasTransfer transfer = new CanvasTransfer(source, next, null))
        {
            foreach (CubemapRect rect in coverage.CollectRects())
            {
                if (IsCancelled)
                {
                    return;
                }
                CubemapRect part = clip.IsEmpty ? rect : Intersect(rect, clip);
                if (!part.IsEmpty)
                {
                    transfer.Execute(part);
                }
                progress.Advance((long)rect.Width * rect.Height);
            }
        }
        next.Flush();
    }

    internal static CubemapRect Intersect(CubemapRect rect, CubemapRect clip)
    {
        int left = MathUtil.Max(rect.Left, clip.Left);
        int top = MathUtil.Max(rect.Top, clip.Top);
        int right = MathUtil.Min(rect.Right, clip.Right);
        int bottom = MathUtil.Min(rect.Bottom, clip.Bottom);
        return left > right || top > bottom ? CubemapRect.Empty : CubemapRect.FromCorners(left, top, right, bottom, rect.Face);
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
