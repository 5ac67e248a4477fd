/// <summary>
/// Remaps a child scalar function through a curve. The child's value is normalized from the range
/// [_min, _max] to [0, 1], scaled by the curve's Dimension and passed to _curve.Evaluate. _normal
/// caches 1 / (_max - _min); it is never serialized or compared, and both the constructor and
/// Decode recompute it.
/// </summary>
internal sealed class SplineFunction : ScalarFunctionBaseGeneric<IScalarFunction>
{
    public static readonly ReadContext SplineKind =
        new ComponentFormatOf<SplineFunction>("ScalarFunction_Spline", 83);

    private IVectorLike _curve;
    private double _max;
    private double _min;
    private double _normal;

    public override ConfigValue ToConfigValue()
    {
        return ScalarFunctionSchema.Holder.GetInstance().SplineType
            .CreateValue()
            .NewInstance()
            .SetConfigured("noise", (IFactory)Noise)
            .SetChild("curve", CurveBase.Registry.ToValue(_curve))
            .SetNumber("minimum", _min)
            .SetNumber("maximum", _max)
            .Resolve(this);
    }

    public override double Evaluate(double x, double y, double z)
    {
        double noise = ((INumericValue<double>)Noise).ComputeValue(x, y, z);

        // For example, _min = -1 and _max = 1 give _normal = 0.5, so a child value of 0 maps to
        // 0.5 and a value of 1 maps to 1 before the Dimension scaling.
        noise = (noise - _min) * _normal;
        noise *= _curve.Dimension;

        return _curve.Evaluate(noise);
    }

    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        base.Decode(version, reader);
        _curve = (IVectorLike)reader.ReadObject();
        // The field order must mirror Encode: curve, then minimum, then maximum.
        _min = reader.ReadDouble();
        _max = reader.ReadDouble();
        _normal = 1.0 / (_max - _min);
        return this;
    }

    public override bool Equals(IValueMarker other)
    {
        var that = (other as SplineFunction);
        if (that == null)
            return false;
        if (_min != that._min)
            return false;
        if (_max != that._max)
            return false;
        if (!_curve.Equals(that._curve))
            return false;
        return base.Equals(other);
    }

    public override void Encode(int version, BinaryStream2 writer)
    {
        base.Encode(version, writer);
        writer.WriteObject(_curve);
        writer.WriteDouble(_min);
        writer.WriteDouble(_max);
    }

    [Constructor]
    public SplineFunction() : base(SplineKind)
    {
    }

    internal SplineFunction(
        IScalarFunction noise,
        IVectorLike curve,
        double minimum,
        double maximum) : base(SplineKind, noise)
    {
        _curve = curve;
        _min = minimum;
        _max = maximum;
        // This must stay in step with the same computation in Decode.
        _normal = 1.0 / (maximum - minimum);
    }
}
