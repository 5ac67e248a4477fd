/// <summary>
/// Represents the composition of two projections, the first applied before the second.
/// </summary>
internal sealed class ProjectionPair : ITransformPair
{
    /// <summary>
    /// The projection applied first.
    /// </summary>
    private readonly ITransformPair first;

    /// <summary>
    /// The projection applied second.
    /// </summary>
    private readonly ITransformPair second;

    /// <summary>
    /// The composed projection reads its input grid from the first projection.
    /// </summary>
    public RasterGridPosition Left
    {
        get
        {
            return first.Left;
        }
    }

    public WrapOrClamp LeftBound
    {
        get
        {
            return first.LeftBound;
        }
    }

    /// <summary>
    /// Like LeftBound, this comes from the first projection, while Right, UpperBound and LowerBound
    /// come from the second.
    /// </summary>
    public WrapOrClamp RightBound
    {
        get
        {
            return first.RightBound;
        }
    }

    /// <summary>
    /// The output grid is the second projection's, since its results are what Apply returns.
    /// </summary>
    public RasterGridPosition Right
    {
        get
        {
            return second.Right;
        }
    }

    public WrapOrClamp UpperBound
    {
        get
        {
            return second.UpperBound;
        }
    }

    public WrapOrClamp LowerBound
    {
        get
        {
            return second.LowerBound;
        }
    }

    /// <summary>
    /// Inverting a composition reverses the order, so a point from the right grid passes back
    /// through the second projection's inverse before the first's.
    /// </summary>
    public ITransformPair Invert()
    {
        ITransformPair secondInverse = second.Invert();
        ITransformPair firstInverse = first.Invert();
        return new ProjectionPair(secondInverse, firstInverse);
    }

    public Vector3 Apply(double x, double y, double z)
    {
        // The first projection's result is fed straight into the second through ProjectPoint.
        return ProjectionExtensions.ProjectPoint(second, first.Apply(x, y, z));
    }

    public DoubleVector4 ApplyFour(double x, double y, double z, double w)
    {
        // Does the same for four components, chaining them through ProjectPointWithValue.
        return ProjectionExtensions.ProjectPointWithValue(second, first.ApplyFour(x, y, z, w));
    }

    /// <summary>
    /// Argument order matters, because first always runs before second in Apply and ApplyFour.
    /// </summary>
    internal ProjectionPair(ITransformPair first, ITransformPair second)
    {
        this.first = first;
        this.second = second;
    }
}
