/// <summary>
/// Base for tile coverages of a given size. With the shape PowerOfTwo both sides equal the
/// larger of the requested sizes; with Rectangle they are kept as requested.
/// </summary>
internal abstract partial class TileCoverageBase : Region, ILayerInfo
{
    /// <summary>
    /// The value of <see cref="Height"/>.
    /// </summary>
    private int height;

    /// <summary>
    /// The value of <see cref="Kind"/>.
    /// </summary>
    private SwitchState kind;

    /// <summary>
    /// The value of <see cref="Width"/>.
    /// </summary>
    private int width;

    public abstract RasterGridPosition Bounds
    {
        get;
    }

    public abstract bool IsInside(int x, int y, Orientation face = Orientation.NegativeZ);

    public abstract int Intersects(int x, int y, int width, int height,
    Orientation face = Orientation.NegativeZ);

    public void Bind(Predicate2<CubemapRect> callback)
    {
        EnumerateCore(callback);
    }

    protected abstract void EnumerateCore(Predicate2<CubemapRect> callback);

    /// <summary>
    /// Returns the number of rows.
    /// </summary>
    public int Height
    {
        get
        {
            return height;
        }
    }

    /// <summary>
    /// Returns the shape.
    /// </summary>
    public SwitchState Kind
    {
        get
        {
            return kind;
        }
    }

    /// <summary>
    /// Returns the number of columns.
    /// </summary>
    public int Width
    {
        get
        {
            return width;
        }
    }

    /// <summary>
    /// Completes the initialization of this instance.
    /// </summary>
    /// 
    /// <param name="shape">The value of <see cref="Kind"/>.</param>
    /// <param name="requestedWidth">The requested width.</param>
    /// <param name="requestedHeight">The requested height.</param>
    protected void Init(SwitchState shape, int requestedWidth, int requestedHeight)
    {
        // Non-Rectangle shapes use the larger requested side for both sides, making the grid
        // square.
        int larger = MathUtil.Max(requestedWidth, requestedHeight);
        kind = shape;
        width = shape == SwitchState.Rectangle ? requestedWidth : larger;
        height = shape == SwitchState.Rectangle ? requestedHeight : larger;
    }

    protected TileCoverageBase() {}
}
