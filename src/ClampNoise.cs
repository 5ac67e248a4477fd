/// <summary>
/// Wraps another scalar function and limits its output to the range [minimum, maximum]. A value
/// below minimum returns minimum, a value above maximum returns maximum, and anything else passes
/// through unchanged, including NaN, because both comparisons fail for it. The minimum test runs
/// first, so with minimum above maximum, low values get minimum and high values get maximum.
/// Serialization writes the wrapped node through the base class first, then both bounds as a single
/// interval, and Decode reads them back in that order. Equality checks both bounds exactly before
/// deferring to the base comparison of the wrapped node.
/// </summary>
internal sealed class ClampNoise : ScalarFunctionBaseGeneric<IScalarFunction>
{
    private double _maximum;
    private double _minimum;

    public override ConfigValue ToConfigValue() => ScalarFunctionSchema.Holder.GetInstance().ClampType.AsConfigValue().NewInstance()
        .SetConfigured("noise", (IFactory)Noise).SetNumber("minimum", _minimum).SetNumber("maximum", _maximum)
        .Resolve(this);

    public override double Evaluate(double x, double y, double z)
    {
        var value = ((INumericValue<double>)Noise).ExecuteFunction(x, y, z);
        if (value < _minimum) return _minimum;
        if (value > _maximum) return _maximum;
        return value;
    }

    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        base.Decode(version, reader);
        var value = Interval.Codec.Read(reader);
        _minimum = value.Minimum;
        _maximum = value.Maximum;
        return this;
    }

    public override bool Equals(IValueMarker other)
    {
        if (!(other is ClampNoise clamp)) return false;
        if (_maximum != clamp._maximum) return false;
        if (_minimum != clamp._minimum) return false;
        return base.Equals(other);
    }

    public override void Encode(int version, BinaryStream2 writer)
    {
        base.Encode(version, writer);
        Interval.Codec.Write(writer, Interval.Create(_minimum, _maximum));
    }

    [Constructor]
    public ClampNoise() : base(ClampTypeInfo)
    {
    }

    internal ClampNoise(IScalarFunction noise, double minimum, double maximum) : base(ClampTypeInfo, noise)
    {
        _minimum = minimum;
        _maximum = maximum;
    }

    public static readonly ReadContext ClampTypeInfo = new ComponentFormatOf<ClampNoise>("ScalarFunction_Clamp", 75);
}
