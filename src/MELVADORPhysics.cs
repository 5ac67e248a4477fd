/// <summary>
/// Maps between raster-grid coordinates and world positions for several surface shapes.
/// DirectProjection and GridProjection place cube-face coordinates on a geocentric transform or on
/// a sphere; TiledProjection works on a flat plane or, given a range and transform, through
/// geodetic coordinates; ViewportProjection is a scaled, offset plane. In them Solve turns a world
/// point into a texture coordinate and height, Split turns a grid point and height into position
/// and normal, Evaluate gives the up direction, NorthDirection gives a north tangent, and
/// CreateWithDepth gives a copy for another depth. CompositeProjection wraps a model with a matrix,
/// and MathModelExtensions derives bounding spheres and east-up-north frames from these calls.
/// </summary>
internal sealed class DirectProjection : ProjectedGeometryFactory
{
    private readonly GeocentricTransform _transform;

    public override GeocentricTransform Projection
    {
        get
        {
            return this._transform;
        }
    }

    public override UnitOfMeasure Unit
    {
        get
        {
            return this._transform.Unit;
        }
    }

    /// <inheritdoc />
    public override double Solve(double x, double y, double z, out Vector3 textureCoord)
    {
        // Geodetic X and Y go to the cube mapping as longitude and latitude, the order
        // Solve(LatLon) also passes; geodetic Z is returned as the height.
        Vector3 geodetic = this._transform.GeocentricToGeodetic(x, y, z);
        textureCoord = CubemapMath.SphericalToCubeVector(geodetic.X, geodetic.Y, this.Bounds.Extent);
        return geodetic.Z;
    }

    /// <inheritdoc />
    public override Vector3 Solve(LatLon coordinates)
    {
        return CubemapMath.SphericalToCubeVector(coordinates.LongitudeRadians, coordinates.LatitudeRadians, this.Bounds.Extent);
    }

    /// <inheritdoc />
    public override LatLon Build(double x, double y, double z)
    {
        // Inverse direction: grid point to face UV, then to latitude and longitude.
        return LatLon.FromPoint(CubemapMath.PointToFaceUv(x, y, z, this.Bounds.Extent));
    }

    /// <inheritdoc />
    public override Vector3 NorthDirection(double x, double y, double z)
    {
        Vector3 surface, north;
        // North is found by finite difference: the face-UV Y value is shifted by delta, the
        // geocentric difference is taken, and the result is then made perpendicular to up.
        Point2 geo = CubemapMath.PointToFaceUv(x, y, z, this.Bounds.Extent);
        surface = this._transform.ToGeocentric(geo, 0d, Corner.Default);
        int step;
        double delta;
        Vector3 up = this._transform.ToGeocentric(geo);
        // step is capped at 1: extent 256 gives Log2 8 and step 1, while extent 1 gives Log2 0 and
        // step 0.
        step = MathUtil.Min(1, MathUtil.Log2(this.Bounds.Extent));
        delta = 0d;

        // For each axis a neighbour one step away is built, stepping up from 0 and down otherwise;
        // when it still lands on a valid cube face, delta grows to the largest change in face-UV Y
        // it causes.
        Vector3 neighbour = new Vector3(x == 0d ? x + step : x - step, y, z);
        if (!CubemapMath.VectorToCubeFace(neighbour, this.Bounds.Extent).IsInvalid)
        {
            delta = MathUtil.Max(delta, MathUtil.Abs(geo.Y - CubemapMath.VectorToFacePixel(neighbour, this.Bounds.Extent).Y));
        }

        neighbour = new Vector3(x, y == 0d ? y + step : y - step, z);
        if (!CubemapMath.VectorToCubeFace(neighbour, this.Bounds.Extent).IsInvalid)
        {
            delta = MathUtil.Max(delta, MathUtil.Abs(geo.Y - CubemapMath.VectorToFacePixel(neighbour, this.Bounds.Extent).Y));
        }

        neighbour = new Vector3(x, y, z == 0d ? z + step : z - step);
        if (!CubemapMath.VectorToCubeFace(neighbour, this.Bounds.Extent).IsInvalid)
        {
            delta = MathUtil.Max(delta, MathUtil.Abs(geo.Y - CubemapMath.VectorToFacePixel(neighbour, this.Bounds.Extent).Y));
        }

        Vector3 tangent;
        // The shift goes toward zero Y, added when Y is negative and subtracted otherwise, and the
        // difference is ordered so north points toward increasing Y in both branches.
        if (geo.Y < 0d)
        {
            tangent = this._transform.ToGeocentric(geo.Add(0d, delta), 0d, Corner.Default);
            north = tangent.Subtract(surface);
        }
        else
        {
            north = surface.Subtract(this._transform.ToGeocentric(geo.Subtract(0d, delta), 0d, Corner.Default));
        }

        // (up × north) × up keeps only the part of north perpendicular to up before normalizing.
        tangent = up.Cross(north.Normalize());
        tangent = tangent.Cross(up);
        return tangent.Normalize();
    }

    /// <inheritdoc />
    public override void Split(double x, double y, double z, double height, out Vector3 position, out Vector3 normal)
    {
        // The grid point becomes face UV and is placed at the given height; the normal comes from
        // GetVerticalShift called with (Y, X).
        Point2 geo = CubemapMath.PointToFaceUv(x, y, z, this.Bounds.Extent);
        position = this._transform.ToGeocentric(geo, height, Corner.Default);
        normal = this._transform.GetVerticalShift(geo.Y, geo.X);
    }

    /// <inheritdoc />
    public override Vector3 Evaluate(double x, double y, double z)
    {
        Point2 geo = CubemapMath.PointToFaceUv(x, y, z, this.Bounds.Extent);
        return this._transform.GetVerticalShift(geo.Y, geo.X);
    }

    protected override IMathModel CreateWithDepth(int depth)
    {
        // Size is depth + 1, e.g. depth 256 gives size 257.
        return new DirectProjection(depth + 1, this._transform);
    }

    internal DirectProjection(int size, GeocentricTransform transform)
        : base(size)
    {
        this._transform = transform;
    }
}

/// <summary>
/// Without a range it is a flat plane with height along Y; with a range and transform, grid points
/// pass through the origin and range to latitude and longitude on the transform.
/// </summary>
internal sealed class TiledProjection : ProjectedGeometryFactory
{
    private readonly GeocentricTransform _transform;
    /// <summary>
    /// width - 1 and height - 1; grid coordinates are clamped down to these with Min, and lower
    /// bounds are not clamped.
    /// </summary>
    private readonly int _maxX;
    private readonly int _maxY;
    private readonly IOrigin _origin;
    private readonly IRangeValue _range;
    private readonly UnitOfMeasure _unit;

    public override GeocentricTransform Projection
    {
        get
        {
            return this._transform;
        }
    }

    public override UnitOfMeasure Unit
    {
        get
        {
            return this._unit;
        }
    }

    /// <inheritdoc />
    public override double Solve(double x, double y, double z, out Vector3 textureCoord)
    {
        Vector3 position;
        double height;
        // Plane mode: the origin is sampled at (x, z) and y is the height.
        if (this._range == null)
        {
            position = this._origin.Sample(x, z);
            height = y;
        }
        else
        {
            // Geodetic mode: latitude and longitude go through the range's Interpolate (Y, X
            // order) and the origin to a grid position.
            Vector3 geodetic = this._transform.GeocentricToGeodetic(x, y, z);
            position = ViewportExtensions.ProjectToGeo(this._origin, this._range.Interpolate(geodetic.Y, geodetic.X));
            height = geodetic.Z;
        }

        textureCoord = new Vector3(position.X, position.Y, 0d);
        return height;
    }

    /// <inheritdoc />
    public override Vector3 Solve(LatLon coordinates)
    {
        return ViewportExtensions.ProjectToGeo(this._origin, ProjectionMethodExtensions.ProjectCoords(this._range, coordinates));
    }

    /// <inheritdoc />
    public override LatLon Build(double x, double y, double z)
    {
        // Plane mode returns LatLon.Invalid.
        if (this._range == null)
        {
            return LatLon.Invalid;
        }

        return LatLon.FromPoint(ProjectionMethodExtensions.ProjectPoint(this._range, this._origin.Project(MathUtil.Min(x, (double)this._maxX), MathUtil.Min(y, (double)this._maxY), 0d)));
    }

    /// <inheritdoc />
    public override Vector3 NorthDirection(double x, double y, double z)
    {
        // Plane mode uses a fixed -Z as north, like ViewportProjection.
        if (this._range == null)
        {
            return new Vector3(0d, 0d, -1d);
        }

        Point2 geo = ProjectionMethodExtensions.ProjectPoint(this._range, this._origin.Project(MathUtil.Min(x, (double)this._maxX), MathUtil.Min(y, (double)this._maxY), 0d));
        Vector3 up = this._transform.ToGeocentric(geo);
        // North starts as the direction from the surface point to the North Pole and is then made
        // perpendicular to up by the two cross products.
        Vector3 north = this._transform.ToGeocentric(LatLon.NorthPole, 0d, Corner.Default);
        north = north.Subtract(this._transform.ToGeocentric(geo, 0d, Corner.Default));
        north = up.Cross(north.Normalize());
        north = north.Cross(up);
        return north.Normalize();
    }

    /// <inheritdoc />
    public override void Split(double x, double y, double z, double height, out Vector3 position, out Vector3 normal)
    {
        Point2 point = this._origin.Project(MathUtil.Min(x, (double)this._maxX), MathUtil.Min(y, (double)this._maxY), 0d);
        // In plane mode grid X and Y become world X and Z, height becomes Y, and the normal is +Y.
        if (this._range == null)
        {
            position = new Vector3(point.X, height, point.Y);
            normal = new Vector3(0d, 1d, 0d);
            return;
        }

        point = ProjectionMethodExtensions.ProjectPoint(this._range, point);
        position = this._transform.ToGeocentric(point, height, Corner.Default);
        normal = this._transform.GetVerticalShift(point.Y, point.X);
    }

    /// <inheritdoc />
    public override Vector3 Evaluate(double x, double y, double z)
    {
        if (this._range == null)
        {
            return new Vector3(0d, 1d, 0d);
        }

        Point2 geo = ProjectionMethodExtensions.ProjectPoint(this._range, this._origin.Project(MathUtil.Min(x, (double)this._maxX), MathUtil.Min(y, (double)this._maxY), 0d));
        return this._transform.GetVerticalShift(geo.Y, geo.X);
    }

    protected override IMathModel CreateWithDepth(int depth)
    {
        // Long arithmetic keeps Bounds * depth from overflowing int before the division. Example:
        // Bounds.X 512, Extent 256, depth 128 give width 256. The origin is shifted by Bounds.Y *
        // depth / Extent on both axes.
        int width = (int)((long)this.Bounds.X * depth / this.Bounds.Extent);
        int height = (int)((long)this.Bounds.Y * depth / this.Bounds.Extent);
        double offset = (double)this.Bounds.Y * depth / this.Bounds.Extent;
        // If either field is missing, the plane constructor is used and the unit is kept.
        if (this._transform == null || this._range == null)
        {
            return new TiledProjection(width, height, this._origin.Offset(offset, offset), this._unit);
        }

        return new TiledProjection(width, height, this._origin.Offset(offset, offset), this._range, this._transform);
    }

    internal TiledProjection(int width, int height, IOrigin origin, UnitOfMeasure unit)
        : base(width, height)
    {
        this._origin = origin;
        this._unit = unit;
        this._maxX = width - 1;
        this._maxY = height - 1;
        this._transform = null;
        this._range = null;
    }

    internal TiledProjection(int width, int height, IOrigin origin, IRangeValue range, GeocentricTransform transform)
        : base(width, height)
    {
        this._range = range;
        this._origin = origin;
        this._transform = transform;
        this._maxX = width - 1;
        this._maxY = height - 1;
        // The unit is read from transform, so this constructor needs a non-null transform.
        this._unit = transform.Unit;
    }
}

/// <summary>
/// A flat plane: grid coordinates scale by _scale and shift by the offsets into world X and Z,
/// height is world Y, up is +Y and north is -Z.
/// </summary>
internal sealed class ViewportProjection : ProjectedGeometryFactory
{
    private readonly double _offsetX;
    private readonly double _offsetZ;
    private readonly int _maxX;
    private readonly int _maxY;
    private readonly double _scale;
    private readonly UnitOfMeasure _unit;

    public override UnitOfMeasure Unit
    {
        get
        {
            return this._unit;
        }
    }

    /// <inheritdoc />
    public override double Solve(double x, double y, double z, out Vector3 textureCoord)
    {
        // Inverse of Split: offsetX 100, scale 2 and x 50 give (50 + 100) / 2 = 75, clamped to [0,
        // maxX]; Split maps 75 back to 75 * 2 - 100 = 50.
        textureCoord = new Vector3(MathUtil.Clamp((x + this._offsetX) / this._scale, 0d, (double)this._maxX), MathUtil.Clamp((z + this._offsetZ) / this._scale, 0d, (double)this._maxY), 0d);
        return y;
    }

    /// <inheritdoc />
    public override Vector3 NorthDirection(double x, double y, double z)
    {
        return new Vector3(0d, 0d, -1d);
    }

    /// <inheritdoc />
    public override void Split(double x, double y, double z, double height, out Vector3 position, out Vector3 normal)
    {
        normal = new Vector3(0d, 1d, 0d);
        // Grid y feeds world Z; z is unused.
        position = new Vector3(x * this._scale - this._offsetX, height, y * this._scale - this._offsetZ);
    }

    /// <inheritdoc />
    public override Vector3 Evaluate(double x, double y, double z)
    {
        return new Vector3(0d, 1d, 0d);
    }

    protected override IMathModel CreateWithDepth(int depth)
    {
        int width = (int)((long)this.Bounds.X * depth / this.Bounds.Extent);
        int height = (int)((long)this.Bounds.Y * depth / this.Bounds.Extent);
        // Scale grows by Extent / depth while width and height shrink by the same factor, keeping
        // width * scale fixed: scale 1, Extent 256 and depth 128 give scale 2 with half the width.
        double scale = this._scale * this.Bounds.Extent / depth;
        return new ViewportProjection(width, height, scale, this._offsetX, this._offsetZ, this._unit);
    }

    internal ViewportProjection(int width, int height, double scale, double offsetX, double offsetZ, UnitOfMeasure unit)
        : base(width, height)
    {
        UnitOfMeasure actualUnit;
        // A null unit defaults to metres.
        if (unit == null)
        {
            actualUnit = UnitOfMeasure.Metre;
        }
        else
        {
            actualUnit = unit;
        }

        this._scale = scale;
        this._offsetX = offsetX;
        this._offsetZ = offsetZ;
        this._unit = actualUnit;
        this._maxX = width - 1;
        this._maxY = height - 1;
    }
}

/// <summary>
/// A sphere of _radius around the origin, addressed by cube-face grid coordinates from 0 to _max.
/// </summary>
internal sealed class GridProjection : ProjectedGeometryFactory
{
    private readonly GeocentricTransform _transform;
    private readonly int _max;
    private readonly double _radius;
    private readonly UnitOfMeasure _unit;

    public override GeocentricTransform Projection
    {
        get
        {
            return this._transform;
        }
    }

    public override UnitOfMeasure Unit
    {
        get
        {
            return this._unit;
        }
    }

    /// <inheritdoc />
    public override Vector3 Solve(LatLon coordinates)
    {
        return CubemapMath.SphericalToCubeVector(coordinates.LongitudeRadians, coordinates.LatitudeRadians, this.Bounds.Extent);
    }

    /// <inheritdoc />
    public override double Solve(double x, double y, double z, out Vector3 textureCoord)
    {
        // World axes are reordered and negated to (y, -z, -x) before the cube lookup; height is
        // distance from the origin minus the radius, e.g. radius 100 and length 105 give 5.
        textureCoord = CubemapMath.DirectionToFaceVector(y, -z, -x, this._max);
        return GeometryUtil.Length(x, y, z) - this._radius;
    }

    /// <inheritdoc />
    public override LatLon Build(double x, double y, double z)
    {
        return LatLon.FromPoint(CubemapMath.PointToFaceUv(x, y, z, this.Bounds.Extent));
    }

    /// <inheritdoc />
    public override Vector3 NorthDirection(double x, double y, double z)
    {
        // Grid axes map to (max - z, x, max - y), the same mapping Split and Evaluate use.
        Vector3 up = CubemapMath.NormalizeToCube(this._max - z, x, this._max - y, this._max);
        Vector3 tangent;
        // Reference point (max >> 1, 0, max >> 1), e.g. (128, 0, 128) for max 256; north is the
        // direction toward it, made perpendicular to up.
        Vector3 north = CubemapMath.NormalizeToCube((double)(this._max >> 1), 0d, (double)(this._max >> 1), this._max);
        north = up.Cross(north.Subtract(up));
        north = north.Cross(up);
        tangent = north.Normalize();
        // When up is parallel to that direction the cross products give zero, and +X is returned
        // instead.
        if (tangent.IsZero)
            tangent = new Vector3(1d, 0d, 0d);

        return tangent;
    }

    /// <inheritdoc />
    public override void Split(double x, double y, double z, double height, out Vector3 position, out Vector3 normal)
    {
        normal = CubemapMath.NormalizeToCube(this._max - z, x, this._max - y, this._max);
        // Position is the normal scaled by radius + height.
        position = normal.Multiply(this._radius + height);
    }

    /// <inheritdoc />
    public override Vector3 Evaluate(double x, double y, double z)
    {
        return CubemapMath.NormalizeToCube(this._max - z, x, this._max - y, this._max);
    }

    protected override IMathModel CreateWithDepth(int depth)
    {
        // Size depth + 1 makes _max equal to depth.
        return new GridProjection(depth + 1, this._radius, this._unit);
    }

    internal GridProjection(int size, double radius, UnitOfMeasure unit)
        : base(size)
    {
        // A null unit defaults to metres for Unit, while the transform receives the unit argument
        // as given.
        UnitOfMeasure actualUnit;
        if (unit == null)
        {
            actualUnit = UnitOfMeasure.Metre;
        }
        else
        {
            actualUnit = unit;
        }

        this._radius = radius;
        this._unit = actualUnit;
        this._max = size - 1;
        this._transform = GeocentricTransform.Create(radius, radius, 0d, unit);
    }
}

internal sealed partial class CompositeProjection : ProjectedGeometry
{
    /// <summary>
    /// Set when the matrix determinant is negative, meaning the matrix mirrors space.
    /// </summary>
    private readonly bool _mirrored;
    private readonly GeocentricTransform _transform;
    private readonly IMathModel _model;
    private readonly Matrix42 _matrix;
    /// <summary>
    /// The inverse and its transpose are computed once, in the constructor.
    /// </summary>
    private readonly Matrix42 _inverted;
    private readonly Matrix42 _normalMatrix;

    public override Axis Kind
    {
        get
        {
            // A mirroring matrix swaps the model's axis: Negative becomes Positive and anything
            // else becomes Negative; without mirroring, anything other than Negative reports
            // Positive.
            if (this._model.Axis != Axis.Negative)
            {
                if (!this._mirrored)
                {
                    return Axis.Positive;
                }

                return Axis.Negative;
            }

            if (!this._mirrored)
            {
                return Axis.Negative;
            }

            return Axis.Positive;
        }
    }

    public override GeocentricTransform Projection
    {
        get
        {
            return this._transform;
        }
    }

    public override UnitOfMeasure Unit
    {
        get
        {
            return this._model.Options;
        }
    }

    /// <inheritdoc />
    public override Vector3 Solve(LatLon coordinates)
    {
        // Solve and Build pass straight to the wrapped model.
        return this._model.Solve(coordinates);
    }

    /// <inheritdoc />
    public override LatLon Build(double x, double y, double z)
    {
        return this._model.Build(x, y, z);
    }

    public override IMathModel Transform(Matrix42 matrix)
    {
        // Wraps the same inner model with the combined matrix, so repeated Transform calls keep
        // one wrapper instead of nesting.
        return new CompositeProjection(this._model, matrix.Multiply(this._matrix));
    }

    protected override IMathModel CreateWithDepth(int depth)
    {
        // Builds the inner model at the new depth, then applies this matrix again.
        return this._model.WithIndex(depth).Transform(this._matrix);
    }

    internal CompositeProjection(IMathModel model, Matrix42 matrix)
        : base(model)
    {
        this._model = model;
        this._matrix = matrix;
        this._inverted = matrix.Inverted;
        this._normalMatrix = this._inverted.Transposed;
        this._mirrored = matrix.Determinant < 0d;
        GeocentricTransform frame;
        // The frame is transformed only when the model has one; otherwise Projection stays null.
        if ((frame = model.Frame) != null)
        {
            frame = frame.Transform(matrix);
        }

        this._transform = frame;
    }
}

internal static class MathModelExtensions
{
    /// <summary>
    /// Bounding sphere of a layer: the center is the mean of each face's midpoint at height 0, and
    /// the radius is the largest distance from it to a 3 by 3 grid of points per face sampled at
    /// both minimum and maximum height. One face gives 18 samples.
    /// </summary>
    [HotPath]
    public static Bounds3 Statistics(this IMathModel model, double minimum = 0d, double maximum = 0d)
    {
        RasterGridPosition layer = model.Layer;
        Vector3 center = Vector3.Zero;
        double radius;
        int count = 0;
        // Faces run from PrimaryFace through SecondaryFace inclusive, so count is their number.
        for (Orientation face = layer.PrimaryFace; face <= layer.SecondaryFace; face++)
        {
            Vector3 sample = SampleDirection(model, CubemapMath.IntFaceToCubeCoord(layer.X / 2, layer.Y / 2, face, layer.Extent), 0d);
            center = center.Add(sample);
            count++;
        }

        center = center.Divide((double)count);
        radius = 0d;
        for (Orientation face = layer.PrimaryFace; face <= layer.SecondaryFace; face++)
        {
            for (int row = 0; row <= 2; row++)
            {
                for (int column = 0; column <= 2; column++)
                {
                    // 0.5 * size * column gives 0, half and full extent for column 0, 1 and 2, and
                    // likewise for row.
                    Vector3 point = SampleAt(model, CubemapMath.FaceToCubeCoord(0.5 * layer.X * column, 0.5 * layer.Y * row, face, layer.Extent), minimum);
                    radius = MathUtil.Max(radius, point.Subtract(center).Length);
                    point = SampleAt(model, CubemapMath.FaceToCubeCoord(0.5 * layer.X * column, 0.5 * layer.Y * row, face, layer.Extent), maximum);
                    radius = MathUtil.Max(radius, point.Subtract(center).Length);
                }
            }
        }

        return new Bounds3(center, radius);
    }

    [HotPath]
    public static Bounds3 MeasureExtent(this IMathModel model, VerticalRange range, UnitOfMeasure unit = null)
    {
        // Converts the range into the model's units only when a unit is given. Max and Min go in
        // as minimum and maximum; both are only sampled for the largest radius, so their order
        // does not change the result.
        VerticalRange scaled = unit == null ? range : range.ScaleByUnits(unit, model.Options);
        return Statistics(model, scaled.Max, scaled.Min);
    }

    [HotPath]
    public static double ProjectPoint(this IMathModel model, Vector3 position, out Vector3 textureCoord)
    {
        return model.Solve(position.X, position.Y, position.Z, out textureCoord);
    }

    [HotPath]
    public static Matrix3 Frame(this IMathModel model, Vector3 position)
    {
        return FrameAt(model, position.X, position.Y, position.Z);
    }

    [HotPath]
    public static Matrix3 FrameAt(this IMathModel model, double x, double y, double z)
    {
        // up from Evaluate and north from NorthDirection need not be perpendicular; east = up ×
        // north followed by north = east × up gives an orthogonal set.
        Vector3 up = model.Evaluate(x, y, z);
        Vector3 north = model.NorthDirection(x, y, z);
        Vector3 east = up.Cross(north);
        north = east.Cross(up);
        return Matrix3.FromAxes(east, up, north, 3);
    }

    [HotPath]
    public static Vector3 ComputeDistortion(this IMathModel model, Vector3 position)
    {
        // Returns the model's north direction unchanged.
        return model.NorthDirection(position.X, position.Y, position.Z);
    }

    [HotPath]
    public static Vector3 SampleDirection(this IMathModel model, Edge coord, double height = 0d)
    {
        // Edge components are converted to double; the normal from Split is discarded.
        return Sample(model, (double)coord.X, (double)coord.Y, (double)coord.Z, height);
    }

    [HotPath]
    public static Vector3 SampleAt(this IMathModel model, Vector3 coord, double height = 0d)
    {
        return Sample(model, coord.X, coord.Y, coord.Z, height);
    }

    [HotPath]
    public static Vector3 Sample(this IMathModel model, double x, double y, double z, double height = 0d)
    {
        Vector3 position, normal;
        model.Split(x, y, z, height, out position, out normal);
        return position;
    }

    [HotPath]
    public static void SamplePairAt(this IMathModel model, Edge coord, double height, out Vector3 position, out Vector3 normal)
    {
        model.Split(coord.X, coord.Y, coord.Z, height, out position, out normal);
    }

    [HotPath]
    public static void SamplePair(this IMathModel model, Vector3 coord, double height, out Vector3 position, out Vector3 normal)
    {
        model.Split(coord.X, coord.Y, coord.Z, height, out position, out normal);
    }

    [HotPath]
    public static Vector3 DirectionAt(this IMathModel model, Edge coord)
    {
        return model.Evaluate(coord.X, coord.Y, coord.Z);
    }

    [HotPath]
    public static Vector3 Normal(this IMathModel model, Vector3 coord)
    {
        return model.Evaluate(coord.X, coord.Y, coord.Z);
    }
}
