/// <summary>
/// A heightmap layer that returns one fixed sample for every cell, shaped either as a
/// two-dimensional grid of width by height or as a one-dimensional layer whose size is the given
/// width. Tile and node drawing assign that sample wherever the region test passes and Sample.Empty
/// elsewhere. Repeat and WithOptions dispose this instance and return a replacement, so callers
/// must drop their old reference. ToConfig writes the shape, layers, georeference, sample and, when
/// the blended flag is set, the vertical range.
/// </summary>
internal sealed class ConstantHeightmap : BaseLayer
{
    internal ConstantHeightmap(
        Sample sample, BufferOptions layers, int width, int height, SwitchState type,
        Raster surface, VerticalRange range, bool fillZero
    )
    {
        this.sample = sample;
        // Default is swapped for AllSimple, so Flags never reports Default.
        this.layers_ = (layers == BufferOptions.Default) ? BufferOptions.AllSimple : layers;
        this.surface_ = surface;
        this.range_ = range;
        this.fillZero = fillZero;

        // For OneD the width becomes the size and zero is passed for the remaining two arguments;
        // for an unknown type the item is reported and Initialize is not called.
        switch (type)
        {
        case SwitchState.TwoD:
            this.Initialize(SwitchState.TwoD, 0, width, height);
            break;

        case SwitchState.OneD:
            this.Initialize(SwitchState.OneD, width, 0, 0);
            break;

        default:
            TinmanException.ReportUnknownItem("Heightmap_Constant.Heightmap_Constant", "MapType", (int) type);
            break;
        }
    }

    protected override void ReleaseResources()
    {
        // The surface reference is cleared before the base release; WithOptions builds its
        // replacement before disposing for this reason.
        surface_ = null;

        base.ReleaseResources();
    }

    public override ConfigValue ToConfig()
    {
        ConfigValue anonymous;

        if (Topology == SwitchState.OneD)
        {
            anonymous = HeightmapFactory.Serializer.GetInstance().ConstantOp.AsValue().NewInstance()
                .SetLong("size", Size);
        }
        else
        {
            // Coverage mirrors the Layer property: fillZero gives Contained, otherwise Partial.
            anonymous = HeightmapFactory.Serializer.GetInstance().ConstantOp.AsValue().NewInstance()
                .SetLong("width", Width)
                .SetLong("height", Height)
                .SetChild("coverage",
                    ErrorFactory.VisibilityType.ToValue(fillZero ? Visibility.Contained : Visibility.Partial));
        }

        anonymous
            .SetChild("layers", LayerSet.Serializer.ToValue(layers_))
            .SetConfigured("georef", ZoomLevelExtensions.GetFullResolutionView(this))
            .SetChild("sample", Sample.Serializer.ToValue(sample));

        // Range is written only when the blended bit is set in the layer flags.
        if ((Flags & BufferOptions.MaskBlended) != 0)
            anonymous.SetChild("range", VerticalRange.Descriptor.ToValue(Range));

        return anonymous.Resolve(this);
    }

    public override Raster Georeference
    {
        get
        {
            return surface_;
        }
    }

    public override BufferOptions Flags
    {
        get
        {
            return layers_;
        }
    }

    public override RasterGridPosition Layer
    {
        get
        {
            // With fillZero the region spans the full Width by Height; otherwise the shaped grid
            // uses Width - 1 by Height - 1 and Partial visibility.
            if (fillZero)
                return RasterGridPosition.CreateRegion(Width, Height, Visibility.Contained);

            return RasterGridPosition.CreateShaped(Topology, Width - 1, Height - 1, Visibility.Partial);
        }
    }

    public override VerticalRange Range
    {
        get
        {
            return range_;
        }
    }

    public override ILayerCanvas Repeat(int length)
    {
        // Lengths below 257 are raised to 257, and a length equal to the current Size returns this
        // unchanged.
        length = MathUtil.Max(257, length);

        if (length == Size)
            return this;

        if (Topology == SwitchState.TwoD)
        {
            // Each side is scaled by the ratio of intervals, with long arithmetic so the product
            // cannot overflow int; e.g. Width 513, Size 1025, length 2049 gives 512 * 2048 / 1024
            // + 1 = 1025.
            int sizeX = (int) ((long) (Width - 1) * (long) (length - 1) / (Size - 1) + 1);
            int sizeY = (int) ((long) (Height - 1) * (long) (length - 1) / (Size - 1) + 1);

            // This instance is disposed before the replacement is returned, so it must not be used
            // afterwards.
            Dispose();

            return create(sizeX, sizeY, Visibility.Partial).resample(sample, layers_);
        }

        Dispose();

        return create(length).resample(sample, layers_);
    }

    public override ILayerCanvas Crop(int x, int y, bool zero)
    {
        // Compatible coordinates leave the layer as is; otherwise an identity mapping is changed
        // at x and y (swap when zero is set, replace otherwise) and the sample is remapped through
        // it.
        if (SourceBase.IsCompatible(x, y, Flags))
            return this;

        int[] subdivide = SourceBase.CreateIdentity();

        if (zero)
            SourceBase.Swap(subdivide, x, y);
        else
            SourceBase.Replace(subdivide, x, y);

        BufferOptions layers = this.layers_ | SourceBase.GetAddedFlags(this.layers_, SourceBase.ComputeMode(subdivide));
        Sample sample = SourceBase.Remap(subdivide, this.sample);

        // If the remapped sample matches the current one under the widened flags, no new layer is
        // needed.
        if (sample.MatchesOn(this.sample, layers))
            return this;

        return new ConstantHeightmap(sample, layers, Width, Height, Topology, surface_, range_, fillZero);
    }

    protected override void DrawTileInto(
        CubemapRect form, int section, HeightmapRegion ids, int xp, int yp, int nx, int ny,
        BufferOptions partition, bool required
    )
    {
        for (int iy = 0; iy < ny; iy++)
        {
            // Cells of one row are written at consecutive indices starting from the row's offset,
            // so index is incremented per cell instead of recomputed.
            int index = ids.Offset(xp, yp + iy);

            for (int ix = 0; ix < nx; ix++)
            {
                // The region test is called with false here and with true in PrepareNodes.
                ids.Assign(index++,
                    isContainedArea(form.ToPoints(ix * section, iy * section, CubeSize, 1), false)
                        ? sample : Sample.Empty,
                    partition);
            }
        }
    }

    protected override Sample SampleCell(int x, int y, int status)
    {
        // Coordinates and status are ignored because every cell holds the same sample.
        return sample;
    }

    protected override void PrepareNodes(Edge[] forms, int section, ChannelIndex idBuffer, BufferOptions layers)
    {
        // Only the first section entries of forms are visited.
        for (int i = 0; i < section; i++)
        {
            idBuffer.Assign(i,
                isContainedArea(forms[i], true) ? sample : Sample.Empty,
                layers);
        }
    }

    protected override MirrorMode GetRegionMode(CubemapRect formSample, MirrorMode change)
    {
        // ModifySample is returned whatever region or mode is passed in.
        return MirrorMode.ModifySample;
    }

    protected override ILayerCanvas WithOptions(BufferOptions layers)
    {
        // The copy is made first because Dispose clears surface_, which the constructor needs.
        ConstantHeightmap it = new ConstantHeightmap(sample, layers, Width, Height, Topology, surface_, range_, fillZero);

        Dispose();

        return it;
    }

    /// <summary>
    /// Not readonly because ReleaseResources sets it to null.
    /// </summary>
    private Raster surface_;
    private readonly BufferOptions layers_;
    private readonly bool fillZero;
    private readonly VerticalRange range_;
    private readonly Sample sample;
}
