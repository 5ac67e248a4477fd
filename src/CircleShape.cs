/*
 * A circle whose signed offset is the distance from the center minus the radius. The offset is
 * negative inside and positive outside. The center is its only vertex, so OffsetDetailed names
 * vertex 0 with full weight on every call. Encode and Decode store the center and then the radius.
 * Scaled, Transform and Extrude each return a new circle with a changed radius, a moved center or
 * both.
 */
using System;

/// <summary>Circle</summary>
sealed class CircleShape : ShapeBase
{
    public override ConfigValue ToConfig()
    {
        return ShapeCodec.Holder.Get().CircleShape.Create().NewInstance().SetChild("center", Converter.Instance.ToValue(center)).SetNumber("radius", radius).SetChild("georef", ShapeCodec.WriteGeoref(Space)).SetChild("metadata", ShapeCodec.WriteMetadata(Filter)).Resolve(this);
    }

    public override Rect2d Bounds
    {
        get
        {
            // The square that just encloses the circle.
            return Rect2d.FromCorners(center.X - radius, center.Y - radius, center.X + radius, center.Y + radius);
        }
    }

    public override Rect2d DefaultBounds
    {
        get
        {
            // A zero-size rectangle at the center.
            return Rect2d.FromOriginAndSize(center.X, center.Y, 0, 0);
        }
    }

    public override int VertexCount
    {
        get
        {
            return 1;
        }
    }

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        center = Point2.Serializer.Read(stream);
        radius = stream.ReadDouble();
        return this;
    }

    public override double Offset(double x, double y, double maxDistance = double.MaxValue)
    {
        x -= center.X;
        y -= center.Y;
        // Example: center (0,0), radius 5. Point (3,4) gives 5 - 5 = 0, on the circle, and point
        // (0,0) gives -5.
        return MathUtil.Sqrt(x * x + y * y) - radius;
    }

    public override double OffsetDetailed(double x, double y, out Edge edge, out Vector3 weights, double maxDistance = double.MaxValue)
    {
        edge = new Edge(0, 0, 0);
        weights = new Vector3(1, 0, 0);
        // Offset does not use maxDistance, so passing MaxValue here changes nothing.
        return Offset(x, y, double.MaxValue);
    }

    public override IVectorShape Scaled(double radiusSpecificMargin)
    {
        // A zero margin returns the same instance. Otherwise the margin is subtracted from the
        // radius, so margin 1 on radius 5 gives 4, and a negative margin makes the circle larger.
        if (radiusSpecificMargin == 0.0)
            return this;

        return new CircleShape(center, radius - radiusSpecificMargin, Space, Filter);
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        Point2.Serializer.Write(stream, center);
        stream.WriteDouble(radius);
    }

    public override IVectorShape Transform(Matrix3 matrix)
    {
        if (matrix.Matches(Matrix3.Identity)) return this;
        else return new CircleShape(matrix.Apply(center, 1d), radius * TransformShape.ScaleFactor(matrix), StrokeColor, FillBrush);
    }

    public override IVectorShape Extrude(CoordinateTransformation operation, double tolerance = 0.0, GeocentricTransform geocentric = null, Corner corner = Corner.None)
    {
        CoordinateTransformation resolved;
        if ((resolved = this.ResolveOperation(operation, geocentric)) == null) return null; Point2 origin;
        // If the operation does not resolve or the center maps to an invalid point, the result is
        // null.
        if ((origin = PointExtensions.Transform(resolved, center)).IsInvalid) return null; double value;
        return new CircleShape(origin, value = resolved.Scale(radius), resolved.TargetCrs, Filter);
    }

    public override Point2 VertexAt(int index)
    {
        return center;
    }

    protected override IVectorShape TransformByFace(CoordinateSystem space)
    {
        return new CircleShape(center, radius, space, FillBrush);
    }

    protected override IVectorShape TransformByLabel(ArrayReader filter)
    {
        return new CircleShape(center, radius, StrokeColor, filter);
    }

    /// <summary>Constructs a new instance</summary>
    [Constructor]
    public CircleShape()
        : base(Descriptor, null, null)
    {
    }

    /// <summary>Constructs a new instance</summary>
    internal CircleShape(Point2 value, double y, CoordinateSystem space, ArrayReader filter)
        : base(Descriptor, space, filter)
    {
        center = value;
        // The parameter named y is the radius.
        radius = y;
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<CircleShape>("Shape_Circle", 106);

    Point2 center;

    double radius;
}
