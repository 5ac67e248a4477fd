/// <summary>
/// Keeps a lock-guarded list of canvases, each paired with a packed color, and renders a tile by
/// painting the parts of it that each canvas covers in that canvas's color. AddTile adds, replaces
/// or removes entries. A transparent color means removal. Every change clears the cached array, so
/// GetSources rebuilds it on the next read, and FillTile and HasTile then iterate that snapshot
/// without holding the lock. FillTile classifies the tile against each canvas and splits partly
/// covered areas into quadrants, down to a depth limit tied to the tile size, and fills each
/// covered cell. Observers are told about every change that is kept, after the lock is released.
/// </summary>
internal sealed class CachedTilePyramid : PixelPyramidBase {
    [Borrowed]
    private IIndexedList<TileEntry> sources;
    /// <summary>
    /// Snapshot of sources, rebuilt lazily by GetSources and set to null under sourceLock after
    /// each change to the list.
    /// </summary>
    private TileEntry[] sourceArray;
    [Borrowed]
    private ThreadLock sourceLock;
    /// <summary>
    /// Subdivision limit: with tileSize 256, Log2 gives 8, minus 2 is 6, so FillCoverage halves at
    /// most six times and paints cells no smaller than 4 pixels.
    /// </summary>
    private readonly int maxDepth;
    public override ConfigValue ToConfig() {
        ConfigValue config = PyramidNodeSchema.Instance.GetInstance().RegionSchema.CreateNode().NewInstance().SetBool("cube", GridPosition.Shape == SwitchState.On);
        TileEntry[] entries = this.GetSources();
        ConfigList layers = config.GetChild("layer", false).NewInstance().Elements;
        foreach (TileEntry entry in entries) {
            ConfigValue layer = layers.Append().NewInstance();
            layer.SetConfigured("source", (IFactory)entry.source);
            // The color is stored in the config by its base-color name, looked up from the entry's
            // timestamp field, which holds the color passed to AddTile.
            layer.SetString("color", PackedColor.BaseColors.GetName(entry.timestamp));
        }
        return config.Resolve(this);
    }
    public override Fit PixelFormat {
        get {
            return Fit.overlay;
        }
    }
    public override Raster Georeference {
        get {
            return Raster.Ungeoreferenced;
        }
    }
    /// <summary>
    /// Extent 1073741824 is 2^30 units, with 256-pixel tiles and no padding.
    /// </summary>
    public CachedTilePyramid(SwitchState shape) : base(shape, 256, 1073741824, 0) {
        sources = new ArrayList<TileEntry>(12);
        maxDepth = MathUtil.Log2((long)tileSize) - 2;
        sourceLock = new ThreadLock();
    }
    public void AddTile([Borrowed] ILayerCanvas canvas, long color) {
        // A transparent color is taken as a request to drop the canvas rather than draw it.
        bool transparent = PackedColor.IsTransparent(color);
        sourceLock.Lock();
        try {
            int index;
            if ((index = this.IndexOf(canvas)) >= 0) {
                if (transparent) {
                    // The found canvas is the same object as the argument, so this releases both
                    // the caller's reference and the stored one before the entry leaves the list.
                    canvas.Dispose();
                    canvas.Dispose();
                    sources.RemoveAt(index);
                    sourceArray = null;
                }
                else {
                    // The new entry takes the caller's reference, and the old one releases the
                    // stored one.
                    sources.ReplaceAt(index, new TileEntry(canvas, color)).Dispose();
                    sourceArray = null;
                }
            }
            else {
                if (transparent) {
                    // Nothing is stored for a new transparent canvas, so the caller's reference is
                    // released and no notification is sent.
                    canvas.Dispose();
                    return;
                }
                TileEntry entry = new TileEntry(canvas, color);
                sources.Add(entry);
                sourceArray = null;
            }
        }
        finally {
            sourceLock.Unlock();
        }
        // Observers are notified outside the lock, for the whole pyramid.
        observers.NotifyTyped(new TileVisit(this, PatchKey.All));
    }
    protected override void ReleaseResources() {
        if (sourceLock != null) {
            sourceLock.Dispose();
            sourceLock = null;
        }
        if (sources != null) {
            // Disposing each TileEntry also disposes its canvas.
            DisposableHelper<TileEntry>.DisposeList(sources);
            sources = null;
        }
        sourceArray = null;
        base.ReleaseResources();
    }
    protected override Result FillTile(Orientation face, int level, int x, int y, ColorBuffer buffer, int offsetX, int offsetY) {
        TileEntry[] entries = this.GetSources();
        bool empty = true;
        foreach (TileEntry entry in entries) {
            // Tile side in pyramid units: level 2 gives 2^30 >> 2 = 2^28.
            int size = 1073741824 >> level;
            // The rectangle is shifted down by the canvas's own level so that it is expressed in
            // that canvas's coordinates.
            int depth = ProjectionMath.ComputeLevel(entry.source.Count - 1);
            CubemapRect rect = new CubemapRect(x * size, y * size, size, size, face).ScaleByPowerOfTwo(-depth);
            // Entries are painted in list order, so later ones overwrite earlier ones. The tile
            // counts as filled if any entry painted something.
            empty &= !FillCoverage(MathUtil.Min(maxDepth, depth - level), rect, entry.source, entry.timestamp, buffer, offsetX, offsetY, tileSize);
        }
        if (!empty) {
            return Result.Ok;
        }
        return Result.Empty;
    }
    protected override bool HasTile(Orientation face, int level, int x, int y) {
        foreach (TileEntry entry in this.GetSources()) {
            int size = 1073741824 >> level;
            int depth = ProjectionMath.ComputeLevel(entry.source.Count - 1);
            CubemapRect rect = new CubemapRect(x * size, y * size, size, size, face).ScaleByPowerOfTwo(-depth);
            // A tile exists as soon as any canvas reports the rectangle as at least partly inside.
            if ((entry.source.Classify(rect, MirrorMode.Inside) & MirrorMode.Inside) != 0) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns whether anything was painted. None and Outside paint nothing. Both means partial
    /// coverage, which is split into quadrants until depth runs out. Then the whole cell is painted
    /// with the color scaled by a fixed packed factor. Any other classification paints the full
    /// cell in the plain color.
    /// </summary>
    private static bool FillCoverage(int depth, CubemapRect rect, ILayerCanvas canvas, long color, ColorBuffer buffer, int left, int top, int size) {
        MirrorMode coverage = canvas.Classify(rect, MirrorMode.Both);
        switch (coverage) {
        case MirrorMode.None:
        case MirrorMode.Outside:
            return false;
        case MirrorMode.Both:
            // Post-decrement: the old depth is tested and the quadrants get one less.
            if (depth-- <= 0) {
                buffer.FillRect(left, top, size, size, PackedColor.Multiply(color, unchecked (-9187061764859101185L)));
                return true;
            }
            int half = rect.Width / 2;
            size /= 2;
            // The quadrants are top-left, top-right, bottom-right and bottom-left. The
            // non-short-circuit | makes sure all four are painted even after one reports success.
            return FillCoverage(depth, new CubemapRect(rect.Left, rect.Top, half, half, rect.Face), canvas, color, buffer, left, top, size) | FillCoverage(depth, new CubemapRect(rect.Left + half, rect.Top, half, half, rect.Face), canvas, color, buffer, left + size, top, size) | FillCoverage(depth, new CubemapRect(rect.Left + half, rect.Top + half, half, half, rect.Face), canvas, color, buffer, left + size, top + size, size) | FillCoverage(depth, new CubemapRect(rect.Left, rect.Top + half, half, half, rect.Face), canvas, color, buffer, left, top + size, size);
        default:
            buffer.FillRect(left, top, size, size, color);
            return true;
        }
    }
    private TileEntry[] GetSources() {
        sourceLock.Lock();
        try {
            if (sourceArray == null) {
                // The array is rebuilt only after a change has set it to null.
                sourceArray = ((ISequence<TileEntry>)sources).ToArray();
            }
            return sourceArray;
        }
        finally {
            sourceLock.Unlock();
        }
    }
    private int IndexOf(ILayerCanvas canvas) {
        for (int i = 0; i < sources.Length; i++) {
            // Matches by reference, not by value equality.
            if (sources.Get(i).source == canvas) {
                return i;
            }
        }
        return -1;
    }
}
