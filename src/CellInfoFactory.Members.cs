static partial class CellInfoFactory
{
    /// <summary>The vertical range of the canvas's samples, as regions cloned from it use.</summary>
    public static VerticalRange FromCanvas(this ILayerCanvas canvas)
    {
        return canvas.Layer3;
    }

    /// <summary>The vertical range in vertical units (see <see cref="GetVerticalRange"/>).</summary>
    public static VerticalRange vnk(ILayerCanvas canvas)
    {
        return canvas.GetVerticalRange();
    }

    /// <summary>The sample at a cube vector (see <see cref="SampleAt(ILayerCanvas, Edge)"/>).</summary>
    public static Sample vnk(ILayerCanvas canvas, Edge node)
    {
        return canvas.SampleAt(node);
    }
}

static partial class CellInfoFactory
{
    /// <summary>The sample of the canvas at a cube vector (see <see cref="SampleAt(ILayerCanvas, Edge)"/>).</summary>
    public static Sample Create(ILayerCanvas canvas, Edge node)
    {
        return canvas.SampleAt(node);
    }
}
