abstract partial class ProjectionBase : ITransformPair
{
    /// <summary>
    /// Set once in the constructor and exposed read-only through Source and Target.
    /// </summary>
    protected readonly RasterGridPosition SourceGrid;
    protected readonly RasterGridPosition TargetGrid;
    /// <summary>
    /// Per-axis WrapOrClamp transforms for both grids; RasterProjectionBase treats a negative
    /// result from Normalize as out of range.
    /// </summary>
    public abstract WrapOrClamp SourceX { get; }
    public abstract WrapOrClamp SourceY { get; }
    public abstract WrapOrClamp TargetX { get; }
    public abstract WrapOrClamp TargetY { get; }
    public abstract ITransformPair Invert();
    public abstract Vector3 Apply(double x, double y, double z);
    public abstract DoubleVector4 ApplyFour(
        double x, double y, double z, double w);
    public RasterGridPosition Source => SourceGrid;
    public RasterGridPosition Target => TargetGrid;
    protected ProjectionBase(RasterGridPosition source, RasterGridPosition target)
    {
        SourceGrid = source;
        TargetGrid = target;
    }
}
