/// <summary>
/// Represents a transform made of a scaling and a translation, optionally followed by a
/// viewport origin and a coordinate operation.
/// </summary>
internal sealed class ViewTransform : IVectorFactory
{
    /// <summary>
    /// The coordinate operation applied last, or <see langword="null"/>.
    /// </summary>
    private readonly CoordinateTransformation operation;

    /// <summary>
    /// The magnitude of this value divides results of <see cref="ScaleValue"/> on request.
    /// </summary>
    private readonly double unitScale;

    /// <summary>
    /// The translation applied after scaling.
    /// </summary>
    private readonly Point2 translation;

    /// <summary>
    /// The scaling applied first.
    /// </summary>
    private readonly Point2 scale;

    /// <summary>
    /// The viewport origin applied after translation, or <see langword="null"/>.
    /// </summary>
    private readonly IOrigin origin;

    public ErrorCode Matrix
    {
        get
        {
            // A matrix exists only for a plain scale and translation; otherwise the default value
            // is returned.
            if (!IsSimple)
            {
                // The translation does not appear in the returned value.
                return default(ErrorCode);
            }
            return (ErrorCode)ResolutionUtil.FromScale(scale.X, 0d, 0d, scale.Y);
        }
    }

    /// <summary>
    /// Returns this instance if it has an origin or an operation, and otherwise
    /// <see langword="null"/>.
    /// </summary>
    /// 
    /// <returns>The described instance.</returns>
    [HotPath]
    public IVectorFactory Simplify()
    {
        // A non-null result means this transform cannot be reduced to a scale and translation.
        if (!IsSimple)
        {
            return this;
        }
        return null;
    }

    /// <summary>
    /// Returns a rectangle scaled and translated, or unchanged if this instance has an
    /// origin or an operation.
    /// </summary>
    /// 
    /// <param name="rect">The rectangle to transform.</param>
    /// 
    /// <returns>The transformed rectangle.</returns>
    [HotPath]
    public Rect2d TransformRect(Rect2d rect)
    {
        // With an origin or an operation the rectangle is returned unchanged rather than partly
        // transformed.
        if (!IsSimple)
        {
            return rect;
        }
        return Rect2d.FromCorners(rect.MinX*scale.X + translation.X,
            rect.MinY*scale.Y + translation.Y, rect.MaxX*scale.X + translation.X,
            rect.MaxY*scale.Y + translation.Y);
    }

    /// <summary>
    /// Returns a point scaled, translated and passed through the origin and operation.
    /// </summary>
    /// 
    /// <param name="x">The X coordinate.</param>
    /// <param name="y">The Y coordinate.</param>
    /// 
    /// <returns>The transformed point.</returns>
    public Point2 Create(double x, double y)
    {
        // The order is fixed: scale, then translate, then the viewport origin, then the operation.
        Point2 point = new Point2(x*scale.X + translation.X, y*scale.Y + translation.Y);
        if (origin != null)
        {
            point = ViewportExtensions.ToViewCoords(origin, point);
        }
        if (operation != null)
        {
            point = PointExtensions.Transform(operation, point);
        }
        return point;
    }

    /// <summary>
    /// Divides a value by the scale of the operation and, on request, by the magnitude of
    /// the unit scale.
    /// </summary>
    /// 
    /// <param name="value">The value to scale.</param>
    /// <param name="useUnitScale">Whether to divide by the unit scale.</param>
    /// 
    /// <returns>The scaled value.</returns>
    [HotPath]
    public double ScaleValue(double value = 1d, bool useUnitScale = false)
    {
        if (operation != null)
        {
            // The operation's scale factor is measured by scaling the unit length 1.
            value /= operation.Scale(1d);
        }
        if (useUnitScale)
        {
            // With the default unit scale of zero this division gives infinity or NaN, so callers
            // set a unit scale before asking for it.
            value /= MathUtil.Abs(unitScale);
        }
        return value;
    }

    private bool IsSimple
    {
        get
        {
            return origin == null && operation == null;
        }
    }

    internal ViewTransform
        (Point2 scale, Point2 translation, IOrigin origin, CoordinateTransformation operation, double unitScale
        = 0d)
    {
        this.operation = operation;
        this.origin = origin;
        this.translation = translation;
        this.scale = scale;
        this.unitScale = unitScale;
    }
}
