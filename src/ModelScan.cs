/// <summary>
/// Scans a model into cube map layers and draws the result into the heightmap.
/// </summary>
internal sealed class ScanOperation : Operation
{
    /// <summary>
    /// The horizontal blur radius.
    /// </summary>
    readonly int blurX;

    /// <summary>
    /// The vertical blur radius.
    /// </summary>
    readonly int blurY;

    /// <summary>
    /// The heightmap.
    /// </summary>
    FilePath heightmap;

    /// <summary>
    /// The model.
    /// </summary>
    [Borrowed]
    IDisposableSession model;

    /// <summary>
    /// The size.
    /// </summary>
    readonly int size;

    /// <summary>
    /// The job context.
    /// </summary>
    [Borrowed]
    IContext context;

    /// <summary>
    /// The region work builder.
    /// </summary>
    IWorkBuilder<RegionTask, RegionTask> work;

    /// <summary>
    /// Gets the factory of this operation type.
    /// </summary>
    /// <value>The factory.</value>
    public static IBinder<Drawing> Factory => ScanModelFactory.Instance.GetInstance();

    /// <summary>
    /// Describes this operation as a configuration value.
    /// </summary>
    /// <returns>The configuration value.</returns>
    public override ConfigValue ToConfig()
    {
        // ToConfig acquires a fresh session so the configuration value does not share this
        // operation's session, which is disposed in ReleaseResources.
        IDisposableSession session = model.Acquire();
        return ScanModelFactory.Instance.GetInstance().Schema.DefaultValue().NewInstance()
            .SetConfigured("model", session)
            .SetPath("heightmap", heightmap)
            .SetLong("size", size)
            .SetChild("blur", Converter.Point2.ToValue(new Point2(blurY, blurX)))
            .Resolve(this);
    }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    public override string Name => "Model Scanner";

    /// <summary>
    /// Initializes a new instance of the <see cref="ScanOperation"/> class.
    /// </summary>
    /// <param name="model">The model.</param>
    /// <param name="heightmap">The heightmap.</param>
    /// <param name="size">The size.</param>
    /// <param name="blurY">The vertical blur radius.</param>
    /// <param name="blurX">The horizontal blur radius.</param>
    internal ScanOperation(
        [Borrowed] IDisposableSession model,
        FilePath heightmap,
        int size,
        int blurY,
        int blurX
    )
    {
        this.model = model;
        this.heightmap = heightmap;
        this.size = size;
        this.blurY = blurY;
        this.blurX = blurX;
        context = new IContext("ModelScanner");

        work = WorkFactory<RegionTask, RegionTask>.Create
            (new WorkCallback<RegionTask, RegionTask>(DoScanRegion), "ScanRegion", JobPriority.Normal, context, null, null);
    }

    /// <summary>
    /// Does the scan region.
    /// </summary>
    /// <param name="region">The region.</param>
    /// <returns>RegionTask.</returns>
    static RegionTask DoScanRegion(RegionTask region)
    {
        region.Work();
        return region;
    }

    /// <summary>
    /// Releases the context and the model.
    /// </summary>
    protected override void ReleaseResources()
    {
        if (context != null)
        {
            context.Dispose();
            context = null;
        }
        if (model != null)
        {
            model.Dispose();
            model = null;
        }
        heightmap = null;
        work = null;
        base.ReleaseResources();
    }

    /// <summary>
    /// Runs the scan.
    /// </summary>
    /// <param name="jobProgress">The job progress.</param>
    protected override void RunCore(IProgress jobProgress)
    {
        // Provisional maximum while the bounds are computed; it is replaced once the size is
        // known.
        jobProgress.ReportMaximum(4);
        ICollisionShape root = model.GetValue().Root;
        Vector3 origin = root.Secondary;
        Interval bounds = Interval.Empty;
        IReadOnlyArray<Vector3> positions = root.GetPositions(0);
        for (int i = 0; i < positions.Length; i++)
        {
            Vector3 position = positions.GetAt(i);
            position = position.Subtract(origin);
            bounds = bounds.Include(position.Y);
        }

        // w is the midpoint of the model's Y extent relative to its origin. For Y from -10 to 30,
        // w = 10 and the range below is -20 to 20.
        double w = (bounds.Minimum + bounds.Maximum) / 2d;
        int size = this.size;
        // Two scans of 6 faces with size * size cells each give 12 * size^2. The four single
        // increments cover bounds, two flushes and the final flush. For size 257 that is 792,588
        // cells.
        jobProgress.ReportMaximum(12L * size * size);
        jobProgress.ReportIncrement(1);
        VerticalRange range = new VerticalRange(bounds.Minimum - w, bounds.Maximum - w);
        // The datum ellipsoid uses w as both radii, so the sphere radius follows the model's
        // vertical midpoint.
        Raster raster = new Raster(
            new CoordinateSystem(
                new Datum(new Ellipsoid(w, w, 0d, null, null), new Meridian(0d, null, null), null),
                null, null, null, null, null, null, LayerFlags.None, null),
            null,
            null);

        const int blockSize = 64;
        using (ILayerCanvas layers = BaseLayer.Create(size)
            .With(range)
            .With(raster)
            .With(heightmap, HeightmapFormat.ForKindMask(BufferOptions.Float | BufferOptions.Elevation | BufferOptions.Displacement, RenderFlags2.Compressed), 0))
        {
            IMathModel geometry = ProjectedGeometryFactory.ForGeoref(layers);
            FilePath tempPath = LocalFileSystem.CreateTempFilePath("hgt");

            using (ILayerCanvas heights = BaseLayer.Create(layers)
                .With(tempPath, HeightmapFormat.ForKindMask(BufferOptions.Float | BufferOptions.Elevation, RenderFlags2.Compressed), 0))
            {
                // The queue holds at most 64 regions in flight. The face loop relies on the enum
                // order from PositiveX through NegativeZ covering all six faces.
                WorkQueue<RegionTask, RegionTask> scanner = work.Start(false, false, 64);
                for (Orientation face = Orientation.PositiveX; face <= Orientation.NegativeZ; face++)
                {
                    for (int gridy = 0; gridy < size; gridy += blockSize)
                    {
                        for (int gridx = 0; gridx < size; gridx += blockSize)
                        {
                            // On cancel, the pending work in the context is awaited before
                            // returning, so no region keeps writing into a canvas that the using
                            // blocks are about to dispose.
                            if (IsCancelled)
                            {
                                context.Wait(false);
                                return;
                            }

                            RegionTask scanRegion = new RegionTask(
                                new CubemapRect(
                                    gridx,
                                    gridy,
                                    MathUtil.Min(blockSize, size - gridx),
                                    MathUtil.Min(blockSize, size - gridy),
                                    face),
                                heights,
                                geometry,
                                origin,
                                range,
                                w,
                                root);
                            // Finished results are drained before each insert, and the insert
                            // waits when the queue is full, so progress stays current and the
                            // queue never overflows.
                            while (scanner.IsFull || scanner.HasRemaining)
                                jobProgress.ReportIncrement(scanner.Dequeue().CellCount);
                            scanner.Insert(scanRegion);
                        }
                    }
                }

                // Drains the remaining regions so every cell is counted and written before the
                // flush.
                while (!scanner.IsEmpty)
                {
                    if (IsCancelled)
                    {
                        context.Wait(false);
                        return;
                    }

                    jobProgress.ReportIncrement(scanner.Dequeue().CellCount);
                }

                // The heights must be flushed before they are acquired and blurred into the
                // heightmap.
                heights.Flush();
                jobProgress.ReportIncrement(1);

                // Pass one blurs the elevation channel of the heightmap with the vertical radius.
                using (Drawing drawing = CellInfoFactory.Export(heights.Acquire(), heightmap, null, BlurKernel.Create(blurY, BufferOptions.Elevation), RenderFlags2.Statistics | RenderFlags2.Pyramid | RenderFlags2.Compressed, false))
                    drawing.Execute(jobProgress);
            }

            // The same temporary path is reused for the displacement layer, so the elevation data
            // must be deleted first.
            PathExtensions.DeleteDirectory(tempPath);

            using (ILayerCanvas displacements = BaseLayer.Create(layers)
                .With(tempPath, HeightmapFormat.ForKindMask(BufferOptions.Float | BufferOptions.Displacement, RenderFlags2.Compressed), 0))
            {
                WorkQueue<RegionTask, RegionTask> queue = work.Start(false, false, 64);
                for (Orientation face = Orientation.PositiveX; face <= Orientation.NegativeZ; face++)
                {
                    for (int gridy = 0; gridy < size; gridy += blockSize)
                    {
                        for (int gridx = 0; gridx < size; gridx += blockSize)
                        {
                            if (IsCancelled)
                            {
                                context.Wait(false);
                                return;
                            }

                            // The second pass reads the heightmap layers as the source, so it must
                            // run after the elevation result has been drawn into them.
                            RegionTask scanRegion = new RegionTask(
                                new CubemapRect(
                                    gridx,
                                    gridy,
                                    MathUtil.Min(blockSize, size - gridx),
                                    MathUtil.Min(blockSize, size - gridy),
                                    face),
                                layers,
                                displacements,
                                geometry,
                                origin,
                                range,
                                root);
                            while (queue.IsFull || queue.HasRemaining)
                                jobProgress.ReportIncrement(queue.Dequeue().CellCount);
                            queue.Insert(scanRegion);
                        }
                    }
                }

                while (!queue.IsEmpty)
                {
                    if (IsCancelled)
                    {
                        context.Wait(false);
                        return;
                    }

                    jobProgress.ReportIncrement(queue.Dequeue().CellCount);
                }

                displacements.Flush();
                jobProgress.ReportIncrement(1);

                // Pass two blurs the displacement channel with the horizontal radius.
                using (Drawing drawing = CellInfoFactory.Export(displacements.Acquire(), heightmap, null, BlurKernel.Create(blurX, BufferOptions.Displacement), RenderFlags2.Statistics | RenderFlags2.Pyramid | RenderFlags2.Compressed, false))
                    drawing.Execute(jobProgress);
            }

            PathExtensions.DeleteDirectory(tempPath);
            // This flush, after both passes, supplies the fourth single progress step.
            layers.Flush();
            jobProgress.ReportIncrement(1);
        }
    }
}

/// <summary>
/// Describes a single scan region on a cube map face.
/// </summary>
internal sealed partial class RegionTask
{
    /// <summary>
    /// The origin of the model.
    /// </summary>
    readonly Vector3 origin;

    /// <summary>
    /// The model.
    /// </summary>
    readonly ICollisionShape model;

    /// <summary>
    /// Whether this region reads from source layers.
    /// </summary>
    readonly bool hasSource;

    /// <summary>
    /// The source layers.
    /// </summary>
    readonly ILayerCanvas source;

    /// <summary>
    /// The geometry.
    /// </summary>
    readonly IMathModel geometry;

    /// <summary>
    /// The target layer.
    /// </summary>
    readonly ILayerCanvas target;

    /// <summary>
    /// The vertical range.
    /// </summary>
    readonly VerticalRange range;

    /// <summary>
    /// The region.
    /// </summary>
    readonly CubemapRect region;

    /// <summary>
    /// The w.
    /// </summary>
    readonly double w;

    /// <summary>
    /// Gets the cell count.
    /// </summary>
    /// <value>The cell count.</value>
    public long CellCount => (long)region.Width * region.Height;

    /// <summary>
    /// Initializes a new instance of the <see cref="RegionTask"/> class.
    /// </summary>
    /// <param name="region">The region.</param>
    /// <param name="target">The target layer.</param>
    /// <param name="geometry">The geometry.</param>
    /// <param name="origin">The origin of the model.</param>
    /// <param name="range">The vertical range.</param>
    /// <param name="w">The w.</param>
    /// <param name="model">The model.</param>
    internal RegionTask(
        CubemapRect region,
        ILayerCanvas target,
        IMathModel geometry,
        Vector3 origin,
        VerticalRange range,
        double w,
        ICollisionShape model)
    {
        this.region = region;
        this.target = target;
        this.geometry = geometry;
        this.origin = origin;
        this.range = range;
        this.w = w;
        this.model = model;

        // The first pass has no source and uses w; the second has a source and leaves w at 0.
        source = null;
        hasSource = false;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RegionTask"/> class.
    /// </summary>
    /// <param name="region">The region.</param>
    /// <param name="source">The source layers.</param>
    /// <param name="target">The target layer.</param>
    /// <param name="geometry">The geometry.</param>
    /// <param name="origin">The origin of the model.</param>
    /// <param name="range">The vertical range.</param>
    /// <param name="model">The model.</param>
    internal RegionTask(
        CubemapRect region,
        ILayerCanvas source,
        ILayerCanvas target,
        IMathModel geometry,
        Vector3 origin,
        VerticalRange range,
        ICollisionShape model)
    {
        this.region = region;
        this.source = source;
        this.target = target;
        this.geometry = geometry;
        this.origin = origin;
        this.range = range;
        this.model = model;

        hasSource = true;
        w = 0d;
    }
}
