internal sealed partial class MapTransform : ProjectionMethodBase, IPointEvaluator, IRangeValue, IHasOpenState
{
    protected readonly GeorefBinding DatasetSpace;
    protected readonly Rect2d Outline;
    protected readonly CoordinateSystem MapSpace;

    private readonly IRangeValue forward;
    private readonly IRangeValue inverse;
    private readonly int resolution;
    private readonly CoordinateTransformation forwardOperation;
    private readonly CoordinateTransformation inverseOperation;
    private readonly IOrigin rasterTransform;

    public ISourced Dataset => DatasetSpace;

    public Rect2d Boundary => Outline;

    public CoordinateSystem Map => MapSpace;


    public MapTransform(ISourced dataset, CoordinateSystem map, Rect2d boundary, ICopyable options = null, bool exact = true)
    {
        MapSpace = map;
        Outline = boundary;

        var binding = GeorefBinding.Wrap(dataset);

        // A dataset whose binding has no projection and whose layer shape is On gets a cube raster
        // in the geographic map space, sized by the layer, so a geographic map can still be built
        // over it.
        if (binding != null && binding.Projection == null && dataset.Layer.Shape == SwitchState.On && map.IsGeographic)
            binding = new(new Raster(map, RasterTransform.CreateCube(dataset.Layer.Size, null), null), dataset.Layer);

        this.DatasetSpace = binding;

        // The pattern both rejects a null binding and binds the projection as raster for the
        // checks and transforms below.
        if (DatasetSpace == null || DatasetSpace.Projection is not { } raster)
            throw GeorefException.Create("MapTransform.MapTransform", "no dataset space");

        if (MapSpace == null)
            throw GeorefException.Create("MapTransform.MapTransform", "no map space");

        // The projection's dimension must match the binding's transform shape, or construction
        // fails.
        if (raster.Dimension != DatasetSpace.Transform.Shape)
            throw GeorefException.Create("MapTransform.MapTransform", "inconsistent map type");

        CoordinateTransformation toMap, fromMap;

        // If either side is an empty (local) system, no conversion is built and the two systems
        // must be equal, so points pass through unconverted.
        if (raster.CoordSystem.IsEmpty || MapSpace.IsEmpty)
        {
            if (!raster.CoordSystem.Equals(MapSpace))
                throw GeorefException.Create("MapTransform.MapTransform", "cannot transform between local coordinate systems");

            toMap = null;
            fromMap = null;
        }
        else
        {
            // Otherwise a forward conversion from the raster's system to the map is resolved with
            // the given options and exactness, and the reverse conversion is derived from it.
            toMap = new(raster.CoordSystem, MapSpace, CoordinateTransformation.ResolveMath(raster.CoordSystem, MapSpace, options, exact), false);
            fromMap = toMap.Inverse();
        }

        // forward and inverse fall back to each system's own transform when no conversion exists,
        // and stay null when that system is empty; the methods below then return invalid results.
        forward = toMap == null ? raster.CoordSystem.IsEmpty ? null : raster.CoordSystem.CreateTransform() : toMap.SourceFrame;

        inverse = fromMap == null ? MapSpace.IsEmpty ? null : MapSpace.CreateTransform() : fromMap.SourceFrame;

        forwardOperation = toMap;
        inverseOperation = fromMap;
        // The dataset transform's size is the resolution passed to every cube-face conversion
        // below.
        resolution = DatasetSpace.Transform.Size;
        rasterTransform = raster.Transform;
    }


    /// <summary>
    /// Evaluate maps a point through the raster transform and then the forward range value. Project
    /// applies the forward conversion instead, or returns the raster point as it is when no
    /// conversion exists.
    /// </summary>
    public Point2 Evaluate(double x, double y, double z) =>
        forward != null ? ProjectionMethodExtensions.ProjectPoint(forward, rasterTransform.Project(x, y, z)) : Point2.Invalid;

    /// <summary>
    /// Face coordinates are first turned into a vector at the dataset resolution, then handed to
    /// the grid helpers together with this transform.
    /// </summary>
    public Point2 Evaluate(double u, double v, Orientation face = Orientation.Front) =>
        GridExtensions.ToGridPoint(this, CubemapMath.FaceUvToVector(u, v, face, resolution));

    public Point2 Project(double x, double y, double z)
    {
        Point2 point = rasterTransform.Project(x, y, z);

        return forwardOperation != null ? PointExtensions.Transform(forwardOperation, point) : point;
    }

    public Point2 Project(double u, double v, Orientation face = Orientation.Front) =>
        GridExtensions.ToGridCoordinate(this, CubemapMath.FaceUvToVector(u, v, face, resolution));

    public override bool IsInRange(double x, double y) =>
        inverse == null || !Boundary.Contains(inverse.Interpolate(x, y));

    public Vector3 SampleValue(double x, double y) =>
        forward != null ? ViewportExtensions.ProjectToGeo(rasterTransform, forward.Interpolate(x, y)) : Vector3.Invalid;

    public CubeDirection SampleGradient(double x, double y) =>
        CubemapMath.VectorToCubeFace(SampleValue(x, y), resolution);


    /// <summary>
    /// Interpolate and Extrapolate delegate to the inverse range value and give Point2.Invalid when
    /// there is none.
    /// </summary>
    public override Point2 Interpolate(double x, double y) =>
        inverse?.Interpolate(x, y) ?? Point2.Invalid;

    /// <summary>
    /// Without an inverse conversion, the raster transform samples the point directly. Otherwise
    /// the converted point is projected to a geographic vector, and a failed conversion gives
    /// Vector3.Invalid.
    /// </summary>
    public Vector3 Unproject(double x, double y)
    {
        if (inverseOperation == null)
            return rasterTransform.Sample(x, y);

        var point = inverseOperation.Create(x, y);

        return point.IsInvalid ? Vector3.Invalid : ViewportExtensions.ProjectToGeo(rasterTransform, point);
    }


    /// <summary>
    /// An invalid unprojected vector yields CubeDirection.Invalid instead of reaching the face
    /// lookup.
    /// </summary>
    public CubeDirection SampleTangent(double x, double y) =>
        Unproject(x, y) is var vector && !vector.IsInvalid ? CubemapMath.VectorToCubeFace(vector, resolution) : CubeDirection.Invalid;


    public override Point2 Extrapolate(double x, double y) =>
        inverse?.Extrapolate(x, y) ?? Point2.Invalid;
}
