/*
 * An unbounded checkerboard of square cells. Its signed offset has magnitude equal to the distance
 * to the nearest cell edge. The sign is positive where column and row have the same parity and
 * negative where they differ. Cell size and grid origin are the only state, and Encode and Decode
 * store them in that order. Transform and Extrude build a new board with a scaled size and a moved
 * origin.
 */
using System;
using System.Linq;

/// <summary>Checker Board</summary>
sealed class CheckerBoardShape : ShapeBase
{
    public override ConfigValue ToConfig()
    {
        return ShapeCodec.Holder.Get().CheckerboardShape.Create().NewInstance().SetNumber("size", size).SetChild("offset", Converter.Instance.ToValue(offset)).SetChild("georef", ShapeCodec.WriteGeoref(Space)).SetChild("metadata", ShapeCodec.WriteMetadata(Filter)).Resolve(this);
    }

    public override Rect2d Bounds
    {
        get
        {
            return Rect2d.Unbounded;
        }
    }

    public override Rect2d DefaultBounds
    {
        get
        {
            return Rect2d.Inverted;
        }
    }

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        size = stream.ReadDouble();
        offset = Point2.Serializer.Read(stream);
        return this;
    }

    public override double Offset(double x, double y, double maxDistance = double.MaxValue)
    {
        // Shifting by the origin and dividing by size gives cell units. Flooring gives the column
        // and row, and the subtraction below leaves a fraction from 0 to 1 inside the cell.
        long column = MathUtil.FloorToLong(x = (x - offset.X) / size);
        long row = MathUtil.FloorToLong(y = (y - offset.Y) / size);
        x -= (double)column;
        y -= (double)row;
        // Example: size 2, origin (0,0) and point (3, 0.5) give column 1 with fraction 0.5 and row
        // 0 with fraction 0.25. The smallest gap is 0.25, and the odd parity gives 0.25 × -2 =
        // -0.5.
        return MathUtil.Min(MathUtil.Min(x, 1.0 - x), MathUtil.Min(y, 1.0 - y)) * ((((column ^ row) & 1L) == 0L) ? size : -size);
    }

    public override double OffsetDetailed(double x, double y, out Edge edge, out Vector3 weights, double maxDistance = double.MaxValue)
    {
        // A checkerboard exposes no vertices, so the edge is empty and the weights are zero.
        edge = Edge.Empty;
        weights = Vector3.Zero;
        return this.Offset(x, y, maxDistance);
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        stream.WriteDouble(size);
        Point2.Serializer.Write(stream, offset);
    }

    public override IVectorShape Transform(Matrix3 matrix)
    {
        if (matrix.Matches(Matrix3.Identity)) return this;
        else return new CheckerBoardShape(size * TransformShape.ScaleFactor(matrix), matrix.Apply(offset, 1d), StrokeColor, FillBrush);
    }

    public override IVectorShape Extrude(CoordinateTransformation operation, double tolerance = 0.0, GeocentricTransform geocentric = null, Corner corner = Corner.None)
    {
        CoordinateTransformation resolved;
        // If the operation cannot be resolved, the result is null.
        if ((resolved = this.ResolveOperation(operation, geocentric)) == null) return null;
        Point2 origin = PointExtensions.Transform(resolved, offset);
        double value = resolved.Scale(size);
        // An origin that maps to an invalid point gives null, and the scaled size is then
        // discarded.
        if (origin.IsInvalid) return null;
        return new CheckerBoardShape(value, origin, resolved.TargetCrs, Filter);
    }

    protected override IVectorShape TransformByFace(CoordinateSystem space)
    {
        return new CheckerBoardShape(size, offset, space, FillBrush);
    }

    protected override IVectorShape TransformByLabel(ArrayReader filter)
    {
        return new CheckerBoardShape(size, offset, StrokeColor, filter);
    }

    /// <summary>Constructs a new instance</summary>
    [Constructor]
    public CheckerBoardShape()
        : base(Descriptor, null, null)
    {
    }

    /// <summary>Constructs a new instance</summary>
    internal CheckerBoardShape(double value, Point2 origin, CoordinateSystem space, ArrayReader filter)
        : base(Descriptor, space, filter)
    {
        size = value;
        offset = origin;
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<CheckerBoardShape>("Shape_CheckerBoard", 105);

    double size;

    Point2 offset;
}
