/*
 * Renders heightmap tiles from a borrowed layer canvas through a selector and keeps cached blocks
 * in step with edits. The canvas reports changed regions to NotifyTyped, which queues them under
 * dirtyLock; Refresh later drains the queue and invalidates every cached block a region touches.
 * RenderTile clones a border-padded region into a pooled render target, lets the selector draw it
 * and crops the border off. The constructor subscribes to canvas changes, and ReleaseResources
 * unsubscribes before disposing anything.
 */
using System;
using System.Collections.Generic;

sealed class HeightmapLayer : CanvasBase, ITypedChangeHandler<RegionChange> {
    [Borrowed]
    private ObjectPool<RenderTarget> targetPool;
    private IIndexedList<CubemapRect> dirtyRects;
    private int lastInvalidation;
    [Borrowed]
    private ILayerCanvas canvas;
    [Borrowed]
    private ThreadLock dirtyLock;
    private ISelector selector;
    private readonly bool copyData;

    public override Raster Projection {
        get {
            return canvas.Source;
        }
    }

    public void NotifyTyped(RegionChange change) {
        ThreadLock mutex;
        // A null lock means resources were released, so late notifications are ignored.
        if ((mutex = dirtyLock) == null) {
            return;
        }
        mutex.Enter();
        try {
            if (dirtyRects == null) {
                dirtyRects = new ArrayList<CubemapRect>(12);
            }
            dirtyRects.Add(change.Region);
        } finally {
            mutex.Exit();
        }
    }

    public override AccessFlags Refresh() {
        int now;
        AccessFlags flags = base.Refresh();
        now = PlatformInfo.ElapsedMilliseconds;
        dirtyLock.Enter();
        CubemapRect[] rects;
        try {
            // Regions stay queued until 250 ms have passed since the last invalidation, so rapid
            // edits are handled together; lastInvalidation moves only when a block is actually
            // invalidated.
            if (dirtyRects != null && now - lastInvalidation > 250) {
                rects = dirtyRects.ToArray();
                dirtyRects = null;
            } else {
                rects = null;
            }
        } finally {
            dirtyLock.Exit();
        }
        if (rects == null) {
            return flags;
        }
        foreach (CubemapRect rect in rects) {
            for (int i = 0; i < BlockCache.Count; i++) {
                BlockKey key = BlockCache.KeyAt(i);
                int border, shift, size, top, right, bottom;
                if (!key.IsEmpty && key.Side == rect.Face) {
                    shift = MathUtil.Log2((long)key.Level);
                    size = 1 << shift;
                    // First check whether the region covers at least one whole cell of the block's
                    // level: DivCeil on the near edges and DivFloor on the far ones mean a region
                    // from 5 to 6 with cell size 4 gives 2 > 1 and is skipped.
                    int left = MathUtil.DivCeil(rect.Left, size);
                    top = MathUtil.DivCeil(rect.Top, size);
                    right = MathUtil.DivFloor(rect.Right, size);
                    bottom = MathUtil.DivFloor(rect.Bottom, size);
                    if (left <= right && top <= bottom) {
                        // By operator precedence this is 1 << (BlockShift + shift), the span of
                        // one block; the region is widened by the selector border times the level,
                        // so blocks whose padded render reads the region are invalidated too.
                        size = 1 << BlockShift + shift;
                        border = selector.Index;
                        int firstColumn = MathUtil.DivFloor(rect.Left - border * key.Level, size);
                        top = MathUtil.DivFloor(rect.Top - border * key.Level, size);
                        right = MathUtil.DivCeil(rect.Right + border * key.Level, size);
                        bottom = MathUtil.DivCeil(rect.Bottom + border * key.Level, size);
                        if (firstColumn <= key.Column && top <= key.Row && right >= key.Column && bottom >= key.Row) {
                            Invalidate(i);
                            flags |= AccessFlags.Modified;
                            lastInvalidation = now;
                            Invalidate();
                        }
                    }
                }
            }
        }
        return flags;
    }

    protected override void ReleaseResources() {
        if (canvas != null) {
            // Unsubscribes before the canvas is disposed, so the canvas stops calling NotifyTyped
            // on this layer.
            canvas.Changes.Remove(this);
        }
        base.ReleaseResources();
        if (canvas != null) {
            canvas.Dispose();
            canvas = null;
        }
        if (dirtyLock != null) {
            dirtyLock.Dispose();
            dirtyLock = null;
        }
        if (targetPool != null) {
            targetPool.Dispose();
            targetPool = null;
        }
        dirtyRects = null;
        selector = null;
    }

    protected override ColorBuffer RenderTile(CubemapRect rect, int scale, ErrorCode code) {
        int border = selector.Index;
        // Pads the tile by border * scale on each side; pooled targets are created TileSize + 2 *
        // border wide, so the padded region fits.
        CubemapRect padded = CubemapRect.FromCorners(rect.Left - border * scale, rect.Top - border * scale, rect.Right + border * scale, rect.Bottom + border * scale, rect.Face);
        RenderTarget target = targetPool.TakeLocked();
        HeightmapRegion region = canvas.Clone(padded, selector.Options, scale, target.Canvas, 0, 0, copyData);
        region.Scale = canvas.Scale;
        region.CurveMap = CellInfoFactory.FromCanvas(canvas);
        region.RestrictTo(canvas, padded, scale);
        region.ApplyTransform(0, 0, region.Width, region.Height, code);
        target.Scale = scale;
        ColorBuffer rendered = ColorBuffer.Create(target.Width, target.Height);
        selector.Update(target, rendered);
        ColorBuffer tile = ColorBuffer.Create(TileSize, TileSize);
        // Copies the TileSize square starting at (border, border), which removes the padding.
        rendered.CopyTo(tile, 0, 0, TileSize, TileSize, border, border, 1, 1, ErrorCode.None);
        targetPool.ReturnLocked(target);
        return tile;
    }

    protected override void GetTilesFor(IMatchTest<CubemapRect> tiles, CubemapRect rect, int scale) {
        CellInfoFactory.CollectTiles(canvas, tiles, rect, scale);
    }

    internal HeightmapLayer(int tileSize, [Borrowed] ILayerCanvas canvas, bool copyData, ISelector selector, [Borrowed] IResourceBinder binder) : base(tileSize, GridFor(canvas.Layer), binder) {
        this.canvas = canvas;
        this.copyData = copyData;
        this.selector = selector;
        targetPool = new ObjectPool<RenderTarget>("Canvas_Heightmap", RenderTarget.Create(TileSize + selector.Index * 2, TileSize + selector.Index * 2, selector.Options), 12, 0, null);
        dirtyLock = new ThreadLock();
        lastInvalidation = PlatformInfo.ElapsedMilliseconds;
        canvas.Changes.Add(this);
    }

    private static RasterGridPosition GridFor(RasterGridPosition grid) {
        // The layer's grid is one smaller than the canvas layer's in each dimension and is hidden.
        return RasterGridPosition.CreateShaped(grid.Shape, grid.AsPoint.X - 1, grid.AsPoint.Y - 1, Visibility.Hidden);
    }
}
