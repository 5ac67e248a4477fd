/// <summary>
/// Holds the shared state for fractal octave sums over an inner noise: an octave count, a
/// per-octave amplitude multiplier and a per-octave frequency multiplier. The stream layout is the
/// inner node, then Octaves as an Int32, then Amplitude and Frequency as doubles; Decode mirrors
/// that order, and subclasses append their own fields after these. Equality here accepts any
/// OctaveNoiseBase subclass, so both shown subclasses check their own type before calling it.
/// </summary>
internal abstract class OctaveNoiseBase : ScalarFunctionBaseGeneric<IScalarFunction>
{
    protected double Amplitude;
    protected double Frequency;
    protected int Octaves;

    public override ISerializable Decode(int version, BinaryStream2 reader)
    {
        base.Decode(version, reader);
        Octaves = reader.ReadInt32();
        Amplitude = reader.ReadDouble();
        Frequency = reader.ReadDouble();
        return this;
    }

    public override bool Equals(IValueMarker other)
    {
        if (!(other is OctaveNoiseBase octaveNoise)) return false;
        if (Amplitude != octaveNoise.Amplitude) return false;
        if (Frequency != octaveNoise.Frequency) return false;
        if (Octaves != octaveNoise.Octaves) return false;
        return base.Equals(other);
    }

    public override void Encode(int version, BinaryStream2 writer)
    {
        base.Encode(version, writer);
        writer.WriteInt32(Octaves);
        writer.WriteDouble(Amplitude);
        writer.WriteDouble(Frequency);
    }

    internal OctaveNoiseBase(ReadContext format) : base(format)
    {
    }

    internal OctaveNoiseBase(ReadContext format, int octaves, double amplitude, double frequency, IScalarFunction noise) : base(format, noise)
    {
        Octaves = octaves;
        Amplitude = amplitude;
        Frequency = frequency;
    }
}
