/// <summary>
/// Blends between an array of scalar functions, choosing among them by the value of an index
/// function at each point. Evaluate rounds the index to the nearest entry and gathers four
/// neighbouring entries clamped to the array bounds. It then interpolates them cubically by the
/// fractional remainder. Indices far outside the array map straight to the first or last entry.
/// _length caches the last valid index and is recomputed wherever _noise is set.
/// </summary>
internal sealed class SelectFunction : ScalarNodeBase
{
    public static readonly ReadContext SelectKind =
        new ComponentFormatOf<SelectFunction>("ScalarFunction_Select", 82);

    private IScalarFunction _index;
    /// <summary>
    /// _length is _noise.Length - 1, the highest valid index, not the count.
    /// </summary>
    private int _length;
    private IScalarFunction[] _noise;

    public override ConfigValue ToConfigValue()
    {
        var config = ScalarFunctionSchema.Holder.GetInstance().SelectType
            .CreateValue()
            .NewInstance()
            .SetConfigured("index", (IFactory)_index);
        ConfigList list = config.GetChild("noise", false).NewInstance().Elements;

        foreach (IScalarFunction noise in _noise)
            list.AddItem().CopyFrom(noise.ToConfig());

        return config.Resolve(this);
    }

    public override double Evaluate(double x, double y, double z)
    {
        double position = ((INumericValue<double>)_index).ComputeValue(x, y, z);
        // The rounded index nearest selects the central entry. fraction = position - nearest lies in [-0.5, 0.5].
        double nearest = MathUtil.Round(position);

        // Indices well below the range skip interpolation; for example, position = -2.3 rounds to
        // -2 and returns _noise[0].
        if (nearest <= -2.0)
            return ((INumericValue<double>)_noise[0]).ComputeValue(x, y, z);
        // Above the range the last entry is returned; with _length = 3, position = 4.2 rounds to 4
        // and returns _noise[3].
        if (nearest > _length)
            return ((INumericValue<double>)_noise[_length]).ComputeValue(x, y, z);

        double fraction = position - nearest;

        // The neighbour indices are clamped to [0, _length]. For example, nearest = 0 with _length = 3
        // gives the indices 0, 0, 1, 2.
        double i0 = MathUtil.Clamp(nearest - 1.0, 0.0, _length);
        double i1 = MathUtil.Clamp(nearest, 0.0, _length);
        double i2 = MathUtil.Clamp(nearest + 1.0, 0.0, _length);
        double i3 = MathUtil.Clamp(nearest + 2.0, 0.0, _length);

        double q0 = ((INumericValue<double>)_noise[(int)i0]).ComputeValue(x, y, z);
        // When clamping makes two indices equal, the earlier result is reused, so each distinct
        // entry is evaluated at most once per call.
        double q1 = (i1 == i0 ? q0 : ((INumericValue<double>)_noise[(int)i1]).ComputeValue(x, y, z));
        double q2 = (i2 == i1 ? q1 : ((INumericValue<double>)_noise[(int)i2]).ComputeValue(x, y, z));
        double q3 = (i3 == i2 ? q2 : ((INumericValue<double>)_noise[(int)i3]).ComputeValue(x, y, z));

        return MathUtil.CubicInterpolate(q0, q1, q2, q3, fraction);
    }

    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        base.Decode(version, reader);
        _index = (IScalarFunction)reader.ReadObject();
        _noise = ArrayCodec<IScalarFunction>.ReadArray(reader);
        // _length is derived and never stored, so it must be rebuilt after the array is read.
        _length = _noise.Length - 1;
        return this;
    }

    public override bool Equals(IValueMarker other)
    {
        var that = (other as SelectFunction);
        if (that == null)
            return false;
        if (!_index.Equals((IValueMarker)that._index))
            return false;
        // Lengths are compared before the loop so that that._noise is never indexed past its end.
        if (_noise.Length != that._noise.Length)
            return false;

        for (int n = 0; n < _noise.Length; n++)
            if (!_noise[n].Equals((IValueMarker)that._noise[n]))
                return false;

        return true;
    }

    public override void Encode(int version, BinaryStream2 writer)
    {
        base.Encode(version, writer);
        writer.WriteObject(_index);
        ArrayCodec<IScalarFunction>.WriteArray(writer, _noise);
    }

    [Constructor]
    public SelectFunction() : base(SelectKind)
    {
    }

    internal SelectFunction(
        IScalarFunction index,
        IScalarFunction[] noise) : base(SelectKind)
    {
        _index = index;
        _noise = noise;
        _length = noise.Length - 1;
    }
}
