using System;

/// <summary>
/// Copies cells of one canvas into another, reading each target cell through a projection into the
/// source grid, or the same cell when there is none. Both canvases are borrowed.
/// </summary>
internal sealed class CanvasTransfer : DisposableBase
{
    [Borrowed]
    private ILayerCanvas source;
    [Borrowed]
    private ILayerCanvas target;
    /// <summary>Maps target grid positions to source grid positions; null for a plain copy.</summary>
    private ITransformPair inverse;

    internal CanvasTransfer([Borrowed] ILayerCanvas source, [Borrowed] ILayerCanvas target, ITransformPair inverse) : base(false)
    {
        this.source = source;
        this.target = target;
        this.inverse = inverse;
    }

    /// <summary>Copies the cells of rect, given in target coordinates, into the target.</summary>
    public void Execute(CubemapRect rect)
    {
        if (rect.IsEmpty)
        {
            return;
        }
        BufferOptions layers = source.Options & target.Options;
        HeightmapRegion region;
        if (inverse == null)
        {
            region = source.Clone(rect, layers, 1, null, 0, 0, false);
        }
        else
        {
            region = HeightmapRegion.Create(rect.Width, rect.Height, layers, false);
            for (int y = 0; y < rect.Height; y++)
            {
                for (int x = 0; x < rect.Width; x++)
                {
                    region.SetCellAt(x, y, SampleAt(rect.Left + x, rect.Top + y, rect.Face), layers);
                }
            }
        }
        try
        {
            target.Paint(rect, region, false, layers, 0, 0);
        }
        finally
        {
            region.Recycle();
        }
    }

    /// <summary>The nearest source sample of a target cell; an unprojectable cell stays empty.</summary>
    private Sample SampleAt(int x, int y, Orientation face)
    {
        RasterGridPosition from = inverse.Left;
        RasterGridPosition to = inverse.Right;
        Vector3 v = from.Shape == SwitchState.Cube
            ? inverse.Apply(CubemapMath.FaceCoordToVector((double)x, (double)y, face, from.Extent).X, CubemapMath.FaceCoordToVector((double)x, (double)y, face, from.Extent).Y, CubemapMath.FaceCoordToVector((double)x, (double)y, face, from.Extent).Z)
            : inverse.Apply(x, y, 0d);
        if (v.IsNaN)
        {
            return default(Sample);
        }
        if (to.Shape == SwitchState.Cube)
        {
            CubeDirection cubeFace = CubemapMath.VectorToCubeFace(v, to.Extent);
            Edge point = CubemapMath.FaceCoordToCube((int)(cubeFace.U + 0.5), (int)(cubeFace.V + 0.5), cubeFace.Face, source.Count - 1);
            return source.GetAt(point.X, point.Y, point.Z);
        }
        int sx = MathUtil.Clamp((int)(v.X + 0.5), 0, source.Depth - 1);
        int sy = MathUtil.Clamp((int)(v.Y + 0.5), 0, source.Width - 1);
        return source.GetAt(sx, sy, 0);
    }

    protected override void ReleaseResources()
    {
        source = null;
        target = null;
        inverse = null;
        base.ReleaseResources();
    }
}
