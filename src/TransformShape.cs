using System;

/// <summary>
/// Matrix shape: the inner shape mapped by a matrix. Distances are measured at the point mapped
/// back through the inverse and scaled by the matrix's scale factor.
/// </summary>
sealed class TransformShape : HeightmapDecorator
{
    private Matrix3 matrix;
    private Matrix3 inverse;
    private double scale;

    /// <summary>How much the matrix scales lengths: the square root of its linear part's area factor.</summary>
    public static double ScaleFactor(Matrix3 matrix)
    {
        return Math.Sqrt(Math.Abs(matrix.M00 * matrix.M11 - matrix.M01 * matrix.M10));
    }

    public override ConfigValue ToConfig()
    {
        return ShapeCodec.Holder.Get().MatrixShape.Create().NewInstance().SetConfigured("shape", (IFactory)inner).SetChild("matrix", MatrixCodec.Default.ToValue(matrix)).Resolve(this);
    }

    public override Rect2d Bounds
    {
        get
        {
            Rect2d bounds = inner.Origin;
            if (bounds.IsEmpty || bounds.Equals(Rect2d.Unbounded))
                return bounds;
            return Rect2d.Inverted.Expand(matrix.TransformPoint(bounds.MinX, bounds.MinY, 1.0)).Expand(matrix.TransformPoint(bounds.MaxX, bounds.MinY, 1.0))
                .Expand(matrix.TransformPoint(bounds.MinX, bounds.MaxY, 1.0)).Expand(matrix.TransformPoint(bounds.MaxX, bounds.MaxY, 1.0));
        }
    }

    public override double Offset(double x, double y, double maxDistance = double.MaxValue)
    {
        Point2 p = inverse.TransformPoint(x, y, 1.0);
        return inner.Offset(p.X, p.Y, maxDistance / scale) * scale;
    }

    public override double OffsetDetailed(double x, double y, out Edge edge, out Vector3 weights, double maxDistance = double.MaxValue)
    {
        Point2 p = inverse.TransformPoint(x, y, 1.0);
        return inner.OffsetDetailed(p.X, p.Y, out edge, out weights, maxDistance / scale) * scale;
    }

    public override Point2 VertexAt(int index)
    {
        return matrix.Apply(inner.VertexAt(index), 1.0);
    }

    /// <summary>A further matrix is folded into this one.</summary>
    public override IVectorShape Transform(Matrix3 other)
    {
        if (other.NearlyEquals(Matrix3.Identity))
            return this;
        return new TransformShape(inner, other.Multiply(matrix));
    }

    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        base.Decode(version, stream);
        SetMatrix(new Matrix3(stream.ReadDouble(), stream.ReadDouble(), stream.ReadDouble(), stream.ReadDouble(), stream.ReadDouble(), stream.ReadDouble(), stream.ReadDouble(), stream.ReadDouble(), stream.ReadDouble()));
        return this;
    }

    public override void Encode(int version, BinaryStream2 stream)
    {
        base.Encode(version, stream);
        stream.WriteDouble(matrix.M00); stream.WriteDouble(matrix.M01); stream.WriteDouble(matrix.M02);
        stream.WriteDouble(matrix.M10); stream.WriteDouble(matrix.M11); stream.WriteDouble(matrix.M12);
        stream.WriteDouble(matrix.M20); stream.WriteDouble(matrix.M21); stream.WriteDouble(matrix.M22);
    }

    protected override IVectorShape Transform(IVectorShape value)
    {
        return new TransformShape(value, matrix);
    }

    private void SetMatrix(Matrix3 value)
    {
        matrix = value;
        inverse = value.Inverse;
        scale = ScaleFactor(value);
    }

    [Constructor]
    public TransformShape()
        : base(Descriptor, null)
    {
        SetMatrix(Matrix3.Identity);
    }

    internal TransformShape(IVectorShape value, Matrix3 matrix)
        : base(Descriptor, value)
    {
        SetMatrix(matrix);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<TransformShape>("Shape_Matrix", 113);
}
