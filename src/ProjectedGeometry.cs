internal abstract partial class ProjectedGeometry : IMathModel, ILayerInfo {
    /// <summary>
    /// The grid position is fixed at construction, either copied from another model's Layer or
    /// built from a width and height.
    /// </summary>
    private readonly RasterGridPosition bounds;
    public abstract Axis Kind {
        get;
    }
    public abstract double Solve(double x, double y, double z, out Vector3 result);
    public abstract Vector3 NorthDirection(double x, double y, double z);
    public abstract void Split(double x, double y, double z, double height, out Vector3 first, out Vector3 second);
    protected abstract IMathModel CreateWithDepth(int depth);
    public RasterGridPosition Bounds {
        get {
            return bounds;
        }
    }
    /// <summary>
    /// The hook members below return null, Vector3.Undefined or LatLon.Invalid unless a subclass
    /// overrides them.
    /// </summary>
    [Hook]
    public virtual GeocentricTransform Projection {
        get {
            return null;
        }
    }
    public virtual UnitOfMeasure Unit {
        get {
            return UnitOfMeasure.Metre;
        }
    }
    [Hook]
    public virtual Vector3 Solve(LatLon position) {
        return Vector3.Undefined;
    }
    [Hook]
    public virtual LatLon Build(double x, double y, double z) {
        return LatLon.Invalid;
    }
    /// <summary>
    /// Evaluate calls Split with a height of zero and returns only the second output vector; the
    /// first is discarded.
    /// </summary>
    public virtual Vector3 Evaluate(double x, double y, double z) {
        Vector3 first, second;
        Split(x, y, z, 0d, out first, out second);
        return second;
    }
    /// <summary>
    /// WithAxis returns this instance when the kinds already match; otherwise it wraps it through
    /// Transform with a fixed matrix.
    /// </summary>
    public virtual IMathModel WithAxis(Axis axis) {
        if (Kind == axis) {
            return this;
        }
        return Transform(Matrix42.Create(1d, 1d, -1d, 1d));
    }
    /// <summary>
    /// WithIndex reuses this instance when the bounds' Extent already equals depth, and only
    /// otherwise asks the subclass for a new model.
    /// </summary>
    public IMathModel WithIndex(int depth) {
        if (Bounds.Extent == depth) {
            return this;
        }
        return CreateWithDepth(depth);
    }
    public virtual IMathModel Transform(Matrix42 matrix) {
        // Transform does not alter this model; it returns a CompositeProjection that pairs this
        // instance with the matrix.
        return new CompositeProjection(this, matrix);
    }
    protected ProjectedGeometry(IMathModel source) {
        bounds = source.Layer;
    }
    protected ProjectedGeometry(int width, int height, SwitchState shape) {
        // The size is stored minus one in each direction. For example, width 257 and height 129
        // give CreateShaped(shape, 256, 128, ...).
        bounds = RasterGridPosition.CreateShaped(shape, width - 1, height - 1, Visibility.Visible);
    }
}
