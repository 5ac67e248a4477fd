/*
 * Holds one rectangular canvas of terrain layers for a pixel transform pass, and caches two
 * rasters derived from it: surface normals (Values) and edge angles (Normals). Each cache is
 * allocated on its first read and recomputed on the next read after its dirty flag is raised.
 * Invalidate raises the flags when the Elevation layer changes, and a new Scale value raises them
 * too. A pooling factory builds targets of one fixed size, resets their settings each time one is
 * taken and recycles the canvas on discard.
 */
using System;

/// <summary>
/// A value in the pixel transform chain. Contains a pixel buffer of pixel data.
/// </summary>
sealed class RenderTarget
{
    public readonly HeightmapRegion Canvas;
    private CubeCoord coord;
    private IMathModel model;
    private IElementSink filter;
    private bool normalsDirty;
    private bool edgesDirty;
    /// <summary>
    /// Setting Palette, Map or Filter raises no dirty flag, so a caller that changes them after
    /// normals were read must call Invalidate before the change shows.
    /// </summary>
    public CubeCoord Palette
    {
        set
        {
            this.coord = value;
        }
    }
    public IMathModel Map
    {
        set
        {
            this.model = value;
        }
    }
    public int Height => this.Canvas.Height;
    private int[] indices;
    public IElementSink Filter
    {
        set
        {
            this.filter = value;
        }
    }
    private FloatNormalRaster normals;
    /// <summary>Surface normals. Loaded and calculated on demand.</summary>
    public FloatNormalRaster Values
    {
        get
        {
            // A null cache is created and forced dirty, so the first read always computes.
            if (this.normals == null)
            {
                this.normals = new FloatNormalRaster(this.Canvas.Width, this.Canvas.Height);
                this.normalsDirty = true;
            }
            if (this.normalsDirty)
            {
                // The flag is cleared before computing. A map model takes precedence, then the
                // canvas elevation layer scaled by Scale; with neither, the raster is only resized
                // with fixed arguments.
                this.normalsDirty = false;
                if (this.model != null)
                {
                    this.normals.ComputeNormals(this.model, this.filter, this.Canvas, this.coord, this.scale);
                }
                else if ((this.Canvas.Layers & BufferOptions.Elevation) != 0)
                {
                    this.normals.ComputeSecondDerivative(this.Canvas.TintGrid, this.Canvas.Size.Multiply(this.scale, 1f));
                }
                else
                {
                    this.normals.Resize(0, 0, -1, -1, 1);
                }
            }
            return this.normals;
        }
    }
    private EdgeAngleLayer edges;
    /// <summary>
    /// Edge angles. Loaded and calculated on demand.
    /// </summary>
    public EdgeAngleLayer Normals
    {
        get
        {
            if (this.edges == null)
            {
                this.edges = new EdgeAngleLayer(this.Canvas.Width, this.Canvas.Height);
                this.edgesDirty = true;
            }
            if (this.edgesDirty)
            {
                this.edgesDirty = false;
                // Edge angles come only from the elevation layer; a canvas without one gets the
                // same resize call the normals use.
                if ((this.Canvas.Layers & BufferOptions.Elevation) != 0)
                {
                    this.edges.ComputeOrientation(this.Canvas.TintGrid, this.Canvas.Size.Multiply(this.scale, 1f));
                }
                else
                {
                    this.edges.Resize(0, 0, -1, -1, 1);
                }
            }
            return this.edges;
        }
    }
    private int scale;
    public int Scale
    {
        get => this.scale;
        set
        {
            // Writing the current value is a no-op, so repeated sets don't force a recompute. Any
            // other value makes both caches stale, because both computations multiply the canvas
            // size by it.
            if (this.scale == value)
            {
                return;
            }
            this.scale = value;
            this.normalsDirty = true;
            this.edgesDirty = true;
        }
    }
    /// <summary>Width of the value.</summary>
    public int Width => this.Canvas.Width;
    internal int[] Indices
    {
        get
        {
            // Allocated on first use with one int per pixel; Canvas is readonly, so the size never
            // changes afterwards.
            if (this.indices == null)
            {
                this.indices = new int[this.Width * this.Height];
            }
            return this.indices;
        }
    }
    /// <summary>
    /// Returns a handle to a factory that builds targets of this size and options on demand, not a
    /// target itself.
    /// </summary>
    [Factory]
    public static Handle<RenderTarget> Create(int width, int height, BufferOptions options) =>
        new RenderTargetFactory(width, height, options);
    public RenderTarget(int width, int height, BufferOptions options)
    {
        this.Canvas = HeightmapRegion.Create(width, height, options, false);
        this.coord = CubeCoord.Invalid;
        this.scale = 1;
        this.normalsDirty = true;
        this.edgesDirty = true;
    }
    /// <summary>Create a new mutable value with the same dimensions as this.</summary>
    public RenderTarget Derive(ILayerState state, BufferOptions modes = BufferOptions.All)
        => new RenderTarget(this, state.Flags, state.DefaultFlags & modes);
    /// <summary>Mark the value as modified.</summary>
    /// <remarks>
    /// Indicate that the pixel data has changed. Invalidates normals and
    /// edge angles if needed.
    /// </remarks>
    public void Invalidate(BufferOptions layers = BufferOptions.All)
    {
        // Only layers the canvas has count, and only Elevation feeds the caches; for example,
        // Invalidate(BufferOptions.Material) leaves both flags as they were.
        layers &= this.Canvas.Layers;
        if ((layers & BufferOptions.Elevation) != 0)
        {
            this.normalsDirty = true;
            this.edgesDirty = true;
        }
    }
    /// <summary>
    /// Create a new value with the same dimensions and origin as this one, but
    /// a subset of the source material.
    /// </summary>
    private RenderTarget(RenderTarget source, BufferOptions flags, BufferOptions extra)
    {
        this.coord = CubeCoord.Invalid;
        // Normals and edges depend only on elevation; each target keeps its own cache, which is
        // built lazily.
        if ((flags & BufferOptions.Elevation) != 0)
        {
            this.normalsDirty = source.normalsDirty;
            this.edgesDirty = source.edgesDirty;
        }
        else
        {
            this.normalsDirty = true;
            this.edgesDirty = true;
        }
        this.scale = source.scale;
        // The new canvas allocates the flags | extra layers, but only the flags layers go through
        // CopyLayersFrom; the extra layers start as HeightmapRegion.Create leaves them.
        this.Canvas = HeightmapRegion.Create(source.Canvas.Width, source.Canvas.Height, flags | extra, false);
        source.Canvas.CopyLayersFrom(
            this.Canvas, this.Canvas.Width, this.Canvas.Height, flags,
            0, 0, 0, 0,
            1, 1, 0);
    }
}
sealed class RenderTargetFactory: ObjectFactory<RenderTarget>
{
    public override void Discard(RenderTarget target)
    {
        target.Canvas.Recycle();
    }
    public override RenderTarget Create() =>
        new RenderTarget(this.width, this.height, this.options);
    public override void OnTaken(RenderTarget target)
    {
        // Every take resets canvas scale, curve map, Scale, Map and Filter and then invalidates,
        // so normals or edges cached during a previous use are recomputed.
        target.Canvas.Scale = 1.0;
        target.Canvas.CurveMap = VerticalRange.Full;
        target.Scale = 1;
        target.Map = null;
        target.Filter = null;
        target.Invalidate(BufferOptions.All);
    }
    internal RenderTargetFactory(int width, int height, BufferOptions options)
    {
        this.width = width;
        this.height = height;
        this.options = options;
    }
    private readonly int height;
    private readonly BufferOptions options;
    private readonly int width;
}
