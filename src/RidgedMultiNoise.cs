/// <summary>
/// Builds ridged multifractal noise from an inner function. Each octave takes the absolute sample,
/// subtracts it from offset and squares the result, so samples near zero become peaks. From the
/// second octave on, the previous octave's signal times gain, clamped to [0, 1], weights the new
/// signal. Each later octave scales the amplitude by Amplitude and the coordinates by Frequency.
/// Offset and gain are serialized after the base fields, offset first.
/// </summary>
internal sealed class RidgedMultiNoise : OctaveNoiseBase
{
    private double _gain;
    private double _offset;

    public override ConfigValue ToConfigValue() => ScalarFunctionSchema.Holder.GetInstance().MultiRidgedType.AsConfigValue()
        .NewInstance().SetConfigured("noise", (IFactory)Noise).SetLong("octaves", Octaves)
        .SetNumber("amplitude", Amplitude).SetNumber("frequency", Frequency).SetNumber("offset", _offset)
        .SetNumber("gain", _gain).Resolve(this);

    public override double Evaluate(double x, double y, double z)
    {
        var signal = ((INumericValue<double>)Noise).ExecuteFunction(x, y, z);
        if (signal < 0.0) signal = -signal;
        // Example: sample -0.3 with offset 1 becomes 0.3, then 0.7, then 0.49 after squaring.
        signal = _offset - signal;
        signal *= signal;
        // The first octave is added unweighted at amplitude 1; with Octaves of 1 or less the loop
        // does not run and this is the whole result.
        var result = signal;
        var octaveAmplitude = 1d;
        for (var octave = Octaves - 1; octave > 0; octave--)
        {
            octaveAmplitude *= Amplitude;
            x *= Frequency;
            y *= Frequency;
            z *= Frequency;
            // The weight comes from the previous octave's signal, which is already weighted. For
            // example, signal 0.6 with gain 2 gives 1.2, clamped to 1.
            var weight = signal * _gain;
            if (weight > 1.0)
                weight = 1;
            else if (weight < 0.0) weight = 0;
            signal = ((INumericValue<double>)Noise).ExecuteFunction(x, y, z);
            if (signal < 0.0) signal = -signal;
            signal = _offset - signal;
            signal *= signal;
            signal *= weight;
            result += signal * octaveAmplitude;
        }

        return result;
    }

    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        base.Decode(version, reader);
        _offset = reader.ReadDouble();
        _gain = reader.ReadDouble();
        return this;
    }

    public override bool Equals(IValueMarker other)
    {
        if (!(other is RidgedMultiNoise ridgedMultiNoise)) return false;
        if (_gain != ridgedMultiNoise._gain) return false;
        if (_offset != ridgedMultiNoise._offset) return false;
        return base.Equals(other);
    }

    public override void Encode(int version, BinaryStream2 writer)
    {
        base.Encode(version, writer);
        writer.WriteDouble(_offset);
        writer.WriteDouble(_gain);
    }

    [Constructor]
    public RidgedMultiNoise() : base(MultiRidgedTypeInfo)
    {
    }

    internal RidgedMultiNoise(int octaves, double amplitude, double frequency, double gain, double offset, IScalarFunction noise) : base(MultiRidgedTypeInfo, octaves, amplitude, frequency, noise)
    {
        _gain = gain;
        _offset = offset;
    }

    public static readonly ReadContext MultiRidgedTypeInfo = new ComponentFormatOf<RidgedMultiNoise>("ScalarFunction_Multi_Ridged", 77);
}
