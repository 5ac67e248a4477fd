abstract partial class CanvasBase : DisposableBase, ISequenced, ISourced, ILayerInfo
{
    /// <summary>
    /// Borrowed binder that receives rendered buffers by cache slot index; ReleaseResources only
    /// drops this reference and does not dispose it.
    /// </summary>
    [Borrowed]
    protected IResourceBinder Store;
    readonly Visibility visibility;
    bool viewChanged;
    readonly int blockSize;
    internal readonly int TilePixels;
    internal readonly int BlockShift;
    int minBlockX;
    int maxBlockX;
    int minBlockY;
    int maxBlockY;
    /// <summary>
    /// Slot indices from this cache also index the three version arrays below and the binder's
    /// slots, so all of them share blockCapacity.
    /// </summary>
    internal LruCache<BlockKey> BlockCache;
    /// <summary>
    /// Per-slot versions: BumpRequestedVersion asks for one past blockVersions, BindBlock copies
    /// blockVersions into loadedVersions, and Refresh evicts a slot only when its loaded version
    /// equals its block version.
    /// </summary>
    int[] requestedVersions;
    int[] loadedVersions;
    int[] blockVersions;
    int evictionThreshold;
    readonly int blockCapacity;
    BlockCachePolicy cachePolicy;
    readonly LongVector2 canvasExtent;
    CubeCoord homeCoord;
    CubeCoord viewCenter;
    IReadOnlyList<GridLine> gridLines;
    FaceBounds[] faceBounds;
    bool layoutPending;
    ErrorCode[] faceTransforms;
    readonly RasterGridPosition gridPosition;
    int pendingJobs;
    Size2 viewOrigin;
    Size2 viewSize;
    readonly int halfFace;
    readonly int gridHeight;
    readonly int faceSamples;
    readonly int faceSize;
    readonly int gridWidth;
    TileCoverage coverage;
    CubemapRect[] visibleRegions;
    internal bool Dirty;
    bool regionsPending;
    TileCoverage currentCoverage;
    int zoom;
    int zoomLevel;
    JobQueue<Pair<int, ColorBuffer>> createQueue;
    JobQueue<BlockLoadJob<int, CubemapRect, BlockKey>> loadQueue;
    [Borrowed]
    internal IContext CanvasContext;
    JobQueue<BlockLoadJob<CubemapRect[], int, TileCoverage>> collectQueue;
    JobQueue<TileCoverage> updateQueue;
    public static readonly LogChannel Logger = LogFactory.GetChannel("Tinman.Terrain.Tools.Canvas");
    public static readonly Size2 MaxSize = new Size2(8192, 8192);
    /// <summary>
    /// Face index 5 serves both as the single face of a flat grid and as the home face of the cube
    /// layout.
    /// </summary>
    private const Orientation FlatFace = (Orientation)5;
    /// <summary>
    /// Passing -1 as the face makes TryLocateBlock search the face bounds instead of using a given
    /// face.
    /// </summary>
    private const Orientation AnyFace = (Orientation)(-1);
    private ErrorCode rootTransform;
    internal AccessFlags ChangeFlags;
    protected CanvasBase(int size, RasterGridPosition position, [Borrowed] IResourceBinder store) : base(false)
    {
        // The block size is the lowest set bit of size: 384 gives BlockShift 7 and blockSize 128.
        BlockShift = MathUtil.LowestSetBit((long)size);
        blockSize = 1 << BlockShift;
        gridPosition = position;
        Store = store;
        visibility = position.Kind;
        // Visible layers pad each tile by one pixel, so a 128 block becomes a 129-pixel tile.
        TilePixels = blockSize + (visibility == Visibility.Visible ? 1 : 0);
        blockCapacity = ComputeCapacity(MaxSize);
        // The binder is sized to the cache capacity so every slot the cache can hand out has a
        // binder slot.
        store.Unbind(blockCapacity);
        viewOrigin = Size2.Zero;
        viewSize = Size2.Zero;
        faceSize = position.Extent;
        faceSamples = faceSize + 1;
        halfFace = faceSize / 2;
        gridWidth = position.AsPoint.X;
        gridHeight = position.AsPoint.Y;
        coverage = TileCoverage.Create(position);
        currentCoverage = TileCoverage.Create(position);
        visibleRegions = new CubemapRect[6];
        cachePolicy = new BlockCachePolicy(store);
        // The policy sees every slot state change, which lets it release binder slots and keep
        // LiveCount current.
        BlockCache = new LruCache<BlockKey>(blockCapacity, cachePolicy, BlockKey.Empty, new Equality<BlockKey>(DefaultEquality<BlockKey>.Default), null);
        requestedVersions = new int[blockCapacity];
        loadedVersions = new int[blockCapacity];
        blockVersions = new int[blockCapacity];
        homeCoord = new CubeCoord(halfFace, halfFace, FlatFace);
        viewCenter = homeCoord;
        zoom = 1;
        faceBounds = new FaceBounds[6];
        faceTransforms = new ErrorCode[6];
        // Face bounds are built on the first UpdateView rather than here.
        layoutPending = true;
        // For a cube the faces unfold into a 4 by 3 cross whose neighbours share one edge sample,
        // so faceSize 512 gives 2049 by 1537; a flat grid uses its own size.
        canvasExtent = position.Shape == SwitchState.On ? new LongVector2((4L * faceSize) + 1, (3L * faceSize) + 1) : new LongVector2(gridWidth, gridHeight);
        CanvasContext = new IContext("Canvas");
        // Load jobs render a tile and then start a create job that binds the buffer; completion
        // and failure handlers of both queues decrement pendingJobs.
        loadQueue = JobFactory<BlockLoadJob<int, CubemapRect, BlockKey>>.CreateQueue(new JobStartHandler<BlockLoadJob<int, CubemapRect, BlockKey>>(LoadBlock), "BlockLoad", JobPriority.Normal, CanvasContext, new JobCompleteHandler<BlockLoadJob<int, CubemapRect, BlockKey>>(OnBlockLoaded), new JobFailHandler<BlockLoadJob<int, CubemapRect, BlockKey>>(OnBlockLoadFailed));
        createQueue = JobFactory<Pair<int, ColorBuffer>>.CreateQueue(new JobStartHandler<Pair<int, ColorBuffer>>(BindBlock), "BlockCreate", JobPriority.High, CanvasContext, new JobCompleteHandler<Pair<int, ColorBuffer>>(OnBlockCreated), new JobFailHandler<Pair<int, ColorBuffer>>(OnBlockCreateFailed));
        // Collect jobs gather tiles for the visible regions and start an update job that installs
        // the result; neither queue has completion or failure handlers.
        collectQueue = JobFactory<BlockLoadJob<CubemapRect[], int, TileCoverage>>.CreateQueue(new JobStartHandler<BlockLoadJob<CubemapRect[], int, TileCoverage>>(CollectRegions), "RegionsCollect", JobPriority.Normal, CanvasContext, null, null);
        updateQueue = JobFactory<TileCoverage>.CreateQueue(new JobStartHandler<TileCoverage>(ApplyRegions), "RegionsUpdate", JobPriority.High, CanvasContext, null, null);
    }
    [Synchronized]
    protected abstract ColorBuffer RenderTile(CubemapRect rect, int level, ErrorCode transform);
    [Synchronized]
    protected abstract void GetTilesFor(IMatchTest<CubemapRect> collector, CubemapRect rect, int step);
    /// <summary>
    /// Unfolds the cube into a cross: with edge = size - 1 the home face sits at (edge, edge), its
    /// four neighbours to the left, right, above and below, and the sixth face at (3·edge, edge)
    /// after whichever face lands at (2·edge, edge). Offsets of edge rather than size make adjacent
    /// faces share their boundary line.
    /// </summary>
    internal static void BuildFaceRects(int size, Orientation face, ErrorCode transform, FaceBounds[] bounds, ErrorCode[] transforms)
    {
        long edge = size - 1;
        long twoEdges = 2L * edge;
        long threeEdges = 3L * edge;
        int usedFaces = 0;
        int index;
        CubemapRect neighbor;
        ErrorCode wrap;
        LongVector2 corner;
        for (int i = 0; i < bounds.Length; i++)
        {
            bounds[i] = FaceBounds.Empty;
        }
        for (int i = 0; i < transforms.Length; i++)
        {
            transforms[i] = 0;
        }
        index = (int)face;
        bounds[index] = FaceBounds.FromSize(edge, edge, size, size);
        transforms[index] = transform;
        // usedFaces gets one bit per placed face; once five are set, 63 ^ usedFaces leaves only
        // the unplaced face's bit.
        usedFaces = 1 << index;
        wrap = BuildFaceTransform(size, -1, 0, face, out neighbor);
        index = (int)neighbor.Face;
        // The left neighbour's corner is (0, edge) passed through the home transform, and its
        // transform chains the edge-crossing wrap with the home transform.
        corner = ResolutionUtil.TransformPoint(0L, edge, transform, edge, edge);
        bounds[index] = FaceBounds.FromSize(corner.mjm, corner.mjn, size, size);
        transforms[index] = ResolutionUtil.Compose(wrap, transform);
        usedFaces |= 1 << index;
        wrap = BuildFaceTransform(size, 1, 0, face, out neighbor);
        index = (int)neighbor.Face;
        corner = ResolutionUtil.TransformPoint(threeEdges, edge, transform, twoEdges, edge);
        // The far corner (3·edge, edge) is transformed and then moved back by one edge, so the
        // right neighbour starts one edge further right than the home face; the lower neighbour is
        // handled the same way on y.
        bounds[index] = FaceBounds.FromSize(corner.mjm - edge, corner.mjn, size, size);
        transforms[index] = ResolutionUtil.Compose(wrap, transform);
        usedFaces |= 1 << index;
        wrap = BuildFaceTransform(size, 0, -1, face, out neighbor);
        index = (int)neighbor.Face;
        corner = ResolutionUtil.TransformPoint(edge, 0L, transform, edge, edge);
        bounds[index] = FaceBounds.FromSize(corner.mjm, corner.mjn, size, size);
        transforms[index] = ResolutionUtil.Compose(wrap, transform);
        usedFaces |= 1 << index;
        wrap = BuildFaceTransform(size, 0, 1, face, out neighbor);
        index = (int)neighbor.Face;
        corner = ResolutionUtil.TransformPoint(edge, threeEdges, transform, edge, twoEdges);
        bounds[index] = FaceBounds.FromSize(corner.mjm, corner.mjn - edge, size, size);
        transforms[index] = ResolutionUtil.Compose(wrap, transform);
        usedFaces |= 1 << index;
        index = -1;
        // The sixth face continues the middle row past the face that ended up at (2·edge, edge).
        for (int i = 0; i < 6; i++)
        {
            if (bounds[i].MinCorner.IsAt(twoEdges, edge))
            {
                index = i;
                break;
            }
        }
        // Without such a face the error is reported and the sixth face keeps FaceBounds.Empty.
        if (index < 0)
        {
            TinmanException.Report("Canvas.CreateFaceBounds", null);
            return;
        }
        transform = transforms[index];
        face = (Orientation)index;
        // The unit step (1, 0) is mapped through the inverse of that face's transform, giving the
        // direction in the face's own axes that leads further right in the layout;
        // BuildFaceTransform then wraps across that edge.
        corner = ResolutionUtil.TransformPoint(1L, 0L, ResolutionUtil.Invert(transforms[index]), 0L, 0L);
        index = MathUtil.LowestSetBit((long)(63 ^ usedFaces));
        bounds[index] = FaceBounds.FromSize(threeEdges, edge, size, size);
        transforms[index] = ResolutionUtil.Compose(BuildFaceTransform(size, (int)corner.mjm, (int)corner.mjn, face, out neighbor), transform);
    }
    /// <summary>
    /// Exactly one of dx and dy picks an edge: a rectangle reaching one sample past it (the left
    /// case starts at -1 with width size + 1) is wrapped at size - 1, giving the adjacent face in
    /// neighbor and the transform as result. With dx and dy both zero the error is reported,
    /// neighbor is empty and 0 is returned.
    /// </summary>
    internal static ErrorCode BuildFaceTransform(int size, int dx, int dy, Orientation face, out CubemapRect neighbor)
    {
        Size2 offset;
        if (dx < 0)
        {
            return new CubemapRect(-1, 0, size + 1, size, face).WrapX(size - 1, false, out neighbor, out offset);
        }
        if (dx > 0)
        {
            return new CubemapRect(0, 0, size + 1, size, face).WrapX(size - 1, false, out neighbor, out offset);
        }
        if (dy < 0)
        {
            return new CubemapRect(0, -1, size, size + 1, face).WrapY(size - 1, false, out neighbor, out offset);
        }
        if (dy > 0)
        {
            return new CubemapRect(0, 0, size, size + 1, face).WrapY(size - 1, false, out neighbor, out offset);
        }
        TinmanException.Report("Canvas.CreateFaceBounds_Wrap", null);
        neighbor = CubemapRect.Empty;
        return 0;
    }
    internal CubemapRect GetFaceTile(int column, int row, int level)
    {
        long x, y;
        int half, face;
        int scale = 1 << level;
        // The shift amount is BlockShift + level, since + binds tighter than <<: with BlockShift
        // 8, level 1 and column 3, x is 3 << 9 = 1536.
        x = (long)column << BlockShift + level;
        y = (long)row << BlockShift + level;
        // The probe sits one sample inside the tile, and anyLayout makes flat grids check face 5's
        // bounds too, so a tile outside every face yields an empty rectangle.
        if ((face = FindFace(x + 1, y + 1, true)) < 0)
        {
            return CubemapRect.Empty;
        }
        x -= faceBounds[face].MinX;
        y -= faceBounds[face].MinY;
        // Half a block at this level, e.g. 128 << 1 = 256 for blockSize 256 and level 1; the tile
        // centre is converted so the rectangle lands correctly under rotated face transforms.
        half = (blockSize >> 1) << level;
        LongVector2 local = ResolutionUtil.TransformPoint(x + half, y + half, ResolutionUtil.Invert(faceTransforms[face]), halfFace, halfFace);
        x = local.mjm - half;
        y = local.mjn - half;
        // The rectangle spans (TilePixels - 1) · scale samples, so the padded tile overlaps its
        // neighbour by one sample.
        return CubemapRect.FromCorners((int)x, (int)y, (int)(x + ((TilePixels - 1) * scale)), (int)(y + ((TilePixels - 1) * scale)), (Orientation)face);
    }
    protected void BumpRequestedVersion(int block)
    {
        requestedVersions[block] = blockVersions[block] + 1;
    }
    void OnBlockCreated(Pair<int, ColorBuffer> job)
    {
        pendingJobs--;
        BlockCache.EvictSlot(job.First);
    }
    void OnBlockLoaded(BlockLoadJob<int, CubemapRect, BlockKey> job)
    {
        pendingJobs--;
        BlockCache.EvictSlot(job.First);
    }
    /// <summary>
    /// Counts blocks over all levels, from blockSize up to the level where a single block covers
    /// size, counting the finest level twice and adding a quarter. For 8192 square and blockSize
    /// 256: 2·1024 + 256 + 64 + 16 + 4 + 1 = 2389, times 5/4 gives 2986. The result is never below
    /// 12.
    /// </summary>
    int ComputeCapacity(Size2 size)
    {
        int step = blockSize;
        int count = 0;
        for (; step > 0; step <<= 1)
        {
            int blocks = MathUtil.CeilDiv(size.X, step) * MathUtil.CeilDiv(size.Y, step);
            count += blocks;
            if (step == blockSize)
            {
                count += blocks;
            }
            if (blocks == 1)
            {
                break;
            }
        }
        return MathUtil.Max(12, (count * 5) / 4);
    }
    /// <summary>
    /// Runs up to three steps in order: rebuilding the face layout, recomputing the visible block
    /// range, and recomputing visible regions and scheduling their collection. Later steps depend
    /// on the earlier ones.
    /// </summary>
    void UpdateView()
    {
        if (layoutPending)
        {
            viewChanged = true;
            layoutPending = false;
            ChangeFlags |= AccessFlags.Blocks;
            ChangeFlags |= AccessFlags.Layout;
            ChangeFlags |= AccessFlags.Regions;
            // In flat mode every face gets inverted bounds and a zero transform, so only face 5,
            // covering the grid, can match a lookup.
            if (gridPosition.Shape == SwitchState.Off)
            {
                for (int i = 0; i < faceBounds.Length; i++)
                {
                    faceBounds[i] = FaceBounds.Inverted;
                    faceTransforms[i] = 0;
                }
                faceBounds[5] = FaceBounds.FromSize(0L, 0L, gridWidth, gridHeight);
            }
            else
            {
                BuildFaceRects(faceSamples, homeCoord.Face, rootTransform, faceBounds, faceTransforms);
            }
        }
        if (viewChanged)
        {
            Dirty = true;
            // Cleared before BlockToPixel, which itself calls UpdateView, so that nested call does
            // not redo this step.
            viewChanged = false;
            LongVector2 center = BlockToPixel(viewCenter);
            // Example: centre (1000, 1000), view 800 by 600, zoom 2 gives left 200 and top 400;
            // with span 512 the columns are 200/512 = 0 through (200 + 799·2)/512 = 3.
            long left = center.mjm - ((long)viewSize.X * zoom / 2L);
            long top = center.mjn - ((long)viewSize.Y * zoom / 2L);
            long span = blockSize << zoomLevel;
            int minX = (int)MathUtil.FloorDiv(left, span);
            int minY = (int)MathUtil.FloorDiv(top, span);
            int maxX = (int)MathUtil.FloorDiv(left + ((viewSize.X - 1L) * zoom), span);
            int maxY = (int)MathUtil.FloorDiv(top + ((viewSize.Y - 1L) * zoom), span);
            // Blocks are flagged and grid lines rebuilt only when the block range changes; a
            // GeorefException is logged and leaves no grid lines.
            if (minX != minBlockX || minY != minBlockY || maxX != maxBlockX || maxY != maxBlockY)
            {
                minBlockX = minX;
                minBlockY = minY;
                maxBlockX = maxX;
                maxBlockY = maxY;
                ChangeFlags |= AccessFlags.Blocks;
                try
                {
                    UpdateGridLines();
                }
                catch (GeorefException e)
                {
                    if (global::Logger.moz(Logger))
                    {
                        global::Logger.ReportError(Logger, e);
                    }
                    gridLines = null;
                }
            }
        }
        // While a collection is in flight Dirty stays set, so the regions are recomputed after
        // ApplyRegions clears regionsPending.
        if ((Dirty) && (!regionsPending))
        {
            // Cleared before the loop because BlockToView and TryFindBlockAt re-enter UpdateView;
            // with all three flags clear the nested call does nothing.
            Dirty = false;
            TileCoverage target = TileCoverage.Create(gridPosition);
            CubemapRect[] regions = new CubemapRect[6];
            // Regions snap to one eighth of a block in face samples, e.g. 256 · 1 >> 3 = 32.
            int align = BlockSize * zoom >> 3;
            bool changed;
            for (Orientation face = 0; face <= FlatFace; face++)
            {
                Point2 topLeft = BlockToView(0, 0, face);
                Point2 bottomRight = BlockToView(gridWidth - 1, gridHeight - 1, face);
                Size2 min = Converter.ToSize2(topLeft.Min(bottomRight).Floor());
                Size2 max = Converter.ToSize2(topLeft.Max(bottomRight).Ceiling());
                CubeCoord first, last;
                CubemapRect rect;
                // A face wholly inside the view takes the whole grid, a face wholly outside takes
                // nothing, and a partly visible face is clipped.
                if (min.X >= 0 && min.Y >= 0 && max.X < viewSize.X && max.Y < viewSize.Y)
                {
                    regions[(int)face] = new CubemapRect(0, 0, gridWidth, gridHeight, face);
                }
                else if (max.X < 0 || max.Y < 0 || min.X >= viewSize.X || min.Y >= viewSize.Y)
                {
                    regions[(int)face] = CubemapRect.Empty;
                }
                else
                {
                    min = min.Max(0, 0);
                    max = max.Min(viewSize.X - 1, viewSize.Y - 1);
                    // Both clipped view corners must map back onto this face; if either fails, the
                    // face counts as not visible.
                    if (!TryFindBlockAt(min, face, out first) || !TryFindBlockAt(max, face, out last))
                    {
                        regions[(int)face] = CubemapRect.Empty;
                    }
                    else
                    {
                        first = first.ClampToSize(gridWidth, gridHeight);
                        last = last.ClampToSize(gridWidth, gridHeight);
                        rect = CubemapRect.FromCorners(first.X, first.Y, last.X, last.Y, first.Face);
                        // The rectangle is widened outward to the alignment: with align 32, left
                        // 45 becomes 32 and right 70 becomes 96.
                        regions[(int)face] = CubemapRect.FromCorners(MathUtil.FloorDiv(rect.Left, align) * align, MathUtil.FloorDiv(rect.Top, align) * align, MathUtil.CeilDiv(rect.Right, align) * align, MathUtil.CeilDiv(rect.Bottom, align) * align, first.Face);
                    }
                }
            }
            changed = false;
            for (int i = 0; i < regions.Length; i++)
            {
                if (!regions[i].Equals(visibleRegions[i]))
                {
                    visibleRegions[i] = regions[i];
                    changed = true;
                }
            }
            // With no region changed, no job is scheduled and the new target coverage is dropped.
            if (!changed)
            {
                return;
            }
            regionsPending = true;
            // regionsPending blocks further recomputation until ApplyRegions runs; the tile step
            // is one eighth of a block times zoom.
            collectQueue.Schedule(BlockLoadJob<CubemapRect[], int, TileCoverage>.Of(regions, (blockSize >> 3) * zoom, target), null, null, null);
        }
    }
    void OnBlockCreateFailed(Pair<int, ColorBuffer> job, ErrorInfo error)
    {
        if (global::Logger.moz(Logger))
        {
            global::Logger.ReportError(Logger, error);
        }
        pendingJobs--;
    }
    void OnBlockLoadFailed(BlockLoadJob<int, CubemapRect, BlockKey> job, ErrorInfo error)
    {
        if (global::Logger.moz(Logger))
        {
            global::Logger.ReportError(Logger, error);
        }
        pendingJobs--;
    }
    /// <summary>
    /// Bounds are inclusive and faces are tried in index order, so a point on a shared edge goes to
    /// the lower face index; -1 means no face holds it.
    /// </summary>
    int FindFace(double x, double y, bool anyLayout = false)
    {
        if (gridPosition.Shape == SwitchState.Off && !anyLayout)
        {
            return 5;
        }
        for (int i = 0; i < 6; i++)
        {
            FaceBounds bounds = faceBounds[i];
            if (x >= bounds.MinX && x <= bounds.MaxX && y >= bounds.MinY && y <= bounds.MaxY)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Second half of the load chain: stores the rendered buffer in the binder slot, marks it
    /// dirty, records the slot's current block version as loaded and flags Blocks.
    /// </summary>
    void BindBlock(Pair<int, ColorBuffer> job)
    {
        int block = job.First;
        ColorBuffer buffer = job.Second;
        Store.Bind(block, buffer);
        buffer.MarkDirty();
        loadedVersions[block] = blockVersions[block];
        pendingJobs--;
        ChangeFlags |= AccessFlags.Blocks;
    }
    /// <summary>
    /// The key's face field carries the render transform. For flat grids, tiles running past the
    /// grid edge are cropped: gridWidth 1000, right edge 1023 and level 2 remove (23 + 2) / 2 = 12
    /// columns.
    /// </summary>
    void LoadBlock(BlockLoadJob<int, CubemapRect, BlockKey> job)
    {
        int block = job.First;
        CubemapRect rect = job.Second;
        int level = job.Third.Level;
        ErrorCode transform = job.Third.Face;
        ColorBuffer buffer = this.RenderTile(rect, level, transform);
        if (gridPosition.Shape == SwitchState.Off)
        {
            if (rect.Right >= gridWidth)
            {
                buffer.Resize(MathUtil.Max(0, buffer.Width4 - ((rect.Right - gridWidth + level) / level)), 0, -1, -1, 1);
            }
            if (rect.Bottom >= gridHeight)
            {
                buffer.Resize(0, MathUtil.Max(0, buffer.Height4 - ((rect.Bottom - gridHeight + level) / level)), -1, -1, 1);
            }
        }
        createQueue.Start(Pair<int, ColorBuffer>.Create(block, buffer), null, null, null);
    }
    void CollectRegions(BlockLoadJob<CubemapRect[], int, TileCoverage> job)
    {
        RegionCollector collector = new RegionCollector(this, TileCoverage.Create(gridPosition));
        foreach (CubemapRect rect in job.First)
        {
            if (!rect.IsEmpty)
            {
                // If the canvas stops being started mid-collection, the job returns without
                // starting an update job.
                if (!StateExtensions.IsStarted(this))
                {
                    return;
                }
                this.GetTilesFor(collector, rect, job.Second);
            }
        }
        // The target is null when the collector saw Dirty and aborted.
        updateQueue.Start(collector.Target, null, null, null);
    }
    void ApplyRegions(TileCoverage result)
    {
        // A null result means the collection was aborted; clearing the visible regions makes the
        // next comparison in UpdateView see every face as changed, so all regions are collected
        // again.
        if (result is null)
        {
            regionsPending = false;
            this.ClearFaceTiles();
            return;
        }
        coverage = result;
        // Current coverage is rebuilt from the visible regions plus the collected tiles.
        currentCoverage = TileCoverage.Create(gridPosition);
        foreach (CubemapRect rect in visibleRegions)
        {
            currentCoverage.Add(rect);
        }
        if (coverage != null)
        {
            currentCoverage.InsertAll(coverage);
        }
        regionsPending = false;
        ChangeFlags |= AccessFlags.Regions;
    }
    /// <summary>
    /// Empties the visible regions and marks the canvas dirty, which forces UpdateView to treat
    /// every non-empty region as changed.
    /// </summary>
    protected void ClearFaceTiles()
    {
        Dirty = true;
        for (int i = 0; i < visibleRegions.Length; i++)
        {
            visibleRegions[i] = CubemapRect.Empty;
        }
    }
    protected override void ReleaseResources()
    {
        Dirty = true;
        if (BlockCache != null)
        {
            BlockCache.ReleaseAll();
        }
        // The context was created in the constructor and is disposed here; Store is borrowed and
        // only dropped.
        if (CanvasContext != null)
        {
            CanvasContext.Dispose();
            CanvasContext = null;
        }
        if (Store != null)
        {
            Store = null;
        }
        BlockCache = null;
        requestedVersions = null;
        loadedVersions = null;
        blockVersions = null;
        cachePolicy = null;
        gridLines = null;
        faceBounds = null;
        faceTransforms = null;
        coverage = null;
        currentCoverage = null;
        visibleRegions = null;
        createQueue = null;
        loadQueue = null;
        collectQueue = null;
        updateQueue = null;
        base.ReleaseResources();
    }
    public abstract Raster Projection
    {
        get;
    }
    public int PaddedSize
    {
        get
        {
            return TilePixels;
        }
    }
    public int BlockSize
    {
        get
        {
            return blockSize;
        }
    }
    public RasterGridPosition GridPosition
    {
        get
        {
            return gridPosition;
        }
    }
    public Size2 VisibleSize
    {
        get
        {
            return viewSize;
        }
    }
    public bool TryFindBlock(LongVector2 pixel, Orientation face, out CubeCoord coord)
    {
        return TryLocateBlock(pixel.mjm, pixel.mjn, face, out coord);
    }
    /// <summary>
    /// With AnyFace the face is found from the layout bounds; an explicit face is used as given,
    /// without a bounds check. The point is moved into face-local coordinates through the inverse
    /// face transform about the face centre.
    /// </summary>
    public bool TryLocateBlock(long x, long y, Orientation face, out CubeCoord coord)
    {
        UpdateView();
        int index;
        if (face != AnyFace)
        {
            index = (int)face;
        }
        else if ((index = FindFace(x, y, false)) < 0)
        {
            coord = CubeCoord.Invalid;
            return false;
        }
        LongVector2 local = ResolutionUtil.TransformPoint(x - faceBounds[index].MinX, y - faceBounds[index].MinY, ResolutionUtil.Invert(faceTransforms[index]), (long)halfFace, (long)halfFace);
        coord = new CubeCoord((int)local.mjm, (int)local.mjn, (Orientation)index);
        return true;
    }
    public Point2 ToViewPoint(LongVector2 pixel)
    {
        return this.PixelToView(pixel.mjm, pixel.mjn);
    }
    /// <summary>
    /// With zoom 2, a centre at x 1000 and viewOrigin x 400, pixel 1200 maps to (1200 - 1000) / 2 +
    /// 400 = 500; ViewToPixel reverses this.
    /// </summary>
    public Point2 PixelToView(double x, double y)
    {
        LongVector2 center = this.BlockToPixel(viewCenter);
        return new Point2(((x - center.mjm) / zoom) + viewOrigin.X, ((y - center.mjn) / zoom) + viewOrigin.Y);
    }
    /// <summary>
    /// Returns the change flags gathered since the last call and resets them; when live blocks
    /// exceed the threshold, at most one block is evicted per call, and only if its loaded version
    /// is current.
    /// </summary>
    public virtual AccessFlags Refresh()
    {
        UpdateView();
        CanvasContext.RunQueued();
        AccessFlags flags = ChangeFlags;
        ChangeFlags = 0;
        if (cachePolicy.LiveCount > evictionThreshold)
        {
            int candidate = BlockCache.EvictionCandidate;
            if (candidate >= 0 && blockVersions[candidate] == loadedVersions[candidate])
            {
                BlockCache.EvictSlot(candidate);
            }
        }
        return flags;
    }
    /// <summary>
    /// Maps a face-local coordinate into layout orientation through the face transform about the
    /// face centre, clamps it with ClampToFace(faceSamples - 1), then offsets it by the face's
    /// corner in the layout.
    /// </summary>
    public LongVector2 BlockToPixel(CubeCoord coord)
    {
        UpdateView();
        int face = (int)coord.Face;
        LongVector2 local = ResolutionUtil.TransformPoint((long)coord.X, (long)coord.Y, faceTransforms[face], (long)halfFace, (long)halfFace);
        CubeCoord clamped = new CubeCoord((int)local.mjm, (int)local.mjn, coord.Face).ClampToFace(faceSamples - 1);
        return faceBounds[face].MinCorner.Offset((long)clamped.X, (long)clamped.Y);
    }
    public LongVector2 BlockCornerToPixel(int x, int y, Orientation face = FlatFace)
    {
        return this.BlockToPixel(new CubeCoord(x, y, face));
    }
    public Point2 BlockToView(int x, int y, Orientation face = FlatFace)
    {
        return this.ToViewPoint(this.BlockCornerToPixel(x, y, face));
    }
    public LongVector2 ViewRectToPixel(Size2 point)
    {
        return this.ViewToPixel(point.X, point.Y);
    }
    public LongVector2 ViewToPixel(int x, int y)
    {
        long scale = zoom;
        return this.BlockToPixel(viewCenter).Offset(scale * (x - viewOrigin.X), scale * (y - viewOrigin.Y));
    }
    public bool TryFindBlockAt(Size2 point, Orientation face, out CubeCoord coord)
    {
        return this.TryFindBlock(this.ViewRectToPixel(point), face, out coord);
    }
}
