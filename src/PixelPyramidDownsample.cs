/// <summary>
/// Rebuilds coarser pyramid levels from finer ones. RunCore starts a recursive pass at level 0 of
/// each of six faces. Downsample renders a tile and, when the source reports ReadOnly, first builds
/// its four children, filters each into one quadrant of the tile and writes the result back. A null
/// return signals cancellation and travels up the recursion. Progress is pre-sized with a budget
/// that the recursion consumes one unit per tile.
/// </summary>
sealed class PixelPyramidDownsample : Operation
{
    readonly PlanTier filter;
    [Borrowed]
    PyramidSourceData source;
    int budget;

    public override string Name
    {
        get
        {
            return "PixelPyramid.Downsample";
        }
    }

    public override ConfigValue ToConfig()
    {
        // Inverts the name mapping in DownsampleFactory.Deserialize, so average covers every other
        // PlanTier.
        string filterName = (this.filter == PlanTier.Maximum) ? "maximum" : ((this.filter == PlanTier.Minimum) ? "minimum" : "average");
        return DownsampleFactory.Factory.GetInstance().Schema.MakeValue().NewInstance()
            .SetConfigured("source", (IFactory)this.source)
            .SetString("filter", filterName)
            .Resolve(this);
    }

    public static IBinder<Drawing> Descriptor
    {
        get
        {
            #region Specification

            return DownsampleFactory.Factory.GetInstance();

            #endregion
        }
    }

    protected override void ReleaseResources()
    {
        if (this.source != null)
        {
            this.source.Dispose();
            this.source = null;
        }

        base.ReleaseResources();
    }

    protected override void RunCore(IProgress progress)
    {
        // The budget arithmetic keeps done equal to total. With 100 visited tiles, 924 units
        // remain, and IncreaseDone(925) brings done to 1025. With 1500 tiles, 476 extra units are
        // added to the total and the final call adds 1.
        this.budget = 1024;
        progress.IncreaseTotal(this.budget + 1);

        // When the source is not visible no tiles are touched, but the whole budget is still
        // reported done.
        if (this.source.IsVisible)
        {
            for (int face = 0; face <= 5; face++)
            {
                this.Downsample(new PatchKey((Orientation)face, 0, 0, 0), progress);
            }

            this.source.Flush();
        }

        progress.IncreaseDone(this.budget + 1);
    }

    internal PixelPyramidDownsample([Borrowed] PyramidSourceData source, PlanTier filter)
    {
        this.source = source;
        this.filter = filter;
    }

    ColorBuffer Downsample(PatchKey key, IProgress progress)
    {
        if (this.IsCancelled)
        {
            return null;
        }

        if (this.budget > 0)
        {
            this.budget--;
        }
        else
        {
            progress.IncreaseTotal(1L);
        }

        ColorBuffer tile = ColorBuffer.Create(this.source.Top, this.source.Top);
        // Only ReadOnly tiles are rebuilt. Any other result returns the rendered tile unchanged
        // for the parent to filter.
        if (((IRenderSurface<ColorBuffer>)this.source).Render(key, tile, 0, 0) == Result.ReadOnly)
        {
            ColorBuffer first;
            if ((first = this.Downsample(key.Child(0), progress)) == null)
            {
                return null;
            }

            ColorBuffer second;
            if ((second = this.Downsample(key.Child(1), progress)) == null)
            {
                first.MarkDirty();
                return null;
            }

            ColorBuffer third;
            if ((third = this.Downsample(key.Child(2), progress)) == null)
            {
                first.MarkDirty();
                second.MarkDirty();
                return null;
            }

            ColorBuffer fourth;
            if ((fourth = this.Downsample(key.Child(3), progress)) == null)
            {
                first.MarkDirty();
                second.MarkDirty();
                third.MarkDirty();
                return null;
            }

            // Each child fills one quadrant. For example, with Top 256 the children fill 128 by
            // 128 squares at (0, 0), (128, 0), (0, 128) and (128, 128).
            int half = this.source.Top / 2;
            first.Downsample((ColorBuffer)(object)tile.Crop(0, 0, half, half), this.filter, true);
            second.Downsample((ColorBuffer)(object)tile.Crop(half, 0, half, half), this.filter, true);
            third.Downsample((ColorBuffer)(object)tile.Crop(0, half, half, half), this.filter, true);
            fourth.Downsample((ColorBuffer)(object)tile.Crop(half, half, half, half), this.filter, true);

            PyramidExtensions.WriteTile(this.source, key, tile, 0, 0);
        }

        progress.IncreaseDone(1L);
        return tile;
    }

    public static readonly LogChannel Log = LogFactory.GetChannel("Tinman.Terrain.Pyramids.PixelPyramid_Downsample");
}
