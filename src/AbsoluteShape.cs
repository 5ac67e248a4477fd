/// <summary>Absolute shape</summary>
sealed class AbsoluteShape : HeightmapDecorator
{
    public override ConfigValue ToConfig()
    {
        // Exports the wrapped shape under the "shape" key, so the configuration nests the inner
        // shape's own output.
        return ShapeCodec.Holder.Get().AbsoluteShape.Create().NewInstance().SetConfigured("shape", (IFactory)inner).Resolve(this);
    }

    /// <summary>
    /// Offset folds every distance to be non-negative, so the shape has no inside to orient and
    /// reports a winding sign of 0.
    /// </summary>
    public override int WindingSign
    {
        get
        {
            return 0;
        }
    }

    public override int TriangleCount
    {
        get
        {
            return 0;
        }
    }

    public override Alignment Kind
    {
        get
        {
            Alignment result;
            // After the absolute value, a Signed inner mode becomes Unsigned and Inverse becomes
            // Unknown. Any other mode passes through unchanged.
            switch (result = inner.Mode)
            {
                case Alignment.Signed:
                    return Alignment.Unsigned;
                case Alignment.Inverse:
                    return Alignment.Unknown;
            }
            return result;
        }
    }

    public override IVectorShape ToAbsolute()
    {
        // The shape is already absolute, so a second call returns this wrapper and does not nest
        // another one.
        return this;
    }

    public override IVectorShape Simplify()
    {
        IVectorShape simplified;
        // If the inner shape simplifies to itself, the wrapper is kept. Otherwise the simplified
        // result is wrapped again through its own ToAbsolute.
        if ((simplified = inner.Simplify()) == inner) return this;
        return simplified.ToAbsolute();
    }

    public override double Offset(double x, double y, double maxDistance = double.MaxValue)
    {
        // Negative (inside) distances turn positive, for example an inner -2.5 becomes 2.5.
        return MathUtil.Abs(inner.Offset(x, y, maxDistance));
    }

    public override double OffsetDetailed(double x, double y, out Edge edge, out Vector3 weights, double maxDistance = double.MaxValue)
    {
        // Edge and weights come unchanged from the inner call, and only the distance is folded.
        return MathUtil.Abs(inner.OffsetDetailed(x, y, out edge, out weights, maxDistance));
    }

    public override IVectorShape Transform(Matrix3 matrix)
    {
        if (matrix.Matches(Matrix3.Identity)) return this;
        else return inner.Transform(matrix).ToAbsolute();
    }

    public override IVectorShape Extrude(CoordinateTransformation operation, double tolerance = 0.0, GeocentricTransform geocentric = null, Corner corner = Corner.None)
    {
        IVectorShape extruded;
        // A null inner extrusion passes through as null and is not wrapped.
        if ((extruded = ((IVectorTransforms)inner).Extrude(operation, tolerance, geocentric, corner)) == null) return null;
        return extruded.ToAbsolute();
    }

    protected override IVectorShape Transform(IVectorShape value)
    {
        return new AbsoluteShape(value);
    }

    /// <summary>Constructs a new instance</summary>
    [Constructor]
    public AbsoluteShape()
        : base(Descriptor, null)
    {
    }

    /// <summary>Constructs a new instance</summary>
    internal AbsoluteShape(IVectorShape value)
        : base(Descriptor, value)
    {
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<AbsoluteShape>("Shape_Absolute", 103);
}
