static partial class CellInfoFactory
{
    /// <summary>The vertical range of the canvas's samples, as regions cloned from it use.</summary>
    public static VerticalRange FromCanvas(this ILayerCanvas canvas)
    {
        return canvas.Range;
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

static partial class CellInfoFactory
{
    /// <summary>
    /// A copier from source to target, through the projection when one is given (its inverse
    /// reads each target cell from the source). Both canvases stay borrowed.
    /// </summary>
    public static CanvasTransfer CreateTransfer([Borrowed] ILayerCanvas source, [Borrowed] ILayerCanvas target, ITransformSource transform = null)
    {
        return new CanvasTransfer(source, target, transform == null ? null : transform.Compose(target.Layer, source.Layer, false, false));
    }

    /// <summary>The copy operation as its config record lists the arguments (see <see cref="Export"/>).</summary>
    [Releases]
    public static Drawing CopySamples(ILayerCanvas source, FilePath target, INameLookup info, ICubemapRenderOp op, RenderFlags2 options, bool create)
    {
        return new CopySamplesOperation(source, target, info, options, op == null ? RenderTargets.Default : op, create);
    }

    /// <summary>An image of one layer of a heightmap region, sampled every stride cells.</summary>
    public static IUnitValue CreateRegion(ILayerCanvas heightmap, BufferOptions layer, CubemapRect region, int stride)
    {
        return heightmap.CreateProducer(layer, region, stride);
    }

    /// <summary>The canvas with its pending writes flushed, so painters see settled samples; no new hold is taken.</summary>
    public static ILayerCanvas ToStatic(this ILayerCanvas canvas)
    {
        canvas.Flush();
        return canvas;
    }

    /// <summary>Another hold on the canvas, for an operation that takes one over.</summary>
    public static ILayerCanvas Materialize(this ILayerCanvas canvas)
    {
        return canvas.Acquire();
    }

    /// <summary>Reprojects canvas (borrowed) onto output (taken over).</summary>
    [Configure]
    public static IRenderOptions Project([Borrowed] ILayerCanvas canvas, ILayerCanvas output)
    {
        return new LayerChain(canvas.Materialize(), output, true);
    }
}
