sealed partial class ProcessingTileSource : DelegatingLayer<PyramidSourceData>, IProcessingView
{
    CommandCallback processor;
    object userState;

    public CommandCallback Processor
    {
        get
        {
            return this.processor;
        }
        set
        {
            // Assigning the same value does nothing. A change notifies Items2 with a TileVisit over
            // PatchKey.All.
            if (this.processor == value)
            {
                return;
            }

            this.processor = value;
            this.Items2.NotifyTyped(new TileVisit(this, PatchKey.All));
        }
    }

    public object UserState
    {
        get
        {
            return this.userState;
        }
        set
        {
            // Same rule as Processor: only a real change notifies Items2.
            if (this.userState == value)
            {
                return;
            }

            this.userState = value;
            this.Items2.NotifyTyped(new TileVisit(this, PatchKey.All));
        }
    }

    public override ConfigValue ToConfig()
    {
        // The configuration is that of the wrapped source, so the processor and user state are not
        // part of it.
        return this.wrapped.__nc52c5cb159fd21bc7eede5ba();
    }

    /// <summary>
    /// Returns this when nothing changes. Otherwise it wraps the clipped source in a new view with
    /// the same processor and user state and disposes this, so callers must use the returned
    /// object. Rotate and Scale follow the same pattern against Padding and TileSize.
    /// </summary>
    public override PyramidSourceData Clip(int value)
    {
        if (this.Extent == value)
        {
            return this;
        }

        IProcessingView result = PyramidExtensions.CreateView(this.wrapped.AcquirePyramid().Clip(value), this.processor, this.userState);
        this.Dispose();
        return result;
    }

    public override PyramidSourceData Rotate(int value)
    {
        if (this.Padding == value)
        {
            return this;
        }

        IProcessingView result = PyramidExtensions.CreateView(this.wrapped.AcquirePyramid().Rotate(value), this.processor, this.userState);
        this.Dispose();
        return result;
    }

    public override PyramidSourceData Scale(int value)
    {
        if (this.TileSize == value)
        {
            return this;
        }

        IProcessingView result = PyramidExtensions.CreateView(this.wrapped.AcquirePyramid().Scale(value), this.processor, this.userState);
        this.Dispose();
        return result;
    }

    /// <summary>
    /// Drops the callback and state references before the base release.
    /// </summary>
    protected override void ReleaseResources()
    {
        this.processor = null;
        this.userState = null;

        base.ReleaseResources();
    }

    protected override Result FillTile(Orientation face, int level, int x, int y, ColorBuffer buffer, int offsetX, int offsetY)
    {
        CommandCallback callback;
        Result result = ((IRenderSurface<ColorBuffer>)this.wrapped).RenderAt(face, level, x, y, buffer, offsetX, offsetY);

        // The region is the TileSize by TileSize area at the given offset.
        ColorBuffer region = (ColorBuffer)(object)buffer.Crop(offsetX, offsetY, this.TileSize, this.TileSize);
        // When the wrapped source has no stored data, the region goes through Resize(0, 0, -1, -1,
        // 1) before any callback sees it.
        if (result != Result.Something)
        {
            region.Resize(0, 0, -1, -1, 1);
        }

        // Read once into a local so the null check and the call use the same delegate, even if
        // Processor is set meanwhile. Without a processor the wrapped result is returned as is.
        callback = this.processor;
        if (callback == null)
        {
            return result;
        }

        return callback.Invoke(new PatchKey(face, level, x, y), result, region, this.userState);
    }

    /// <summary>
    /// The source is borrowed and passed to the delegating base as the wrapped layer.
    /// </summary>
    internal ProcessingTileSource([Borrowed] PyramidSourceData source, CommandCallback processor, object userState)
        : base(source)
    {
        this.processor = processor;
        this.userState = userState;
    }
}
