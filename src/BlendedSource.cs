/*
 * Combines two pyramid sources tile by tile. The second source is always rendered first, straight
 * into the caller's buffer. The first (wrapped) source is rendered only when the second source's
 * result and the colour mode still need it. In the case where both sources are rendered, the first
 * source's tile is composited onto the buffer using `mode`. `toggle` decides whether a tile that
 * is empty in one source still counts (Union) or makes the result empty (Intersection). Clip,
 * Rotate and Scale never change this node; they unwrap both sources, dispose this node and build a
 * new blend through `PyramidExtensions.Blend`.
 */
using System;

internal sealed class BlendedSource : DelegatingLayer<PyramidSourceData>
{
    private readonly ColorOperation mode;
    private readonly Toggle toggle;
    [Borrowed]
    private PyramidSourceData second;
    private readonly int scale;

    /// <summary>
    /// The first source is stored as "first" and the second as "second". The toggle is stored only
    /// as a "union" flag, which is true exactly when it is Union.
    /// </summary>
    public override ConfigValue ToConfig() => PyramidNodeSchema.Instance.GetInstance().CombineSchema.GetPrototype().NewInstance().SetConfigured("first", wrapped).SetConfigured("second", second).SetChild("op", PackedColor.ColorOperations.ToValue(mode)).SetBool("union", toggle == Toggle.Union).SetLong("scale", scale).Resolve(this);

    public override Fit PixelFormat
    {
        get
        {
            // Starts from the first source's flags. When the first source is opaque, the second
            // source's flags are not merged in.
            Fit format = this.wrapped.Surface;

            if ((format & Fit.Opaque) == 0)
            {
                format |= this.second.Surface;
            }

            // Mask mode lets a transparent second source make the result transparent. Erase mode
            // always does.
            if (this.mode == ColorOperation.Mask && (this.second.Surface & Fit.Transparent) != 0)
            {
                format |= Fit.Transparent;
            }

            if (this.mode == ColorOperation.Erase)
            {
                format |= Fit.Transparent;
            }

            return format;
        }
    }

    public override Raster Georeference
    {
        get
        {
            Raster source;

            // The first source's georeference wins; the second's is used only when the first has
            // none.
            if ((source = this.wrapped.Source) != null)
            {
                return source;
            }

            return this.second.Source;
        }
    }

    public override void Flush(DrawFlags flags)
    {
        base.Flush(flags);
        // Both inputs are flushed, so a flush reaches the second source as well.
        this.second.Flush(flags);
    }

    public override PyramidSourceData Clip(int size)
    {
        // When the clip size already matches, no new node is built.
        if (ClipSize == size)
        {
            return this;
        }

        // Both sources are read before Dispose, because releasing this node resets `second` to
        // default.
        var firstSource = this.wrapped.AsPyramid();
        var secondSource = this.second.AsPyramid();
        Dispose();

        // Only sources whose width equals this node's Extent are clipped; narrower sources are
        // passed on unchanged.
        if (firstSource.Width == Extent)
        {
            firstSource = firstSource.Clip(size);
        }

        if (secondSource.Width == Extent)
        {
            secondSource = secondSource.Clip(size);
        }

        return PyramidExtensions.Blend(firstSource, secondSource, mode, toggle, scale);
    }

    public override PyramidSourceData Rotate(int rotation)
    {
        if (Rotation == rotation)
        {
            return this;
        }

        // Same order as Clip: unwrap, dispose, then blend the rotated sources.
        var firstSource = this.wrapped.AsPyramid();
        var secondSource = this.second.AsPyramid();
        Dispose();
        return PyramidExtensions.Blend(firstSource.Rotate(rotation), secondSource.Rotate(rotation), mode, toggle, scale);
    }

    public override PyramidSourceData Scale(int size)
    {
        if (TileSize == size)
        {
            return this;
        }

        var firstSource = this.wrapped.AsPyramid();
        var secondSource = this.second.AsPyramid();
        Dispose();
        return PyramidExtensions.Blend(firstSource.Scale(size), secondSource.Scale(size), mode, toggle, scale);
    }

    protected override void ReleaseResources()
    {
        // The null check makes a second release do nothing.
        if (second != null)
        {
            second.Items2.Remove(this);
            second.Dispose();
            second = default;
        }

        base.ReleaseResources();
    }

    protected override Result FillTile(Orientation orientation, int level, int x, int y, ColorBuffer buffer, int offsetX, int offsetY)
    {
        // The second source writes into the caller's buffer at the given offset, so that buffer
        // already holds its tile before any compositing.
        var result = ((IRenderSurface<ColorBuffer>)this.second).RenderAt(orientation, level, x, y, buffer, offsetX, offsetY);

        switch (result)
        {
            case Result.Failed:
                return Result.Failed;
            case Result.Empty:
                // An empty second tile is replaced by whatever the first source renders, except
                // under Intersection, where the result stays Empty.
                if (this.toggle != Toggle.Intersection)
                {
                    return ((IRenderSurface<ColorBuffer>)this.wrapped).RenderAt(orientation, level, x, y, buffer, offsetX, offsetY);
                }
                return Result.Empty;
            case Result.Transparent:
                // Mask with a transparent second tile yields Transparent without rendering the
                // first source.
                if (mode == ColorOperation.Mask)
                {
                    return Result.Transparent;
                }

                result = ((IRenderSurface<ColorBuffer>)wrapped).RenderAt(orientation, level, x, y, buffer, offsetX, offsetY);

                // Under Union, a tile that is transparent in the second source and empty in the
                // first is reported as Transparent rather than Empty.
                if (this.toggle == Toggle.Union && result == Result.Empty)
                {
                    return Result.Transparent;
                }
                return result;
            default:
                // In Normal mode, a second tile with no pixel whose value lies in 0..65534 is
                // returned as is, without rendering the first source.
                if (mode == ColorOperation.Normal && !buffer.HasPixelsInRange(offsetX, offsetY, TileSize, TileSize, 0, 65534))
                {
                    return Result.Filled;
                }

                // The first source renders into a separate TileSize×TileSize buffer at 0,0. That
                // buffer is marked dirty on every exit from the switch.
                var first = ColorBuffer.Create(TileSize, TileSize);

                switch (((IRenderSurface<ColorBuffer>)wrapped).RenderAt(orientation, level, x, y, first, 0, 0))
                {
                    case Result.Failed:
                        first.MarkDirty();
                        return Result.Failed;
                    case Result.Empty:
                        first.MarkDirty();
                        // An empty first tile leaves the second source's tile standing as Filled
                        // under Union, and gives Empty otherwise.
                        return toggle != Toggle.Union ? Result.Empty : Result.Filled;
                    case Result.Transparent:
                        first.MarkDirty();
                        return mode != ColorOperation.Mask ? Result.Filled : Result.Transparent;
                    default:
                        // Composites the first source's tile onto the buffer with `mode` at the
                        // caller's offset.
                        buffer.Composite(first, buffer, mode, offsetX, offsetY, 0, 0, offsetX, offsetY, -1, -1);
                        first.MarkDirty();
                        return Result.Filled;
                }
        }
    }

    protected override void Render(TileCoverage coverage)
    {
        base.Render(coverage);
        ((IRenderTarget)second).Snapshot(coverage);
    }

    protected override bool HasTile(Orientation orientation, int level, int x, int y)
    {
        // For example, under Union a tile present in the second source exists even if the first
        // lacks it. Under Intersection, a tile missing from the second source does not exist.
        // Every other case is decided by the first source.
        if (((IRenderTarget)second).Contains(orientation, level, x, y))
        {
            if (this.toggle == Toggle.Union)
            {
                return true;
            }
        }
        else if (toggle == Toggle.Intersection)
        {
            return false;
        }

        return ((IRenderTarget)wrapped).Contains(orientation, level, x, y);
    }

    internal BlendedSource([Borrowed] PyramidSourceData first, [Borrowed] PyramidSourceData second, ColorOperation mode, Toggle toggle, int scale) : base(first, first.Layer.Shape, first.Top, first.Width, first.Left)
    {
        this.second = second;
        this.mode = mode;
        this.toggle = toggle;
        // The scale is clamped before it is stored, and ToConfig writes the clamped value.
        this.scale = MathUtil.Clamp(scale);
        // Registers this node with the second source; ReleaseResources removes it.
        second.Items2.Add(this);
    }
}
