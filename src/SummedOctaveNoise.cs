/// <summary>
/// Sums Octaves samples of the inner noise. After each sample the weight is multiplied by Amplitude
/// and the coordinates by Frequency, so octave k is sampled at the position times Frequency^k with
/// weight Amplitude^k. The class adds no fields, so it serializes exactly as the base class does.
/// </summary>
internal sealed class SummedOctaveNoise : OctaveNoiseBase
{
    public override ConfigValue ToConfigValue() => ScalarFunctionSchema.Holder.GetInstance().MultiSumType.AsConfigValue()
        .NewInstance().SetConfigured("noise", (IFactory)Noise).SetLong("octaves", Octaves)
        .SetNumber("amplitude", Amplitude).SetNumber("frequency", Frequency).Resolve(this);

    public override double Evaluate(double x, double y, double z)
    {
        var sum = 0.0;
        double weight = 1;
        // Octaves of zero or less return 0. Example: 2 octaves with amplitude 0.5 and frequency 2
        // give n(p) + 0.5 * n(2p).
        for (var i = Octaves; i > 0; i--)
        {
            sum += ((INumericValue<double>)Noise).ExecuteFunction(x, y, z) * weight;
            weight *= Amplitude;
            x *= Frequency;
            y *= Frequency;
            z *= Frequency;
        }

        return sum;
    }

    public override bool Equals(IValueMarker other)
    {
        // The type check keeps a RidgedMultiNoise with the same base fields from comparing equal
        // to this node.
        if (!(other is SummedOctaveNoise)) return false;
        return base.Equals(other);
    }

    [Constructor]
    public SummedOctaveNoise() : base(MultiSumTypeInfo)
    {
    }

    internal SummedOctaveNoise(int octaves, double amplitude, double frequency, IScalarFunction noise) : base(MultiSumTypeInfo, octaves, amplitude, frequency, noise)
    {
    }

    public static readonly ReadContext MultiSumTypeInfo = new ComponentFormatOf<SummedOctaveNoise>("ScalarFunction_Multi_Sum", 78);
}
