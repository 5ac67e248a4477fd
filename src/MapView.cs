/*
 * Keeps the view state for a map display: the projection matrix, the zoom window, the coordinate
 * system and extent, and the bound tree and level. A setter that changes what would be shown sets
 * dirty instead of recomputing anything at once.
 */
using System;

sealed partial class MapView : IGridView, IFlagB {
    public static readonly LogChannel MapViewId = LogFactory.GetChannel("Tinman.Terrain.Tools.MapView");
    private readonly ArrayList<TileIndex> visibleTiles;
    private Size2 viewSize;
    private readonly RasterTransformMatrix transform;
    private int[] buffer;
    private bool dirty;
    private GeoBox bounds;
    private CoordinateSystem coordinateSystem;
    private bool enabled;
    private TreeLevel level;
    private double zoom;
    private double zoomMax;
    private double zoomMin;
    private static readonly Point2 Unset = new Point2(-1.7976931348623157e+308, -1.7976931348623157e+308);
    private ITree map;
    private int maxLevel;
    private int levelNumber;
    private readonly KeyBuffer<long> keys;
    private readonly ArrayList<Pair<PatchKey, int>> patches;
    private readonly ConfigHashMap<long, Point2> positions;
    private readonly ArrayList<TileEntry> entries;

    public Matrix3 Projection {
        set {
            // An equal matrix leaves dirty unchanged.
            if (value.Equals(transform.Matrix)) {
                return;
            }
            transform.SetMatrix(value);
            dirty = true;
        }
    }

    public bool IsEnabled {
        get {
            return enabled;
        }
        set {
            enabled = value;
        }
    }

    public double ZoomScale {
        set {
            // The accepted zoom window spans a factor of two around the requested scale: a scale
            // of 1 gives about 0.707 to 1.414.
            zoom = value;
            zoomMin = zoom * 0.7071067811865476;
            zoomMax = zoom * 1.4142135623730951;
            dirty = true;
        }
    }

    public ITree CurrentMap {
        get {
            return map;
        }
    }

    public int CurrentLevel {
        get {
            return levelNumber;
        }
    }

    public MapView() {
        visibleTiles = new ArrayList<TileIndex>(12);
        buffer = new int[8192];
        positions = new ConfigHashMap<long, Point2>(ArrayUtil.HashLong, ArrayUtil.EqualsLong, 12);
        entries = new ArrayList<TileEntry>(12);
        patches = new ArrayList<Pair<PatchKey, int>>(12);
        keys = new KeyBuffer<long>(ArrayUtil.HashLong, ArrayUtil.EqualsLong, 12);
        bounds = GeoBox.Empty;
        transform = new RasterTransformMatrix();
        viewSize = Size2.Zero;
        enabled = true;
        // transform must already exist here, because this setter compares against transform's
        // matrix and writes to it.
        Projection = Matrix3.Identity;
        ZoomScale = 1d;
        // Half the equator length of the WGS84 ellipsoid, which is the half-width of the
        // pseudo-Mercator square; the default view uses 90% of it in x and all of it in y.
        double extent = Ellipsoid.WGS84.SemiMajorAxisValue * 3.141592653589793;
        SetActiveFaceAndView(CoordinateSystem.PseudoMercator, Rect2d.FromCorners(-extent * 0.9, -extent, extent * 0.9, extent));
    }

    public void SetActiveFaceAndView(CoordinateSystem system, Rect2d view) {
        coordinateSystem = system;
        // An empty view means no limit.
        transform.Extent = view.IsEmpty ? Rect2d.Unbounded : view;
        Invalidate();
    }

    public void Bind(ITree tree, int index = 0) {
        // Binding the same tree and level again does nothing; a null tree or a missing level
        // clears the map, level and index.
        if (ReferenceEquals(map, tree) && levelNumber == index) {
            return;
        }
        if (tree == null || (level = tree.GetLevel(index)) == null) {
            level = null;
            map = null;
            levelNumber = 0;
        } else {
            map = tree;
            levelNumber = index;
            // maxLevel is updated only on a successful bind.
            maxLevel = map.LevelCount - 1;
        }
        Invalidate();
    }

    private void Invalidate() {
        dirty = true;
    }
}
