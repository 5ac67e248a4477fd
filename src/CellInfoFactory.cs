static partial class CellInfoFactory
{
    [Releases]
    [Configure]
    public static Drawing Export(this ILayerCanvas canvas, FilePath path, INameLookup names = null, ICubemapRenderOp target = null, RenderFlags2
    flags = RenderFlags2.Texture | RenderFlags2.Material | RenderFlags2.Displacement, bool overwrite = true)
    {
        // A null target falls back to RenderTargets.Default. The default flags request the
        // texture, material and displacement layers.
        return new CopySamplesOperation(canvas, path, names, flags, target == null ? RenderTargets.Default : target, overwrite);
    }

    [Synchronized]
    public static Sample SampleAt(this ILayerCanvas canvas, Vector3 position)
    {
        // Each coordinate is rounded by adding 0.5 and casting, which truncates toward zero. So
        // 2.4 gives 2, 2.5 gives 3, and -0.7 gives 0, not -1.
        return canvas.GetAt((int)(position.X + 0.5),
        (int)(position.Y + 0.5), (int)(position.Z + 0.5));
    }

    [Synchronized]
    public static Sample SampleAt(this ILayerCanvas canvas, Edge node)
    {
        return canvas.GetAt(node.X, node.Y, node.Z);
    }

    [Configure]
    public static Drawing Import(this ILayerCanvas canvas, IUnitValue source, bool blend, IntVector4 bounds = default(IntVector4))
    {
        // Passes CubeCoord.Invalid and a default transform, so no face is selected. The operation
        // works on an acquired reference to the canvas.
        return new ImportPixelsOperation(canvas.Acquire(), null, source, null, blend,
        CubeCoord.Invalid, default(ErrorCode), bounds);
    }

    [Configure]
    public static Drawing Import(this ILayerCanvas canvas, IUnitValue source, bool blend, CubeCoord face, ErrorCode transform =
    default(ErrorCode), IntVector4 bounds = default(IntVector4))
    {
        return new ImportPixelsOperation(canvas.Acquire(), null, source, null, blend, face,
        transform, bounds);
    }

    [Releases]
    [Configure]
    public static ILayerCanvas WithPalette(this ILayerCanvas canvas, MaterialPalette palette)
    {
        return new MaterialHeightmap(canvas, palette);
    }

    [Releases]
    [Configure]
    public static LayerTransform Transform(this ILayerCanvas canvas, ILayerCanvas other, ITransformSource transform = null)
    {
        // Without a transform source, one is bound from this canvas's source with null arguments.
        // It is then composed from this canvas's layer to the other canvas's layer.
        if (transform == null) transform = canvas.Source.Bind(null, null);
        return new LayerTransform(canvas, transform.Compose(canvas.Layer, other.Layer, true, false), other);
    }

    [Releases]
    [Configure]
    public static IChainable Chain(this ILayerCanvas canvas, [Borrowed] ILayerCanvas next)
    {
        return new LayerChain(canvas, next);
    }

    [Synchronized]
    public static TileCoverage GetCoverage(this ILayerCanvas canvas, int tileSize = 512)
    {
        // The coverage is created for the canvas first and then filled tile by tile.
        TileCoverage coverage = TileCoverage.Create(canvas);
        CollectTiles(canvas, coverage, tileSize);
        return coverage;
    }

    [Synchronized]
    public static void CollectTiles(this ILayerCanvas canvas, IMatchTest<CubemapRect> tiles, int tileSize = 512)
    {
        // A cube canvas is walked face by face, for each Orientation from PositiveX through
        // NegativeZ, each face a Count by Count square. A flat canvas is one Depth by Width
        // rectangle recorded on the NegativeZ face.
        if (canvas.State == SwitchState.Cube) {
            for (Orientation face = Orientation.PositiveX; face <= Orientation.NegativeZ; face++) CollectTiles(canvas, tiles, new CubemapRect(0, 0,
            canvas.Count, canvas.Count, face), tileSize);
            return;
        }
        CollectTiles(canvas, tiles, new CubemapRect(0, 0, canvas.Depth, canvas.Width, Orientation.NegativeZ), tileSize);
    }

    [Synchronized]
    public static void CollectTiles(this ILayerCanvas canvas, IMatchTest<CubemapRect> tiles, CubemapRect region, int tileSize = 512)
    {
        if (region.IsEmpty) return;
        // All bounds checks below use the reduced rectangle, not the region as given.
        CubemapRect reduced = region.Reduce(tileSize);
        CubemapRect wrapped;
        Size2 shiftX, shiftY;
        if (canvas.State == SwitchState.Cube) {
            // On a cube, a rectangle running past the left or right edge is wrapped by WrapX, and
            // a non-empty wrapped part is collected by a recursive call. The same is done
            // vertically with WrapY.
            if (reduced.Left < 0 || reduced.Right >= canvas.Count) {
                reduced.WrapX(canvas.Count - 1, false, out wrapped, out shiftX);
                if (!wrapped.IsEmpty) CollectTiles(canvas, tiles, wrapped, tileSize);
            }
            if (reduced.Top < 0 || reduced.Bottom >= canvas.Count) {
                reduced.WrapY(canvas.Count - 1, false, out wrapped, out shiftY);
                if (!wrapped.IsEmpty) CollectTiles(canvas, tiles, wrapped, tileSize);
            }
        }
        // Only the part inside Depth by Width is visited. A rectangle lying wholly outside ends
        // here.
        CubemapRect clipped = reduced = reduced.Clip(canvas.Depth, canvas.Width);
        if (clipped.IsEmpty) return;
        LayerSet.VisitTiles(canvas, reduced, tiles, tileSize, 0, 0, canvas.Depth - 1, canvas.Width - 1);
    }

    public static IUnitValue CreateProducer(this ILayerCanvas canvas, BufferOptions options, CubemapRect region, int level = 1)
    {
        // The region is reduced by the level before being handed to the factory together with that
        // same level.
        CubemapRect reduced = region.Reduce(level);
        return new HeightmapProducerFactory(canvas, options, reduced, level);
    }

    [HotPath]
    public static VerticalRange GetVerticalRange(this ILayerCanvas canvas)
    {
        // The canvas range is scaled by the factor of the canvas's vertical unit.
        return canvas.Range.ScaleBy(ZoomLevelExtensions.GetVerticalUnit(canvas).Factor);
    }
}
