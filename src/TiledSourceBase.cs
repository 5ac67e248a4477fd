using System;

/// <summary>
/// Base of tile pyramids: each cube face (or the one flat face) is extent pixels wide and is cut
/// into tiles of tileSize pixels, with padding extra pixels around each tile. Level 0 holds one
/// tile per face, so there are log2(extent / tileSize) + 1 levels. Subclasses fill tiles in
/// FillTile and tell which tiles exist in HasTile; visits of changed tiles go to observers.
/// </summary>
internal abstract class TiledSourceBase<TBuffer> : DisposableBase, IRenderSurface<TBuffer>, IRenderTarget, IRenderLayer, Disposable, IDisposableResource, IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory where TBuffer : class
{
    protected readonly int tileSize;
    protected readonly int padding;
    protected readonly int extent;
    protected readonly RasterGridPosition layout;
    protected TypedChangeNotifier<TileVisit> observers;

    /// <summary>The shape, tile size, extent and padding of the template.</summary>
    protected TiledSourceBase(IRenderTarget template) : this(template.Layer.Shape, template.Top, template.Width, template.Left)
    {
    }

    protected TiledSourceBase(SwitchState shape, int tileSize, int extent, int padding) : base(false)
    {
        this.tileSize = tileSize;
        this.extent = extent;
        this.padding = padding;
        // The grid is the 2^30 square that the georeference is expressed in, whatever the extent.
        layout = RasterGridPosition.CreateShaped(shape, 1 << 30, 1 << 30, Visibility.Area);
        observers = new TypedChangeNotifier<TileVisit>();
    }

    // Other names the subclasses use for the same values.
    protected int tile => tileSize;
    protected int pad => padding;
    protected int size => extent;
    protected int levels => LevelCount;
    protected TypedChangeNotifier<TileVisit> changes => observers;
    protected TypedChangeNotifier<TileVisit> listener => observers;

    public int TileSize => tileSize;
    public int Padding => padding;
    public int Pad => padding;
    public int TilePad => padding;
    public int Rotation => padding;
    public int Size => extent;
    public int FullSize => extent;
    public int ClipSize => extent;
    public int Levels => LevelCount;
    public int Extent => extent;

    /// <summary>The number of levels: 1 for a single tile, one more for each doubling of the extent.</summary>
    public int LevelCount => MathUtil.Log2((long)(extent / tileSize)) + 1;

    public RasterGridPosition Layout => layout;
    public RasterGridPosition GridPosition => layout;
    public RasterGridPosition Layer => layout;
    public RasterGridPosition Shape => layout;

    /// <summary>The pixel format of the tiles.</summary>
    public abstract Fit PixelFormat { get; }

    /// <summary>The geo-reference of face pixels, or null.</summary>
    public abstract Raster Georeference { get; }

    /// <summary>The flags of the stored tiles; plain pyramids have none.</summary>
    public virtual RenderFlags2 Options => RenderFlags2.None;

    /// <summary>True when the pyramid holds changes that a flush has to write.</summary>
    public virtual bool IsSparse => false;

    public Fit Surface => PixelFormat;
    public RenderFlags2 Palette => Options;
    public Raster Source => Georeference;
    public int Width => extent;
    public int Height => LevelCount;
    public int Left => padding;
    public int Top => tileSize;
    /// <summary>True when tiles may be written (IMapEntity.CanUpdate); computed pyramids are read-only.</summary>
    public virtual bool IsVisible => false;
    public ITypedNotifier<TileVisit> Items2 => observers;

    public abstract ConfigValue ToConfig();

    public abstract void Attach(Raster georef);

    /// <summary>Writes what is pending; the flags name the kinds of state to flush.</summary>
    public virtual void Flush(DrawFlags flags)
    {
    }

    public virtual void Flush()
    {
        Flush(DrawFlags.All);
    }

    /// <summary>True while the pyramid is alive and the flags ask for anything.</summary>
    protected bool IsFlushing(DrawFlags flags) => State == DisposeState.Active && flags != DrawFlags.None;

    /// <summary>Fills the tile (face, level, x, y) into the buffer at the offset.</summary>
    protected abstract Result FillTile(Orientation face, int level, int x, int y, TBuffer buffer, int offsetX, int offsetY);

    /// <summary>True when the tile (face, level, x, y) holds data.</summary>
    protected abstract bool HasTile(Orientation face, int level, int x, int y);

    /// <summary>Marks the covered tiles; by default every tile counts as covered.</summary>
    protected virtual void Render(TileCoverage coverage)
    {
        coverage.Fill();
    }

    /// <summary>True when the level exists and (x, y) lies on the face at that level.</summary>
    protected bool IsValidTile(Orientation face, int level, int x, int y)
    {
        if (level < 0 || level >= LevelCount || x < 0 || y < 0 || x >= 1 << level || y >= 1 << level)
        {
            return false;
        }
        return layout.Shape != SwitchState.Rect || face == layout.PrimaryFace;
    }

    public Result Render(PatchKey key, TBuffer buffer, int offsetX = 0, int offsetY = 0)
    {
        return RenderAt(key.Face, key.Level, key.X, key.Y, buffer, offsetX, offsetY);
    }

    /// <summary>Fills a tile; a tile outside the pyramid is Missing.</summary>
    public Result RenderAt(Orientation face, int level, int x, int y, TBuffer buffer, int offsetX = 0, int offsetY = 0)
    {
        if (!IsValidTile(face, level, x, y))
        {
            return Result.Missing;
        }
        return FillTile(face, level, x, y, buffer, offsetX, offsetY);
    }

    public bool Contains(Orientation face, int level, int x, int y)
    {
        return IsValidTile(face, level, x, y) && HasTile(face, level, x, y);
    }

    public bool IsVisible2(PatchKey key)
    {
        return Contains(key.Face, key.Level, key.X, key.Y);
    }

    /// <summary>The tiles that hold data, marked into the given coverage or a new one.</summary>
    public TileCoverage Snapshot(TileCoverage coverage = null)
    {
        if (coverage == null)
        {
            coverage = TileCoverage.Create(layout);
        }
        Render(coverage);
        return coverage;
    }

    protected override void ReleaseResources()
    {
        if (observers != null)
        {
            observers.Dispose();
            observers = null;
        }
        base.ReleaseResources();
    }
}
