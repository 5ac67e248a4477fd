/// <summary>
/// Copies the cells of a source layer into a target heightmap file, optionally running a render
/// operation over each block. RunCore either creates the target in a surface format or opens it,
/// splits the source coverage into areas and enqueues 512 by 512 blocks on a work queue whose
/// callback, CopySection, reads each block with a border, runs the operation and paints the inner
/// part into the target. Each block reports its cell count, which advances the monitor against the
/// total from Begin. Cancel deactivates the progress context, and ReleaseResources flushes the
/// queue before releasing the remaining references.
/// </summary>
internal sealed class CopySamplesOperation : Operation
{
    public static IBinder<Drawing> Factory
    {
        get
        {
            return CopySamplesFactory.Instance.GetInstance();
        }
    }

    public override ConfigValue ToConfig()
    {
        ConfigValue op;

        // Reference comparison; RenderOps.None is written as a null value instead of being
        // serialized.
        if ((object) operation_ == (object) RenderOps.None)
            op = ConfigValue.NullValue;
        else
            op = RenderOps.Serializer.ToValue(operation_);

        return CopySamplesFactory.Instance.GetInstance().definition.AsValue().NewInstance()
            .SetConfigured("source", retrieve_)
            .SetPath("target", target_)
            .SetChild("format", ErrorFactory.RenderFlagsType.ToValue(options_))
            .SetChild("info", DatasetInfo.Serializer.ToValue(info_))
            .SetChild("op", op)
            .SetBool("create", create_)
            .Resolve(this);
    }

    public override string Name
    {
        get
        {
            return "Heightmap.CopySamples";
        }
    }

    public override void Cancel()
    {
        base.Cancel();

        IContext context;

        // The field is read once into a local so the null check and the call use the same
        // reference.
        if ((context = progress) == null)
            return;

        context.SetActive(false);
    }

    protected override void ReleaseResources()
    {
        try
        {
            // A failed flush is only reported through the logger when assertions are on, so
            // release continues.
            samples.Flush();
        }
        catch (TaskFailedException e)
        {
            if (Logger.IsAssertOn(DisposableBase.TypeTag))
                Logger.AssertFailed(DisposableBase.TypeTag, e);
        }

        if (progress != null)
        {
            progress.Dispose();
            progress = null;
        }

        if (retrieve_ != null)
        {
            retrieve_.Dispose();
            retrieve_ = null;
        }

        info_ = null;
        target_ = null;
        samples = null;
        operation_ = null;

        base.ReleaseResources();
    }

    protected override void RunCore(IProgress monitor)
    {
        ISurfaceCanvas output;

        if (create_)
        {
            ISurfaceCanvas center;
            ISurface surface;

            // When the source is already a surface canvas stored at the target location, there is
            // nothing to copy.
            if ((center = retrieve_ as ISurfaceCanvas) != null)
            {
                if (center.Location.Equals(target_))
                    return;

                surface = center.Surface;

                // The source's registry is used only when no info was supplied.
                if (info_ == null)
                    info_ = center.Registry;
            }
            else
                surface = HeightmapFormat.ForKindMask(retrieve_.Options, options_);

            // Otherwise the surface format is derived from the source options combined with
            // options_.
            output = BaseLayer.create(retrieve_).resample(target_, surface, 0);
        }
        else
        {
            output = BaseLayer.FileFormat.Open(target_, false, null);

            // Opening the target can return the source object itself, in which case the copy is
            // skipped; the output is disposed here because the try block below is not reached.
            if (retrieve_ == output)
            {
                output.Dispose();
                return;
            }
        }

        try
        {
            if (info_ != null)
                output.Register(info_);

            // Coverage is taken at a 512 tile size, matching the block size used below.
            TileCoverage block = CellInfoFactory.GetCoverage(retrieve_, 512);
            long sizeTotal = RasterExtensions.CountCells(block);

            monitor.Begin(sizeTotal);

            CubemapRect[] areas = LayerSet.Split(block, sizeTotal);

            // Cancellation is checked at every loop level so no further blocks are enqueued;
            // blocks already queued are still drained below.
            for (int i = 0; i < areas.Length && !IsCancelled; i++)
            {
                CubemapRect an = areas[i];

                for (int yp = 0; yp < an.Height && !IsCancelled; yp += 512)
                {
                    for (int xp = 0; xp < an.Width && !IsCancelled; xp += 512)
                    {
                        // When the queue is busy, finished results are collected before enqueuing
                        // more, which keeps the number of outstanding jobs bounded.
                        if (samples.IsBusy)
                            monitor.Advance(samples.Collect());

                        CubemapRect section;
                        int section_x = an.Left + xp, section_y = an.Top + yp;
                        // Edge blocks are clipped; an area 1300 wide gives blocks at 0, 512 and
                        // 1024 with widths 512, 512 and 276.
                        int section_w = MathUtil.Min(512, an.Width - xp), section_h = MathUtil.Min(512, an.Height - yp);

                        section = new CubemapRect(section_x, section_y, section_w, section_h, an.Face);

                        samples.Enqueue(BlockLoadJob<ILayerCanvas, ILayerCanvas, CubemapRect>.Create(retrieve_, output, section));
                    }
                }
            }

            // Every queued job must finish before the finally block disposes the output.
            while (!samples.IsIdle)
            {
                monitor.Advance(samples.Collect());
            }
        }
        finally
        {
            output.Dispose();
        }
    }

    internal CopySamplesOperation([Borrowed] ILayerCanvas retrieve, FilePath target, INameLookup info,
        RenderFlags2 options, ICubemapRenderOp op, bool create)
    {
        this.retrieve_ = retrieve;
        // The canonical path is stored so the Location comparison in RunCore matches the same
        // file.
        target_ = target.Canonical;
        info_ = info;
        options_ = options;
        operation_ = op;
        create_ = create;

        progress = new IContext("Heightmap_CopySamples");
        IWorkBuilder<BlockLoadJob<ILayerCanvas, ILayerCanvas, CubemapRect>, long> sampling =
            WorkFactory<BlockLoadJob<ILayerCanvas, ILayerCanvas, CubemapRect>, long>.Create(
                new WorkCallback<BlockLoadJob<ILayerCanvas, ILayerCanvas, CubemapRect>, long>(CopySection),
                "Copy", JobPriority.Normal, progress,
                null,
                null);

        samples = sampling.Build(false, false, 16);
    }

    private long CopySection(BlockLoadJob<ILayerCanvas, ILayerCanvas, CubemapRect> section)
    {
        // The block is grown by the operation's length on each side; a 512 by 512 block with
        // length 2 reads 516 by 516 starting at Left - 2, Top - 2.
        int border = operation_.Length;
        CubemapRect retrieve = section.Area;
        CubemapRect extend = new CubemapRect(retrieve.Left - border, retrieve.Top - border,
            retrieve.Width + border * 2, retrieve.Height + border * 2, retrieve.Face);
        BufferOptions layers = section.Source.Options;
        HeightmapRegion buffer = HeightmapRegion.Create(extend.Width, extend.Height, layers, false);

        section.Source.Clone(extend, layers, 1, buffer, 0, 0, false);
        operation_.Draw(extend, buffer);
        // Only the inner block is painted, read from the buffer at offset border, border, so
        // border cells serve only as input to the operation.
        section.Target.Paint(retrieve, buffer, false, layers, border, border);
        buffer.Recycle();

        // The inner cell count is returned, matching the units of the total from CountCells.
        return (long) retrieve.Width * retrieve.Height;
    }

    private readonly bool create_;
    private INameLookup info_;
    private ICubemapRenderOp operation_;
    private readonly RenderFlags2 options_;
    [Borrowed]
    private ILayerCanvas retrieve_;
    private FilePath target_;
    [Borrowed]
    private WorkQueue<BlockLoadJob<ILayerCanvas, ILayerCanvas, CubemapRect>, long> samples;
    [Borrowed]
    private IContext progress;
}
