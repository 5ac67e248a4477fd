using System;

/// <summary>
/// The abstract heightmap canvas: a cube map of one size or a flat width by height grid, sampled
/// through the hooks its subclasses override. Sample coordinates are scaled by TileShift into the
/// 2^30 range that the block keys use.
/// </summary>
internal abstract partial class BaseLayer : DisposableBase, ILayerCanvas
{
    private SwitchState topology;
    private int size;
    private int width;
    private int height;
    private int tileShift;
    private TypedChangeNotifier<RegionChange> changes;

    /// <summary>
    /// Sets the shape: a cube of size samples along each face edge (size 0 takes width), or a flat
    /// grid of width by height samples whose size is the power of two plus one that holds both.
    /// </summary>
    protected void Initialize(SwitchState topology, int size, int width, int height)
    {
        this.topology = topology;
        if (topology == SwitchState.Off)
        {
            size = MathUtil.NextPowerOfTwo(MathUtil.Max(width, height) - 1) + 1;
        }
        else
        {
            if (size == 0)
                size = MathUtil.Max(width, height);
            width = height = size;
        }
        this.size = size;
        this.width = width;
        this.height = height;
        // Block keys follow the layer's grid position, whose Extent is at least 256 cells.
        tileShift = LayerSet.ToShift(size);
    }

    public SwitchState Topology => topology;

    public bool IsCubemap => topology != SwitchState.Off;

    /// <summary>Samples along one edge of the enclosing square: 513 for a 513 by 300 grid.</summary>
    public int Size => size;

    public int Width => width;

    public int Height => height;

    /// <summary>The largest cube coordinate, one less than Size, as CubemapMath expects it.</summary>
    protected int CubeSize => size - 1;

    protected int TileShift => tileShift;

    protected int LimitX => (width - 1) << tileShift;

    protected int LimitY => (height - 1) << tileShift;

    /// <summary>The point of sample x, y on a face; flat grids clamp to their bounds.</summary>
    protected Edge GetBlockCoords(int x, int y, Orientation face)
    {
        if (IsCubemap)
            return CubemapMath.FaceToCube(x, y, face, CubeSize);
        return new Edge(MathUtil.Clamp(x, 0, width - 1), MathUtil.Clamp(y, 0, height - 1), 0);
    }

    /// <summary>
    /// Whether a point lies on the map: every cube surface point does; on a flat grid a point must
    /// lie within the samples, and a cell (point false) also needs its far corner inside.
    /// </summary>
    protected bool isContainedArea(Edge p, bool point)
    {
        if (IsCubemap)
            return true;
        int last = point ? 1 : 2;
        return p.X >= 0 && p.Y >= 0 && p.X <= width - last && p.Y <= height - last;
    }

    // ---- hooks ----

    public abstract ConfigValue ToConfig();

    public abstract BufferOptions Flags { get; }

    public virtual Raster Georeference => null;

    public virtual RasterGridPosition Layer => RasterGridPosition.CreateShaped(topology, width - 1, height - 1);

    public virtual VerticalRange Range => VerticalRange.Empty;

    /// <summary>True while the layer holds changes not yet saved.</summary>
    public virtual bool IsOpen => false;

    /// <summary>Reads one sample at a cube surface point (x, y, 0 on a flat grid).</summary>
    protected abstract Sample SampleCell(int x, int y, int z);

    /// <summary>
    /// Fills width by height cells of target from targetX, targetY with the samples of rect taken
    /// every scale cells.
    /// </summary>
    protected virtual void DrawTileInto(CubemapRect rect, int scale, HeightmapRegion target, int targetX, int targetY, int width, int height, BufferOptions options, bool flip)
    {
        DrawCells(rect, scale, target, targetX, targetY, width, height, options);
    }

    protected virtual void PrepareNodes(Edge[] nodes, int count, ChannelIndex channels, BufferOptions options)
    {
        SampleNodes(nodes, count, channels, options);
    }

    /// <summary>Fills the cells of target one SampleCell at a time.</summary>
    protected void DrawCells(CubemapRect rect, int scale, HeightmapRegion target, int targetX, int targetY, int width, int height, BufferOptions options)
    {
        for (int iy = 0; iy < height; iy++)
        {
            int index = target.Offset(targetX, targetY + iy);
            for (int ix = 0; ix < width; ix++)
            {
                Edge p = rect.ToPoints(ix * scale, iy * scale, CubeSize, 1);
                target.Assign(index++, SampleCell(p.X, p.Y, p.Z), options);
            }
        }
    }

    protected void SampleNodes(Edge[] nodes, int count, ChannelIndex channels, BufferOptions options)
    {
        for (int i = 0; i < count; i++)
            channels.Assign(i, SampleCell(nodes[i].X, nodes[i].Y, nodes[i].Z), options);
    }

    /// <summary>How a region is covered; a layer that cannot tell reports it mixed.</summary>
    protected virtual MirrorMode GetRegionMode(CubemapRect rect, MirrorMode mode)
    {
        return MirrorMode.Mixed;
    }

    /// <summary>The same canvas keeping only the given channels; this one is released.</summary>
    protected virtual ILayerCanvas WithOptions(BufferOptions options)
    {
        MaskedHeightmap masked = new MaskedHeightmap(this, options);
        Dispose();
        return masked;
    }

    /// <summary>Writes a region at offset x, y of source into rect; generated layers are read-only.</summary>
    protected virtual void UpdatePartitions(CubemapRect rect, HeightmapRegion source, int offsetX, int offsetY, BufferOptions options)
    {
        throw TinmanException.Create("Heightmap.Paint", "The heightmap is read-only.", null);
    }

    protected virtual void TrackRegion(CubeBounds region)
    {
    }

    protected virtual void ReleaseRegion(CubeBounds region)
    {
    }

    public virtual void BeginAccess()
    {
    }

    public virtual void EndAccess()
    {
    }

    public void Enter() => BeginAccess();

    public void Exit() => EndAccess();

    /// <summary>Writes pending changes to the store; layers without one have nothing to write.</summary>
    public virtual void Save()
    {
    }

    /// <summary>Stores a new georeference; a generated layer keeps none.</summary>
    public virtual void Attach(Raster raster)
    {
    }

    /// <summary>Stores a new vertical range; a generated layer keeps none.</summary>
    public virtual void SetLayer(VerticalRange range)
    {
    }

    /// <summary>Passes a changed region on to the observers of this layer.</summary>
    public virtual void RequestTiles(RegionChange change)
    {
        TypedChangeNotifier<RegionChange> notifier = changes;
        if (notifier != null)
            notifier.NotifyTyped(change.Layer == this ? change : new RegionChange(this, change.Region));
    }

    // ---- ILayerCanvas ----

    public BufferOptions Options => Flags;

    Raster ISourced.Source => Georeference;

    SwitchState ILayerCanvas.State => topology;

    int ILayerCanvas.Count => size;

    /// <summary>Samples across: Depth runs along x, Width along y.</summary>
    int ILayerCanvas.Depth => width;

    int ILayerCanvas.Width => height;

    /// <summary>Block-key units per sample.</summary>
    public double Scale => 1 << tileShift;

    public bool IsDirty => IsOpen;

    /// <summary>Whether the layer may be updated (a shared open for writing needs it).</summary>
    public virtual bool IsVisible => IsActive;

    bool ILayerCanvas.IsVisible3 => IsActive;

    VerticalRange ILayerCanvas.Range => Range;

    public ITypedNotifier<RegionChange> Changes
    {
        get
        {
            ThreadLock.Enter();
            try
            {
                return changes ?? (changes = new TypedChangeNotifier<RegionChange>());
            }
            finally
            {
                ThreadLock.Exit();
            }
        }
    }

    public Sample GetAt(int x, int y, int z = 0) => SampleCell(x, y, z);

    public virtual void SampleRow(int x, int y, Orientation face, out Sample first, out Sample second, out Sample third, out Sample fourth)
    {
        first = SampleAt(x - 1, y, face);
        second = SampleAt(x, y, face);
        third = SampleAt(x + 1, y, face);
        fourth = SampleAt(x + 2, y, face);
    }

    public virtual void SampleColumn(int x, int y, Orientation face, out Sample first, out Sample second, out Sample third, out Sample fourth)
    {
        first = SampleAt(x, y - 1, face);
        second = SampleAt(x, y, face);
        third = SampleAt(x, y + 1, face);
        fourth = SampleAt(x, y + 2, face);
    }

    /// <summary>The 4 by 4 block from x-1, y-1 to x+2, y+2, row by row.</summary>
    public virtual void SampleBlock(int x, int y, Orientation face, out Sample sample0, out Sample sample1, out Sample sample2, out Sample sample3, out Sample sample4, out Sample sample5, out Sample sample6, out Sample sample7, out Sample sample8, out Sample sample9, out Sample sample10, out Sample sample11, out Sample sample12, out Sample sample13, out Sample sample14, out Sample sample15)
    {
        SampleRow(x, y - 1, face, out sample0, out sample1, out sample2, out sample3);
        SampleRow(x, y, face, out sample4, out sample5, out sample6, out sample7);
        SampleRow(x, y + 1, face, out sample8, out sample9, out sample10, out sample11);
        SampleRow(x, y + 2, face, out sample12, out sample13, out sample14, out sample15);
    }

    private Sample SampleAt(int x, int y, Orientation face)
    {
        Edge p = GetBlockCoords(x, y, face);
        return SampleCell(p.X, p.Y, p.Z);
    }

    /// <summary>
    /// Samples rect every scale cells into target at x, y, or into a new region of the needed size
    /// when target is null.
    /// </summary>
    public HeightmapRegion Clone(CubemapRect rect, BufferOptions options = BufferOptions.Default, int scale = 1, HeightmapRegion target = null, int x = 0, int y = 0, bool flip = false)
    {
        // Only the channels this layer holds are drawn (a masked layer hides the rest of its source).
        options &= Flags;
        int columns = (rect.Width + scale - 1) / scale;
        int rows = (rect.Height + scale - 1) / scale;
        if (target == null)
        {
            target = HeightmapRegion.Create(columns, rows, options);
            x = 0;
            y = 0;
        }
        DrawTileInto(rect, scale, target, x, y, columns, rows, options, flip);
        return target;
    }

    public void SetFromArray(Edge[] edges, int count, ChannelIndex channel, BufferOptions options = BufferOptions.Default)
    {
        PrepareNodes(edges, count, channel, options);
    }

    public MirrorMode Mirror(CubemapRect rect, MirrorMode mode = MirrorMode.Both)
    {
        return GetRegionMode(rect, mode);
    }

    public void Paint(CubemapRect rect, HeightmapRegion region, bool overwrite = false, BufferOptions options = BufferOptions.Default, int x = 0, int y = 0)
    {
        UpdatePartitions(rect, region, x, y, overwrite ? options | BufferOptions.Coverage : options);
    }

    public void Flush() => Save();

    public new ILayerCanvas Acquire() => (ILayerCanvas) base.Acquire();

    protected override void ReleaseResources()
    {
        if (changes != null)
        {
            changes.Dispose();
            changes = null;
        }
        base.ReleaseResources();
    }

    // ---- ICanvasOps: each returns the new canvas and releases this one ----

    ILayerCanvas ICanvasOps.WithOptions(BufferOptions options)
    {
        if ((options & Flags) == Flags)
            return this;
        return WithOptions(options);
    }

    /// <summary>Resamples to size samples along (never below 257) by scaling up by a power of two.</summary>
    public virtual ILayerCanvas Repeat(int size)
    {
        size = MathUtil.Max(257, size);
        if (size == this.size)
            return this;
        return new ScaledHeightmap(size, this);
    }

    /// <summary>Maps material first to second, or swaps the two when swap is set.</summary>
    public virtual ILayerCanvas Crop(int first, int second, bool swap)
    {
        SourceBase remap = new SourceBase(this);
        Dispose();
        return remap.Crop(first, second, swap);
    }

    public PyramidSourceData Build(int size = 256, int levels = 0, int offset = 0, ISelector selector = null, Fit fit = Fit.None, IMathModel model = null, IElementSink sink = null)
    {
        // The pyramid takes this canvas over through WithOptions.
        return new HeightmapPyramidLevel(this, size, levels, offset, selector, fit, model, sink);
    }
}
