/*
 * Holds a list of map shapes and renders them into pyramid tiles. Store, Touch, ToConfig and the
 * tile queries take sync. Snapshot builds a sorted snapshot lazily: the shapes ordered by layer,
 * one transform table per shape, and maxLevel. Store and Touch discard that snapshot whenever they
 * change the list. Tile queries take the snapshot under the lock and then work on it unlocked,
 * while Store and Touch collect affected patches under the lock and notify after releasing it.
 */
using System;

internal sealed partial class TileCache : PixelPyramidBase, IShapeTileSource, PyramidSourceData, IRenderSurface<ColorBuffer>, IRenderTarget, IRenderLayer, Disposable, IDisposableResource, System.IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory, IAcquirable<PyramidSourceData>, IItemCache<MapShape> {
    private Raster crs;
    private readonly bool isCube;
    private int maxLevel;
    [Borrowed]
    private ThreadLock sync;
    private double accuracy;
    private ArrayList<MapShape> tiles;
    private MapShape[] sortedShapes;
    private TransformTable[] transforms;
    private CandidateSearch<PatchKey> search;
    /// <summary>
    /// Shapes are serialized in snapshot order, sorted by layer, not in the order they were stored.
    /// </summary>
    public override ConfigValue ToConfig() {
        sync.Enter();
        Pair<MapShape[], TransformTable[]> snapshot;
        try {
            snapshot = this.Snapshot();
        } finally {
            sync.Exit();
        }
        return PyramidNodeSchema.Instance.Get().MapShapesSchema.CreateConfig().NewInstance().SetLong("size", (long)Size).SetLong("tile", (long)TileSize).SetLong("pad", (long)Pad).SetBool("cube", Layout.State == SwitchState.Cube).SetConfigured("georef", (IFactory)ZoomLevelExtensions.GetFullResolutionView((ISourced)this)).SetNumber("accuracy", accuracy).SetChild("shapes", MapShape.Instance.Serialize(snapshot.First)).Resolve(this);
    }
    public override Fit PixelFormat {
        get {
            return Fit.Transparent;
        }
    }
    public override Raster Georeference {
        get {
            return crs;
        }
    }
    /// <summary>
    /// Changing accuracy affects only shapes stored afterwards with adapt set; stored shapes and
    /// the snapshot are not rebuilt.
    /// </summary>
    public double Accuracy {
        get {
            return accuracy;
        }
        set {
            accuracy = value;
        }
    }
    public IReadOnlyList<MapShape> Tiles {
        get {
            return tiles;
        }
    }
    /// <summary>
    /// A shape already in the list is returned as is. Otherwise the copy from Evict is added, or
    /// null is returned when Evict yields none. The snapshot is then dropped, and when change
    /// tracking is active the covered patches are gathered while still locked and notified after
    /// the lock is released.
    /// </summary>
    public MapShape Store(MapShape shape, bool adapt = false) {
        sync.Enter();
        MapShape stored;
        PatchKey[] patches;
        try {
            if (tiles.Contains(shape)) {
                return shape;
            }
            if ((stored = Evict(shape, adapt)) == null) {
                return null;
            }
            tiles.Add(stored);
            sortedShapes = null;
            transforms = null;
            patches = changes.IsActive ? this.CollectPatches(stored) : null;
        } finally {
            sync.Exit();
        }
        this.Notify(patches);
        return stored;
    }
    /// <summary>
    /// Builds the copy that Store keeps. With adapt, cube caches rescale the shape to accuracy and
    /// others re-create it in the raster's coordinate system, which can yield null. A missing ramp
    /// is replaced by the default one, and the outline is normalized.
    /// </summary>
    public MapShape Evict(MapShape shape, bool adapt = false) {
        MapShape result = shape;
        if (adapt) {
            if (isCube) {
                result = shape.CreateScaled(accuracy);
            } else {
                result = shape.CreateAt(crs.CoordSystem, accuracy);
                if (result == null) {
                    return null;
                }
            }
        }
        if (result.Ramp == null) {
            result = result.CreateDefault();
        }
        return result.CreateFrom(result.Shape3.Normalize());
    }
    /// <summary>
    /// Patches are collected before removal, while the snapshot still contains the shape. If the
    /// shape was not in the list, the method returns without notifying.
    /// </summary>
    public void Touch(MapShape shape) {
        sync.Enter();
        PatchKey[] patches;
        try {
            patches = this.CollectPatches(shape);
            if (!tiles.Remove(shape)) {
                return;
            }
            sortedShapes = null;
            transforms = null;
        } finally {
            sync.Exit();
        }
        this.Notify(patches);
    }
    public override PyramidSourceData Clip(int value) {
        if (size == value) {
            return this;
        }
        // The copy gets the same shapes; its snapshot and maxLevel are built on first use.
        TileCache copy = new TileCache(Layout.State, crs, tileSize, pad, value);
        copy.tiles.AddRange((System.Collections.Generic.IEnumerable<MapShape>)tiles);
        Dispose();
        return copy;
    }
    public override PyramidSourceData Rotate(int value) {
        if (pad == value) {
            return this;
        }
        TileCache copy = new TileCache(Layout.State, crs, tileSize, value, size);
        copy.tiles.AddRange((System.Collections.Generic.IEnumerable<MapShape>)tiles);
        Dispose();
        return copy;
    }
    public override PyramidSourceData Scale(int value) {
        if (tileSize == value) {
            return this;
        }
        TileCache copy = new TileCache(Layout.State, crs, value, pad, size);
        copy.tiles.AddRange((System.Collections.Generic.IEnumerable<MapShape>)tiles);
        Dispose();
        return copy;
    }
    protected override void ReleaseResources() {
        if (sync != null) {
            sync.Dispose();
            sync = null;
        }
        crs = null;
        tiles = null;
        sortedShapes = null;
        transforms = null;
        search = null;
        base.ReleaseResources();
    }
    protected override Result FillTile(Orientation face, int level, int x, int y, ColorBuffer target, int offsetX, int offsetY) {
        sync.Enter();
        Pair<MapShape[], TransformTable[]> snapshot;
        try {
            snapshot = this.Snapshot();
            // maxLevel is refreshed by Snapshot, so this check has to follow the snapshot call.
            if (level > maxLevel) {
                return Result.Missing;
            }
        } finally {
            sync.Exit();
        }
        int count;
        double scale;
        // bounds is the tile square grown by the padding on each side, where scale is the 2^30
        // face extent shifted by level. With tileSize 256 and pad 4, margin is 4/248 and the side
        // is scale · 256/248, i.e. scale · (1 + 2 · margin).
        double margin = pad / (tileSize - 2d * pad);
        double fraction = 1d - 2d * pad / tileSize;
        scale = 1073741824 >> level;
        Interval range;
        Rect2d bounds = Rect2d.FromOriginAndSize((x - margin) * scale, (y - margin) * scale, scale / fraction, scale / fraction);
        range = GetDistortion(level, x, y);
        ColorBuffer scratch = null;
        bool empty, untouched;
        empty = untouched = true;
        ColorBuffer view = (ColorBuffer)(object)target.Crop(offsetX, offsetY, tileSize, tileSize);
        {
            count = snapshot.First.Length;
            int i = 0;
            // Shapes are visited in layer order, so later shapes composite over earlier ones. A
            // shape is skipped when the level is above its maximum, it has no ramp, no transform
            // table or no transform for this face, or its per-face outline has no part on this
            // face.
            for (; i < count; i++) {
                MapShape shape = snapshot.First[i];
                IVectorShape outline;
                Rect2d local;
                double resolution;
                Interval margins;
                Point levels = shape.Range;
                if (level <= levels.Y) {
                    IRouteQueue<ColorBuffer> queue;
                    if ((queue = shape.Ramp) != null) {
                        TransformTable table;
                        if ((table = snapshot.Second[i]) != null) {
                            ViewTransform transform;
                            if ((transform = table.Lookup(face)) != null) {
                                outline = shape.Shape3;
                                if (outline.Mode == Alignment.PerFace) {
                                    if ((outline = outline.WithMode(face)) == null) {
                                        continue;
                                    }
                                }
                                local = transform.TransformRect(bounds);
                                resolution = transform.ScaleValue(tileSize / scale, true);
                                margins = queue.Next();
                                // The margin values from the ramp are divided by resolution before
                                // the two Measure tests, and IsOpen and IsActive each bypass one
                                // of the tests.
                                if (queue.IsOpen || outline.Measure(local, -margins.Min / resolution, transform.Simplify()) != -1) {
                                    if (queue.IsActive || outline.Measure(local, margins.Max / resolution, transform.Simplify()) != 2) {
                                        // The test rejects a shape whose gradient minimum lies
                                        // above the tile's range maximum.
                                        if (!(shape.Gradient.Min > range.Max)) {
                                            // untouched turns false for any shape that reaches
                                            // this tile, even one that is not drawn, so such a
                                            // tile becomes Empty rather than Missing.
                                            untouched = false;
                                            if (levels.Matches(level) && range.Overlaps(shape.Gradient)) {
                                                // While nothing has been drawn, Subtract and
                                                // Intersect shapes are skipped, as there is nothing
                                                // for them to act on yet.
                                                if (empty) {
                                                    ColorOperation blend = shape.Operation;
                                                    if (blend == ColorOperation.Subtract || blend == ColorOperation.Intersect) {
                                                        continue;
                                                    }
                                                }
                                                // The first shape drawn routes straight into the
                                                // target's tile area. Later shapes route into a
                                                // scratch buffer, created once, and are composited
                                                // with the shape's operation. A failed route leaves
                                                // empty unchanged, so a later shape may still be the
                                                // first one drawn.
                                                if (empty) {
                                                    if (queue.TryRoute(view, local, resolution, Visibility.Default, face, transform.Simplify())) {
                                                        view.Paint(0, 0, view.Width4, view.Height4, transform.Matrix);
                                                        empty = false;
                                                    }
                                                } else {
                                                    if (scratch == null) {
                                                        scratch = ColorBuffer.Create(tileSize, tileSize);
                                                    }
                                                    if (queue.TryRoute(scratch, local, resolution, Visibility.Default, face, transform.Simplify())) {
                                                        scratch.Paint(0, 0, scratch.Width4, scratch.Height4, transform.Matrix);
                                                        view.Composite(view, scratch, shape.Operation, 0, 0, 0, 0, 0, 0, -1, -1);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // scratch exists only after a shape was drawn, so it is null on the Missing and Empty
        // returns.
        if (untouched) {
            return Result.Missing;
        }
        if (empty) {
            return Result.Empty;
        }
        if (scratch != null) {
            scratch.MarkDirty();
        }
        return Result.Ok;
    }
    /// <summary>
    /// Snapshot builds fresh arrays on each rebuild and never changes them afterwards, so they are
    /// read here after the lock is released. Each candidate patch is inserted as a face square,
    /// e.g. level 3 patch (5,2) covers span 2^27 starting at (5·2^27, 2·2^27).
    /// </summary>
    protected override void Render(TileCoverage coverage) {
        sync.Enter();
        Pair<MapShape[], TransformTable[]> snapshot;
        try {
            snapshot = this.Snapshot();
        } finally {
            sync.Exit();
        }
        for (int i = 0; i < snapshot.First.Length; i++) {
            TransformTable table;
            if ((table = snapshot.Second[i]) != null) {
                PatchKey[] patches;
                if ((patches = search.SelectCandidates(snapshot.First[i].Shape3, 0d, table, 100)) != null) {
                    foreach (PatchKey patch in patches) {
                        int span = 1073741824 >> patch.Level;
                        coverage.Insert(patch.X * span, patch.Y * span, span, span, patch.Face);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Applies the same filters as FillTile without rendering, and returns true when some shape
    /// would be drawn. Unlike FillTile it does not route, so a shape whose route would fail still
    /// counts.
    /// </summary>
    protected override bool HasTile(Orientation face, int level, int x, int y) {
        sync.Enter();
        Pair<MapShape[], TransformTable[]> snapshot;
        try {
            snapshot = this.Snapshot();
            if (level > maxLevel) {
                return false;
            }
        } finally {
            sync.Exit();
        }
        int count;
        double scale;
        double margin = pad / (tileSize - 2d * pad);
        double fraction = 1d - 2d * pad / tileSize;
        scale = 1073741824 >> level;
        Interval range;
        Rect2d bounds = Rect2d.FromOriginAndSize((x - margin) * scale, (y - margin) * scale, scale / fraction, scale / fraction);
        range = GetDistortion(level, x, y);
        bool empty, untouched;
        empty = untouched = true;
        {
            count = snapshot.First.Length;
            int i = 0;
            for (; i < count; i++) {
                MapShape shape = snapshot.First[i];
                IVectorShape outline;
                Rect2d local;
                double resolution;
                Interval margins;
                Point levels = shape.Range;
                if (level <= levels.Y) {
                    IRouteQueue<ColorBuffer> queue;
                    if ((queue = shape.Ramp) != null) {
                        TransformTable table;
                        if ((table = snapshot.Second[i]) != null) {
                            ViewTransform transform;
                            if ((transform = table.Lookup(face)) != null) {
                                outline = shape.Shape3;
                                if (outline.Mode == Alignment.PerFace) {
                                    if ((outline = outline.WithMode(face)) == null) {
                                        continue;
                                    }
                                }
                                local = transform.TransformRect(bounds);
                                resolution = transform.ScaleValue(tileSize / scale, true);
                                margins = queue.Next();
                                if (queue.IsOpen || outline.Measure(local, -margins.Min / resolution, transform.Simplify()) != -1) {
                                    if (queue.IsActive || outline.Measure(local, margins.Max / resolution, transform.Simplify()) != 2) {
                                        if (!(shape.Gradient.Min > range.Max)) {
                                            untouched = false;
                                            if (levels.Matches(level) && range.Overlaps(shape.Gradient)) {
                                                if (empty) {
                                                    ColorOperation blend = shape.Operation;
                                                    if (blend == ColorOperation.Subtract || blend == ColorOperation.Intersect) {
                                                        continue;
                                                    }
                                                }
                                                empty = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        if (untouched) {
            return false;
        }
        if (empty) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// search is built from the level count set by the base constructor.
    /// </summary>
    internal TileCache(SwitchState state, Raster raster, int tile, int padding, int extent) : base(state, tile, extent, padding) {
        crs = raster;
        sync = new ThreadLock();
        isCube = state == SwitchState.Cube;
        tiles = new ArrayList<MapShape>(12);
        search = new TileKeyQuadtree(state, levels);
    }
    /// <summary>
    /// Layer arrays are compared with ArrayUtil.Compare, and this order is the paint and composite
    /// order in FillTile.
    /// </summary>
    private static int CompareShapes(MapShape left, MapShape right) {
        return ArrayUtil.Compare(left.Layer, right.Layer);
    }
    /// <summary>
    /// Every caller holds sync. While sortedShapes is set, the cached pair is returned. Otherwise
    /// maxLevel is recomputed as the largest Range.Y, or 0 with no shapes, and the shapes are
    /// sorted by layer through an index array. One transform table is then built per sorted shape,
    /// and a null table makes the tile queries skip that shape.
    /// </summary>
    private Pair<MapShape[], TransformTable[]> Snapshot() {
        if (sortedShapes != null) {
            return Pair<MapShape[], TransformTable[]>.Of(sortedShapes, transforms);
        }
        ArrayList<MapShape> list = new ArrayList<MapShape>(12);
        maxLevel = 0;
        int count;
        int[] order;
        for (int i = 0; i < tiles.Count; i++) {
            MapShape shape = tiles.GetAt(i);
            list.Add(shape);
            maxLevel = MathUtil.Max(maxLevel, shape.Range.Y);
        }
        order = new int[count = list.Count];
        for (int i = 0; i < order.Length; i++) {
            order[i] = i;
        }
        ArrayUtil2<MapShape>.SortIndices(list.Items, order, 0, count, new Comparison2<MapShape>(TileCache.CompareShapes));
        sortedShapes = new MapShape[count];
        for (int i = 0; i < order.Length; i++) {
            sortedShapes[i] = list.GetAt(order[i]);
        }
        transforms = TileBuilder<MapShape>.BuildTiles(this, sortedShapes);
        return Pair<MapShape[], TransformTable[]>.Of(sortedShapes, transforms);
    }
    /// <summary>
    /// Finds the shape by reference in the snapshot and returns the patches its outline covers. It
    /// returns null when the shape is absent or has no transform table, and callers hold sync.
    /// </summary>
    private PatchKey[] CollectPatches(MapShape shape) {
        Pair<MapShape[], TransformTable[]> snapshot = this.Snapshot();
        for (int i = 0; i < snapshot.First.Length; i++) {
            if (ReferenceEquals(snapshot.First[i], shape)) {
                TransformTable table;
                if ((table = snapshot.Second[i]) == null) {
                    break;
                }
                return search.SelectCandidates(shape.Shape3, 0d, table, 100);
            }
        }
        return null;
    }
    /// <summary>
    /// A null array, which Store passes when change tracking is inactive, sends nothing.
    /// </summary>
    [Synchronized]
    private void Notify(PatchKey[] patches) {
        if (patches == null) {
            return;
        }
        foreach (PatchKey patch in patches) {
            changes.NotifyTyped(new TileVisit(this, patch));
        }
    }
}
