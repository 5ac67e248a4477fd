/// <summary>
/// Wraps a child scalar function and swaps its non-finite results for three configured constants:
/// negative infinity becomes _neg, positive infinity becomes _pos and NaN becomes _nan. Every
/// finite value passes through unchanged. After the base class has handled the child, the three
/// constants travel in the same nan, neg, pos order through the config form, the binary stream and
/// equality.
/// </summary>
internal sealed class NanFunction : ScalarFunctionBaseGeneric<IScalarFunction>
{
    public static readonly ReadContext NanKind =
        new ComponentFormatOf<NanFunction>("ScalarFunction_Nan", 79);

    private double _nan;
    private double _neg;
    private double _pos;

    public override ConfigValue ToConfigValue()
    {
        return ScalarFunctionSchema.Holder.GetInstance().NanType
            .CreateValue()
            .NewInstance()
            .SetConfigured("noise", (IFactory)Noise)
            .SetNumber("nan", _nan)
            .SetNumber("neg", _neg)
            .SetNumber("pos", _pos)
            .Resolve(this);
    }

    public override double Evaluate(
        double x, double y, double z)
    {
        double value = ((INumericValue<double>)Noise).ComputeValue(x, y, z);

        // The three cases cannot overlap, so the order of the checks does not change the result;
        // for example, a child value of negative infinity returns _neg.
        if (MathUtil.IsNegativeInfinity(value))
            return _neg;
        if (MathUtil.IsPositiveInfinity(value))
            return _pos;
        if (MathUtil.IsNaN(value))
            return _nan;
        return value;
    }

    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        base.Decode(version, reader);
        // These reads must follow the order Encode writes the values, nan then neg then pos, after
        // the base fields.
        _nan = reader.ReadDouble();
        _neg = reader.ReadDouble();
        _pos = reader.ReadDouble();
        return this;
    }

    public override bool Equals(IValueMarker other)
    {
        var that = (other as NanFunction);
        if (that == null)
            return false;
        if (_nan != that._nan)
            return false;
        if (_neg != that._neg)
            return false;
        if (_pos != that._pos)
            return false;
        return base.Equals(other);
    }

    public override void Encode(int version, BinaryStream2 writer)
    {
        base.Encode(version, writer);
        writer.WriteDouble(_nan);
        writer.WriteDouble(_neg);
        writer.WriteDouble(_pos);
    }

    [Constructor]
    public NanFunction() : base(NanKind)
    {
    }

    internal NanFunction(
        IScalarFunction noise,
        double nan, double neg, double pos) : base(NanKind, noise)
    {
        _nan = nan;
        _neg = neg;
        _pos = pos;
    }
}
